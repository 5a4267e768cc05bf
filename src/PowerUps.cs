/*
 * Holds the power-up flags and countdown timers, plus the honey-rush fill counter. Start spawns
 * the Magnet prefab as a child of the player character, which supplies Magnet.instance. Update
 * then counts down each active timer; at zero it restores the timer to its configured duration and
 * calls Magnet to turn that power-up off. CollectSoftCurrency and the check methods drive the rush
 * fill bar, and ResetFillBar empties it.
 */
using UnityEngine;
using LanteTec;

public class PowerUps : MonoBehaviour {

	public bool doubleCurrencyPowerupActive;
	public float doubleSoftCurrencyPowerupTimer;
	public float softCurrencyCollected;

	public bool magnetPowerupActive;
	public float magnetPowerupTimer;

	public GameObject magnetFieldPrefab;

	void Awake () 
	{
        GameManager.gameManager._powerUps = this;

		magnetFieldPrefab = Resources.Load<GameObject>( "Magnet" );
	}
	void Start()
	{
		// Needs PlayerController.instance ready before this Start runs, since the field is placed
		// on and parented to its character.
		GameObject magnetField = Instantiate( magnetFieldPrefab, PlayerController.instance.playerCharacter.transform.position, Quaternion.identity ) as GameObject;
		magnetField.transform.SetParent( PlayerController.instance.playerCharacter.transform );
		magnetField.name = "Magnet";

		doubleSoftCurrencyPowerupTimer = GameManager.gameConfig.levelConfig.doubleSoftCurrencyPowerupDuration;
		magnetPowerupTimer = GameManager.gameConfig.levelConfig.magnetPowerupDuration;
	}
	// Update is called once per frame
	void Update () 
	{
		DoubleSoftCurrencyPowerupState();
		MagnetPowerupState();
	}
  
	public bool FillBarAndCheckSoftCurrencyRequirements()
	{
		CollectSoftCurrency();

		return CheckSoftCurrencyRequirements();
	}

	public void CollectSoftCurrency()
	{
		softCurrencyCollected++;

		// The counter is clamped at the requirement: with a requirement of 20 it stops at 20 and
		// the bar at 1, and at 7 the bar shows 0.35.
		if (softCurrencyCollected > GameManager.gameConfig.levelConfig.rushPowerupSoftCurrencyRequirements)
		{
			softCurrencyCollected = GameManager.gameConfig.levelConfig.rushPowerupSoftCurrencyRequirements;
		}
		GameManager.userInterface.honeyRushFillBar.fillAmount = softCurrencyCollected / GameManager.gameConfig.levelConfig.rushPowerupSoftCurrencyRequirements;
	}

	public bool CheckSoftCurrencyRequirements()
	{
		return softCurrencyCollected >= GameManager.gameConfig.levelConfig.rushPowerupSoftCurrencyRequirements;
	}

	public void ResetFillBar()
	{
		GameManager.userInterface.honeyRushFillBar.fillAmount = 0;
		softCurrencyCollected = 0;
	}
	void MagnetPowerupState()
	{
		if ( magnetPowerupActive )
		{
			// The timer keeps counting from wherever it stopped; it is restored to the full
			// duration only on expiry.
			if ( magnetPowerupTimer > 0 )
			{
				magnetPowerupTimer -= Time.deltaTime;
			}
			else
			{
				magnetPowerupTimer = GameManager.gameConfig.levelConfig.magnetPowerupDuration;
				Magnet.instance.DisableMagnetPowerup();
			}
		}
	}
	void DoubleSoftCurrencyPowerupState()
	{
		if ( doubleCurrencyPowerupActive )
		{
			if ( doubleSoftCurrencyPowerupTimer > 0 )
			{
				doubleSoftCurrencyPowerupTimer -= Time.deltaTime;
			}
			else
			{
				doubleSoftCurrencyPowerupTimer = GameManager.gameConfig.levelConfig.doubleSoftCurrencyPowerupDuration;
				Magnet.instance.DisableDoubleCurrencyPowerup();

				Transform honey1 = PlayerController.instance.playerCharacter.gameObject.transform.FindChild( "Bear_DoubleHoney1(Clone)" );

				if ( honey1 != null )
				{
					HRPool.Free( honey1.gameObject );
				}
			}
		}
	}
}
