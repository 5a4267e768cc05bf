/*
 * Builds a track segment that joins the village and forest areas. It instantiates the mesh prefab
 * chosen by type, moves that mesh to the segment's z position, and attaches a bridge waypoint grid
 * whose waypoints are all marked as ramps. InitPool registers every prefab found under
 * Resources/TransitionSegments with HRPool.
 */
using UnityEngine;

public enum TransitionSegmentType
{
    VILLAGE_TO_FOREST,
    FOREST_TO_VILLAGE
}

public class TransitionTrackSegment : TrackSegment
{
    public TransitionSegmentType type;
    public const string path = "TransitionSegments";


    // This is the main function for laying down the track segment. All track segment classes must implement this
    public override void UpdateTrackSegment()
    {
        if (transform.childCount > 0)
        {
            ClearForRedraw();
        }
        else
        {
            ClearChildren();
        }
        
        // Transition segments always have a fixed length of 8.
        segmentLength = 8;
        
        // An existing child named Mesh is kept. The mesh is created and positioned only when that
        // child is missing.
        if (transform.FindChild("Mesh") == null)
        {
            GenerateMesh();
            PositionMesh();
        }

        SetupGroups();
        SetupWaypointGrid();
        CollectPoolableObjects(this);

        ResetAdapter();
        SetupWaypointGrid();

        AttachMergeableItems();
    }

    protected override void GenerateMesh()
    {
        // Resources.Load returns null for a missing prefab, and Instantiate then fails.
        var trackMesh = Instantiate(Resources.Load<GameObject>(GetPrefabName(type)));
        trackMesh.name = "Mesh";
        trackMesh.transform.SetParent(transform);
        segmentMesh = trackMesh.transform;
    }

    protected override void PositionMesh()
    {
        var pos = segmentMesh.transform.position;
        // Index 2 is z, so the mesh is moved to the segment's z and keeps its x and y.
        pos[2] = transform.position[2];
        segmentMesh.transform.position = pos;
    }

    protected override void SetupWaypointGrid()
    {
        if (transform.FindChild("WaypointGrid") == null)
        {
            // Both transition directions use the same bridge waypoint grid.
            var gridObject = Resources.Load("Engine/WaypointGrids/BridgeWaypointGrid") as GameObject;
            var waypointGridObject = Instantiate(gridObject) as GameObject;

            waypointGridObject.name = "WaypointGrid";
            waypointGridObject.transform.position = transform.position;
            waypointGridObject.transform.SetParent(transform);

            waypointGrid = waypointGridObject.GetComponent<WayPointGrid>();
            waypointGrid.trackSegment = this;

            foreach (WayPoint wayPoint in waypointGrid.fullWaypointList)
            {
                wayPoint.trackSegment = this;
                // Every waypoint on this segment is flagged as a ramp transition.
                wayPoint.transitionType = TransitionType.RAMP;
            }
        }
    }

    public static string GetPrefabName(TransitionSegmentType type)
    {
        string prefab;
        switch (type)
        {
            case TransitionSegmentType.VILLAGE_TO_FOREST:
                prefab = "Engine/SegmentMesh/V2FMesh";
                break;
            case TransitionSegmentType.FOREST_TO_VILLAGE:
                prefab = "Engine/SegmentMesh/F2VMesh";
                break;
            default:
                // Any type without a mesh path throws.
                throw new System.ArgumentOutOfRangeException();
        }

        return prefab;
    }

    public static void InitPool()
    {
        var segments = Resources.LoadAll<GameObject>(path);
        foreach (var segment in segments)
        {
            // Pool entries are keyed as "TransitionSegments/" plus the prefab name.
            string fullName = path + '/' + segment.name;
            HRPool.AddNewName(segment, fullName, 1);
        }
    }
}
