/*
 * Holds the per-run score, soft currency and hit counters, and mirrors them into HUD texts through
 * GameManager.userInterface. EndMatch runs only while the match is Playing or Pause. It folds the
 * run's currency and score into matchStateModel, then reads the top score back. Hard currency pays
 * for revives: CheckHardCurrencyRequirements spends the current cost and multiplies it. The
 * buy-pack flow subscribes to HRShop events and unsubscribes on success, failure or cancel. Model
 * sync signals are heard only after AddSyncListeners, and the first completed sync removes them.
 */
using UnityEngine;
using TabTale;

public class GameStats : GameView {

	public int currentSoftCurrencyCount;
	/// <summary>
	/// Cost of the next revive. It starts from level config, is multiplied after each paid revive
	/// and is restored by ResetGameStats.
	/// </summary>
	public int hardCurrencyRequirement;
	public float currentScore;
	public int totalScore;
	/// <summary>
	/// Top score read from progressStateModel. A value of 0 makes AddScore skip the high score
	/// event.
	/// </summary>
	public float highScore;			
	public int hardObstacleHitCount;
	public int hardObstacleHitCountOverall;
	public int softObstacleHitCount;
	public int softObstacleHitCountOverall;
	public int objectsJumpedOver;
	public int objectsJumpedOverOverall;
	public int objectsRolledUnder;
	public int objectsRolledUnderOverall;
	public int objectsAvoided;
	public int objectsAvoidedOverall;
	public float distanceRuned;
	public float distanceRunedOverall;
	public float scoreMultiplier;
	public float multiplierLevelIncrement;
	public float unitsToMetars = 3f;
	/// <summary>
	/// Latch so the satisfaction point and label animation fire once per crossing of highScore.
	/// </summary>
	public bool reachedHighScore;
	public bool firstRun;
	// Analytics
	public bool analyticBoughtItems;
	
	#region Controllers
	[Inject] public LevelConfigModel levelConfig { get; set; }
	[Inject] public MatchStateModel matchStateModel { get; set; }
	[Inject] public ProgressStateModel progressStateModel { get; set; }
	[Inject] public ISocialService socialNetworks { get; set; }
	[Inject] public TabTale.NetworkCheck networkCheck { get; set; }
	[Inject] public ModelSyncStartSignal modelSyncStartSignal { get; set; }
	[Inject] public ModelSyncCompletedSignal modelSyncComplete { get; set; }
	[Inject] public ConnectionDisconnectedSignal connectionDisconnectedSignal { get; set; }
	[Inject] public SettingsStateModel settingsStateModel { get; set; }
	[Inject] public TabTale.Analytics.AnalyticsService analyticsService { get; set; }
	[Inject] public IRateUsService rateUsService { get; set; }
	
	#endregion Controllers

	protected override void Awake()
	{
		base.Awake();
		GameManager.gameManager._gameStats = this;
	}
	
	protected override void Start()
	{
		base.Start();
		// Start copies these from level config, so until Start runs they hold inspector values.
		hardCurrencyRequirement = GameManager.gameConfig.levelConfig.startHardCurrencyRequirement;
		unitsToMetars = GameManager.gameConfig.levelConfig.unitsToMetars;
		scoreMultiplier = GameManager.gameConfig.levelConfig.scoreMultiplier;
		multiplierLevelIncrement = GameManager.gameConfig.levelConfig.multiplierLevelIncrement;
		highScore = progressStateModel.GetTopScore();
	}

	protected override void AddListeners()
	{
		base.AddListeners();
	}

	/// <summary>
	/// Not called by AddListeners, so the sync signals are heard only after a caller invokes this.
	/// </summary>
	public void AddSyncListeners()
	{
		modelSyncComplete.AddListener(OnModelSyncComplete);
		modelSyncStartSignal.AddListener(OnModelSyncStart);
		connectionDisconnectedSignal.AddListener(OnConnectionDisconnect);
	}
	
	protected override void RemoveListeners()
	{
		base.RemoveListeners();
		modelSyncComplete.RemoveListener(OnModelSyncComplete);
		modelSyncStartSignal.RemoveListener(OnModelSyncStart);
		connectionDisconnectedSignal.RemoveListener(OnConnectionDisconnect);
	}

	void OnModelSyncComplete()
	{
		// Unsubscribes first, so later sync signals no longer drive the syncing UI.
		RemoveListeners();
		highScore = progressStateModel.GetTopScore();
		GameManager.userInterface.HighScoreText.text= highScore.ToString();
		GameManager.userInterface.SyncingSuccess();
	}

	void OnModelSyncStart()
	{
		GameManager.userInterface.ShowSyncingScreen();
	}

