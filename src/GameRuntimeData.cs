/*
 * Holds per-run speed, difficulty and zone timing in one static instance. Update calls
 * runtimeUpdateDelegate every frame. The delegate stays idle until OnGameStart chains SpeedUp and,
 * depending on config, the speed-up, zone and difficulty timers onto it; OnGameEnd replaces the
 * chain with idle again. targetSpeed is the level speed that the timers raise, and currentSpeed
 * eases toward it. previousSpeed saves the target across Stop and the Continue calls. The static
 * methods all go through instance, so Awake must have run first.
 */
using UnityEngine;
using TabTale;

public delegate void RuntimeUpdateDelegate();

public class GameRuntimeData : MonoBehaviour
{
	#region members
	
	public float speedMultiplier = 1.0f;
	public RuntimeUpdateDelegate runtimeUpdateDelegate;
	
	public int currentDifficultyLevel = 1;
	
	public float targetSpeed;
	public float currentSpeed;
	public float previousSpeed;
	
	public float speedOffset;
	
	#endregion
	
	#region constructors
	
	public float currentSpeedUpTime;
	public float curentLevelTime;
	
	public static GameRuntimeData instance;

	public float powerupTimestamp;
	#endregion
	
	#region constructor
	
	void Awake()
	{
		// The first component to wake becomes the singleton; any later one removes only itself,
		// not its GameObject.
		if (instance == null)
			instance = this;
		
		if(instance != this)
			Destroy(this);

		runtimeUpdateDelegate = IdleUpdate;
	}

	public static void Initialize ()
	{
		StartRun();
		ResetSpeedModifications();
		instance.currentDifficultyLevel = 0;
		instance.curentLevelTime = instance.currentSpeedUpTime = 0;

		instance.ResetetZoneTimer ();
		// Arms the first power-up window one cooldown after the run starts.
		instance.powerupTimestamp = Time.time + GameManager.gameConfig.levelConfig.powerUpCooldown;
	}

	public bool CheckPowerupCooldown()
	{
		// Grants at most once per cooldown. With a cooldown of 5 and a stamp of 15, a check at 14
		// returns false, and a check at 16 returns true and moves the stamp to 21.
		if( Time.time >= powerupTimestamp)
		{
			powerupTimestamp = Time.time + GameManager.gameConfig.levelConfig.powerUpCooldown;
			return true;
		}

		return false;
	}
	
	#endregion
	
	#region core game logic
	
	public void IdleUpdate()
	{
	}
	
	public void OnGameStart()
	{
		// Handlers are added, not replaced, so calling this again before OnGameEnd makes each one
		// run twice per frame.
		runtimeUpdateDelegate += SpeedUp;
		
		if (GameManager.gameConfig.shouldGameSpeedUp)
			runtimeUpdateDelegate += SpeedUpTimer;
		
		if (GameManager.gameConfig.shouldZoneChange)
			runtimeUpdateDelegate += ZoneChangeTimer;
		
		if (GameManager.gameConfig.shouldIncreaseDifficultyLevel)
			runtimeUpdateDelegate += LevelUpTimer;
	}

	public void OnGameEnd()
	{
		// Dropping the chain first stops all timers. The power-up counts are then reported before
		// they are zeroed.
		runtimeUpdateDelegate = IdleUpdate;

		// Report power up analytics

		GameManager.gaevents.ChickenPickedEvent ();
		GameManager.gaevents.HeartsPickedEvent ();
		GameManager.gaevents.DoubleHoneyPickedEvent ();
		GameManager.gaevents.MagnetPickedEvent ();

		GameManager.gaevents.ResetPowerUpsCounter ();
	}
	
	void Update()
	{
		runtimeUpdateDelegate();
	}

	void ZoneChangeTimer()
	{
		if (!GameManager.worldManager.reuseTestSet && GameManager.worldManager.randomZone)
		{
			currentZoneTimer -= Time.deltaTime;
			
			if (currentZoneTimer <= 0)
			{
				GameManager.worldManager.insertTransitionSegment = true;
				GameManager.worldManager.ChangeZone ();
				
				ResetetZoneTimer ();
			}
		}
	}

	private float currentZoneTimer;

	public void ResetetZoneTimer ()
	{
		// Random.Range with floats can return either bound.
		currentZoneTimer = Random.Range (GameManager.gameConfig.levelConfig.zoneChangePeriodMin, GameManager.gameConfig.levelConfig.zoneChangePeriodMax);
	}
	
