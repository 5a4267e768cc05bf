/*
 * Keeps a shared list of waypoints, destroys all of them at once while skipping ones already
 * destroyed, then empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointCollector
{

    public static List<WayPoint> collectedWaypoints = new List<WayPoint>();

	public static void DeleteCollected ()
    {
        collectedWaypoints.RemoveAll(w => w == null);
        foreach (WayPoint waypoint in collectedWaypoints)
        {
            MonoBehaviour.DestroyImmediate(waypoint.gameObject);
        }

        collectedWaypoints.Clear();
	}

}
