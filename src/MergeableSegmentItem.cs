/*
 * Base for track segment items that carry their own waypoints and splice them into one lane of a
 * track segment's waypoint grid. GenerateGrid builds the item's waypoints under a "WaypointGrid"
 * child, and subclasses supply the point count, positions, internal links and locators. MergeGrids
 * finds the lane points just behind and just ahead of the item by z, links the item's ends to them
 * and removes the lane points between them. It then inserts the item's points via AddToSegmentGrid
 * and cross-links them with the neighbouring lanes through ConnectLanes and DoConnect.
 * ClearChildren removes the item's own grid and marks the item as not merged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public abstract class MergeableSegmentItem : PoolableSegmentItem
{
	#region Public Declarations
	
	/// <summary>
	/// The item's own waypoints in creation order. MergeGrids treats index 0 as the entry end and
	/// the last entry as the exit end, so the list must be non-empty before a merge.
	/// </summary>
	public List<WayPoint> fullWaypointList;
	/// <summary>
	/// Set true by AddToSegmentGrid and cleared by a failed merge or by ClearChildren.
	/// </summary>
	public bool isMerged = false;
	
	#endregion
	#region Abstract
	
	public abstract void MergeWithSegment();
	protected abstract void ConnectWaypoints();
	public abstract void DisconnectFromSegment();
	protected abstract void PositionWaypoints();
	protected abstract int GetTotalWaypointCount();
	
	protected abstract void AddLocatorsToSegment(List<WayPoint> selectedLaneList);
	
	#endregion
	
	#region Virtual methods
	
	public virtual List<WayPoint> GetWaypoints()
	{
		return fullWaypointList;
	}
	
	public virtual bool IsMerged()
	{
		return isMerged;
	}
	
	/// <summary>
	/// Drops each waypoint to world height 0 (component 1 is y) and resets its transition type to
	/// COMMON.
	/// </summary>
	public virtual void FlattenWaypoints()
	{
		foreach(WayPoint point in fullWaypointList)
		{
			Vector3 newPos = point.transform.position;
			newPos[1] = 0;
			point.transform.position = newPos;
			point.transitionType = TransitionType.COMMON;
		}
	}
	
	/// <summary>
	/// Every point is created at the item's origin and inherits this item's lane and track segment.
	/// Points are appended without clearing the list, so calling it twice without ClearChildren
	/// doubles the list.
	/// </summary>
	protected void GenerateGrid()
	{
		GameObject grid = new GameObject();
		grid.transform.position = this.transform.position;
		grid.transform.SetParent(this.transform);
		// ClearChildren finds this container by this exact name.
		grid.name = "WaypointGrid";
		
		int totalPoints = GetTotalWaypointCount();
		
		// The prefab must carry a WayPoint component, otherwise po is null on the next lines.
		GameObject waypointPrefab = Resources.Load<GameObject>("Engine/WayPoint");
		for (int i = 0; i < totalPoints; i++)
		{
			GameObject point = Instantiate(waypointPrefab) as GameObject;
			point.transform.position = transform.position;
			point.transform.SetParent(grid.transform);
			
			WayPoint po = point.GetComponent<WayPoint>();
			po.lane = lane;
			po.trackSegment = trackSegment;
			fullWaypointList.Add(po);
		}
	}
	
	/// <summary>
	/// DestroyImmediate removes the grid right away, in the editor as well as at runtime. This only
	/// clears the item's side; waypoints already spliced into the segment's lane lists stay there.
	/// </summary>
	public virtual void ClearChildren()
	{
		Transform grid = this.transform.FindChild("WaypointGrid");
		if(grid != null)
		{
			DestroyImmediate(grid.gameObject);
		}
		fullWaypointList.Clear();
	
		isMerged = false;
	
	}
	#endregion
	
	#region Merge Logic
	
	/// <summary>
	/// Depends on MergeGrids having already set the BACKWARD link of the first item waypoint to the
	/// lane's entry point.
	/// </summary>
	protected virtual void AddToSegmentGrid()
	{
	
		// If the entry point is missing from the lane, IndexOf gives -1 and the item's points are
		// inserted at the front of the lane.
		WayPoint entryPointOnSegment = fullWaypointList[0].moveConn[WPDirection.BACKWARD];
		
		
		int index = 0;
		
		switch(this.lane)
		{
		case TrackLane.LANE_LEFT:
			index = trackSegment.waypointGrid.leftLane.IndexOf(entryPointOnSegment);
			Debug.LogWarning("Index is: " + index);
			// Inserts right after the entry point. Example: lane [A,B,C,D,E] with entry B and exit
			// E has already lost C and D in MergeGrids, so inserting [p,q] at index 2 gives
			// [A,B,p,q,E].
			trackSegment.waypointGrid.leftLane.InsertRange(index + 1, fullWaypointList);
			break;
		case TrackLane.LANE_MIDDLE:
			index = trackSegment.waypointGrid.middleLane.IndexOf(entryPointOnSegment);
			trackSegment.waypointGrid.middleLane.InsertRange(index + 1, fullWaypointList);
			break;
		case TrackLane.LANE_RIGHT:
			index = trackSegment.waypointGrid.rightLane.IndexOf(entryPointOnSegment);
			trackSegment.waypointGrid.rightLane.InsertRange(index + 1,fullWaypointList);
			break;
		default:
			break;
		}
		isMerged = true;
		// The segment's full list is rebuilt in left, middle, right lane order.
		trackSegment.waypointGrid.fullWaypointList.Clear();
		trackSegment.waypointGrid.fullWaypointList.AddRange(trackSegment.waypointGrid.leftLane);
		trackSegment.waypointGrid.fullWaypointList.AddRange(trackSegment.waypointGrid.middleLane);
		trackSegment.waypointGrid.fullWaypointList.AddRange(trackSegment.waypointGrid.rightLane);
	}
	
	protected virtual void MergeGrids()
	{
		if(trackSegment == null || trackSegment.waypointGrid == null)
		{
			Debug.LogWarning("NULL on tracksegment or waypoint grid. Not Merging.");
			return;
		}

		List<WayPoint> selectedLane = null;
		switch(this.lane)
		{
			case TrackLane.LANE_LEFT:
				selectedLane = trackSegment.waypointGrid.leftLane;
				break;
			case TrackLane.LANE_MIDDLE:
				selectedLane = trackSegment.waypointGrid.middleLane;
				break;
			case TrackLane.LANE_RIGHT:
				selectedLane = trackSegment.waypointGrid.rightLane;
				break;
			default:
				break;
		}

		WayPoint entryPointOnSegment = null;
		int segmentEntryPointIndex = 0;
		
		WayPoint exitPointOnSegment = null;
		int segmentExitPointIndex = 0;
		
		// Searches from the end for the last lane point whose z is strictly below the item's first
		// point; a point at equal z does not count.
		for(int i = selectedLane.Count-1 ; i >= 0 ; i--)
		{
			if(selectedLane[i].transform.position[2] < fullWaypointList[0].transform.position[2])
			{
				entryPointOnSegment = selectedLane[i];
				segmentEntryPointIndex = i;
				Debug.Log("Merging start at index " + i);
				break;
			}
		}

		// Searches from the start for the first lane point whose z is strictly above the item's
		// last point.
		for(int i = 0 ; i < selectedLane.Count ; i++)
		{
			if(selectedLane[i].transform.position[2] > fullWaypointList[fullWaypointList.Count-1].transform.position[2])
			{
				exitPointOnSegment = selectedLane[i];
				segmentExitPointIndex = i;
				Debug.Log("Merging ends at index " + i);
				break;
			}
		}
		
		// Nothing has been linked or removed yet, so a failed lookup leaves the segment grid as it
		// was.
		if(entryPointOnSegment == null || exitPointOnSegment == null)
		{
			Debug.LogWarning("Not connected to segment grid!");
			isMerged = false;
			return;
		}

	

		fullWaypointList[0].moveConn[WPDirection.BACKWARD] = entryPointOnSegment;
		entryPointOnSegment.moveConn[WPDirection.FORWARD] = fullWaypointList[0];
		
		fullWaypointList[fullWaypointList.Count - 1].moveConn[WPDirection.FORWARD] = exitPointOnSegment;
		exitPointOnSegment.moveConn[WPDirection.BACKWARD] = fullWaypointList[fullWaypointList.Count-1];
		
		// Example: entry at 1 and exit at 4 give a difference of 3. The objects at indices 2 and 3
		// are destroyed, then RemoveRange(2, 2) drops their entries. A difference of 1 means the
		// points are adjacent and nothing is removed.
		int indexDifference = segmentExitPointIndex - segmentEntryPointIndex;
	
		if(indexDifference > 1)
		{
			for(int i = 1 ; i < indexDifference; i++)
			{
				// The objects are destroyed first while their indices are still valid; the list
				// entries are removed afterwards in one call.
				DestroyImmediate(selectedLane[segmentEntryPointIndex+i].gameObject);
			}
			selectedLane.RemoveRange(segmentEntryPointIndex + 1, indexDifference - 1);
		}
		else
		{
			Debug.LogWarning("No waypoints in-between mergeing indices");
		}

		AddToSegmentGrid();
		
		List<WayPoint> leftList= new List<WayPoint>();
		List<WayPoint> rightList = new List<WayPoint>();
		// The entry point lies before both the removed range and the inserted points, so its index
		// is unchanged. The range from it to index plus count plus 1 covers the entry, every item
		// point and the exit; for [A,B,p,q,E] that is B,p,q,E.
		int lastLaneIndex = selectedLane.IndexOf(entryPointOnSegment);
		int neighbourStartIndex = -1;
		int neighbourEndIndex = -1;

		switch(this.lane)
		{
			case TrackLane.LANE_LEFT:
				leftList.Clear();
				rightList.Clear();
				
				AddListToList(selectedLane,lastLaneIndex,lastLaneIndex+fullWaypointList.Count + 1,leftList);
				
				// Tries the RIGHT link first and falls back to BACKWARD_RIGHT if that link is not in this lane.
				neighbourStartIndex = trackSegment.waypointGrid.middleLane.IndexOf(entryPointOnSegment.moveConn[WPDirection.RIGHT]);
				if(neighbourStartIndex == -1)
				{
					neighbourStartIndex = trackSegment.waypointGrid.middleLane.IndexOf(entryPointOnSegment.moveConn[WPDirection.BACKWARD_RIGHT]);
				}
				
				// The exit end works the same way but falls back to the FORWARD_RIGHT link.
				neighbourEndIndex = trackSegment.waypointGrid.middleLane.IndexOf(exitPointOnSegment.moveConn[WPDirection.RIGHT]);
				if(neighbourEndIndex == -1)
				{
					neighbourEndIndex = trackSegment.waypointGrid.middleLane.IndexOf(exitPointOnSegment.moveConn[WPDirection.FORWARD_RIGHT]);
				}
				
				// The end bound is exclusive, so +1 keeps both matched neighbour points in the
				// slice.
				AddListToList(trackSegment.waypointGrid.middleLane,neighbourStartIndex,neighbourEndIndex + 1,rightList);

				ConnectLanes(leftList,rightList);
				break;
			// The middle lane is cross-linked twice: first as the left side against the right
			// lane, then as the right side against the left lane.
			case TrackLane.LANE_MIDDLE:
				leftList.Clear();
				rightList.Clear();
				
				AddListToList(selectedLane,lastLaneIndex,lastLaneIndex+fullWaypointList.Count + 1,leftList);
				
				neighbourStartIndex = trackSegment.waypointGrid.rightLane.IndexOf(entryPointOnSegment.moveConn[WPDirection.RIGHT]);
				if(neighbourStartIndex == -1)
				{
					neighbourStartIndex = trackSegment.waypointGrid.rightLane.IndexOf(entryPointOnSegment.moveConn[WPDirection.BACKWARD_RIGHT]);
				}
				
				neighbourEndIndex = trackSegment.waypointGrid.rightLane.IndexOf(exitPointOnSegment.moveConn[WPDirection.RIGHT]);
				if(neighbourEndIndex == -1)
				{
					neighbourEndIndex = trackSegment.waypointGrid.rightLane.IndexOf(exitPointOnSegment.moveConn[WPDirection.FORWARD_RIGHT]);
				}
				
				AddListToList(trackSegment.waypointGrid.rightLane,neighbourStartIndex,neighbourEndIndex + 1,rightList);
				
				ConnectLanes(leftList,rightList);

				// The lists and indices are reset so the second pairing starts empty.
				leftList.Clear();
				rightList.Clear();
				
				neighbourStartIndex = -1;
				neighbourEndIndex = -1;

				AddListToList(selectedLane,lastLaneIndex,lastLaneIndex+fullWaypointList.Count + 1,rightList);
				
				neighbourStartIndex = trackSegment.waypointGrid.leftLane.IndexOf(entryPointOnSegment.moveConn[WPDirection.LEFT]);
				if(neighbourStartIndex == -1)
				{
					neighbourStartIndex = trackSegment.waypointGrid.leftLane.IndexOf(entryPointOnSegment.moveConn[WPDirection.BACKWARD_LEFT]);
				}
				neighbourEndIndex = trackSegment.waypointGrid.leftLane.IndexOf(exitPointOnSegment.moveConn[WPDirection.LEFT]);
				if(neighbourEndIndex == -1)
				{
					neighbourEndIndex = trackSegment.waypointGrid.leftLane.IndexOf(exitPointOnSegment.moveConn[WPDirection.FORWARD_LEFT]);
				}
				
				AddListToList(trackSegment.waypointGrid.leftLane,neighbourStartIndex,neighbourEndIndex + 1,leftList);
				
				ConnectLanes(leftList,rightList);
				break;
			case TrackLane.LANE_RIGHT:
				leftList.Clear();
				rightList.Clear();
				
				AddListToList(selectedLane,lastLaneIndex,lastLaneIndex+fullWaypointList.Count + 1,rightList);
				
				neighbourStartIndex = trackSegment.waypointGrid.middleLane.IndexOf(entryPointOnSegment.moveConn[WPDirection.LEFT]);
				if(neighbourStartIndex == -1)
				{
					neighbourStartIndex = trackSegment.waypointGrid.middleLane.IndexOf(entryPointOnSegment.moveConn[WPDirection.BACKWARD_LEFT]);
				}
				neighbourEndIndex = trackSegment.waypointGrid.middleLane.IndexOf(exitPointOnSegment.moveConn[WPDirection.LEFT]);
				if(neighbourEndIndex == -1)
				{
					neighbourEndIndex = trackSegment.waypointGrid.middleLane.IndexOf(exitPointOnSegment.moveConn[WPDirection.FORWARD_LEFT]);
				}
				
				AddListToList(trackSegment.waypointGrid.middleLane,neighbourStartIndex,neighbourEndIndex + 1,leftList);
				
				ConnectLanes(leftList,rightList);
				break;
			default:
				break;
		}


		// Subclasses receive the lane list in its merged state.
		AddLocatorsToSegment(selectedLane);
	}
	
	/// <summary>
	/// Copies source items from sourceStartIndex up to but not including sourceEndIndex; copies
	/// nothing when the end is not greater than the start.
	/// </summary>
	void AddListToList(IList source, int sourceStartIndex, int sourceEndIndex, IList target)
	{
		for(int i = sourceStartIndex ; i < sourceEndIndex ; i++)
		{
			target.Add(source[i]);
		}
	}
	
	/// <summary>
	/// The longer list drives the first pass. Running DoConnect both ways links every point on
	/// either side. isLeftSource tells DoConnect which side its source list is on.
	/// </summary>
	public void ConnectLanes(List<WayPoint> left, List<WayPoint> right)
	{
		List<WayPoint> sourceList = left;
		List<WayPoint> targetList = right;
		bool isLeftSource = true;
		
		if(left.Count < right.Count)
		{
			sourceList = right;
			targetList = left;
			isLeftSource = false;
		}
		
		DoConnect(sourceList,targetList,isLeftSource);
		DoConnect(targetList,sourceList,!isLeftSource);
	}
	
	/// <summary>
	/// For each source point it links the target with the highest index whose z is below the point,
	/// which is the nearest point behind when the target is ordered by increasing z. It also links
	/// the first target whose z is above the point. A target at the same z is never linked.
	/// </summary>
	static void DoConnect(List<WayPoint> source, List<WayPoint> target, bool isSourceLeft)
	{
		for(int l = 0 ; l < source.Count ; l++)
		{
			for(int k = target.Count-1 ; k >= 0 ; k--)
			{
				Debug.Log(k);
				if (target[k].transform.position[2] < source[l].transform.position[2])
				{
					// A left-side source has its target on its right, so it uses the RIGHT
					// diagonals; a right-side source uses the LEFT diagonals.
					int orientation = isSourceLeft ? WPDirection.BACKWARD_RIGHT : WPDirection.BACKWARD_LEFT;
					
					WayPointGrid.ConnectWaypointPair(source[l],target[k],orientation);
					break;
				}
			}
			
			for (int k = 0; k < target.Count; k++)
			{
				if (target[k].transform.position[2] > source[l].transform.position[2])
				{
					int orientation = isSourceLeft ? WPDirection.FORWARD_RIGHT : WPDirection.FORWARD_LEFT;
					
					WayPointGrid.ConnectWaypointPair(source[l],target[k],orientation);
					break;
				}
			}
		}
	}

	#endregion
}
