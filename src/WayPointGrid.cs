using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The waypoint lanes of one track segment, each list in increasing z, and the helpers that link
/// waypoints through their moveConn slots.
/// </summary>
public class WayPointGrid : MonoBehaviour
{
    public const float laneWidth = 0.45f;

    public TrackSegment trackSegment;
    public int waypointsPerLane = 2;

    public List<WayPoint> leftLane = new List<WayPoint>();
    public List<WayPoint> middleLane = new List<WayPoint>();
    public List<WayPoint> rightLane = new List<WayPoint>();
    public List<WayPoint> fullWaypointList = new List<WayPoint>();

    /// <summary>
    /// Lays waypointsPerLane points on each lane from the start to the end of the segment, then
    /// links each lane forward and back, sideways and diagonally to its neighbours.
    /// </summary>
    public void GenerateGrid()
    {
        GameObject prefab = Resources.Load<GameObject>("Engine/WayPoint");
        float spacing = (float)trackSegment.segmentLength / (waypointsPerLane - 1);

        leftLane.Clear();
        middleLane.Clear();
        rightLane.Clear();

        GenerateLane(prefab, TrackLane.LANE_LEFT, leftLane, spacing);
        GenerateLane(prefab, TrackLane.LANE_MIDDLE, middleLane, spacing);
        GenerateLane(prefab, TrackLane.LANE_RIGHT, rightLane, spacing);

        ConnectNeighbourLanes(leftLane, middleLane);
        ConnectNeighbourLanes(middleLane, rightLane);

        fullWaypointList.Clear();
        fullWaypointList.AddRange(leftLane);
        fullWaypointList.AddRange(middleLane);
        fullWaypointList.AddRange(rightLane);
    }

    void GenerateLane(GameObject prefab, TrackLane lane, List<WayPoint> laneList, float spacing)
    {
        for (int i = 0; i < waypointsPerLane; i++)
        {
            GameObject point = Instantiate(prefab) as GameObject;
            point.name = "WayPoint" + lane + i;
            point.transform.SetParent(transform);
            point.transform.localPosition = new Vector3(GetLaneX(lane), 0f, i * spacing);

            WayPoint wayPoint = point.GetComponent<WayPoint>();
            wayPoint.lane = lane;
            wayPoint.trackSegment = trackSegment;
            wayPoint.transitionType = TransitionType.COMMON;

            if (i > 0)
            {
                ForwardConnectWaypoints(laneList[i - 1], wayPoint);
            }
            laneList.Add(wayPoint);
        }
    }

    /// <summary>
    /// Links points of equal index sideways, and each point diagonally to the next point of the
    /// other lane.
    /// </summary>
    static void ConnectNeighbourLanes(List<WayPoint> left, List<WayPoint> right)
    {
        for (int i = 0; i < left.Count; i++)
        {
            ConnectWaypointPair(left[i], right[i], WPDirection.RIGHT);

            if (i + 1 < left.Count)
            {
                ConnectWaypointPair(left[i], right[i + 1], WPDirection.FORWARD_RIGHT);
                ConnectWaypointPair(right[i], left[i + 1], WPDirection.FORWARD_LEFT);
            }
        }
    }

    /// <summary>
    /// Links a to b in the given direction and b back to a in the opposite one (7 - direction).
    /// </summary>
    public static void ConnectWaypointPair(WayPoint a, WayPoint b, int direction)
    {
        a.moveConn[direction] = b;
        b.moveConn[7 - direction] = a;
    }

    public static void ForwardConnectWaypoints(WayPoint a, WayPoint b)
    {
        ConnectWaypointPair(a, b, WPDirection.FORWARD);
    }

    public static float GetLaneX(TrackLane lane)
    {
        return laneWidth * (int)lane;
    }

    public static TrackLane GetClosestLane(Transform target)
    {
        int lane = Mathf.Clamp(Mathf.FloorToInt(target.position.x / laneWidth + 0.5f), -1, 1);
        return (TrackLane)lane;
    }

    /// <summary>
    /// Moves the transform onto the lane's x, in its parent's space when local is set.
    /// </summary>
    public static void SnapToLane(Transform target, TrackLane lane, bool local)
    {
        if (local)
        {
            Vector3 position = target.localPosition;
            position.x = GetLaneX(lane);
            target.localPosition = position;
        }
        else
        {
            Vector3 position = target.position;
            position.x = GetLaneX(lane);
            target.position = position;
        }
    }
}
