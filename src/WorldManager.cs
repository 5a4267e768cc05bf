using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays the track: a row of pooled segments placed end to end along z, with the next one taken
/// from the current zone and difficulty each time the player moves onto a new segment.
/// </summary>
public class WorldManager : MonoBehaviour
{
    public const string villageZone = "ZONE_VILLAGE";
    public const string forestZone = "ZONE_FOREST";

    public const int segmentCount = 6;

    public bool reuseTestSet;
    public bool randomZone = true;
    public bool insertTransitionSegment;

    public List<TrackSegment> activeTrackSegments = new List<TrackSegment>();

    private string currentZone = villageZone;
    private int testSetIndex;
    private Dictionary<TransitionSegmentType, string> transitionKeys = new Dictionary<TransitionSegmentType, string>();

    void Awake()
    {
        GameManager.gameManager._worldManager = this;
    }

    /// <summary>
    /// Builds the segment catalogue and pools once, then starts the first run as MainMenu.CommonReset
    /// starts the later ones.
    /// </summary>
    void Start()
    {
        RandomObstacleSpawnLocator.InitPool();
        RandomScenerySpawnLocator.InitPool();
        TransitionTrackSegment.InitPool();
        foreach (GameObject segment in Resources.LoadAll<GameObject>(TransitionTrackSegment.path))
        {
            TransitionSegmentType type = segment.GetComponent<TransitionTrackSegment>().type;
            transitionKeys[type] = TransitionTrackSegment.path + '/' + segment.name;
        }
        GameManager.trackBuilder.CreateZonesAndLevels();

        GameManager.mainMenu.SetupPlayerMesh();
        Initalize();
        PlayerController.Initialize();
        GameRuntimeData.Initialize();
    }

    /// <summary>
    /// Frees the whole track and lays a fresh one in the first zone, starting at the origin.
    /// </summary>
    public void Initalize()
    {
        foreach (TrackSegment segment in activeTrackSegments)
        {
            FreeSegment(segment);
        }
        activeTrackSegments.Clear();

        currentZone = villageZone;
        // Every run's first track is laid at difficulty 0; GameRuntimeData.Initialize resets it only
        // after the track is laid.
        GameRuntimeData.instance.currentDifficultyLevel = 0;
        insertTransitionSegment = false;
        testSetIndex = 0;

        for (int i = 0; i < segmentCount; i++)
        {
            AppendSegment(NextSegmentKey());
        }
    }

    /// <summary>
    /// The segment the player has left is freed and a new one is added at the far end; it is the
    /// transition to the new zone when a zone change is pending.
    /// </summary>
    public void ShiftTrack()
    {
        FreeSegment(activeTrackSegments[0]);
        activeTrackSegments.RemoveAt(0);

        if (insertTransitionSegment)
        {
            insertTransitionSegment = false;
            TransitionSegmentType type = currentZone == forestZone
                ? TransitionSegmentType.VILLAGE_TO_FOREST : TransitionSegmentType.FOREST_TO_VILLAGE;
            AppendSegment(transitionKeys[type]);
        }
        else
        {
            AppendSegment(NextSegmentKey());
        }
    }

    public void ChangeZone()
    {
        currentZone = currentZone == villageZone ? forestZone : villageZone;
    }

    void FreeSegment(TrackSegment segment)
    {
        segment.DeactivateAll();
        HRPool.Free(segment);
    }

    /// <summary>
    /// Picks a segment of the current zone at the current difficulty (or the nearest lower one
    /// that has segments). Segments that came up within their waitCycles are passed over while
    /// others are free; the test set is walked in order instead.
    /// </summary>
    string NextSegmentKey()
    {
        List<TrackSegment>[] levels = GameManager.trackBuilder.zoneDictionary[currentZone];
        if (reuseTestSet)
        {
            List<TrackSegment> testSet = levels[0];
            return TrackBuilder.path + testSet[testSetIndex++ % testSet.Count].name;
        }

        int level = Mathf.Clamp(GameRuntimeData.instance.currentDifficultyLevel, 0, levels.Length - 1);
        while (level > 0 && levels[level].Count == 0)
        {
            level--;
        }
        List<TrackSegment> candidates = levels[level];

        List<TrackSegment> ready = candidates.FindAll(s => s.currentWaitCycle <= 0);
        if (ready.Count == 0)
        {
            ready = candidates;
        }
        TrackSegment picked = ready[Random.Range(0, ready.Count)];

        foreach (TrackSegment segment in candidates)
        {
            if (segment.currentWaitCycle > 0)
            {
                segment.currentWaitCycle--;
            }
        }
        picked.currentWaitCycle = picked.waitCycles;

        return TrackBuilder.path + picked.name;
    }

    void AppendSegment(string key)
    {
        TrackSegment segment = HRPool.ObtainAdapter(key) as TrackSegment;

        Vector3 position = Vector3.zero;
        if (activeTrackSegments.Count > 0)
        {
            TrackSegment last = activeTrackSegments[activeTrackSegments.Count - 1];
            position = last.transform.position + Vector3.forward * last.segmentLength;
            LinkSegments(last.waypointGrid, segment.waypointGrid);
        }
        segment.transform.position = position;

        activeTrackSegments.Add(segment);
    }

    /// <summary>
    /// Each lane's last waypoint leads forward to the first one of the same lane on the next
    /// segment, and diagonally to the first ones of the lanes beside it.
    /// </summary>
    static void LinkSegments(WayPointGrid from, WayPointGrid to)
    {
        WayPoint left = from.leftLane[from.leftLane.Count - 1];
        WayPoint middle = from.middleLane[from.middleLane.Count - 1];
        WayPoint right = from.rightLane[from.rightLane.Count - 1];

        WayPointGrid.ForwardConnectWaypoints(left, to.leftLane[0]);
        WayPointGrid.ForwardConnectWaypoints(middle, to.middleLane[0]);
        WayPointGrid.ForwardConnectWaypoints(right, to.rightLane[0]);

        WayPointGrid.ConnectWaypointPair(left, to.middleLane[0], WPDirection.FORWARD_RIGHT);
        WayPointGrid.ConnectWaypointPair(middle, to.leftLane[0], WPDirection.FORWARD_LEFT);
        WayPointGrid.ConnectWaypointPair(middle, to.rightLane[0], WPDirection.FORWARD_RIGHT);
        WayPointGrid.ConnectWaypointPair(right, to.middleLane[0], WPDirection.FORWARD_LEFT);
    }
}
