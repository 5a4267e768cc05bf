/*
 * Pickup that sets the magnet flag first, so EnableField spawns its magnet effect.
 */
using UnityEngine;

public class PowerUpMagnet : BasePickup
{
	protected override void OnPickup()
	{
        base.OnPickup();
        GameManager.powerUps.magnetPowerupActive = true;
        Magnet.instance.EnableField();
        locator.Deactivate();
    }

}
