/*
 * Keeps one trigger collider on the player that acts on currency it touches. With the
 * double-currency flag set, it queues a doubling tween; with the magnet flag set, it lists the
 * currency for Update to pull toward the player each frame. Pickups set a flag and call
 * EnableField, which enables the collider and spawns each active power-up's effect once. The
 * disable methods free that effect and switch the collider off once both flags are false.
 */
using UnityEngine;
using System.Collections.Generic;
public class Magnet : MonoBehaviour
{
	public Collider magnetField;
	public static Magnet instance;

    PoolableAdapter dbHoney;
    PoolableAdapter magnet;

	public LayerMask affectedLayer;
	public Vector3 offsetPosition;
	public List<Transform> affectedCurrency = new List<Transform>();

	void Awake()
	{
		if ( instance == null )
		{
			instance = this;
			transform.rotation = Quaternion.Euler( 0f, -270f, 0f );

			// Without an assigned field the object's own collider is used, and it starts disabled
			// until a pickup calls EnableField.
			if ( magnetField == null )
			{
				magnetField = GetComponent<Collider>();
				magnetField.enabled = false;
			}
		}
		else if ( instance != this )
		{
			Destroy( gameObject );
		}
	}

	void OnTriggerEnter( Collider other )
	{
		// Both checks run independently, so with both power-ups active one entry is doubled and
		// also pulled.
		if ( GameManager.powerUps.doubleCurrencyPowerupActive )
		{   
			DoubleUpSoftCurrency( other );
			GameManager.gaevents.DoubleHoneyPoweUpIncrease();
		}
		if ( GameManager.powerUps.magnetPowerupActive )
		{
			// Entries leave the list when the currency goes back to the pool.
			affectedCurrency.Add( other.transform );
			GameManager.gaevents.MagnetPoweUpIncrease();
		}
	}
	void Update()
	{
		foreach ( Transform t in affectedCurrency )
		{
			MagneticPull( t );
		}
	}

	void MagneticPull( Transform currency )
	{
		Vector3 currencyPosition = currency.position;
		// The step is per frame and not scaled by frame time: at a final speed of 10, a coin moves
		// at most 1 unit each Update.
		currencyPosition = Vector3.MoveTowards( currencyPosition, PlayerController.instance.playerCharacter.transform.position, GameRuntimeData.GetFinalCurrentSpeed( true ) * 0.1f );
		currency.position = currencyPosition;
	}

	public void DoubleUpSoftCurrency( Collider other )
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySound( "double_honey_collect",1,null,0 );
		DoubleJarTween DJT = new DoubleJarTween();
		DJT.Jar = other.gameObject.transform;
		DoubleJarTweenManager.Core.AddJarTween( DJT );
	}
	public static void ToggleField()
	{
		if ( instance.magnetField.enabled )
		{
			instance.DisableField();
		}
		else
		{
			instance.EnableField();
		}
	}

	public void DisableField()
	{
		DisableDoubleCurrencyPowerup();
		DisableMagnetPowerup();
	}

	public void DisableMagnetPowerup()
	{
		GameManager.powerUps.magnetPowerupActive = false;
        HRPool.Free(magnet);
        magnet = null;
		// The magnet flag was just cleared, so equality means the double-currency flag is also
		// off; the field stays on while the other power-up still runs.
		if ( GameManager.powerUps.magnetPowerupActive == GameManager.powerUps.doubleCurrencyPowerupActive )
		{
			magnetField.enabled = false;
		}
	}

	public void DisableDoubleCurrencyPowerup()
	{
		GameManager.powerUps.doubleCurrencyPowerupActive = false;
        HRPool.Free(dbHoney);
        dbHoney = null;
		if ( GameManager.powerUps.magnetPowerupActive == GameManager.powerUps.doubleCurrencyPowerupActive )
		{
			magnetField.enabled = false;
		}
	}
	public void EnableField()
	{
		magnetField.enabled = true;

		if (GameManager.powerUps.doubleCurrencyPowerupActive && dbHoney == null)
		{
            dbHoney = EffectManager.effectManager.NewEffect("Bear_DoubleHoney", PlayerController.instance.playerCharacter.transform);
		}

		if (GameManager.powerUps.magnetPowerupActive && magnet == null)
		{
            magnet = EffectManager.effectManager.NewEffect("Bear_Magnet", PlayerController.instance.playerCharacter.transform);
		}
	}
}
