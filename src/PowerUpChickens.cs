using UnityEngine;

/// <summary>
/// Pickup that starts flight unless the player is already flying.
/// </summary>
public class PowerUpChickens : BasePickup
{
	protected override void OnPickup()
	{
        base.OnPickup();
        GameManager.gaevents.ChickenPowerUpIncrease();
        // Tests the FLY bit so a second pickup in flight does not restart it.
        if ((PlayerController.state & PlayerStates.FLY) != PlayerStates.FLY)
        {
            PlayerController.Command(PlayerCommand.FLY_START);
        }
        locator.Deactivate();
    }
}