	void SpeedUpTimer()
	{
		// Example: target 5, increment 0.5, max 6 and speedUpTime 10 give a target of 5.5 after 10
		// s and 6 after 20 s. The timer stops once currentSpeed reaches 6.
		if (currentSpeed < GameManager.gameConfig.levelConfig.maxSpeed)
		{
			currentSpeedUpTime += Time.deltaTime;
			
			if(currentSpeedUpTime >= GameManager.gameConfig.levelConfig.speedUpTime)
			{
				currentSpeedUpTime = 0;
				
				targetSpeed += GameManager.gameConfig.levelConfig.speedIncrement;
				
				if (targetSpeed > GameManager.gameConfig.levelConfig.maxSpeed)
				{
					targetSpeed = GameManager.gameConfig.levelConfig.maxSpeed;
				}
			}
		}
	}
	
	public void SpeedUp()
	{
		if(currentSpeed < targetSpeed)
		{
			// Accelerates at catchUpAccelerationMultiplier units per second: a speed of 4 at 2 per
			// second over 0.02 s becomes 4.04.
			currentSpeed += GameManager.gameConfig.levelConfig.catchUpAccelerationMultiplier * Time.deltaTime;
		}
		
		// Also snaps down at once whenever the target is below the current speed, as happens after
		// Stop.
		if (currentSpeed >= targetSpeed)
		{
			currentSpeed = targetSpeed;
		}
	}
	
	void LevelUpTimer()
	{
		if(currentDifficultyLevel < GameManager.gameConfig.levelConfig.maxDifficultyLevel)
		{
			curentLevelTime += Time.deltaTime;
			
			if(curentLevelTime >= GameManager.gameConfig.levelConfig.levelUpTime)
			{
				curentLevelTime = 0;
				
				currentDifficultyLevel++;
				
				if (currentDifficultyLevel > GameManager.gameConfig.levelConfig.maxDifficultyLevel)
					currentDifficultyLevel = GameManager.gameConfig.levelConfig.maxDifficultyLevel;
			}
		}
	}
	
	#endregion

	#region speed getters
	
	/// <summary>
	/// Modifiers are applied by default here but not in GetFinalLevelSpeed. For example, speed 4,
	/// multiplier 1.5 and offset 0.2 give 6.2.
	/// </summary>
	public static float GetFinalCurrentSpeed(bool useModifiers = true)
	{
		float _speed = instance.currentSpeed;
		
		if (useModifiers)
			_speed = instance.currentSpeed * instance.speedMultiplier + instance.speedOffset;
		
		return _speed;
	}
	
	public static float GetFinalLevelSpeed(bool useModifiers = false)
	{
		float _speed = instance.targetSpeed;
		
		if (useModifiers)
			_speed = instance.targetSpeed * instance.speedMultiplier + instance.speedOffset;
		
		return _speed;
	}
	
	public static void ModifySpeed(float multiplier, float offset)
	{
		// Replaces the earlier modifiers rather than combining with them.
		instance.speedMultiplier = multiplier;
		instance.speedOffset = offset;
	}
	
	public static void ResetSpeedModifications()
	{
		ModifySpeed(1.0f, 0.0f);
	}
	
	#endregion
	
	#region speed control
	
	public static void StartRun()
	{
		instance.currentSpeed = GameManager.gameConfig.levelConfig.startSpeed;
		instance.targetSpeed = GameManager.gameConfig.levelConfig.startSpeed;
		instance.previousSpeed = 0;
	}
	
	public static void Stop()
	{
		// Halts at once and keeps the old target so that a Continue call can restore it.
		instance.currentSpeed = 0;
		instance.previousSpeed = instance.targetSpeed;
		instance.targetSpeed = 0;
	}
	
	public static void Continue()
	{
		// Only the target is restored; SpeedUp then ramps currentSpeed back up from wherever it
		// is.
		if(instance.previousSpeed != 0)
		{
			instance.targetSpeed = instance.previousSpeed;
		}
		else
		{
			ContinueTo(GameManager.gameConfig.levelConfig.startSpeed);
		}
	}
	
	public static void Continue(float fromSpeed, float toSpeed)
	{
		instance.currentSpeed = fromSpeed;
		instance.targetSpeed = toSpeed;
	}
	
	public static void ContinueFrom(float startSpeed)
	{
		instance.currentSpeed = startSpeed;
		Continue();
	}
	
	public static void ContinueTo(float toSpeed)
	{
		instance.targetSpeed = toSpeed;
	}

	public static void ContinueHard()
	{
		// Sets currentSpeed straight to the saved speed, skipping the ramp. With nothing saved,
		// the speed starts from 0 and ramps to the start speed.
		ContinueFrom(instance.previousSpeed);
	}


	public static void ContinueRevive()
	{
		ContinueFrom(GameManager.gameConfig.levelConfig.reviveStartSpeed);
	}
	
	#endregion

	/// <summary>
	/// Unlike Initialize, this leaves the speed-up and level timers, the speed modifiers and the
	/// power-up cooldown untouched.
	/// </summary>
	public void ResetAdapter()
	{
		currentDifficultyLevel = 0;
		ResetetZoneTimer();
		
		instance.previousSpeed = GameManager.gameConfig.levelConfig.startSpeed;
		StartRun();
	}
}
