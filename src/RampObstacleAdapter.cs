/*
 * Obstacle that RampLocator attaches to its own object; it takes ramp interaction settings from
 * game config and hands rush-through to its ramp locator.
 */
using UnityEngine;

public class RampObstacleAdapter : ObstacleObject
{
    public BaseRampLocator rampLocator;

    void Start()
    {
        softInteraction = GameManager.gameConfig.rampSoft;
        hardInteraction = GameManager.gameConfig.rampHard;
        bumpInteraction = GameManager.gameConfig.rampBump;
        softInteraction = GameManager.gameConfig.rampSoft;
    }

    public override void RushThroughObject()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        rampLocator.RushThroughRamp();
    }
}
