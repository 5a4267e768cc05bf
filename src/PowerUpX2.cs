/*
 * Pickup that sets the double-currency flag first, so EnableField spawns its honey effect.
 */
using UnityEngine;
public class PowerUpX2 : BasePickup
{
	protected override void OnPickup()
	{
        base.OnPickup();
        GameManager.powerUps.doubleCurrencyPowerupActive = true;
		Magnet.instance.EnableField();
        locator.Deactivate();
    }
}
