/*
 * Builds a ramp obstacle on a track lane out of pooled spawn locators. UpdateRamp clears old
 * children, snaps to the lane, optionally adds a ladder locator in front, lays out one locator per
 * entry in rampTypes, sizes a trigger collider over them, builds a short waypoint grid and
 * attaches a hard-collision obstacle adapter. Subclasses supply each entry's object types through
 * GetObstacleTypes. ClearChildren undoes a build, Deactivate and RushThroughRamp flatten the
 * waypoints, and ResetAdapter re-enables the collider and repositions waypoints for reuse.
 * DisconnectFromSegment reroutes the segment's waypoints around the ramp.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Waypoint directions a ramp links with; the values are WPDirection's moveConn indices.
/// </summary>
public enum MoveDirection
{
    MOVE_FORWARD = WPDirection.FORWARD,
    MOVE_BACKWARD = WPDirection.BACKWARD
}

public abstract class RampLocator<T> : BaseRampLocator
{
    public RampObstacleSpawnLocator ladderLocator;
    public RampObstacleAdapter obstacle;
    public List<T> rampTypes;
    /// <summary>
    /// Per-ramp dimensions: y is the height of every waypoint after the first, z the length of one
    /// ramp along the track, and x the width the collider is cut from.
    /// </summary>
    public Vector3 singleRampSize = new Vector3( 0.35f, 0.6f, 1.1f );
    public List<ObstacleType> ladderTypes = new List<ObstacleType>();
    /// <summary>
    /// The ladder sits this far behind the locator, and with a ladder the entry waypoint sits twice
    /// as far back.
    /// </summary>
    public float ladderZOffset = 0.25f;
    public bool hasLadder = true;
    /// <summary>
    /// Filled by GenerateRamps; its count sets the collider length and the last waypoint's
    /// distance.
    /// </summary>
    public List<RampObstacleSpawnLocator> activeRampList = new List<RampObstacleSpawnLocator>();

    [Range(0, 1)]
    public float colliderHeightScale = 1.0f;

    /// <summary>
    /// Must be overriden. Must return the possible object types of the ramp at index i.
    /// That is, if there are 5 ramps added then we have 5 possible ramp types.
    /// </summary>
    protected abstract List<ObstacleType> GetObstacleTypes(T rampType);

    /// <summary>
    /// With a ladder and the default sizes, the entry waypoint is at z -0.5 and local height 0, and
    /// the next is at height 0.6 over the locator. Without a ladder, the entry is at z -0.1 and
    /// marked COMMON, and the second is at z 0.05.
    /// </summary>
    protected override void PositionWaypoints()
    {
        for (int i = 0; i < fullWaypointList.Count; i++)
        {
            if (i == 0)
            {
                if (hasLadder)
                {
                    fullWaypointList[i].transform.localPosition = new Vector3(0, 0, -(ladderZOffset * 2.0f));
                    fullWaypointList[i].transitionType = TransitionType.RAMP;
                }
                else
                {
                    fullWaypointList[i].transform.localPosition = new Vector3(0, 0, -0.1f);
                    fullWaypointList[i].transitionType = TransitionType.COMMON;
                }
                
            }
            else if (i == 1)
            {
                if (hasLadder)
                {
                    fullWaypointList[i].transform.localPosition = new Vector3(0, singleRampSize[1], 0);
                }
                else
                {
                    fullWaypointList[i].transform.localPosition = new Vector3(0, singleRampSize[1], 0.05f);
                }
                
                fullWaypointList[i].transitionType = TransitionType.RAMP;
            }
            else if (i == fullWaypointList.Count - 1)
            {
                // The exit sits just past the far end: three ramps of 1.1 give z 3.35.
                fullWaypointList[i].transform.localPosition = new Vector3(0, singleRampSize[1], (activeRampList.Count * singleRampSize[2]) + 0.05f);
                fullWaypointList[i].transitionType = TransitionType.RAMP;
            }
            else
            {
                // Middle waypoints sit over ramp centres: index 2 at z 0.55, index 3 at 1.65.
                fullWaypointList[i].transform.localPosition = new Vector3(0, singleRampSize[1], (i - 1.5f) * singleRampSize[2]);
                fullWaypointList[i].transitionType = TransitionType.RAMP;
            }
        }
    }

    /// <summary>
    /// The flattening done here is undone by ResetAdapter's call to PositionWaypoints when the
    /// locator is reused.
    /// </summary>
    public override void Deactivate()
    {
        if (hasLadder)
        {
            ladderLocator.Deactivate();
        }

        foreach (RampObstacleSpawnLocator ramp in activeRampList)
        {
            ramp.Deactivate();
        }

        FlattenWaypoints();
    }

    public override void ResetAdapter()
    {
        if (hasLadder)
        {
            ladderLocator.ResetAdapter();
        }

        foreach (RampObstacleSpawnLocator ramp in activeRampList)
        {
            ramp.ResetAdapter();
        }
        // Re-enables the trigger that RushThroughRamp switches off.
        if (collider != null)
        {
            collider.enabled = true;
        }
        
        PositionWaypoints();
    }

    /// <summary>
    /// Instantiates a ladder from the ladder types list randomly. Picks a random object type to spawn on ladder too.
    /// </summary>
    protected void PickRandomLadder()
    {
        // An empty ladderTypes list turns hasLadder off, so later UpdateRamp calls skip the ladder
        // until it is set again.
        if(ladderTypes.Count == 0)
        {
            hasLadder = false;
        } else
        {
            GameObject go = Instantiate(Resources.Load(RampObstacleSpawnLocator.rampObstacleSpawnLocatorPath)) as GameObject;
            ladderLocator = go.GetComponent<RampObstacleSpawnLocator>();
            if (ladderLocator == null)
            {
                Debug.LogError("StandRampLocator FAILED to instantiate Ramp Locator! Check if prefab has a valid script component.");
            }
            else
            {
                ladderLocator.rampLocator = this;
                ladderLocator.trackSegment = trackSegment;
                ladderLocator.name = "RampLocator";

                // Replaces whatever types the prefab carried with the non-null ladder types.
                if (ladderLocator.randomObjectTypes.Count != 0)
                {
                    ladderLocator.randomObjectTypes.Clear();
                }

                ladderTypes.RemoveAll(x => x == null);
                ladderLocator.randomObjectTypes.AddRange(ladderTypes);

               
                // The ladder is placed ladderZOffset behind the locator in world space: a locator
                // at z 10 puts the ladder at 9.75.
                Vector3 locPos = transform.position;
                locPos[2] -= ladderZOffset;

                ladderLocator.transform.position = locPos;


                ladderLocator.transform.SetParent(transform);

                // ResetAdapter runs only after the ramp link, segment and parent are set.
                ladderLocator.ResetAdapter();
            }
        }
    }

    public virtual void UpdateRamp()
    {
        // Clearing first keeps a rebuild from stacking a second set of locators, waypoints and
        // list entries on the old ones.
        ClearChildren();

        WayPointGrid.SnapToLane(transform, lane, true);

        // With no ramp types, only the clear and the lane snap happen; no ladder, collider, grid
        // or obstacle is built.
        if (rampTypes.Count != 0)
        {
            if (hasLadder)
            {
                PickRandomLadder();
            }

            // Colliders and waypoint positions read activeRampList's count, so GenerateRamps must
            // run before them.
            GenerateRamps();
            GenerateColliders();
            AttachGrid();
            GenerateRampObstacle();
        }
    }

    /// <summary>
    /// Generates N number of ramps for this locator using the given rampTypes.
    /// </summary>
    protected virtual void GenerateRamps()
    {
        List<ObstacleType> rampTypeList = new List<ObstacleType>();
        Vector3 locPos = transform.position;
        // Each ramp locator is centred on its own length: with length 1.1 they sit at z +0.55,
        // +1.65 and +2.75 from the locator.
        locPos[2] += singleRampSize[2] * 0.5f;

        for (int i = 0; i < rampTypes.Count; i++ )
        {
            // GetObstacleTypes decides which objects this entry may spawn; nulls are stripped
            // before the types are copied in.
            rampTypeList = GetObstacleTypes(rampTypes[i]);
            GameObject go = Instantiate(Resources.Load(RampObstacleSpawnLocator.rampObstacleSpawnLocatorPath)) as GameObject;
            go.name = "RampLocator" + i;
            
            RampObstacleSpawnLocator rampLoc = go.GetComponent<RampObstacleSpawnLocator>();

            if (rampLoc == null)
            {
                Debug.LogError("RampLocator FAILED to instantiate a Locator! Check if prefab has a valid script component.");
            }
            else
            {
                if (rampLoc.randomObjectTypes.Count != 0)
                {
                    rampLoc.randomObjectTypes.Clear();
                }

                rampTypeList.RemoveAll(x => x == null);
                rampLoc.randomObjectTypes.AddRange(rampTypeList);
                rampLoc.transform.position = locPos;
                rampLoc.transform.SetParent(transform);
            }

            // Left-lane ramps are turned 180 degrees about Y.
            if (lane == TrackLane.LANE_LEFT)
            {
                rampLoc.transform.localEulerAngles = new Vector3(0, 180, 0);
            }

            locPos[2] += singleRampSize[2];
            rampLoc.transform.SetParent(transform);
            activeRampList.Add(rampLoc);
            rampLoc.rampLocator = this;
            rampLoc.trackSegment = trackSegment;
            // As with the ladder, ResetAdapter follows the ramp link and segment assignment.
            rampLoc.ResetAdapter();
        }
    }

    protected override int GetTotalWaypointCount()
    {
        return 3;
    }

    /// <summary>
    /// Expects the fullWaypointList to be an arranged list of waypoints in the proper order.
    /// Connects all the waypoints in a sequential fashion on the fullWaypointList.
    /// </summary>
    protected override void ConnectWaypoints()
    {
        // Each waypoint gets a FORWARD link to the next, so n waypoints form a chain of n-1 links;
        // transition types are set to agree with PositionWaypoints.
        for (int i = 0; i < fullWaypointList.Count; i++)
        {
            if (i < fullWaypointList.Count - 1)
            {
                WayPointGrid.ConnectWaypointPair(fullWaypointList[i], fullWaypointList[i + 1], WPDirection.FORWARD);
            }
            if (!hasLadder && i == 0)
            {
                fullWaypointList[i].transitionType = TransitionType.COMMON;
            } else
            {
                fullWaypointList[i].transitionType = TransitionType.RAMP;
            }
            
        }
    }

    /// <summary>
    /// Expects the destination of the two waypoints to be the start of the selectedLaneList.
    /// Adds the waypoints in the fullWaypointList to the end of the selectedLaneList such that a continous connection is made.
    /// </summary>
    /// <param name="selectedLaneList">selectedLaneList is the list of waypoints on the segment that will abe attached to the fullWaypointList.</param>
    protected override void AddLocatorsToSegment(List<WayPoint> selectedLaneList)
    {
        // Ramp and ladder locators are handed to the segment as poolable items; ClearChildren
        // takes them back when merged.
        foreach (RampObstacleSpawnLocator rampLoc in activeRampList)
        {
            if (rampLoc != null)
            {
                trackSegment.AddPoolableItem(rampLoc);
            }
        }

        if (hasLadder && ladderLocator != null)
        {
            trackSegment.AddPoolableItem(ladderLocator);
        }

        selectedLaneList.RemoveAll(wp => wp == null);
    }

    /// <summary>
    /// Clears the locator of all its children, returns ramps to transform parent from segment parents.
    /// </summary>
    public override void ClearChildren()
    {
        // When merged, the locators belong to the segment, so they are removed from it and
        // reparented here for the destroy loop below to reach them.
        if (isMerged)
        {
            foreach (RampObstacleSpawnLocator rampLoc in activeRampList)
            {
                if (rampLoc != null)
                {
                    trackSegment.RemovePoolableItem(rampLoc);
                    rampLoc.transform.SetParent(transform);
                }
            }

            if (hasLadder && ladderLocator != null)
            {
                trackSegment.RemovePoolableItem(ladderLocator);
                ladderLocator.transform.SetParent(transform);
            }
        }

        if (transform.childCount != 0)
        {
            // Walks children from the end, because each DestroyImmediate removes a child and
            // shifts the later indices.
            for (int c = transform.childCount - 1; c >= 0; c--)
            {
                DestroyImmediate(transform.GetChild(c).gameObject);
            }
        }

        activeRampList.Clear();
        fullWaypointList.Clear();

        isMerged = false;
    }

    /// <summary>
    /// Merges this ramp's grid with the segment grid of trackSegment.
    /// </summary>
    public override void MergeWithSegment()
    {
        MergeGrids();
    }

    /*
     * Generates the grid.
     * Connects all the waypoints in a sequence.
     * Positions all the waypoints in the appropriate places.
     */
    public void AttachGrid()
    {
        // The grid comes first, so ConnectWaypoints and PositionWaypoints have waypoints in
        // fullWaypointList to work on.
        GenerateGrid();
        ConnectWaypoints();
        PositionWaypoints();
    }

    public override void DisconnectFromSegment()
    {
        // Bypasses the ramp: the waypoint behind the entry is linked forward straight to the
        // waypoint after the exit, and back the other way, while the ramp's own links stay as they
        // are.
        WayPoint firstWaypoint = fullWaypointList[0].moveConn[(int)MoveDirection.MOVE_BACKWARD];
        WayPoint lastWaypoint = fullWaypointList[fullWaypointList.Count - 1].moveConn[(int)MoveDirection.MOVE_FORWARD];

        firstWaypoint.moveConn[(int)MoveDirection.MOVE_FORWARD] = lastWaypoint;
        lastWaypoint.moveConn[(int)MoveDirection.MOVE_BACKWARD] = firstWaypoint;
    }

    /// <summary>
    /// Generates a collider if reference is null.
    /// Size of the collider calculcated by ramp sizes.
    /// </summary>
    public void GenerateColliders()
    {
        // Components are added and then read back through collider and rigidbody; the body is
        // kinematic with gravity off, so physics does not move it.
        if (collider == null)
        {
            gameObject.AddComponent<BoxCollider>();
            collider.isTrigger = true;
        }

        if (rigidbody == null)
        {
            gameObject.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
        }

        // With three ramps and a scale of 1, the box is 0.25 wide, 0.6 high and 3.35 long.
        Vector3 colliderSize = singleRampSize;
        colliderSize[0] -= 0.1f;
        colliderSize[1] *= colliderHeightScale;
        colliderSize[2] = (colliderSize[2] * activeRampList.Count) + 0.05f;

        Vector3 colliderPos = transform.position;
        colliderPos[2] = ((activeRampList.Count * singleRampSize[2]) * 0.5f) + 0.1f;

        BoxCollider bc = collider as BoxCollider;
        bc.size = colliderSize;

        // Centring at half height and half length puts the box's back face at the locator and its
        // bottom at local height 0.
        bc.center = new Vector3(0, colliderSize[1] * 0.5f, colliderSize[2] * 0.5f);
    }

    /// <summary>
    /// Flattens the waypoints and lets the ladder's and ramps' spawned objects react, then switches
    /// off the trigger and the whole object.
    /// </summary>
    public override void RushThroughRamp()
    {
        FlattenWaypoints();

        if (hasLadder && ladderLocator.spawnedObject != null)
        {
            ladderLocator.spawnedObject.RushThroughObject();
        }

        foreach (RampObstacleSpawnLocator rampLoc in activeRampList)
        {
            if (rampLoc.spawnedObject != null)
            {
                rampLoc.spawnedObject.RushThroughObject();
            }
        }

        if (collider != null)
        {
            collider.enabled = false;
        }

        gameObject.SetActive(false);
    }

    public void GenerateRampObstacle()
    {
        // Reuses an adapter already on the object, so repeated builds don't stack components.
        obstacle = transform.GetComponent<RampObstacleAdapter>();

        if (obstacle == null)
        {
            obstacle = gameObject.AddComponent<RampObstacleAdapter>();
        }

        obstacle.rampLocator = this;
        // Ramps count as hard collisions, with hard death animations on the ground and in the air.
        obstacle.collisionProperties = CollisionProperties.HARD;
        obstacle.persistentCollider = true;
        obstacle.groundDeathAnimationType = DeathAnimationType.DEATH_HARD;
        obstacle.airDeathAnimationType = DeathAnimationType.DEATH_HARD;
    }

    public override bool HasLadder()
    {
        return hasLadder;
    }
}
