/*
 * Builds and resets runner track segments made of two-unit tiles. In the editor UpdateTrackSegment
 * clears old children, instantiates tile meshes from Resources, makes Obstacles, Scenery and
 * Pickups groups and a waypoint grid, gathers the poolable items under the segment and merges the
 * mergeable ones; CreateOptimizedCopy then flattens a clone of that hierarchy. At run time
 * ResetAdapter calls resetDelegate: the first reset runs Initialize over all poolable items and
 * swaps the delegate to ActualReset, which later resets only the alwaysReset, queued and mergeable
 * items. DeactivateAll and RushThroughAll fill queuedForReset so the next reset brings those items
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using UnityEngine;

/// <summary>
/// Tile meshes of a segment. The sign is the zone (forest positive, village negative) and 3 or -3
/// stands for a random mesh of that zone.
/// </summary>
public enum TrackSegmentMesh
{
    /// <summary>
    /// GenerateMesh turns the random values into one of the two concrete meshes of the same sign;
    /// GetPrefabName has no path of its own for them.
    /// </summary>
    VILLAGE_RANDOM = -3,
    VILLAGE_02 = -2,
    VILLAGE_01 = -1,
    FOREST_01 = 1,
    FOREST_02 = 2,
    FOREST_RANDOM = 3
}

public class TrackSegment : PoolableAdapter
{
    public delegate void ResetDelegate();

    public Transform segmentMesh;
    public Transform obstacles;
    public Transform scenery;
    public Transform pickUps;

    /// <summary>
    /// Items found by CollectPoolableObjects, except ramp obstacle spawn locators; Initialize
    /// resets all of them.
    /// </summary>
    public List<PoolableSegmentItem>    poolableSegmentItems  = new List<PoolableSegmentItem>();
    /// <summary>
    /// Mergeable subset of the collected items; ActualReset reactivates and resets them on every
    /// reset.
    /// </summary>
    public List<MergeableSegmentItem>    mergeableSegmentItems  = new List<MergeableSegmentItem>();
    public List<TrackSegmentMesh> tileMeshes;             // 2 units long, or single rail segmen
    [HideInInspector] public List<GameObject> activeMeshList;

    /// <summary>
    /// Items to reset once on the next ActualReset, which then empties the list.
    /// </summary>
    public List<PoolableSegmentItem>    queuedForReset  = new List<PoolableSegmentItem>();
    
    /// <summary>
    /// Items reset on every ActualReset; CreateOptimizedCopy fills it with all pickups and with
    /// locators that have several object types or the always-reset flag.
    /// </summary>
    public List<PoolableSegmentItem> alwaysReset = new List<PoolableSegmentItem>();
    
    public WayPointGrid waypointGrid;

    [HideInInspector] public bool isMerged;
    [HideInInspector] public int spawnID;

    /// <summary>
    /// Set by UpdateTrackSegment from GetLength, so three tiles give 6.
    /// </summary>
    [HideInInspector]public int segmentLength = 1;
    /// <summary>
    /// Taken from the sign of the first tile by UpdateTrackSegment; TrackBuilder groups segments
    /// under this key.
    /// </summary>
    [HideInInspector]public string zone;
    /// <summary>
    /// Used by TrackBuilder as an index into the zone's difficulty array, so it must lie between 0
    /// and maxDifficultyLevel.
    /// </summary>
    public int difficultyLevel;
    [HideInInspector]public int difficultyLevelTo = 0;               // just used to help with sorting
    public int waitCycles = 2;
    [HideInInspector] public int currentWaitCycle = 0;
  
    /// <summary>
    /// Starts as Initialize, set in Awake, and becomes ActualReset after the first call.
    /// </summary>
    public ResetDelegate resetDelegate;

    protected virtual void Awake()
    {
        resetDelegate = Initialize;
    }

    /// <summary>
    /// Resets every poolable item once, then points resetDelegate at ActualReset so that later
    /// resets touch only the shorter lists.
    /// </summary>
    public void Initialize()
    {
        foreach (PoolableSegmentItem component in poolableSegmentItems)
        {
            component.ResetAdapter();
        }

        resetDelegate = ActualReset;
    }

    public void ActualReset ()
    {
        if (alwaysReset.Count != 0)
        {
            foreach (PoolableSegmentItem item in alwaysReset)
            {
                item.ResetAdapter();
            }
        }

        if (queuedForReset.Count != 0)
        {
            foreach (PoolableSegmentItem item in queuedForReset)
            {
                item.ResetAdapter();
            }
            queuedForReset.Clear();
        }

        // Mergeable items may have been switched off, so each one is reactivated before its reset.
        if (mergeableSegmentItems.Count!=0)
        {
            foreach (PoolableSegmentItem mergeItem in mergeableSegmentItems)
            {
                mergeItem.gameObject.SetActive(true);
                mergeItem.ResetAdapter();                
            }            
        }
    }
    
    /// <summary>
    /// Each item is queued before it is deactivated, so the next reset restores all of them; the
    /// queue is cleared first so an earlier pass leaves no duplicates.
    /// </summary>
    public void DeactivateAll ()
    {
        queuedForReset.Clear();
        foreach (PoolableSegmentItem item in poolableSegmentItems)
        {
            queuedForReset.Add(item);
            item.Deactivate();
        }
    }

    /// <summary>
    /// Spawned obstacles with a RUSH_BOUNCE resolution are deactivated and the others play their
    /// rush-through; both kinds are queued. Active ramps without a ladder are rushed through but
    /// not queued.
    /// </summary>
    public void RushThroughAll ()
    {
        queuedForReset.Clear();
        //instead of just deacativing obstacles on the track, get any rushable ones first
        foreach (PoolableSegmentItem item in poolableSegmentItems)
        {   
            if (item as RandomObstacleSpawnLocator != null
                && (item as RandomObstacleSpawnLocator).spawnedObject != null)            
            {
                RandomObstacleSpawnLocator objectLocator = (item as RandomObstacleSpawnLocator);
                
                if (objectLocator.spawnedObject.rushResolution == RushThroughResolution.RUSH_BOUNCE)
                {
                    objectLocator.Deactivate();
                }
                else
                {
                    objectLocator.spawnedObject.RushThroughObject();
                }
                queuedForReset.Add(item);
            }
            else
            {
                // no on-track need to rush-through ramps.
                if (item as BaseRampLocator != null) 
                {
                    BaseRampLocator ramp = (item as BaseRampLocator);
                    if (ramp.gameObject.activeInHierarchy && !ramp.HasLadder())
                    {
                        ramp.RushThroughRamp();
                    }
                }
            }
        }

        //Then, check for any items currently on the track, and rush through those as well.
        foreach (PoolableSegmentItem i in PlayerController.instance.resetList)
        {
            // Each item in the player's resetList is queued on its own segment, which need not be
            // this one.
            RandomObstacleSpawnLocator r = i as RandomObstacleSpawnLocator;

            if (r != null)
            {
                r.spawnedObject.RushThroughObject();                
            }
            
            i.trackSegment.queuedForReset.Add(i);
        }

        //finally, clear off these items from the list on PlayerController. They don't belong to the track, but
        //they did come from the track, are pooled together, and HAD to have been deactivated, so might as
        //well queue them up for reactivation too,
        PlayerController.instance.resetList.Clear();

    }

    public void ReviveDeactivate ()
    {
        RushThroughAll();
    }

    /// <summary>
    /// spawnID is zeroed in edit mode as well, but the delegate runs only while playing.
    /// </summary>
    public override void ResetAdapter ()
    {
        spawnID = 0;
        if (Application.isPlaying)
        {
            resetDelegate();
        }
    }

    protected void AttachMergeableItems ()
    {
        // Destroyed items compare equal to null in Unity, so they are dropped before merging.
        mergeableSegmentItems.RemoveAll(x => x == null);

        foreach (MergeableSegmentItem i in mergeableSegmentItems)
        {
            i.MergeWithSegment();
        }

        isMerged = true;
    }

    public static void CollectPoolableObjects(TrackSegment segment, Transform group)
    {
        // The segment sits at the origin while lanes are looked up, so the lookup sees the items'
        // positions as if the segment were at the world origin; the position is restored
        // afterwards.
        Vector3 originalPosition = segment.transform.position;
        segment.transform.position = Vector3.zero;

        PoolableSegmentItem[] components
            = group.GetComponentsInChildren<PoolableSegmentItem>();

        foreach (PoolableSegmentItem c in components)
        {
            c.trackSegment = segment;
            c.lane = WayPointGrid.GetClosestLane(c.transform);

            // Ramp obstacle spawn locators still get their segment and lane but stay out of both
            // lists; items already listed are skipped.
            if (c as RampObstacleSpawnLocator == null)
            {
                if (!segment.poolableSegmentItems.Contains(c))
                {
                    segment.poolableSegmentItems.Add(c);

                    if (c as MergeableSegmentItem != null && 
                        !segment.mergeableSegmentItems.Contains(c as MergeableSegmentItem))
                    {
                        segment.mergeableSegmentItems.Add(c as MergeableSegmentItem);
                    }
                }
            }
        }

        segment.transform.position = originalPosition;
    }

    protected virtual void GenerateMesh()
    {
        string prefabName;
        int i = 0;
        // All tile instances go under one new child named Mesh, which ClearForRedraw and
        // UpdateTrackSegment look up by that name.
        GameObject newObj = new GameObject();
        newObj.name = "Mesh";
        newObj.transform.SetParent(this.transform);
        segmentMesh = newObj.transform;

        for (int m = 0; m < tileMeshes.Count; m++)
        {
            // Values of 3 or -3 pick a random tile of that zone.
            if (Mathf.Abs((int)tileMeshes[m]) != 3)
            {
                prefabName = GetPrefabName(tileMeshes[m]);
            }
            else
            {
                // Integer Random.Range excludes its upper bound: for 3 it yields 1 or 2 (FOREST_01
                // or FOREST_02); for -3 it yields -3 or -2, and adding one gives -2 or -1
                // (VILLAGE_02 or VILLAGE_01).
                int meshValue = 0;

                // zoneMesh setting is a range
                if ((int)tileMeshes[m] > 0)
                    meshValue = UnityEngine.Random.Range(1, (int)tileMeshes[m]);  // zero is excluded to begin.
                else
                    meshValue = UnityEngine.Random.Range((int)tileMeshes[m], -1) + 1;

                prefabName = GetPrefabName((TrackSegmentMesh)meshValue);
            }

            // Tiles are numbered from 1 in their names and recorded in activeMeshList so that
            // PositionMesh can place them in order.
            GameObject newMesh = Instantiate(Resources.Load<GameObject>(prefabName)) as GameObject;
            i++;
            newMesh.name = "SegmentMesh" + i;
            newMesh.transform.position = transform.position;
            newMesh.transform.SetParent(segmentMesh);
            activeMeshList.Add(newMesh);
        }
    }

    protected virtual void PositionMesh()
    {
        // Tiles are two units long, so tile n is placed at z = 1 + 2n from the segment: 1, 3, 5
        // and so on.
        Vector3 zoneMeshPosition = Vector3.forward;
        for (int l = 0; l < activeMeshList.Count; l++)
        {
            activeMeshList[l].transform.position = transform.position + zoneMeshPosition;
            // Index 2 is z, so the offset grows by one tile length on each step.
            zoneMeshPosition[2] = (zoneMeshPosition[2] + 2f);
        }
    }

    /// <summary>
    /// Destroys the Mesh child and the waypoint grid, finding each by name when its field is unset.
    /// DestroyImmediate removes them at once, also in edit mode, so the later lookup of Mesh finds
    /// nothing.
    /// </summary>
    protected void ClearForRedraw()
    {
        //Destory track meshes that may have been added
        if (segmentMesh == null)
            segmentMesh = transform.FindChild("Mesh");
        if (segmentMesh != null)
            DestroyImmediate(segmentMesh.gameObject);

        if (waypointGrid == null)
        {
            Transform grid = transform.FindChild("WaypointGrid");
            if (grid != null)
                waypointGrid = grid.GetComponent<WayPointGrid>();
        }

        if (waypointGrid != null)
            DestroyImmediate(waypointGrid.gameObject);

        activeMeshList.Clear();
        
    }

    /// <summary>
    /// Ensures that the three item groups exist as children named Obstacles, Scenery and Pickups at
    /// the segment's position. It creates any group that is missing and otherwise binds an unset
    /// field to the existing child; JointM and Powerup children are removed.
    /// </summary>
    protected void SetupGroups()
    {
        //fix from backup
        if (transform.FindChild("JointM") != null)
            DestroyImmediate(transform.FindChild("JointM").gameObject);

        if (transform.FindChild("Obstacles") == null)
        {
            GameObject obstacleGroup = new GameObject();
            obstacles = obstacleGroup.transform;
            obstacleGroup.transform.position = transform.position;
            obstacleGroup.name = "Obstacles";
            obstacleGroup.transform.SetParent(this.transform);
        }
        else if (obstacles == null)
        {
            obstacles = transform.FindChild("Obstacles");
        }

        if (transform.FindChild("Scenery") == null)
        {
            GameObject sceneryGroup = new GameObject();
            scenery = sceneryGroup.transform;
            sceneryGroup.transform.position = transform.position;
            sceneryGroup.name = "Scenery";
            sceneryGroup.transform.SetParent(this.transform);
        }
        else if (scenery == null)
        {
            scenery = transform.FindChild("Scenery");
        }

        if (transform.FindChild("Pickups") == null)
        {
            GameObject pickUpsGroup = new GameObject();
            pickUps = pickUpsGroup.transform;
            pickUpsGroup.transform.position = transform.position;
            pickUpsGroup.name = "Pickups";
            pickUpsGroup.transform.SetParent(this.transform);
        }
        else if (pickUps == null)
        {
            pickUps = transform.FindChild("Pickups");
        }
        // Fix from backup
        if (transform.FindChild("JointM") != null)
            DestroyImmediate(transform.FindChild("JointM").gameObject);
        if (transform.FindChild("Powerup") != null)
            DestroyImmediate(transform.FindChild("Powerup").gameObject);
    }

    /// <summary>
    /// Reuses a child named WaypointGrid if one exists; otherwise it instantiates the grid prefab,
    /// ties it to this segment with two waypoints per lane and generates it, so two calls still
    /// leave one grid.
    /// </summary>
    protected virtual void SetupWaypointGrid()
    {
        Transform grid = transform.FindChild("WaypointGrid");
        if (grid != null)
            waypointGrid = grid.GetComponent<WayPointGrid>();
        if (waypointGrid == null)
        {
            GameObject gridPrefab = Resources.Load("Engine/WayPointGrid") as GameObject;
            GameObject newGrid = Instantiate(gridPrefab) as GameObject;
            newGrid.name = "WaypointGrid";
            newGrid.transform.position = transform.position;
            newGrid.transform.SetParent(this.transform);

            waypointGrid = newGrid.GetComponent<WayPointGrid>();
            waypointGrid.trackSegment = this;
            waypointGrid.waypointsPerLane = 2;
            waypointGrid.GenerateGrid();
        }
    }
       
    /// <summary>
    /// Rebuilds both lists from scratch by collecting from each child group that has children, so
    /// items placed directly on the root are not gathered; isMerged is reset, so
    /// AttachMergeableItems has to run again.
    /// </summary>
    public static void CollectPoolableObjects(TrackSegment segment)
    {
        segment.poolableSegmentItems.Clear();
        segment.mergeableSegmentItems.Clear();

        foreach (Transform child in segment.transform)
        {
            segment.isMerged = false;

            foreach (Transform subchild in child)
            {
                TrackSegment.CollectPoolableObjects(segment, child);
            }
        }
    }

    public int GetLength()
    {
        // Each tile is two units long, so four tiles give 8.
        return 2 * tileMeshes.Count;
    }

    /// <summary>
    /// Maps a concrete tile value to its Resources path; any other value, including the two random
    /// ones, gets the default path.
    /// </summary>
    public static string GetPrefabName(TrackSegmentMesh meshType)
    {
        string prefabName;

        switch (meshType)
        {
	        case TrackSegmentMesh.VILLAGE_01:
	        {
		         prefabName = "Engine/SegmentMesh/Village01";    
		         break;
	        }
	        case TrackSegmentMesh.VILLAGE_02:
	        {
		         prefabName = "Engine/SegmentMesh/Village02";
		         break;
	        }
            case TrackSegmentMesh.FOREST_01:
	        {
		         prefabName = "Engine/SegmentMesh/Forest01";
		         break;
	        }
            case TrackSegmentMesh.FOREST_02:
	        {
		         prefabName = "Engine/SegmentMesh/Forest02";
		         break;
            }
            default:
	        {
		         prefabName        = "Obstacles/Cratebox";
		         break;
	        }
        }
        return prefabName;
    }

    public string GetZone(TrackSegmentMesh trackSegmentMesh)
    {
        // Only the sign matters: a positive value means forest, and zero or a negative value means
        // village.
        int zoneMesh = (int)trackSegmentMesh;

        if (zoneMesh > 0)
        {
            return WorldManager.forestZone;
        }
        return WorldManager.villageZone;
    }

    /// <summary>
    /// Adds the item without duplicates and claims it for this segment; destroyed entries are
    /// pruned on every call.
    /// </summary>
    public void AddPoolableItem (PoolableSegmentItem item)
    {
        if (!poolableSegmentItems.Contains(item))
        {
            poolableSegmentItems.Add(item);
        }

        item.trackSegment = this;
        poolableSegmentItems.RemoveAll(x => x == null);
    }

    /// <summary>
    /// Clears the item's segment reference even when the item was not in the list.
    /// </summary>
    public void RemovePoolableItem (PoolableSegmentItem item)
    {
        if (poolableSegmentItems.Contains(item))
        {
            poolableSegmentItems.Remove(item);
        }

        poolableSegmentItems.RemoveAll(x => x == null);
        item.trackSegment = null;
    }

    /// <summary>
    /// Runs the editor rebuild in a fixed order: clearing, tile meshes with zone and length,
    /// groups, grid, item collection, currency-line updates and Initialize, and last merging and
    /// the validity check. With no tiles, only the grid, merging and the check run.
    /// </summary>
    public virtual void UpdateTrackSegment()
    {
        if (transform.childCount > 0)
        {
            // On a segment with children, only the mesh and the grid are destroyed, so placed
            // groups and their items survive; on a childless segment only the lists are emptied.
            ClearForRedraw();
        }
        else
        {
            ClearChildren();
        }

        if (tileMeshes.Count != 0)
        {
            zone = GetZone(tileMeshes[0]);
            segmentLength = GetLength();
            // Both clearing paths leave no Mesh child, so the meshes are rebuilt here.
            segmentMesh = transform.FindChild("Mesh");
            if (segmentMesh == null)
            {
                GenerateMesh();
                PositionMesh();
            }

            SetupGroups();
            SetupWaypointGrid();
            TrackSegment.CollectPoolableObjects(this);


            foreach (PoolableSegmentItem item in poolableSegmentItems)
            {
                if (item as SoftCurrencyLine != null)
                {
                    (item as SoftCurrencyLine).UpdateLine();
                }
            }

            // Resets all collected items and leaves resetDelegate set to ActualReset.
            Initialize();
        }

        // Gives a segment without tiles a grid as well; with tiles, the grid just made is reused.
        SetupWaypointGrid();
        AttachMergeableItems();
        CheckMergeableSegmentItems(this);
    }

    /// <summary>
    /// Checks every mergeable item, inactive ones included. An item fails if it is unmerged or
    /// owned by another segment. For merged items, waypoints that point elsewhere are repointed in
    /// edit mode but make the check fail while playing. Returns false if anything failed.
    /// </summary>
    public static bool CheckMergeableSegmentItems (TrackSegment segment)
    {
        bool TrackIsValid = true;
        MergeableSegmentItem[] items = segment.transform.GetComponentsInChildren<MergeableSegmentItem>(true);
        Debug.Log("Checking " + items.Length + " items.");
        foreach (MergeableSegmentItem item in items)
        {  
            if (!item.isMerged || item.trackSegment != segment)
            {
                Debug.LogWarning(segment.name + " contains unmerged segment item: " + item.name);
                TrackIsValid = false; 
            }
            else
            {
                foreach (WayPoint w in item.fullWaypointList)
                {
                    if (w.trackSegment != segment || w.trackSegment == null)
                    {
                        if (!Application.isPlaying)
                        {
                            w.trackSegment = segment;
                        }
                        else
                        {
                            TrackIsValid = false;
                            Debug.LogWarning("Waypoint " + w.name + " has invalid track segment setting!");
                        }
                    }
                }
            }
        }
        return TrackIsValid;
    }


    public void ClearChildren()
    {
        if (transform.childCount != 0)
        {
            // Children are destroyed from the last index down, because each DestroyImmediate
            // shifts the later indices.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }
        activeMeshList.Clear();
        poolableSegmentItems.Clear();
        mergeableSegmentItems.Clear();
        alwaysReset.Clear();
        queuedForReset.Clear();
    }

    /// <summary>
    /// Makes a flattened clone named Optimized plus the source name, placed at x = 6, and replaces
    /// any earlier clone of that name. Group hierarchies are moved onto the root, items with
    /// several object types or the always-reset flag go to alwaysReset, and the rest are
    /// deactivated.
    /// </summary>
    public static GameObject CreateOptimizedCopy(TrackSegment source)
    {
        // The source is rebuilt first, so the clone copies its current meshes, groups and items.
        source.UpdateTrackSegment();


        GameObject existing = GameObject.Find("Optimized" + source.name);
        if (existing != null)
        {
            DestroyImmediate(existing);
        }


        GameObject copyInstance = Instantiate(source.gameObject) as GameObject;

        copyInstance.transform.position = new Vector3(6f, 0f, 0f);
        copyInstance.name = "Optimized" + source.name;
        TrackSegment newSegment = copyInstance.GetComponent<TrackSegment>();

        // The clone's lists are emptied here and rebuilt below from its own children.
        newSegment.poolableSegmentItems.Clear();
        newSegment.alwaysReset.Clear();
        newSegment.queuedForReset.Clear();
        newSegment.mergeableSegmentItems.Clear();

		if (newSegment.transform.FindChild("JointM") != null)
			DestroyImmediate(newSegment.transform.FindChild("JointM").gameObject);
		if (newSegment.transform.FindChild("Powerup") != null)
			DestroyImmediate(newSegment.transform.FindChild("Powerup").gameObject);

        RandomScenerySpawnLocator[] sceneryObjs = newSegment.scenery.GetComponentsInChildren<RandomScenerySpawnLocator>();

        foreach (RandomScenerySpawnLocator x in sceneryObjs)
        {
            // A locator with no rotation axis and at most one object type is dissolved: its first
            // child loses its PoolableAdapter, and either that child's only grandchild or the
            // child itself moves to the root.
            if (x == null || (!x.xRotate && !x.yRotate && !x.zRotate && x.randomObjectTypes.Count <= 1))
            {
                // if just one rotated, or none, dump the locator and move the child to the root
                Transform child = x.transform.GetChild(0);
                if (child != null)
                {
                    PoolableAdapter a = child.GetComponent<PoolableAdapter>();
                    DestroyImmediate(a);
                    if (child.childCount == 1)
                    {
                        // no locator, so move the rotated component to the root
                        Transform grandChild = child.GetChild(0);
                        grandChild.SetParent(newSegment.transform);
                    }
                    else
                    {
                        // singular rotation is fine, but no locator
                        child.SetParent(newSegment.transform);
                    }
                }
            }
            else
            {
                // Locators that rotate or choose between several types are kept and reset every
                // cycle.
                x.transform.SetParent(newSegment.transform);
                newSegment.alwaysReset.Add(x);
            }
        }

        // stil make sure it's empty
        DestroyImmediate(newSegment.scenery.gameObject);

        // Every pickup item moves to the root and is reset every cycle.
        MoveChildrenToRoot(newSegment, newSegment.pickUps, true);

        ObstacleObject[] obstacleObjs = newSegment.obstacles.GetComponentsInChildren<ObstacleObject>();

        foreach (ObstacleObject x in obstacleObjs)
        { 
            if (x.locator != null)
            {
                // Locators with several types, or with one type and the always-reset flag, are
                // reset every cycle; the rest are deactivated.
                if ((x.shouldAlwaysReset && x.locator.randomObjectTypes.Count == 1) 
                    || x.locator.randomObjectTypes.Count > 1)
                {
                    newSegment.alwaysReset.Add(x.locator);
                }
                else
                {
                    x.locator.Deactivate();
                }
            }
            else
            {
                Debug.Log("Obstacle without locator.");
            }
        }
       
        // The remaining obstacle and tile children move to the root, and both groups are
        // destroyed.
        MoveChildrenToRoot(newSegment, newSegment.obstacles, false);
        MoveChildrenToRoot(newSegment, newSegment.segmentMesh, false);


        // The final collection runs over the whole clone, and each collected item is then
        // deactivated.
        CollectPoolableObjects(newSegment, newSegment.transform);

        foreach (PoolableSegmentItem i in newSegment.poolableSegmentItems)
        {
            i.Deactivate();
        }

        return copyInstance;
    }

    /// <summary>
    /// This method is used to clear up child objects without a representative "description" based on a group of items.
    /// </summary>
    /// <param name="root"></param>
    /// <param name="parent">Child group to investigate</param>
    public static void MoveChildrenToRoot(TrackSegment root, Transform parent, bool addItemsToAlwaysReset)
    {
        // With the flag, every PoolableSegmentItem anywhere under the group moves to the root and
        // goes into alwaysReset, and other objects are destroyed with the group. Without it,
        // direct children move back to front so that indices stay valid. The group itself is
        // destroyed in both cases.
        PoolableSegmentItem[] items = parent.GetComponentsInChildren<PoolableSegmentItem>();

        if (addItemsToAlwaysReset)
        {
            foreach (PoolableSegmentItem item in items)
            {
                root.alwaysReset.Add(item);
                item.transform.SetParent(root.transform);
            }           
        }
        else if (parent.childCount > 0)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Transform child = parent.GetChild(i);
                child.SetParent(root.transform);
            }
        }

        DestroyImmediate(parent.gameObject);
    }
}
