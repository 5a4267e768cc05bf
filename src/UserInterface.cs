/*
 * Runs the game's screen-level UI: the pre-game and in-game layouts, pause and resume, the revive
 * and busted panels after a death, the hearts purchase dialog, generic alert and wait boxes, and
 * the score countdown. It registers itself with GameManager in Awake and reaches other systems
 * through GameManager's static members. Slide animations are left to the UI slide system. Alerts,
 * wait boxes and pausing freeze the game by setting Time.timeScale to 0, and closing or resuming
 * sets it to 1 rather than back to any earlier value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Publishing;
using DarkTonic.MasterAudio;
using GameAnalyticsSDK;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;

public class UserInterface : GameView
{
    [Header("Pause")]

    public bool isGamePased;

    public bool runStarted;

    /// <summary>
    /// Set by OnApplicationPause to whether the application is currently paused.
    /// </summary>
    public bool _isPaused;

    private float _cachedSpeed;

    [Inject]
    public GeneralParameterConfigModel generalParmsModel { get; set; }

    [Inject]
    public ProgressStateModel progressStateModel { get; set; }

    public GameObject pauseGamePanel;
    public GameObject pauseHudButton;

    public GameObject countDownScreen;
    public Text countDownTxt;

    [Header("Revive")]

    public GameObject revivePanel;
    public GameObject backgroundScreen;

    [Header("Buy Hearts Dialog")]
    // Buy hearts dialog
    public GameObject buyHeartsPanel;
    public Text buyHeartsDialogContent;

    public GameObject EndGameDialog;
    public GameObject mainMenuPanel;

    public GameObject unlockCharacterPopup;
    public Transform PopUpCharacterHolder;
    public Text PopUpCharacterName;
    public Text PopUpFlavor;

    public GameObject unlockStuffCamera;

    [Header("Settings Modal")]
    public GameObject settingsButt;
    public GameObject settingsModal;

    public SoundAndMusic soundAndMusic;
    public Button soundButton;
    public Button musicButton;
    public bool dontShowBanner = true;
    public bool isInRevive = false;

    public Button googleButton;

    public Button facebookButton, facebookLoggedinButton;

    [Header("Generic Alert Panel")]

    public GameObject genericAlertPanel;
    public Image genericAlertPanelImage;
    public Text genericAlertTitle;
    public Text genericAlertMessage;
    public Button genericAlertButton;
    public Text genericButtonText;

    [Header("Generic Wait Box")]

    public GameObject genericWaitBox;
    public Text genericWaitBoxMessage;

    [Header("HUD")]
    public GameObject HRbar;

    [Header("Main Menu")]
    public GameObject chooseBearButt;
    public GameObject BanerToUnlock;

    public Button revivebutton;
    public Text hearts;
    public Text heartsNeded;
    public Text heartsHudTxt;
    public Text honey;

    public Image honeyRushFillBar;
    public Image honeyRushGlowingFillBar;

    public Transform star;
    public Transform starStartPosition;

    public Image ReviveFillBarImage;
    public Image reviveHeartFillBarImage;

    public GameObject honeyImage;

    public GameObject moreGamesButton;
    public GameObject freeVideoButton;

    public GameObject bustedPanel;

    public Text scoreBusted;

    public Text totalScoreBusted;

    public Image lvlFillBar;
    public Text lvlAtBustedPanel;

    public Text NextCharBannerText;
    public Text NextCharBannerPointsNumber;
    public Image SmallBearIcon;

    public Text ContactingStoreLabel;

    Animator bustedScoreAnim;

    public Text HighScoreText;
    public NewHighScoreAnimation highScoreLabelScript;

    public bool startCount;

    void Awake()
    {
        base.Awake();

        // Registers this instance on the game manager in Awake, so the UI is reachable before any
        // Start runs.
        GameManager.gameManager._userInterface = this;

        countDownTxt.text = string.Empty;
    }

    void Start()
    {
        base.Start();

        soundAndMusic.Initialize();

        bustedScoreAnim = scoreBusted.GetComponent<Animator>();
    }

    /// <summary>
    /// Adds to the current fill instead of setting it. Image clamps fillAmount to 0..1, so the call
    /// with 1 from OpenRevivePanel fills the bar whatever its level was.
    /// </summary>
    public void FillReviveBar(float amount)
    {
        ReviveFillBarImage.fillAmount += amount;
    }

    public void HideRevivePanel()
    {
        // Clearing isInRevive first makes CloseAlert take the plain close path afterwards.
        isInRevive = false;
        backgroundScreen.SetActive(false);
        revivePanel.SetActive(true);
        pauseHudButton.SetActive(true);
        revivebutton.interactable = false;

        GameManager.uISlideSystem.PlayHUDActivate();
        GameManager.uISlideSystem.RevivePanelDeactivate();
    }

    public void SetPreGameUI()
    {
        runStarted = false;
        mainMenuPanel.gameObject.SetActive(true);
        settingsButt.SetActive(true);
        chooseBearButt.SetActive(true);
        moreGamesButton.SetActive(true);
        pauseHudButton.SetActive(false);
        honeyImage.SetActive(false);
        HRbar.SetActive(false);
        countDownScreen.SetActive(false);
    }

    public void SetInGameUI()
    {
        runStarted = true;
        pauseHudButton.SetActive(true);
        honeyImage.SetActive(true);
        HRbar.SetActive(true);
        mainMenuPanel.SetActive(false);
        settingsButt.SetActive(false);
        chooseBearButt.SetActive(false);
        moreGamesButton.SetActive(false);
    }

    public void ResetIntro()
    {
        mainMenuPanel.SetActive(true);
    }

    /// <summary>
    /// Invoke looks the method up by name on this component, so panelName must match a method of
    /// UserInterface.
    /// </summary>
    public void InvokePanel(string panelName, float delay = 0)
    {
        Invoke(panelName, delay);
    }

    public void SetScores(int topScore, int currentScore)
    {
        scoreBusted.text = " ";

        StartCoroutine(CountdownScore(currentScore, topScore));
    }

    /// <summary>
    /// Waits one second, flashes the digits 0 to 9 about 8 ms apart, then shows the real score.
    /// WaitForSeconds runs on scaled time, so the count stalls while timeScale is 0. The high-score
    /// animation triggers only when this run reached a high score, and the top score text is
    /// written in both cases.
    /// </summary>
    IEnumerator CountdownScore(int score, int topScore)
    {
        yield return new WaitForSeconds(1f);

        for (var i = 0; i < 10; i++)
        {
            scoreBusted.text = i.ToString();
            yield return new WaitForSeconds(8f / 1000f);
        }

        scoreBusted.text = score.ToString();

        if (GameManager.gameStats.reachedHighScore)
        {
            bustedScoreAnim.SetTrigger("startAnim");
            totalScoreBusted.text = topScore.ToString();
        }

        totalScoreBusted.text = topScore.ToString();
    }

    public void OpenBustedPanel()
    {
        // When the death manager holds characters unlocked this run, its PopUp takes over, and the
        // interstitial and busted panel here are skipped.
        GameManager.uISlideSystem.DeactivateOnBusted();

        if (GameManager.deathManager.unlockedCharacters.Count != 0)
        {
            GameManager.deathManager.PopUp();
        }
        else
        {
            GameManager.deathManager.interstitialRunCount++;

            // An interstitial needs both enough runs and enough time. With the defaults of 5 runs
            // and 45 seconds, the fifth death 50 seconds after the last ad shows one and resets
            // both counters. The fifth death at 30 seconds shows none, and the run count keeps
            // climbing.
            var numberOfRunsBeforeInterstitial = generalParmsModel.GetInt("NumberOfRunsBeforeInterstitial", 5);
            var showInterstitialBecauseOfRunsCount = GameManager.deathManager.interstitialRunCount >= numberOfRunsBeforeInterstitial;

            var minTime = (float)(generalParmsModel.GetInt("MinimalTimeBetweenInterstitials", 45));
            var showInterstitialBecauseOfTime = Time.time - GameManager.deathManager.timestampOfLastInterstitial > minTime;

            if (showInterstitialBecauseOfTime && showInterstitialBecauseOfRunsCount)
            {
                GameManager.deathManager.interstitialRunCount = 0;
                GameManager.deathManager.timestampOfLastInterstitial = Time.time;
                MasterAudio.StopPlaylist();
                var popupsProvider = (IPopupsProvider)GameApplication.Instance.LocationManager;
                popupsProvider.Show(ApplicationLocation.Interstitial, true);
            }

            // The music playlist starts whether or not an ad was shown, since the interstitial
            // branch stopped it.
            MasterAudio.StartPlaylist("Music");
            GameManager.userInterface.bustedPanel.SetActive(true);

            GameManager.bustedPanel.startGrowing = true; 
        }
    }

    public void OpenRevivePanel()
    {
        // With isInRevive set, a later CloseAlert ends the match and opens the busted panel
        // instead of only closing.
        isInRevive = true;
        GameManager.userInterface.freeVideoButton.SetActive(false);

        GameManager.uISlideSystem.PlayHUDDeactivate();
        GameManager.uISlideSystem.RevivePanelActivate();
        revivebutton.interactable = true;

        // Check if video ads are available before showing the 
        // button. Also only show it the first time (i.e. when
        // revivesLeft is equal to default number of revives).
        if (GameApplication.Instance.RewardedAds.IsReady)
        {
            GameManager.userInterface.freeVideoButton.SetActive(GameManager.deathManager.revivesLeft == GameManager.gameConfig.levelConfig.defaultReviveCount);
        }
        
        FillReviveBar(1.0f);
    }

    public void OpenBuyHardCurrencyPackDialog()
    {
        string priceString = HRShop.instance.GetLocalizedPrice("PackOfHearts");

        // The hearts count in the text is fixed at five and only the price comes from the shop.
        // The revive button stays disabled until the dialog closes.
        buyHeartsDialogContent.text = "Buy 5 hearts for " + priceString + "?";

        buyHeartsPanel.SetActive(true);

        revivebutton.interactable = false;
    }

    public void CloseBuyHardCurrencyPackDialog()
    {
        buyHeartsPanel.SetActive(false);

        revivebutton.interactable = true;
    }

    /// <summary>
    /// Closes the hearts dialog, hides every sliding panel, and shows the store label over the
    /// background screen.
    /// </summary>
    public void ShowConnectingScreen()
    {
        CloseBuyHardCurrencyPackDialog();
        GameManager.uISlideSystem.DeactivateAll();
        ContactingStoreLabel.gameObject.SetActive(true);
        backgroundScreen.SetActive(true);
    }

    public void HideConnectingScreen()
    {
        revivePanel.SetActive(true);

        ContactingStoreLabel.gameObject.SetActive(false);
        backgroundScreen.SetActive(true);
    }

    public void OpenSettingsModal()
    {
        settingsModal.SetActive(true);
    }

    public void HideSettingsModal()
    {
        settingsModal.SetActive(false);
        settingsButt.SetActive(true);
    }
  
    public void OpenNoConnectionPanel()
    {
        ShowAlert("No Internet Connecton", "Check your internet connection.", "OK");
    }

    public void HideNoConnectionPanel()
    {
        CloseAlert();
    }

    public void ShowSyncingScreen()
    {       
        ShowWaitBox("Downloading\ngame progress...");
    }

    public void SyncingSuccess()
    {
        CloseWaitBox();
        ShowAlert(" Download Successful!", "Game progress successfully\ndownloaded!", "Yeah!");
    }

    public void SyncingFailed()
    {
        CloseWaitBox();
        ShowAlert("Download Failed!", "Game progress\ndownload failed!", "OK");
    }

    public void SyncingCanceled()
    {
        SyncingFailed();
    }

    /// <summary>
    /// Shows the alert and freezes the game by setting timeScale to 0 until CloseAlert restores it.
    /// </summary>
    public void ShowAlert(string title = "", string message = "", string buttonText = "OK")
    {
        genericAlertTitle.text = title;
        genericAlertMessage.text = message;
        genericButtonText.text = buttonText;

        genericAlertPanel.SetActive(true);
        Time.timeScale = 0.0f;
    }

    /// <summary>
    /// During a revive, closing any alert ends the match: the revive panel is hidden, EndMatch is
    /// called and the busted flow runs, which may show an interstitial. Outside a revive, it only
    /// closes the alert and unfreezes the game.
    /// </summary>
    public void CloseAlert()
    {
        if (isInRevive)
        {
            genericAlertPanel.SetActive(false);
            Time.timeScale = 1.0f;

            HideRevivePanel();
            GameManager.gameStats.EndMatch();
            OpenBustedPanel();
        }
        else
        {
            genericAlertPanel.SetActive(false);
            Time.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// Like ShowAlert, this freezes time until CloseWaitBox runs. SyncingSuccess and SyncingFailed
    /// close it before showing their alert.
    /// </summary>
    public void ShowWaitBox(string message = "Working...") 
    {
        genericWaitBoxMessage.text = message;
       
        genericWaitBox.SetActive(true);
        Time.timeScale = 0.0f;
    }

    public void CloseWaitBox()
    {
        genericWaitBox.SetActive(false);
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// An active countdown is ended first. The pause then applies only when the game is not already
    /// paused, the intro is done and the player's match status is Playing. A second call while
    /// paused changes nothing, so a loss of focus can call it freely.
    /// </summary>
    public void PauseGame()
    {
        if (countDownScreen.activeInHierarchy)
        {
            GameManager.uISlideSystem.EndCountDown();
        }

        if (!isGamePased && GameManager.mainMenu.introDone && GameManager.gameStats.matchStateModel.Player.matchStatus == MatchStatus.Playing)
        {
            isGamePased = true;

            Time.timeScale = 0F;

            MasterAudio.PlaySound("default_button");

            _cachedSpeed = GameRuntimeData.instance.currentSpeed;

            GameManager.userInterface.pauseGamePanel.SetActive(true);

            GameManager.uISlideSystem.DeactivateAll();
        }
    }

    /// <summary>
    /// Unfreezes the game immediately and restores the HUD. OnResume instead hides the pause panel
    /// and starts the countdown.
    /// </summary>
    public void ResumeGame()
    {
        Time.timeScale = 1.0f;
        isGamePased = false;

        GameManager.uISlideSystem.PlayHUDActivate();
    }

    public void OnResume()
    {
        pauseGamePanel.SetActive(false);
        GameManager.uISlideSystem.StartCountDown();
    }

    public void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            _isPaused = true;
        }
        else
        {
            _isPaused = false;
        }
    }

    public void OnApplicationFocus(bool focusStatus)
    {
        // Losing focus pauses the game. PauseGame's own checks skip the pause outside a run or
        // when the game is already paused.
        if (focusStatus==false)
        {
            PauseGame();
        }
    }

    

    /// <summary>
    /// Shows RUN! for two scaled seconds, then clears the text and hides the countdown screen.
    /// </summary>
    IEnumerator ShowRunText()
    {
        GameManager.userInterface.countDownTxt.text = "RUN!";

        yield return new WaitForSeconds(2);

        GameManager.userInterface.countDownTxt.text = string.Empty;

        GameManager.userInterface.countDownScreen.SetActive(false);
    }

    /// <summary>
    /// Starts the player running, removes the background screen and re-enables input before the
    /// RUN! text appears.
    /// </summary>
    public void StartRuningNow()
    {
        PlayerController.Command(PlayerCommand.RUN_START);
        GameManager.userInterface.backgroundScreen.SetActive(false);
        GameManager.playerInputs.inputsEnabled = true;
        StartCoroutine(ShowRunText());
    }

    public void Quit()
    {
        GameManager.gaevents.QuitTheApp();
    }

    public void CancelQuit()
    {
        // Only hides the quit dialog.
        GameManager.userInterface.EndGameDialog.SetActive(false);
    }
}
