/*
 * Maps each stand ramp type to the obstacle types the ramp may use. STAND_RANDOM offers all three
 * colours, and any other value falls back to blue.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;

public enum StandType
{
    STAND_BLUE,
    STAND_PINK,
    STAND_RED,
    STAND_RANDOM
}

public class StandRampLocator : RampLocator<StandType> 
{
	protected override List<ObstacleType> GetObstacleTypes(StandType rampType)
	{
		List<ObstacleType> objects = new List<ObstacleType>();
		switch (rampType)
		{
		case StandType.STAND_BLUE:
			objects.Add (ObstacleType.STAND_BLUE);
			break;
		case StandType.STAND_PINK:
			objects.Add (ObstacleType.STAND_PINK);
			break;
		case StandType.STAND_RED:
			objects.Add (ObstacleType.STAND_RED);
			break;
		// Offers every colour as a candidate.
		case StandType.STAND_RANDOM:
			objects.Add (ObstacleType.STAND_BLUE);
			objects.Add (ObstacleType.STAND_PINK);
			objects.Add (ObstacleType.STAND_RED);
			break;
			
		default:
			objects.Add (ObstacleType.STAND_BLUE);
			break;
		}
		
		return objects;
	}
}
