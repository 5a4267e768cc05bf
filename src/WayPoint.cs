/*
 * Defines waypoint lanes, transition kinds and eight neighbour directions, and a scene waypoint
 * that stores its lane, its owning segment and one connection per direction; in the editor it
 * draws itself as a lane-coloured sphere with lines to its connections.
 */
using System;
using UnityEngine;

/// <summary>
/// Lane of a waypoint; the value times 0.45 is the lane's x.
/// </summary>
public enum TrackLane
{
    LANE_LEFT = -1,
    LANE_MIDDLE = 0,
    LANE_RIGHT = 1
}

public enum TransitionType
{
    COMMON,
    RAMP,
    BRIDGE
}


/// <summary>
/// These are indices into moveConn laid out as a 3x3 grid without its centre, read row by row:
/// forward row 0 1 2, then left 3 and right 4, then backward row 5 6 7.
/// </summary>
public class WPDirection
{
    public const int FORWARD = 1;
    public const int BACKWARD = 6;
    public const int LEFT = 3;
    public const int RIGHT = 4;

    public const int FORWARD_LEFT = 0;
    public const int FORWARD_RIGHT = 2;
    public const int BACKWARD_LEFT = 5;
    public const int BACKWARD_RIGHT = 7;
}

[Serializable]
public class WayPoint : MonoBehaviour
{
    public TrackLane lane;

    public bool isConnected = false;
    
    public TrackSegment trackSegment;

    public TransitionType transitionType = TransitionType.COMMON;

    /// <summary>
    /// Holds one slot per WPDirection index; empty slots are skipped when drawing.
    /// </summary>
    public WayPoint[] moveConn = new WayPoint[8];

    public void OnDrawGizmos ()
    {
        Color color = Color.black;
        switch (lane)
        {
            case TrackLane.LANE_LEFT:
                color = Color.red;
                break;

            case TrackLane.LANE_MIDDLE:
                color = Color.green;
                break;

            case TrackLane.LANE_RIGHT:
                color = Color.blue;
                break;

            default:
                break;
        }

        Gizmos.color = color;
        Gizmos.DrawSphere(this.transform.position, 0.02f);

        foreach (WayPoint w in moveConn)
        {
            if (w != null)
            {
                Gizmos.DrawLine(this.transform.position, w.transform.position);
            }
        }
    }


}
