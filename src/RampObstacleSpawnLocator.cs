/*
 * Spawn locator linked to its ramp, with the Resources path RampLocator instantiates.
 */
using UnityEngine;

public class RampObstacleSpawnLocator : RandomObstacleSpawnLocator
{
    public BaseRampLocator rampLocator;

    public const string rampObstacleSpawnLocatorPath = "Engine/RampObstacleSpawnLocator";
}