	void OnConnectionDisconnect(ModelSyncService.FlowDisconnectReason reason)
	{
		GameManager.userInterface.SyncingFailed();
	}

	public void MovementScore(float deltaMovement)
	{
		// For example, multiplier 1, increment .1 and difficulty level 3 give 1.3. A move of 2
		// units with unitsToMetars 3 then adds 2*3*1.3 = 7.8 points.
		float fullMultiplier = scoreMultiplier + (multiplierLevelIncrement * GameRuntimeData.instance.currentDifficultyLevel);
		AddScore(deltaMovement * unitsToMetars * fullMultiplier);
	}

	public void AddScore(float scoreToAdd)
	{
		currentScore += scoreToAdd;
		// The HUD shows the truncated integer, through the same text field used for the high score
		// after sync.
		GameManager.userInterface.HighScoreText.text = ((int)currentScore).ToString();
		
		// A top score of 0 is read as no earlier game, so no high score event can fire.
		if(highScore == 0)
		{
			//	Currently playing the first game ever!
			return;
		}
		
		// For example, with highScore 500 the event fires on the first add that lifts currentScore
		// to 500 or more, and never again while the latch is set.
		if(!reachedHighScore && currentScore >= highScore)
		{
			reachedHighScore = true;
			rateUsService.SmallSatisfactionPointReached();
			GameManager.userInterface.highScoreLabelScript.PlayAnim();
		}
	}
	
	public void SetScore(float scoreToSet)
	{
		currentScore = scoreToSet;
		GameManager.userInterface.HighScoreText.text = ((int)currentScore).ToString();
	}

	public void AddSoftCurrency(int currencyToAdd = 1)
	{
		currentSoftCurrencyCount += currencyToAdd;
		GameManager.userInterface.honey.text = currentSoftCurrencyCount.ToString();
	}
	
	public void SetSoftCurrency(int currencyToSet)
	{
		currentSoftCurrencyCount = currencyToSet;
		GameManager.userInterface.honey.text = currentSoftCurrencyCount.ToString ();
	}
	
	public void SetTotalSoftCurrency(int currencyToSet)
	{

	}

