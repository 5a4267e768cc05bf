/*
 * Builds a line of soft currency pickups at fly height ahead of the player. Start fixes the point
 * count from how many lane-switch steps fit in the fly duration. Initialize holds the first points
 * on the player's lane, then random-walks the lanes. It turns each lane into an x offset, adding a
 * midpoint at every lane change, and spawns one pickup per offset, spaced modulusLength apart in
 * z. flyEndPoint records the last pickup's z.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoftCurrencySkyLine : SoftCurrencyLine 
{
	public const string ResourcePath = "Engine/SoftCurrencySkyLine";
	
	public float modulusDuration;
	public float modulusLength;
	public int currencyPerModulus;
	public List<TrackLane> skyLanePoints;
	public float startOffsetDuration;
	public float spawnDistanceFromPlayer;
	public float takeOffTime;
	public float flyEndPoint;
		
	void Start()
	{
		// Time the player needs to cross one lane, which is also the time between line points.
		modulusDuration = WayPointGrid.laneWidth / GameManager.playerConfig.laneSwitchSpeed;
		// Point count covers the flight, e.g. duration 10 at a lane switch speed of 1 gives 22.
		increments = (int)(GameManager.gameConfig.levelConfig.flyPowerupDuration / modulusDuration);
		takeOffTime = GameManager.playerConfig.flyHeight / GameManager.playerConfig.takeOffSpeed;
	}
	
	public override void Initialize()
	{
		skyLanePoints.Clear();
		// Distance covered in that time. For example, speed 20 for .25 s gives 5 units between
		// pickups.
		modulusLength = GameRuntimeData.GetFinalLevelSpeed(true) * modulusDuration;
		
		if (GameManager.gameConfig.levelConfig.softCurrencyPerUnit != 0)
		{
			currencyPerModulus = (int)(modulusLength * GameManager.gameConfig.levelConfig.softCurrencyPerUnit);
		}
		else
		{
			currencyPerModulus = (int)modulusLength;
		}
		
		//Generating chaser line according to speed of player
		
		for(int i=0; i < increments; i++)
		{
			if(i == 0)
			{
				skyLanePoints.Add(PlayerController.instance.currentLane);
			}else if(i < GameManager.gameConfig.levelConfig.flyPowerupInitialLineLength)
			{
				skyLanePoints.Add(skyLanePoints[0]);	//	Connecting first points to where player is
			}
			else{
				skyLanePoints.Add(GetRandomLanePoint(i));
			}
		}// End of Generating chaser line
		
		//Calculating spawn distance for first chaser
		spawnDistanceFromPlayer = GameRuntimeData.GetFinalLevelSpeed(true) * (takeOffTime + startOffsetDuration);
		Vector3 newPos = PlayerController.instance.transform.position;
		newPos[2] += spawnDistanceFromPlayer;
		newPos[1] = GameManager.playerConfig.flyHeight;
		transform.position = newPos;
		
		CalculateOffsets();
		GenerateLine();
		if(spawnedObjects.Count > 0)
			flyEndPoint = spawnedObjects[(spawnedObjects.Count) -1].transform.position[2];
		
	}// End Initialize
	
	private void CalculateOffsets()
	{
		offsets.Clear();
		
		for(int i=0; i < skyLanePoints.Count; i++)
		{
			// Lane index times the lane width gives the x position.
			float currentOffset = (int)skyLanePoints[i] * WayPointGrid.laneWidth;
			
			// On a lane change an extra midpoint is inserted. With lane values 0 then 1 and width
			// 2, the offsets are 0, 1, 2, so offsets can outnumber lane points.
			if(i != 0 && skyLanePoints[i] != skyLanePoints[i-1])
			{
				float half = ((int)skyLanePoints[i] + (int)skyLanePoints[i-1]) * .5f * WayPointGrid.laneWidth;
				offsets.Add(half);
			}
			offsets.Add(currentOffset);
		}
	}
	
	private void GenerateLine()
	{
		Vector3 newPos = Vector3.zero;
		for(int i=0; i < offsets.Count; i++)
		{
			newPos = transform.position;
			newPos[0] = offsets[i];
			// Each offset, midpoints included, sits one modulusLength further along z.
			newPos[2] += i * modulusLength;
			AddSoftCurrencyObject(newPos);
		}
	}
	
	public override void ResetAdapter()
	{
		Deactivate();
		Initialize();
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
	}
	
	public TrackLane GetRandomLanePoint(int index)
	{
		// Reads the two earlier points, so index must be at least 2.
		TrackLane previousLane = skyLanePoints[index - 2];
		TrackLane currentLane = skyLanePoints[index - 1];

		TrackLane nextLanePoint = TrackLane.LANE_MIDDLE;
		// Right after a change the line holds the new lane, so two changes never follow each
		// other.
		if (previousLane != currentLane)	
		{
			nextLanePoint = currentLane;
		}
		else
		{
			float percent = UnityEngine.Random.Range(0, 1f);
			
			if(percent <= GameManager.gameConfig.levelConfig.flyPowerupSameLaneChance)
			{
				nextLanePoint = currentLane;
			}else
			{
				// Integer Range excludes its upper bound. The three branches draw lane values -1
				// or 0, -1..1, and 0 or 1, which may repeat the current lane.
				switch(currentLane)
				{
				case TrackLane.LANE_LEFT:
					nextLanePoint = (TrackLane)(UnityEngine.Random.Range(-1, 1));
					break;
				case TrackLane.LANE_MIDDLE:
					nextLanePoint = (TrackLane)(UnityEngine.Random.Range(-1, 2));
					break;
				case TrackLane.LANE_RIGHT:
					nextLanePoint = (TrackLane)(UnityEngine.Random.Range(0, 2));
					break;
				}
			}
		}
		
		return nextLanePoint;
	}
}
