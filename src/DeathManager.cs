/*
 * Handles the end of a run and what follows it. RunOver either ends the match and schedules the
 * busted panel when no revives remain, or schedules the revive panel. While shouldCooldown is
 * true, Update drains the revive bar each frame; when the bar reaches zero the match ends,
 * analytics are reported and Initialize resets the state. Hard-currency and rewarded-video revives
 * both lead to Revive, which restores the player, camera, time scale and chaser, and spends one
 * revive. Unlocked characters are previewed one per PopUp call, and closing or choosing a preview
 * retries the run.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TabTale;
using ModalResult = TabTale.Publishing.PopupEndResult;
using ModalResultHandler = TabTale.Publishing.PopupResultHandler;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.UI;

public class DeathManager : GameView
{
    /// <summary>
    /// Queue of characters to preview. UpdateNextCharacterBanner appends to it, and PopUp shows and
    /// removes the front entry.
    /// </summary>
    public List<UnlockCharacterData> unlockedCharacters;
    /// <summary>
    /// Preview instance spawned by PopUp. Every path that shows or leaves the popup destroys it and
    /// nulls it first, so at most one exists.
    /// </summary>
    public Transform characterPreviewModel;
    /// <summary>
    /// Set by PopUp and read by ClosePopUp and onButtonUseNow. Nothing here clears it.
    /// </summary>
    public UnlockCharacterData CurrentPreviewCharacter;
    /// <summary>
    /// While true, Update drains the revive bar. Every revive path sets it false; a video that is
    /// not fully watched sets it true again.
    /// </summary>
    public bool shouldCooldown;
    /// <summary>
    /// Reset from defaultReviveCount in Initialize and decremented in Revive. RunOver goes straight
    /// to busted only when it is exactly 0.
    /// </summary>
    public int revivesLeft;

    public int interstitialRunCount;
    public float timestampOfLastInterstitial;


    public bool videoReviveAvailable = true;
    
    /// <summary>
    /// Snapshot of what was offered and used for the current death, sent by AnaylticsRevive and
    /// then reset.
    /// </summary>
    private bool analyticsVideoAvail;
    private bool analyticsLifeAvail;
	private bool analyticsLifeUsed;
    public bool analyticsVideoUsed;
    
    [Inject]
    public IRateUsService rateUsService { get; set; }
    
    private void Awake()
    {
        // Registering in Awake means other objects can reach this through GameManager.deathManager
        // by the time their Start runs.
        GameManager.gameManager._deathManager = this;
    }

    private void Start()
    {
        base.Start();
        // The cooldown calls FillReviveBar with negative amounts, so the positive 1 here starts
        // the bar full.
        GameManager.userInterface.FillReviveBar(1f);
        this.Initialize();
        this.timestampOfLastInterstitial = Time.time;
    }

    public void Initialize()
    {
        this.shouldCooldown = false;
        // The revive count and ad readiness are reset here, at every new run and after every
        // busted ending.
        this.revivesLeft = GameManager.gameConfig.levelConfig.defaultReviveCount;
        // Ad readiness is read once per reset and not polled again, so an ad that loads later does
        // not change these flags until the next Initialize.
        this.videoReviveAvailable = GameApplication.Instance.RewardedAds.IsReady;
        this.analyticsVideoAvail = GameApplication.Instance.RewardedAds.IsReady;
        this.analyticsLifeAvail = GameManager.gameStats.AnalyticsCheckHardCurrencyRequirements();
		this.analyticsLifeUsed = false;
        this.analyticsVideoUsed = false;
    }
    
    private void Update()
    {
        // Drives the countdown every frame, including while Time.timeScale is 0, because the drain
        // uses unscaled time.
        this.ReviveButtonCooldown();
    }
    
    public void ResolveHardCurrencyRevive()
    {
        // Logged before the branch, so it is recorded whether or not the player can pay.
        GameManager.gaevents.RunLenght();
        MasterAudio.PlaySound("default_button");
        if (GameManager.gameStats.CheckHardCurrencyRequirements())
        {

            GameManager.gaevents.RunReviveForHearts(GameManager.gameStats.hardCurrencyRequirement);
            this.analyticsLifeUsed = true;
            this.Revive();
        }
        else
        {
            // Stops the drain so the bar does not run out while the purchase dialog is open.
            this.shouldCooldown = false;
            GameManager.gameStats.OnBuyHardCurrencyPackDialog();
            GameManager.gaevents.PurchaseHeartsClick("Pack of 5 hearts");
        }
    }
    
    private void Revive()
    {
        GameManager.gaevents.ReviveScreenShownWithHearts();
        this.shouldCooldown = false;
        // FindGameObjectWithTag returns a single object, so at most one tagged object is returned
        // to the pool per revive.
        var turnOffByEvent = GameObject.FindGameObjectWithTag("TurnOffByEvent");
        if (turnOffByEvent != null)
        {
            HRPool.Free(turnOffByEvent);
        }
        MasterAudio.PlaySound("revive-activated");
        PlayerController.instance.playerCharacter.bearFlying = false;
        CameraController.Set(CameraState.FOLLOW);
        // Restores normal speed, since the drain runs on unscaled time and does not depend on
        // this.
        Time.timeScale = 1f;
        GameManager.userInterface.HideRevivePanel();
        this.shouldCooldown = false;
        GameManager.userInterface.isGamePased = false;
        PlayerController.Command(PlayerCommand.REVIVE);
        // Re-enables the input that RunOver turned off.
        GameManager.playerInputs.inputsEnabled = true;
        // For example, with defaultReviveCount 2, two revives bring this to 0, and the next
        // RunOver goes straight to the busted panel.
        this.revivesLeft--;
        
        // The chaser is pulled back first, then switched to chase, then set running.
        GameManager.npcBase.chaser.DrawGirlsBack();
        GameManager.npcBase.chaser.SetState(ChaserState.CHASE);
        GameManager.npcBase.chaser.GirlsRun();
    }
    
    public void VideoRevive()
    {
        // Taps are ignored while the game UI is paused.
        if (GameManager.userInterface._isPaused)
        {
            return;
        }

        GameManager.gaevents.VideoReviveEvent();
        MasterAudio.PlaySound("default_button");
        // The bar is frozen while the ad plays. OnReviveAdsResult then either revives or restarts
        // the drain.
        this.shouldCooldown = false;
        ((IPopupsProvider) GameApplication.Instance.RewardedAds).Show(ApplicationLocation.RewardedAds, this.OnReviveAdsResult);
    }

    public void OnReviveAdsResult (IModalHandle handle, PopupResult result)
    {
        // Only a fully consumed ad revives. Any other result restarts the drain, so the player
        // still gets the remaining countdown.
        if (result.Result == ModalResult.ContentConsumed)
        {
            //get compensation
            this.Revive();
            analyticsVideoUsed = true;

            // After a video revive, the next hard-currency revive is made more demanding through
            // gameStats.
            GameManager.gameStats.IncreaseHardCurrencyRequirements();
        }
        else
        {
            this.shouldCooldown = true;
        }
    }
    

    public void UpdateNextCharacterBanner()
    {
        // AddRange appends to whatever is still queued. In this class, entries leave the queue
        // only through PopUp.
        this.unlockedCharacters.AddRange(UnlockCharacterManager.Core.GetUnlockedCharacters());

        int pointsLeft = -1;
        var nextCharacter = UnlockCharacterManager.Core.GetNextToUnlockCharacter(out pointsLeft);
        if (nextCharacter != null)
        {
            GameManager.userInterface.SmallBearIcon.sprite = nextCharacter.Icon;
            GameManager.userInterface.NextCharBannerPointsNumber.text = pointsLeft.ToString();
            // The banner unit word follows the unlock type: honey for WithHoney, points for every
            // other type.
            if (nextCharacter.UnlockType == EUnlockType.WithHoney)
            {
                GameManager.userInterface.NextCharBannerText.text = "honey";
            }
            else
            {
                GameManager.userInterface.NextCharBannerText.text = "points";
            }
        }
        else
        {
            // With no character left to unlock, the banner is hidden and flagged so it is not
            // shown again.
            GameManager.uISlideSystem.Deactivate(GameManager.uISlideSystem.unlockBanner);
            GameManager.userInterface.BanerToUnlock.SetActive(false);
            GameManager.userInterface.dontShowBanner= true;
        }
    }

    public void ReviveButtonCooldown()
    {
        if (this.shouldCooldown)
        {
            // At 0.2 per second, a full bar of 1 empties in 5 seconds of real time.
            GameManager.userInterface.FillReviveBar(Time.unscaledDeltaTime * -0.2f);
            // The run ends only on an exact 0, which relies on Image.fillAmount clamping at zero.
            if (GameManager.userInterface.ReviveFillBarImage.fillAmount == 0f)
            {
                // AnaylticsRevive runs before Initialize because the report uses revivesLeft,
                // which Initialize resets. Initialize also clears shouldCooldown, so this block
                // runs once per empty bar.
                GameManager.userInterface.revivebutton.interactable = false;
                GameManager.gameStats.EndMatch();
                GameManager.userInterface.OpenBustedPanel();
                this.AnaylticsRevive();
				Initialize();
            }
        }
    }

    public void SpeedUpCooldown()
    {
        // Has effect only while draining. Removing 0.3 at once equals 1.5 seconds of the normal
        // 0.2 per second drain.
        if (this.shouldCooldown)
        {
            GameManager.gaevents.ReviveSpeedUpAndHearts();
            GameManager.userInterface.FillReviveBar(-0.3f);
            Debug.Log(">>>>>>>>>>>>>>>>>>>>> REDUCED TIME");
        }
    }
    
    public void PopUp()
    {
        rateUsService.SmallSatisfactionPointReached();

        // Any earlier preview is destroyed first, so repeated calls do not stack models.
        if (characterPreviewModel != null)
        {
            Destroy(characterPreviewModel.gameObject);
            characterPreviewModel = null;
        }
        // The front entry is shown, then removed at the end of this block, so each call advances
        // one character. An empty queue goes straight to ClosePopUp and a retry.
        if (unlockedCharacters.Count > 0)
        {
            CurrentPreviewCharacter = unlockedCharacters[0];
            GameManager.userInterface.unlockCharacterPopup.SetActive(true);
            GameManager.userInterface.PopUpCharacterName.text = CurrentPreviewCharacter.GameName;
            GameManager.userInterface.PopUpFlavor.text = CurrentPreviewCharacter.GameFlavor;
            var charPreviwGo =((GameObject) Instantiate(CurrentPreviewCharacter.CharSelectionPrefab.gameObject));
            this.characterPreviewModel = charPreviwGo.transform;
            this.characterPreviewModel.position = GameManager.userInterface.PopUpCharacterHolder.position;
            characterPreviewModel.gameObject.GetComponent<Animator>().SetTrigger("Action");
            // The preview is scaled to 0.6 and turned 180 degrees around Y.
            characterPreviewModel.localScale = Vector3.one * 0.6f;
            characterPreviewModel.rotation = Quaternion.Euler(Vector3.up * 180f);
            var notification = characterPreviewModel.gameObject.GetComponent<CharNotification>();
            // The exclamation marker on the preview is hidden if the prefab has a CharNotification
            // component.
            if(notification!=null)
            notification.ExclamationMarkModel.gameObject.SetActive(false);
            unlockedCharacters.Remove(CurrentPreviewCharacter);
        }
        else
        {
            ClosePopUp();
        }
    }
    
    public void ClosePopUp()
    {
        if (CurrentPreviewCharacter != null)
        {
            // Because CurrentPreviewCharacter is not cleared, a ClosePopUp reached from an empty
            // queue marks the last previewed character again.
            UnlockCharacterManager.Core.SetSeenTrue(CurrentPreviewCharacter);
            Debug.Log(">>>>>>>>>>>>>>>>>>  set character seen notf " + this.CurrentPreviewCharacter.Name);

        }

        if (this.characterPreviewModel != null)
        {
            Destroy(characterPreviewModel.gameObject);
            characterPreviewModel = null;
        }
        GameManager.userInterface.unlockCharacterPopup.SetActive(false);
        GameManager.mainMenu.RetryRun();
    }

    public void onButtonUseNow()
    {
        // Selects the previewed character without marking it seen, unlike ClosePopUp.
        UnlockCharacterManager.Core.CurrentCharacter = CurrentPreviewCharacter;
        MasterAudio.PlaySound("default_button");
        if (characterPreviewModel != null)
        {
            Destroy(characterPreviewModel.gameObject);
            characterPreviewModel = null;
        }
        GameManager.userInterface.unlockCharacterPopup.SetActive(false);
        // The run is retried before the mesh is rebuilt, and the intro idle animation is played on
        // the new mesh.
        GameManager.mainMenu.RetryRun();
        GameManager.mainMenu.SetupPlayerMesh();
        PlayerController.instance.playerCharacter.playerAnimator.Play("IntroIdle");

    }

    public void RunOver()
    {
        // Unlocks count this run before EndMatch adds it to the saved totals.
        UpdateNextCharacterBanner();
        // Exact 0 check: the busted panel opens after 1 second and the state is reset. Otherwise
        // the revive panel opens after runOverDuration.
        if (this.revivesLeft == 0)
		{
            GameManager.gameStats.EndMatch();
            GameManager.userInterface.InvokePanel("OpenBustedPanel", 1f);
			Initialize();
        }
        else
        {
            GameManager.userInterface.InvokePanel("OpenRevivePanel", GameManager.gameConfig.levelConfig.runOverDuration);
        }

        // Input stays off until Revive turns it back on.
        GameManager.playerInputs.inputsEnabled = false;
        GameManager.userInterface.pauseHudButton.SetActive(false);
        Magnet.instance.DisableField();
    }
    
    private void AnaylticsRevive()   
    {
        // Revives used is defaultReviveCount minus revivesLeft. For example, a default of 2 with 1
        // left reports 1.
        GameManager.gameStats.analyticsService.ReviveReport(GameManager.gameStats.matchStateModel.GetLevel(), this.analyticsVideoAvail, this.analyticsLifeAvail, this.analyticsVideoUsed, this.analyticsLifeUsed, GameManager.gameStats.analyticBoughtItems, GameManager.gameConfig.levelConfig.defaultReviveCount - revivesLeft, 0);
        // Availability for the next report comes from the flag set at the last Initialize, not
        // from a fresh ad check.
        this.analyticsVideoAvail = this.videoReviveAvailable;
        this.analyticsLifeAvail = GameManager.gameStats.AnalyticsCheckHardCurrencyRequirements();
        this.analyticsLifeUsed = false;
        this.analyticsVideoUsed = false;
    }

   
}