	public void AddHardCurrency(int currencyToAdd = 1)
	{
		// Hard currency goes straight into the match model, and the HUD reads the total back
		// rather than keeping a local count.
		matchStateModel.IncreaseCurrencyEarned(Currency.hardCurrency, currencyToAdd);
		GameManager.userInterface.heartsHudTxt.text = matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency).ToString();
	}

	/// <summary>
	/// Clears only the per-run counters. The Overall totals and highScore keep their values.
	/// </summary>
	public void ResetGameStats()
	{
		SetSoftCurrency(0);
		SetScore(0);
		hardCurrencyRequirement = GameManager.gameConfig.levelConfig.startHardCurrencyRequirement;
		softObstacleHitCount = 0;
		hardObstacleHitCount = 0;
		objectsJumpedOver = 0;
		objectsRolledUnder = 0;
		objectsAvoided = 0;
		
		analyticBoughtItems = false;
	}

	public void EndMatch()
	{
		// OnGameEnd runs before the status check. The rest runs only from Playing or Pause.
		GameRuntimeData.instance.OnGameEnd();
		if (matchStateModel.Player.matchStatus != MatchStatus.Playing && matchStateModel.Player.matchStatus != MatchStatus.Pause) {
			return;
		}
	
		// Currency and score are added before the match is ended, and the top score is read after
		// it.
		AddCurrenciesAndProgress();
		matchStateModel.EndMatch(MatchStatus.Won);
		highScore = progressStateModel.GetTopScore();
		GameManager.userInterface.SetScores(progressStateModel.GetTopScore(), (int)currentScore);
		
		if (socialNetworks.IsAuthenticated) {
			GameApplication.Instance.SocialServices.SetPlayerScore("YOUR_LEADERBOARD_ID", (int) currentScore);
	    }
		
		#region GameAnalytics
		GameManager.gaevents.RunScore((int) currentScore);
		GameManager.gaevents.HoneyScore(currentSoftCurrencyCount);
		GameManager.gaevents.TrackSegmentEvent(PlayerController.currentTrackSegment.name);
		GameManager.gaevents.LaneEvent (PlayerController.instance.currentLane.ToString());
		#endregion
	}

	void AddCurrenciesAndProgress()
	{
		// Reads the values through GameManager.gameStats rather than through this instance.
		matchStateModel.IncreaseCurrencyEarned(Currency.softCurrency, GameManager.gameStats.currentSoftCurrencyCount);
		matchStateModel.IncreaseScore((int) GameManager.gameStats.currentScore);
		matchStateModel.IncreaseProgress(GameProgress.TOTAL_SCORE, (int)GameManager.gameStats.currentScore);
	}
	
	/// <summary>
	/// Keeps the best score on the level's state and adds this run's score to its "TotalScore"
	/// progress entry. If the entry is missing, one is created at 0. If several entries share the
	/// key, the last one in the list is used. For example, value 1200 plus a run of 300 gives 1500,
	/// and SetLevel stores the result.
	/// </summary>
	public void IncreaseTotalScore()
	{
		GameElementData gameProgress = null;
		LevelStateData levelState = matchStateModel.levelStateModel.GetLevel(GameManager.gameConfig.levelConfig.id);
		
		if(currentScore > levelState.score)
			levelState.score = (int)currentScore;
		
		if(levelState.progress.Count != 0)
		{
			foreach(GameElementData progress in levelState.progress)
			{
				if(progress.key == "TotalScore")
				{
					gameProgress = progress;
				}
			}
		}
		
		if(gameProgress == null)
		{
			gameProgress = new GameElementData(GameElementType.State, "TotalScore", 0);
			levelState.progress.Add(gameProgress);
		}
		
		gameProgress.value += (int)currentScore;
		
		Debug.LogError(gameProgress.value);
		
		matchStateModel.levelStateModel.SetLevel(levelState);
	}
	
	#region Hard Currency

	/// <summary>
	/// Spends the current cost and raises it when affordable. With a start cost of 1 and a
	/// multiplier of 2, successive revives cost 1, 2, 4.
	/// </summary>
	public bool CheckHardCurrencyRequirements()
	{
		float currentHardCurrencyCount = matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency);
		if(currentHardCurrencyCount >= hardCurrencyRequirement)
		{
			matchStateModel.currencyStateModel.DecreaseCurrency(Currency.hardCurrency, hardCurrencyRequirement);
			IncreaseHardCurrencyRequirements();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same comparison as above, without spending or raising the cost.
	/// </summary>
	public bool AnalyticsCheckHardCurrencyRequirements()
	{
		float currentHardCurrencyCount = matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency);
		if(currentHardCurrencyCount >= hardCurrencyRequirement)
		{
			return true;
		}
		return false;
	}
	
	public void IncreaseHardCurrencyRequirements()
	{
		hardCurrencyRequirement = hardCurrencyRequirement * GameManager.gameConfig.levelConfig.hardCurrencyReviveCostMuliplier;
	}
	
	public void OnBuyHardCurrencyPackDialog()
	{
		// The shop handlers are attached only when online. Each exit path removes all three, so
		// repeated dialogs do not stack handlers.
		if (networkCheck.HasInternetConnection())
		{
			GameManager.userInterface.ShowConnectingScreen();
			HRShop.instance.purchaseSuccess += OnBuyHardCurrencyPackDialogSuccess;
			HRShop.instance.purchaseFail += OnBuyHardCurrencyPackDialogFail;
			HRShop.instance.purchaseCancel += OnBuyHardCurrencyPackDialogCancel;
			HRShop.instance.BuyHardCurrencyPack();
		}
		else
		{
			GameManager.userInterface.OpenNoConnectionPanel();
		}
	}
	
	public void OnBuyHardCurrencyPackDialogCancelButton()
	{
		GameManager.userInterface.CloseBuyHardCurrencyPackDialog();
		GameManager.deathManager.shouldCooldown = true;
	}
	
	public void OnBuyHardCurrencyPackDialogSuccess(string itemID)
	{
		HRShop.instance.purchaseSuccess -= OnBuyHardCurrencyPackDialogSuccess;
		HRShop.instance.purchaseFail -= OnBuyHardCurrencyPackDialogFail;
		HRShop.instance.purchaseCancel -= OnBuyHardCurrencyPackDialogCancel;
		analyticBoughtItems = true;
		GameManager.userInterface.HideConnectingScreen();
		GameManager.deathManager.ResolveHardCurrencyRevive();
	}
	
	public void OnBuyHardCurrencyPackDialogFail(string itemID)
	{
		// A failed purchase takes the cancel path: it unsubscribes, hides the connecting screen
		// and reopens the revive panel.
		OnBuyHardCurrencyPackDialogCancel(itemID);
	}
	
	public void OnBuyHardCurrencyPackDialogCancel(string itemID)
	{
		HRShop.instance.purchaseSuccess -= OnBuyHardCurrencyPackDialogSuccess;
		HRShop.instance.purchaseFail -= OnBuyHardCurrencyPackDialogFail;
		HRShop.instance.purchaseCancel -= OnBuyHardCurrencyPackDialogCancel;
		GameManager.userInterface.HideConnectingScreen();
		GameManager.userInterface.OpenRevivePanel();
		GameManager.deathManager.shouldCooldown = true;
	}
	
	#endregion
}
