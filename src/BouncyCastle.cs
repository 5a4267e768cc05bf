/*
 * A lane-snapped track item made of a castle mesh and a pump, each spawned from Resources and
 * parented to this object. UpdateBouncyCastle builds it in order: clear children, snap to the
 * lane, spawn the hidden castle and the pump, find the parent TrackSegment, then build, chain and
 * place four ramp waypoints. The pump keeps a back-reference and, when picked up, shows the mesh
 * and calls Inflate. Deflate flattens the waypoints and hides the mesh again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BouncyCastle : MergeableSegmentItem
{
	public BouncyCastlePump pump;
	public Animator animator;
	public List<Vector3> waypointLocalPositions;
	public Transform castleMesh;


	public override void Deactivate ()
	{
		Deflate ();
	}

	public void Inflate ()
	{
		PositionWaypoints ();
		animator.SetTrigger ("Activate");
	}

	public void Deflate ()
	{
		FlattenWaypoints ();
		animator.SetTrigger ("Reset");
		// Only Deflate hides the mesh; Inflate never shows it, because the pump activates the mesh
		// before calling Inflate.
		castleMesh.gameObject.SetActive (false);

	}

	public override void ResetAdapter ()
	{
		Deflate ();
		pump.ResetAdapter ();
	}

	public void UpdateBouncyCastle ()
	{
		ClearChildren ();
		// The snap must come first, because the castle and pump copy transform.position when they
		// spawn.
		WayPointGrid.SnapToLane (transform, lane, true);
		GenerateCastle ();
		GeneratePump ();

		trackSegment = transform.GetComponentInParent<TrackSegment> ();
		GenerateGrid ();

		ConnectWaypoints ();
		PositionWaypoints ();
	}

    private void GenerateCastle()
    {
        var castle = Instantiate(Resources.Load<GameObject>("Engine/CastleMesh")) as GameObject;
        castleMesh = castle.transform;
        castleMesh.position = transform.position;
        castleMesh.SetParent(transform);
        animator = castleMesh.GetComponent<Animator>();
        castleMesh.gameObject.SetActive(false);

    }

    private void GeneratePump()
    {
        var pumpObject = Instantiate(Resources.Load<GameObject>("Pickups/CastlePump")) as GameObject;
        pump = pumpObject.GetComponent<BouncyCastlePump>();
        // This places the pump 2 world units toward -z from the castle.
        pump.transform.position = transform.position + new Vector3(0, 0, -2f);
        pump.transform.SetParent(transform);
        pump.castle = this;
    }

	protected override int GetTotalWaypointCount ()
	{
		return 4;
	}

	protected override void AddLocatorsToSegment (List<WayPoint> selectedLaneList)
	{
		return;
	}

	public override void ClearChildren ()
	{
		base.ClearChildren ();

		// The loop walks backwards because DestroyImmediate removes each child at once, which
		// shifts the indices that follow it.
		for (int i = transform.childCount - 1; i >= 0; --i) {
			DestroyImmediate (transform.GetChild (i).gameObject);
		}
	}

	protected override void ConnectWaypoints ()
	{
		// Each waypoint links forward to the next one, so four waypoints give three links; every
		// waypoint still gets the RAMP transition.
		for (int i = 0; i < fullWaypointList.Count; i++) {

			if (i < fullWaypointList.Count - 1) {
				WayPointGrid.ForwardConnectWaypoints (fullWaypointList [i], fullWaypointList [i + 1]);
			}

			fullWaypointList [i].transitionType = TransitionType.RAMP;
		}
	}


	public override void MergeWithSegment ()
	{
		MergeGrids ();
		AddToSegmentGrid ();
	}

	public override void DisconnectFromSegment ()
	{
	}

	protected override void PositionWaypoints ()
	{
		for (int i = 0; i < fullWaypointList.Count; ++i) {
            // The x coordinate is replaced by the lane's x, while y and z keep their stored
            // values; the result is written back to the list. waypointLocalPositions must hold at
            // least fullWaypointList.Count entries.
            Vector3 p = waypointLocalPositions[i];
            p.x = WayPointGrid.GetLaneX(lane);
            waypointLocalPositions[i] = p;

			fullWaypointList [i].transform.localPosition = waypointLocalPositions [i];
			fullWaypointList [i].transitionType = TransitionType.RAMP;
		}
	}
}
