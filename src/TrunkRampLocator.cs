/*
 * Maps a trunk choice to the list of obstacle types that the ramp locator may place. A single log
 * type yields one entry. TRUNK_RANDOM yields all four, and any other value falls back to the first
 * log.
 */
using System.Collections.Generic;

public enum TrunkType
{
    TRUNK_LOG_1,
    TRUNK_LOG_2,
    TRUNK_LOG_3,
    TRUNK_LOG_4,
    TRUNK_RANDOM
}

public class TrunkRampLocator : RampLocator<TrunkType>
{
    protected override List<ObstacleType> GetObstacleTypes(TrunkType rampType)
    {
        // A new list is built on every call, so callers may change it freely.
        var obstacleTypes = new List<ObstacleType>();

        switch (rampType)
        {
            case TrunkType.TRUNK_LOG_1:
                obstacleTypes.Add(ObstacleType.RAMP_TRUNK_1);
                break;
            case TrunkType.TRUNK_LOG_2:
                obstacleTypes.Add(ObstacleType.RAMP_TRUNK_2);
                break;
            case TrunkType.TRUNK_LOG_3:
                obstacleTypes.Add(ObstacleType.RAMP_TRUNK_3);
                break;
            case TrunkType.TRUNK_LOG_4:
                obstacleTypes.Add(ObstacleType.RAMP_TRUNK_4);
                break;
            case TrunkType.TRUNK_RANDOM:
                obstacleTypes.Add(ObstacleType.RAMP_TRUNK_1);
                obstacleTypes.Add(ObstacleType.RAMP_TRUNK_2);
                obstacleTypes.Add(ObstacleType.RAMP_TRUNK_3);
                obstacleTypes.Add(ObstacleType.RAMP_TRUNK_4);
                break;
            default:
                obstacleTypes.Add(ObstacleType.RAMP_TRUNK_1);
                break;
        }

        return obstacleTypes;
    }
}
