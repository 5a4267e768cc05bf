/*
 * Runs the start-of-run flow and the restart paths for the menu scene. Start shows the pre-game UI
 * and allows a tap half a second later. TapToStart then starts the match and runs a timed intro
 * coroutine that ends in IntroDone, which starts the chase and brings in the HUD after a further
 * delay. CommonReset holds the cleanup that both restart paths share. ResetLevel goes straight
 * back into play with the intro skipped, while RetryRun returns to the pre-game state and needs a
 * new tap. SetupPlayerMesh swaps the player's visible models for the current character.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TabTale;
using ModestTree;

public class MainMenu : TabTale.GameView
{
	/// <summary>
	/// Instances created by SetupPlayerMesh; each call destroys the previous ones and replaces
	/// them.
	/// </summary>
	public GameObject selectedBear;
	public GameObject selectedRushBear;
	public GameObject LoadingPanel;
	public GameObject canvas;
	/// <summary>
	/// Parallel to HoneySFX: both jar loops index HoneySFX with HoneyJars.Length, so HoneySFX needs
	/// at least as many entries.
	/// </summary>
	public Transform[] HoneyJars = new Transform[3];
	public ParticleSystem[] HoneySFX = new ParticleSystem[3];

	/// <summary>
	/// Set true only by DelayHud, once the intro and its 0.8 s HUD delay are over; CanTap clears it
	/// again.
	/// </summary>
	public bool introDone = false;
	/// <summary>
	/// Gates TapToStart. It becomes true only when CanTap fires, 0.5 s after StartNewGame, and
	/// RetryRun sets it back to false.
	/// </summary>
	private bool canTapToStart = false;

	[Inject]
	public TabTale.MatchStateModel matchStateModel { get; set; }

	[Inject]
	public SessionStartTimeOutSignal sessionStartTimeOutSignal {get;set;}

	[Inject]
	public ProgressStateModel progressStateModel { get; set; }

	
	void Awake()
	{
		base.Awake ();
		// Registers this instance as the game manager's main menu.
		GameManager.gameManager._mainMenu = this;
	}

	void Start()
	{
		StartNewGame();
		base.Start ();
		GameManager.userInterface.HighScoreText.text = GameManager.gameStats.highScore.ToString();
	}

	public void StartNewGame()
	{
		GameManager.userInterface.SetPreGameUI();
		// Invoke looks the method up by its string name, so renaming CanTap silently stops taps
		// from ever being accepted.
		Invoke("CanTap", 0.5f);
	}

	void CanTap()
	{
		canTapToStart = true;
		introDone = false;
	}

	public void TapToStart()
	{
		if(canTapToStart)
		{
			// Analytics and the session timeout signal are sent before the match itself starts.
			GameManager.gaevents.RunningBear();
			GameManager.gaevents.RunLenghtStart(Time.time);
			GameManager.gaevents.IncreaseRunCount();
	
			sessionStartTimeOutSignal.Dispatch();

			StartGame();
			GameManager.userInterface.SetInGameUI();
			GameManager.gameStats.reachedHighScore = false;
			GameManager.userInterface.HighScoreText.text = "0";
			GameManager.userInterface.highScoreLabelScript.CrownImage.gameObject.SetActive(false);
			StartCoroutine(IntroRoutine());
		}
	}

	/// <summary>
	/// Timeline: 0.1 s after the player and chaser intros the camera intro starts. After another
	/// 0.55 s the jars are stolen, and after a further 0.873 s IntroDone runs, about 1.52 s in all.
	/// The camera then blends to its follow pose.
	/// </summary>
	public IEnumerator IntroRoutine()
	{
		GameManager.userInterface.pauseHudButton.SetActive(false);
		PlayerController.IntroAction();
		GameManager.npcBase.chaser.IntroAction();
		yield return new WaitForSeconds(0.1f);
		CameraController.IntroAction();
		yield return new WaitForSeconds(0.55f);
		// Showing the jars first and then hiding them again restarts each jar's particle effect
		// from a cleared state.
		ResetJars();
		StealJars();
		yield return new WaitForSeconds(0.877f - 0.004f);
		IntroDone();
		
		CameraController.IntroDone();
		
		Vector3 posStart = Camera.main.transform.position;
		Quaternion rotStart = Camera.main.transform.rotation;
		// Same end pose as IntroRoutineFromReset snaps to, so a change here has to be made in both
		// places.
		Vector3 posEnd = new Vector3(0f,0.9f,-0.8f);
		Quaternion rotEnd = Quaternion.Euler(Vector3.right * 25.0f);
		float counter = 0.0f;
		// t can go slightly past 1 on the last frame (for example counter 0.11 gives t 1.1), but
		// Lerp clamps t, so the camera ends exactly at posEnd and rotEnd.
		while (counter <= 0.1f) {
			counter += Time.deltaTime;
			float t = counter/0.1f;
			Camera.main.transform.position = Vector3.Lerp(posStart,posEnd,t);
			Camera.main.transform.rotation = Quaternion.Lerp(rotStart,rotEnd,t);
			
			yield return null;
		}
		CameraController.Set(CameraState.FOLLOW);
		
	}

	void StartGame()
	{
		// The match is always started in level "0".
		matchStateModel.StartMatchInLevel(0.ToString());
	}

	/// <summary>
	/// Restart version of the intro: it skips the timed steps and the camera blend and snaps the
	/// camera straight to the follow pose.
	/// </summary>
	public void IntroRoutineFromReset()
	{
		IntroDone();
		CameraController.IntroDone();
		GameManager.userInterface.pauseHudButton.SetActive(false);
		
		Camera.main.transform.position = new Vector3(0f,0.9f,-0.8f);
		Camera.main.transform.rotation = Quaternion.Euler(Vector3.right * 25.0f);
		CameraController.Set(CameraState.FOLLOW);
	}

	
	/// <summary>
	/// Shared end of both intro paths: running starts, the chaser switches to CHASE, and the HUD is
	/// shown 0.8 s later.
	/// </summary>
	public void IntroDone()
	{
		GameManager.userInterface.StartRuningNow();
		GameRuntimeData.instance.OnGameStart();
		GameManager.npcBase.chaser.SetState(ChaserState.CHASE);
		PlayerController.instance.shadowBlob.enabled = true;
		// Called by its string name, like CanTap.
		Invoke("DelayHud",0.8f);
	}

	public void DelayHud()
	{
		introDone = true;
		GameManager.userInterface.pauseHudButton.SetActive(false);
		GameManager.uISlideSystem.PlayHUDActivate();
	}
	
	/// <summary>
	/// Shows the loading panel and hides the canvas before loading the character-select scene by
	/// name.
	/// </summary>
	public void SelectBear()
	{
		GameManager.gaevents.StoreEntering();
		GameManager.gaevents.StoreEnterClicked(Time.time);
		
		LoadingPanel.SetActive(true);
		canvas.SetActive(false);
		Application.LoadLevel("ChoseCharacter");
	}

	public void CommonReset()
	{
		// The match is ended in the stats before they are reset further down.
		GameManager.gameStats.EndMatch();

		ResetJars();

		// FindGameObjectWithTag returns a single object, so only one tagged effect is returned to
		// the pool per reset.
		GameObject powerUpEffect = GameObject.FindGameObjectWithTag("TurnOffByEvent");

		if(powerUpEffect != null)
		{
			HRPool.Free(powerUpEffect);
		}
		// Looks up the pooled chaser effect under the player character by its exact instantiated
		// clone name.
		UnityEngine.Transform chaserPowerUpEffect = PlayerController.instance.playerCharacter.transform.FindChild("GirlsCatchTheBear1(Clone)");
		if(chaserPowerUpEffect != null)
		{
			HRPool.Free(chaserPowerUpEffect.gameObject);
		}
		GameManager.powerUps.ResetFillBar();
		GameManager.gameStats.ResetGameStats();
		GameManager.worldManager.Initalize();
		PlayerController.Initialize();
		
		GameRuntimeData.Initialize();
		// Time scale goes back to normal speed and the paused flag is cleared, so a reset made
		// from a paused or revive state starts unpaused.
		Time.timeScale = 1.0f;
		GameManager.userInterface.isGamePased = false;
		GameManager.userInterface.HideRevivePanel();
		GameManager.userInterface.bustedPanel.SetActive(false);
		GameManager.deathManager.shouldCooldown = false;
		GameManager.deathManager.Initialize();
		GameManager.deathManager.UpdateNextCharacterBanner();
		if(GameManager.bustedPanel != null)
		{
			GameManager.bustedPanel.ResetGrowing();
		}
		GameManager.userInterface.highScoreLabelScript.ClearAnim();
		// The crown and the stored high score are shown again; the start paths hide the crown once
		// play begins.
		GameManager.userInterface.highScoreLabelScript.CrownImage.gameObject.SetActive(true);
		GameManager.userInterface.HighScoreText.text = GameManager.gameStats.highScore.ToString();
	}

	
	/// <summary>
	/// Restarts at once, with input enabled and no tap or timed intro. The chaser is redrawn, set
	/// to chase and made to run, and the crown that CommonReset showed is hidden again.
	/// </summary>
	public void ResetLevel()
	{
		CommonReset();
		GameManager.playerInputs.inputsEnabled = true;
		StartGame();
		GameManager.userInterface.SetInGameUI();
		IntroRoutineFromReset();
		GameManager.npcBase.chaser.DrawGirlsBack();

		GameManager.npcBase.chaser.SetState(ChaserState.CHASE);
		GameManager.npcBase.chaser.GirlsRun();


		GameManager.gameStats.reachedHighScore = false;

		GameManager.userInterface.highScoreLabelScript.CrownImage.gameObject.SetActive(false);
		GameManager.gaevents.IncreaseRunCount();
	}
	
	/// <summary>
	/// Goes back to the pre-game state: input, the pause UI and the shadow are turned off.
	/// StartNewGame allows a new tap 0.5 s later.
	/// </summary>
	public void RetryRun()
	{
		CommonReset();
		canTapToStart = false;

		CameraController.Initialize();
		GameManager.npcBase.chaser.Initialize();
		GameManager.playerInputs.inputsEnabled = false;
		GameManager.userInterface.pauseGamePanel.SetActive(false);
		GameManager.userInterface.pauseHudButton.SetActive(false);
		PlayerController.instance.shadowBlob.enabled = false;

		StartNewGame();

		GameManager.gaevents.IncreaseRunCount();
	}
	
	/// <summary>
	/// Destroys any previous models, then builds the normal and rush models of the current
	/// character. Both are placed at the player character with zero local rotation, the normal
	/// model active and the rush model hidden, and their Animators are handed to the player
	/// character.
	/// </summary>
	public void SetupPlayerMesh()
	{
		if(selectedBear != null)
		{
			// Destroy takes effect at the end of the frame, so the old model lingers briefly
			// alongside the new one.
			Destroy(selectedBear);
		}
		
		selectedBear = Instantiate(UnlockCharacterManager.Core.CurrentCharacter.InGameModelPrefab.gameObject) as GameObject;


		if(selectedRushBear != null)
		{
			Destroy(selectedRushBear);
		}

		selectedRushBear = Instantiate(UnlockCharacterManager.Core.CurrentCharacter.InGameRushModelPrefab.gameObject) as GameObject;

		selectedBear.transform.localScale = Vector3.one;
		
		PlayerController.instance.playerCharacter.playerAnimator = selectedBear.GetComponent<Animator>();
		PlayerController.instance.playerCharacter.playerRushAnimator = selectedRushBear.GetComponent<Animator>();
		
		selectedBear.transform.position = PlayerController.instance.playerCharacter.transform.position;
		selectedRushBear.transform.position = PlayerController.instance.playerCharacter.transform.position;
		
		selectedBear.transform.SetParent(PlayerController.instance.playerCharacter.transform);
		selectedRushBear.transform.SetParent(PlayerController.instance.playerCharacter.transform);

		selectedBear.transform.localRotation = Quaternion.Euler(Vector3.zero);
		selectedRushBear.transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		selectedBear.SetActive(true);
		selectedRushBear.SetActive(false);
		PlayerController.instance.playerMesh = selectedBear;
	}

	/// <summary>
	/// Shows every jar and clears its particles without playing them.
	/// </summary>
	public void ResetJars()
	{
		for(int i = 0 ; i < HoneyJars.Length ; i++)
		{
			HoneyJars[i].gameObject.SetActive(true);
			HoneySFX[i].Clear();
		}
	}

	/// <summary>
	/// Hides every jar and restarts its particle effect.
	/// </summary>
	public void StealJars()
	{
		for(int i = 0 ; i < HoneyJars.Length ; i++)
		{
			HoneyJars[i].gameObject.SetActive(false);
			HoneySFX[i].Clear();
			HoneySFX[i].Play();
		}
	}

	public void ExitApplication()
	{
		Application.Quit();
	}
}
