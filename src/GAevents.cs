/*
 * Forwards game happenings to GameAnalytics, either as progression events with a name and an
 * optional number or label, or as design events with a number, and logs each one as a warning.
 * Awake registers the instance on the game manager. Several calls come in pairs that share a
 * field: a start call stores a timestamp (run start, store entry, store exit) that the matching
 * report subtracts from Time.time. Power-up counters grow during a run until the picked events
 * report them and ResetPowerUpsCounter zeroes them. SessionLenght reports session time and run
 * count, clears the cache and asks the app to quit.
 */
using UnityEngine;
using GameAnalyticsSDK;
using TabTale;
	
public class GAevents : GameView 
{
	//Amount of seconds spent in the session
	int sessionTime;
	//Amount of runs session
	int runCounter;
	float runningTime;
	float startRunTime;
	float storeEnteringTime;
	float storeExitingTime;
	
	int hearts;
	int magnet;
	int chicken;
	int doubleHoney;

	[Inject]
	public MatchStateModel matchStateModel{ get; set;}
	
	void Awake()
	{
		base.Awake ();
		GameManager.gameManager._gaevents = this;
	}
	
	
	void OnLevelWasLoaded()
	{
		HoneyRushEvent ();
	}

	public void QuitTheApp()
	{
		SessionLenght();
	}

	public void SessionLenght()
	{
		// Uses real time since startup, so paused or slowed time also counts; the value is floored
		// to whole seconds.
		sessionTime = Mathf.FloorToInt (Time.realtimeSinceStartup);
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "SessionLenght", sessionTime);
		RunsPerSession ();

		Caching.CleanCache();
		Application.Quit ();
		
		Debug.LogWarning ("Session lenght: " + sessionTime);
	}
	
	public void AppQuit()
	{
		
	}
	
	/// <summary>
	/// Callers must pass a Time.time value, because RunLenght subtracts it from Time.time.
	/// </summary>
	public void RunLenghtStart(float startTime)
	{
		runningTime = startTime;
	}

	public void RunningBear()
	{
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "Running Bear", UnlockCharacterManager.Core.CurrentCharacter.Name);
	}

	public void RunLenght()
	{
		// Example: a start of 12.4 and a current time of 47.9 give 35. runningTime is zeroed
		// afterwards, so a second report without a new start measures from game start.
		int totalRunTime = Mathf.FloorToInt (Time.time - runningTime);
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "RunLenght", totalRunTime);
		runningTime = 0;
		Debug.LogWarning ("Run lenght: " + totalRunTime);
	}
	
	public void IncreaseRunCount ()
	{
		// Counted until RunsPerSession reports it and sets it back to zero.
		runCounter++;
	}
	
	public void RunsPerSession()
	{
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "RunsPerSession", runCounter);
		
		Application.Quit ();
		Debug.LogWarning ("Run per session lenght: " + runCounter);
		runCounter = 0;
	}

	public void RunScore(int score)
	{
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "ScorePerRun", score);
		Debug.LogWarning ("ScorePerRun: " + score);
	}

	public void HoneyScore(int honey)
	{
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "HoneyPerRun", honey);		
		Debug.LogWarning ("HoneyPerRun: " + honey);
	}


	public void ReviveScreenShownWithHearts()
	{
		// Sends the player's hard-currency amount at the moment the revive screen shows.
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "HeartsPerRun", matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency));
		Debug.LogWarning ("HoneyPerRun: " + matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency));
	}
	
	public void TrackSegmentEvent(string segmentName)
	{
		// The passed name is itself the progression step, with no number attached.
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, segmentName);
		Debug.LogWarning ("TrackSegmentEvent: " + segmentName);
	}
	
	public void ObstacleHitEvent(string obstacleName)
	{
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, obstacleName);
		Debug.LogWarning ("ObstacleHitEvent: " + obstacleName);
	}

	public void LaneEvent(string laneName)
	{
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, laneName);
		Debug.LogWarning ("Lane Event: " + laneName);
	}
	
	public void PurchaseBearClick(string bearName)
	{
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "BuyBearClicked", bearName);
		Debug.LogWarning ("BuyBearClicked: " + bearName);
	}
	
	public void PurchaseHeartsClick(string heartPack)
	{
		GameAnalytics.NewProgressionEvent (GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "BuyHeartsClicked", heartPack);
		Debug.LogWarning ("BuyHeartsClicked: " + heartPack);
	}
	
	public void StoreEntering()
	{
		GameAnalytics.NewDesignEvent ("StoreEntered", 1.0f);
		Debug.LogWarning ("StoreEnteredEvent");
	}
	
	public void TimeSpentOnBear(string bearName, float bearSelectedTime)
	{
		// bearSelectedTime must be a Time.time value. The event name is the bear name joined
		// directly to the suffix, with no space.
		int selectTime = Mathf.FloorToInt(Time.time - bearSelectedTime);
		
		GameAnalytics.NewDesignEvent (bearName + "selected in shop", selectTime);
		
		Debug.LogWarning ("TimeSpentOnBear" + bearName + ", duration" + selectTime);
	}
	
	public void ReviveSpeedUpAndHearts()
	{
		GameAnalytics.NewDesignEvent ("ReviveSpeedUp", matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency));
		Debug.LogWarning ("ReviveSpeedUpEvent :" + matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency));
	}
	
	public void RunReviveForHearts(int requiredHearts)
	{
		GameAnalytics.NewDesignEvent ("ReviveWithHeartsRequired", requiredHearts);
		Debug.LogWarning ("ReviveWithHeartsRequiredEvent" + requiredHearts);
	}
	
	public void VideoReviveEvent()
	{
		GameAnalytics.NewDesignEvent ("VideoReviveUsed", matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency));
		Debug.LogWarning ("VideoReviveUsedEvent");
	}
	
	public void HoneyRushEvent()
	{
		
		// Sends scaled game time minus real time since startup, floored: 10.0 and 13.5 give -3.5,
		// sent as -4. It runs from OnLevelWasLoaded on each scene load.
		float timer = Time.time - Time.realtimeSinceStartup;
		int honeyRushTime = Mathf.FloorToInt (timer);
		GameAnalytics.NewDesignEvent ("HoneyRushLoadingEvent", (float)honeyRushTime);
		
		Debug.LogWarning ("HoneyRushLoadingEvent");
		
	}

	public void StoreEnterClicked(float timeClicked)
	{
	  storeEnteringTime = timeClicked;
	}

	public void StoreEnteringEvent()
	{
		// Pairs with StoreEnterClicked. The stored time is zeroed after reporting, so a report
		// without a fresh click counts from game start.
		int storeActTime = Mathf.FloorToInt(Time.time - storeEnteringTime);

		GameAnalytics.NewDesignEvent ("StoreEnteringEvent", storeActTime);
		storeEnteringTime = 0;

		Debug.LogWarning ("StoreEnteringEvent");
	}

	public void StoreExitClicked(float timeClicked)
	{
		storeExitingTime = timeClicked;
	}

	public void StoreExitEvent()
	{
		// Pairs with StoreExitClicked in the same way, including the reset to zero.
		int storeExitTime = Mathf.FloorToInt (Time.time - storeExitingTime);

		GameAnalytics.NewDesignEvent ("StoreExitEvent", storeExitTime);
		storeExitingTime = 0;

		Debug.LogWarning ("StoreExitEvent");
	}
	
	public void RateusClickedEvent()
	{
		GameAnalytics.NewDesignEvent ("RateusClicked", 1.0f);
		
		Debug.LogWarning ("RateusClickedEvent");
		
	}

	public void HeartPoweUpIncrease()
	{
		// Counts pickups during the run. The totals are sent by the matching picked events and
		// cleared by ResetPowerUpsCounter.
		hearts ++;
	}

	public void MagnetPoweUpIncrease()
	{
		magnet ++;
	}

	public void DoubleHoneyPoweUpIncrease()
	{
		doubleHoney ++;
	}

	public void ChickenPowerUpIncrease()
	{
		chicken ++;
	}

	/// <summary>
	/// Call this only after the four picked events, or the counts they report are lost.
	/// </summary>
	public void ResetPowerUpsCounter()
	{
		hearts = 0;
		magnet = 0;
		chicken = 0;
		doubleHoney = 0;
	}

	public void HeartsPickedEvent()
	{
		// Sends the running total for the run, not one event per pickup.
		GameAnalytics.NewDesignEvent ("HeartsPickedEvent", hearts);
		Debug.LogWarning ("HeartsPickedEvent: " + hearts);
	}

	public void MagnetPickedEvent()
	{
		GameAnalytics.NewDesignEvent ("MagnetPickedEvent", magnet);
		Debug.LogWarning ("MAgnetPickedEvent: " + magnet);
	}

	public void DoubleHoneyPickedEvent()
	{
		GameAnalytics.NewDesignEvent ("DoubleHoneyPickedEvent", doubleHoney);
		Debug.LogWarning ("HDoubleHoneyPickedEvent " + doubleHoney);
	}

	public void ChickenPickedEvent()
	{
		GameAnalytics.NewDesignEvent ("ChickenPickedEvent", chicken);
		Debug.LogWarning ("ChickenPickedEvent: " + chicken);
	}
}
