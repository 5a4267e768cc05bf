/*
 * Runs a character-select screen. It builds a sideways row of small character models plus a hidden
 * large preview of each, and makes the row model nearest the center point the current character.
 * While a finger drags, the row holder follows it. On release a Tween snaps the holder to a fixed
 * x for the chosen index, and its per-update callback re-runs SlideCharacters to refresh scales
 * and selection. Each selection swaps the shown preview, the shadow materials and the UI panel
 * (owned, honey unlock, score unlock or mystery). Unlock buttons remove input and listen to HRShop
 * purchase events until a success or fail handler restores them.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using InControl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectSystem : GameView
{
	#region Members

	/// <summary>
	/// UI component whose Show/Hide/Populate calls present the selected character's name, flavor
	/// and unlock buttons; SelectCharacter and onButtonClosePopUp hide all its holders before
	/// showing one.
	/// </summary>
	public UICharacterSelectionHolder UIScript;
	/// <summary>
	/// Reference point for selection: the row model whose x is nearest center.x becomes current,
	/// and models grow as they get closer to it.
	/// </summary>
	public Transform center;
	/// <summary>
	/// Where the one active preview model is placed by ShowBear and
	/// EnableInputsOnUnlockScreenClosed.
	/// </summary>
	public Transform showOfBearSpawn;
	/// <summary>
	/// Parent of every row model, so moving this one transform slides the whole row.
	/// </summary>
	public Transform CharacterSlideHolder;

	/// <summary>
	/// Used only by checkIfInBlockZone; taps on characters are raycast from Camera.main instead.
	/// </summary>
	public Camera UICam;
	/// <summary>
	/// Set to true by checkIfInBlockZone when the pointer ray hits a collider tagged BoxBlocker.
	/// </summary>
	public bool blockZone = false;
	public Image blackOverLay;
	/// <summary>
	/// Shadow materials: ShowBear gives the selected row model shadowGold and every other model
	/// shadowBlack.
	/// </summary>
	public Material shadowBlack;
	public Material shadowGold;

	[Inject]
	public CurrencyStateModel currencyStateModel { get; set; }

	//Tween
	public Tween slideTween;
	/// <summary>
	/// Lower clamp for the holder's x, set in InitializeCharacters to center.x + 0.15 − 0.12 ×
	/// count; for example center.x 0 with 5 characters gives −0.45.
	/// </summary>
	private float leftmostX;
	/// <summary>
	/// Signed swipe delta from the last swipe update with non-zero delta; at release its sign picks
	/// the snap direction and its size picks how many extra slots to skip.
	/// </summary>
	public float lastDelta = 0f;
	[Inject]
	public IRateUsService rateUsService { get; set; }
	/// <summary>
	/// HighScore and TotalHoney are not read or written by this class's methods.
	/// </summary>
	public int HighScore;
	public int TotalHoney;

	#region SelectCharacter
	/// <summary>
	/// Row models, index-aligned with UnlockCharacterManager.Core.ListOfCharacters and
	/// PreviewCharacters.
	/// </summary>
	public List<GameObject> CharactersInSlider = new List<GameObject>();
	/// <summary>
	/// Large preview models with the same indices; ShowBear keeps only the selected one active.
	/// </summary>
	public List<GameObject> PreviewCharacters = new List<GameObject>();
	/// <summary>
	/// −1 means no selection. SelectCharacter returns early when given the current index, so
	/// setting −1 forces the next call to rebuild the UI.
	/// </summary>
	public int currentCharacterIndex = -1;
	#endregion
	/// <summary>
	/// While false, checkIfInBlockZone reports a block and every tap and swipe is ignored.
	/// </summary>
	public bool BearHolderActive = true;

	#region Tween Variables
	/// <summary>
	/// Release-speed thresholds, each divided by Screen.width when compared with |lastDelta|. For
	/// example, with a width of 1000 and |lastDelta| 0.006, the Mid threshold 0.005 is passed but
	/// not Top's 0.01, so the index moves two slots.
	/// </summary>
	public float BorderSlideLow = 1.5f;
	public float BorderSlideMid = 5f;
	public float BorderSlideTop = 10f;
	/// <summary>
	/// Multiplies the swipe delta before SlideCharacters divides it by Screen.width to get world
	/// units.
	/// </summary>
	public float SlidePower = 100f;
	/// <summary>
	/// Upper clamp for the holder's x, replaced by center.x in InitializeCharacters so the row
	/// cannot be dragged right past index 0.
	/// </summary>
	private float rightmostX = 5f;
	#endregion

	//Timers 
	private float counter = 0f;
	/// <summary>
	/// Last index passed to SetCurrentCharacterSelected.
	/// </summary>
	private int charIndex;
	/// <summary>
	/// Raised on swipe release. Update then counts NotificationRemoveDuration seconds before
	/// handling the current character's notification mark.
	/// </summary>
	private bool startTimer = false;

	public float NotificationRemoveDuration = 1f;

	/// <summary>
	/// Single live instance, set by the first Awake.
	/// </summary>
	public static CharacterSelectSystem Core = null;
	#endregion


	/// <summary>
	/// The first instance calls base.Awake and registers itself as Core and with GameManager. Any
	/// later instance destroys its GameObject without running base.Awake.
	/// </summary>
	private void Awake()
	{
		if (Core == null)
		{
			base.Awake ();

			Core = this;
			GameManager.gameManager._characterSelectSystem = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}
	}

	/// <summary>
	/// Records the index and sends the character's Name with Time.time to analytics.
	/// SlideCharacters calls this on every run, including each tween update.
	/// </summary>
	public void SetCurrentCharacterSelected(int index){
		charIndex = index;
		string bearName = UnlockCharacterManager.Core.ListOfCharacters[index].Name;
		GameManager.gaevents.TimeSpentOnBear(bearName, Time.time);
	}
		
	// Use this for initialization
	void Start () {
		base.Start ();
		// Prices are localized before InitializeCharacters, because its SelectCharacter(0) writes
		// LocalizedPrice into the unlock button text.
		UnlockCharacterManager.Core.GetLocalizedPrices();
		InitializeCharacters ();
		addGestureHandlers();

		// Shows the player's current soft currency amount.
		UIScript.TopRightScoreText.text = UnlockCharacterManager.Core.currencyStateModel.GetCurrency(Currency.softCurrency).value.ToString();	
	}

	/// <summary>
	/// Makes two models per character, a row model and a preview model, then selects index 0. Model
	/// i starts at holder x + 0.12·i, so sliding the holder left by 0.12·i brings model i to
	/// center.
	/// </summary>
	private void InitializeCharacters()
	{
		//Left most point
		leftmostX = center.position.x;

		// The holder starts at center, which puts model 0 on the center point; rightmostX is later
		// set to that same x.
		CharacterSlideHolder.position = center.transform.position;
		leftmostX += .15f;

		//Initialize Main Holders
		for (int i = 0; i < UnlockCharacterManager.Core.ListOfCharacters.Count; i++)
		{
			UnlockCharacterData tempData = UnlockCharacterManager.Core.ListOfCharacters[i];

			// Row models are spaced 0.12 apart along x at fixed z 1.5.
			Vector3 NewSpawnPos = new Vector3(CharacterSlideHolder.transform.position.x + .12f*i, CharacterSlideHolder.transform.position.y, 1.5f);

			//For slider position
			leftmostX -= .12f;

			GameObject NewCharacterPrefab = null;
			// Mystery characters use MysteryModel in both the row and the preview instead of
			// CharSelectionPrefab.
			if(tempData.CharacterType == ECharacterType.Normal)
			{
				NewCharacterPrefab = Instantiate (tempData.CharSelectionPrefab.gameObject, NewSpawnPos, Quaternion.Euler (0, 180, 0))as GameObject;
			}
			else
			{
				NewCharacterPrefab = Instantiate (tempData.MysteryModel.gameObject, NewSpawnPos, Quaternion.Euler (0, 180, 0))as GameObject;
			}
			NewCharacterPrefab.name = tempData.GameName;
			NewCharacterPrefab.transform.localScale = new Vector3 (.28f, .28f, .28f);
			NewCharacterPrefab.transform.SetParent(CharacterSlideHolder);
			// The IdleBreaker component is removed from row copies.
			if(NewCharacterPrefab.GetComponent<IdleBreaker>() != null){
				Destroy(NewCharacterPrefab.GetComponent<IdleBreaker>());
			}

			// For characters whose seen flag is false, the exclamation mark on the row copy is
			// hidden.
			if(!tempData.seen){
				CharNotification tempNotification = NewCharacterPrefab.GetComponent<CharNotification>();
				if(tempNotification != null){
					tempNotification.ExclamationMarkModel.gameObject.SetActive(false);
				}
			}

			CharactersInSlider.Add(NewCharacterPrefab);


			//Init Bears for Preview
			//--
			NewSpawnPos = new Vector3(0,0,0);
			// Preview copies spawn at the origin at 0.6 scale on layer 0; ShowBear moves the
			// active one to showOfBearSpawn.
			if(tempData.CharacterType == ECharacterType.Normal)
			{
				NewCharacterPrefab = Instantiate (tempData.CharSelectionPrefab.gameObject, NewSpawnPos, Quaternion.Euler (0, 180, 0))as GameObject;
			}
			else
			{
				NewCharacterPrefab = Instantiate (tempData.MysteryModel.gameObject, NewSpawnPos, Quaternion.Euler (0, 180, 0))as GameObject;
			}
			NewCharacterPrefab.name = tempData.GameName;
			NewCharacterPrefab.transform.localScale = new Vector3 (.6f, .6f, .6f);
			NewCharacterPrefab.layer = 0;

			// Preview copies always have their exclamation mark hidden.
			CharNotification NewCharNotification = NewCharacterPrefab.GetComponent<CharNotification>();
			if(NewCharNotification != null){
				NewCharNotification.ExclamationMarkModel.gameObject.SetActive(false);
			}

			PreviewCharacters.Add(NewCharacterPrefab);

		}

		// Model 0 starts at the maximum scale that SlideCharacters allows, 0.4.
		CharactersInSlider [0].transform.localScale = new Vector3 (.4f, .4f, .4f);

		//Show Current Selected Bear
		ShowBear (0);

		rightmostX = center.transform.position.x;
		CharactersInSlider[0].transform.FindChild("Shadow").GetComponent<Renderer>().material = shadowGold;
		// ShowBear(0) already ran, but currentCharacterIndex is still reset to −1 so
		// SelectCharacter(0) does not return early and the UI panel gets filled.
		currentCharacterIndex = -1;
		SelectCharacter (0);
	}

	/// <summary>
	/// addGestureHandlers and removeGestureHandlers are paired; the unlock-screen methods switch
	/// between them.
	/// </summary>
	public void addGestureHandlers()
	{	
		// Add listeners for all gestures on InputManager.
		InputTouchMobileManager.Core.TapTouchEvent += onPlayerTap;
		InputTouchMobileManager.Core.SwipeTouchEvent += onPlayerSwipe;
	}

	public void removeGestureHandlers()
	{
		InputTouchMobileManager.Core.TapTouchEvent -= onPlayerTap;
		InputTouchMobileManager.Core.SwipeTouchEvent -= onPlayerSwipe;
	}

	/// <summary>
	/// Picks with Camera.main at the touch point. Only a row model other than the current one gives
	/// an index, and onNearbyCharacterTap has already selected it and started the snap.
	/// </summary>
	public void onPlayerTap(Vector3 touchPos)
	{
		if(checkIfInBlockZone()) 
			return;
		
		var ray = UnityEngine.Camera.main.ScreenPointToRay(touchPos);
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit))
		{
			int nearbyIndex = onNearbyCharacterTap(hit.collider.gameObject);
			if (nearbyIndex != -1)
			{
				currentCharacterIndex = nearbyIndex;
			}
		}
	}

	/// <summary>
	/// Start and Active phases drag the row directly; End picks a target index from the last swipe
	/// speed and snaps to it with a tween.
	/// </summary>
	public void onPlayerSwipe(Vector3 touchPos, float delta, float dur, InputPhaseEnum phase)
	{
		if(checkIfInBlockZone()) 
			return;
		
		if (phase == InputPhaseEnum.Start || phase == InputPhaseEnum.Active)
		{
			// A new drag also cancels any pending notification timer.
			if (phase == InputPhaseEnum.Start) {
				startTimer = false;
				counter = 0f;
				// A snap still running stops, so it does not pull against the finger.
				if (slideTween != null) {
					slideTween.Destroy ();
				}
			}
			// The drag direction comes from the change between the input manager's previous and
			// current positions, and that sign is applied to delta.
			float deltaX = InputTouchMobileManager.Core.currentInputPos.x - InputTouchMobileManager.Core.prevInputPos.x;
			float sign = 1;
			if (deltaX < 0) {
				sign = -1;
			}
			// Frames with zero delta keep the previous lastDelta, so the release uses the last
			// real movement.
			if (delta != 0) {
				lastDelta = sign * delta;
			}
			// Moves the holder by sign·delta·SlidePower/Screen.width (clamped) and takes the
			// nearest model as current; for example 120 over a 1000-wide screen moves it 0.12, one
			// slot.
			currentCharacterIndex = SlideCharacters (sign * delta * SlidePower);
		}

		if (phase == InputPhaseEnum.End)
		{
			if (slideTween != null) 
			{
				slideTween.Destroy ();
			}

			Vector3 endPoint = new Vector3 (3.7f, CharacterSlideHolder.position.y, 1.5f);
			//Left = 1 , Right = -1
			int direction = -1;
			if (lastDelta < 0)
				direction = 1;
			
			float extraTime = 0f;
				
			// From fastest to slowest, the speed bands add 3, 2 or 1 slots plus 0.45, 0.3 or 0.15
			// s to the snap time. Slower swipes keep the nearest index. Every result is clamped to
			// the list range.
			if (Mathf.Abs (lastDelta) > BorderSlideTop / Screen.width) {
				currentCharacterIndex = Mathf.Clamp (currentCharacterIndex + direction * 3, 0, CharactersInSlider.Count - 1);
				extraTime = 0.45f;
			} else if (Mathf.Abs (lastDelta) <= BorderSlideTop / Screen.width && Mathf.Abs (lastDelta) > BorderSlideMid / Screen.width) {
				currentCharacterIndex = Mathf.Clamp (currentCharacterIndex + direction * 2, 0, CharactersInSlider.Count - 1);
				extraTime = 0.3f;
			} else if (Mathf.Abs (lastDelta) <= BorderSlideMid / Screen.width && Mathf.Abs (lastDelta) > BorderSlideLow / Screen.width) {
				currentCharacterIndex = Mathf.Clamp (currentCharacterIndex + direction * 1, 0, CharactersInSlider.Count - 1);
				extraTime = 0.15f;
			}

			// Snap target x = 3.7 − 0.12·index; for example index 3 gives 3.34.
			endPoint.x = 3.7f - (currentCharacterIndex * .12f);

			// Snaps over 0.5 s plus the band's extra time, running easeCharacter on each tween
			// update.
			slideTween = new Tween (CharacterSlideHolder, endPoint, 0.5f + extraTime, TweenManager.Core.tweenCurve, 1f);
			slideTween.UpdateCallbackEvent += new Tween.UpdateCallback (easeCharacter);
			TweenManager.Core.StartTween (slideTween);

			// Starts the notification timer that Update checks.
			startTimer = true;
			counter = 0f;
		}
	}

	/// <summary>
	/// After NotificationRemoveDuration seconds from release, it reads the current character's seen
	/// flag. If the flag is true and the row model has a CharNotification, it hides the mark,
	/// replays ExclamationSFX and calls SetSeenFalse. The counter is added to after the check, so
	/// the action fires on the first frame where the time so far reaches the duration.
	/// </summary>
	void Update()
	{
		if (startTimer) 
		{
			if (counter >= NotificationRemoveDuration) 
			{
				startTimer = false;
				counter = 0f;
				if (UnlockCharacterManager.Core.ListOfCharacters [currentCharacterIndex].seen)
				{
					CharNotification tempNotification = CharactersInSlider [currentCharacterIndex].GetComponent<CharNotification> ();
					if (tempNotification != null) {
						tempNotification.ExclamationMarkModel.gameObject.SetActive (false);
						tempNotification.ExclamationSFX.Clear ();
						tempNotification.ExclamationSFX.Play ();
						UnlockCharacterManager.Core.SetSeenFalse (currentCharacterIndex);
					}
				}
			}
			counter += Time.deltaTime;
		}
	}


	/// <summary>
	/// Passes move false so the tween alone positions the holder; only the scales and the selection
	/// are recomputed.
	/// </summary>
	public void easeCharacter(Tween tw)
	{
		SlideCharacters (0, false);
	}

	/// <summary>
	/// Returns true while BearHolderActive is false, or when a ray from UICam at
	/// Input.mousePosition hits a BoxBlocker-tagged collider, so the gesture handlers drop input
	/// over those colliders.
	/// </summary>
	public bool checkIfInBlockZone(){
		if (!BearHolderActive) {
			return true;
		}
		var ray = UICam.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;

		if (Physics.Raycast (ray, out hit)) {
			if (hit.collider.gameObject.CompareTag ("BoxBlocker")) {
				blockZone = true;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the tapped row model's index only when it differs from the current one. That case
	/// also selects it, logs it and starts a 0.5 s snap. Tapping the current model or any other
	/// object returns −1.
	/// </summary>
	public int onNearbyCharacterTap(GameObject whichCharacter)
	{
		int index = CharactersInSlider.FindIndex(delegate(GameObject go)
			{
				return go == whichCharacter;
			});
		if(index != -1)
		{
			if (currentCharacterIndex != index) {
				SelectCharacter (index);

				SetCurrentCharacterSelected (index);

				if (slideTween != null) 
				{
					slideTween.Destroy ();
				}

				Vector3 endPoint = new Vector3 (3.7f, CharacterSlideHolder.position.y, 1.5f);
				// Same target formula as the swipe release: 3.7 − 0.12·index.
				endPoint.x = 3.7f - (currentCharacterIndex * .12f);

				slideTween = new Tween (CharacterSlideHolder, endPoint, 0.5f, TweenManager.Core.tweenCurve, 1f);
				slideTween.UpdateCallbackEvent += new Tween.UpdateCallback (easeCharacter);
				TweenManager.Core.StartTween (slideTween);
				return index;
			}
		}
		return -1;
	}
		

	/// <summary>
	/// With move true, it shifts the holder by delta/Screen.width and clamps it between leftmostX
	/// and rightmostX. It then rescales every row model by its distance from center and selects the
	/// nearest one, keeping the first on a tie because of the strict comparison.
	/// </summary>
	private int SlideCharacters (float delta, bool move = true)
	{
		int indexOfChar = -1;

		if (move) 
		{
			Vector3 oldPos = CharacterSlideHolder.transform.position;
			oldPos.x += delta / Screen.width;

			if (oldPos.x < leftmostX) {
				oldPos.x = leftmostX;
			} else if (oldPos.x > rightmostX) {
				oldPos.x = rightmostX;
			}

			CharacterSlideHolder.transform.position = oldPos;
		}

		float dist = 0f;
		float minDist = 1000000f;
		for (int i = 0; i < CharactersInSlider.Count; i++) {
			GameObject tempCharacter = CharactersInSlider[i];

			Vector3 pos = tempCharacter.transform.position;
			tempCharacter.transform.position = pos;

			dist = Mathf.Abs (pos.x - center.position.x);
			// Scale = 0.4 − distance, clamped to [0.28, 0.4]; a distance of 0.05 gives 0.35, and
			// 0.12 or more gives 0.28.
			float newSize = .4f - dist;

			if (newSize > .4f) {
				newSize = .4f;
			} else if (newSize < .28f) {
				newSize = .28f;
			}

			CharactersInSlider [i].transform.localScale = new Vector3 (newSize, newSize, newSize);

			if (dist < minDist) {
				minDist = dist;
				indexOfChar = i;
			}
		}

		// Runs on every drag frame and tween update; SelectCharacter's early return keeps the UI
		// from being rebuilt while the index stays the same.
		SelectCharacter (indexOfChar);
		SetCurrentCharacterSelected (indexOfChar);
		return indexOfChar;
	}

	//-------------------------------------------------------------------------------------------------

	private void ShowBear(int id)
	{
		// Only preview id is active, placed at showOfBearSpawn, turned to 180° and, unless it is
		// Mystery, given the Animator bool Action; its row shadow turns gold and all others turn
		// black.
		for (int i = 0; i < CharactersInSlider.Count; i++) 
		{
			if (i == id) 
			{
				PreviewCharacters[i].SetActive (true);
				PreviewCharacters [i].transform.position = showOfBearSpawn.position;

				#region Animator Control
				// Mystery previews are left without the Action animator call.
				if(UnlockCharacterManager.Core.ListOfCharacters[i].CharacterType != ECharacterType.Mystery)
				{
					PreviewCharacters[i].GetComponent<Animator>().SetBool("Action",true);
				}
				#endregion

				PreviewCharacters [i].transform.rotation = Quaternion.Euler (0, 180, 0);
				CharactersInSlider[i].transform.FindChild("Shadow").GetComponent<Renderer>().material = shadowGold;
			} 
			else 
			{
				PreviewCharacters[i].SetActive (false);
				CharactersInSlider[i].transform.FindChild("Shadow").GetComponent<Renderer>().material = shadowBlack;
			}
		}
	}
		

	//----------------------------------------------------------------------------
	#region SELECT CHARACTER

	private void SelectCharacter(int characterIndex)
	{
		// Guard that lets SlideCharacters call this every frame cheaply; set currentCharacterIndex
		// to −1 first to force a refresh.
		if (currentCharacterIndex == characterIndex)
			return;

		currentCharacterIndex = characterIndex;

		UnlockCharacterData tempData = UnlockCharacterManager.Core.ListOfCharacters[currentCharacterIndex];
		GameObject tempObj = CharactersInSlider [currentCharacterIndex];

		// All four holders are hidden first, so exactly one panel ends up visible.
		UIScript.HideDefaultHolder ();
		UIScript.HideHoneyUnlock ();
		UIScript.HideScoreUnlock ();
		UIScript.HideMystery ();

		ShowBear (currentCharacterIndex);

		// Only an unowned Mystery character gets the mystery panel with its price; this path
		// returns before the log line.
		if(!tempData.owned && tempData.CharacterType == ECharacterType.Mystery)
		{
			Debug.Log("showed mystery");
			UIScript.PopulateMystery();
			UIScript.ShowMystery();

			UIScript.BTNUnlockMysteryText.text = tempData.LocalizedPrice;
			return;
		}
		else
		{
			// Owned characters, including owned Mystery ones, keep the default holder. Unowned
			// ones swap it for the honey or score unlock holder according to UnlockType, with the
			// localized price on the button.
			UIScript.ShowDefault ();
			UIScript.PopulateDefaultHolder (tempData.GameName, tempData.GameFlavor);

			if (!tempData.owned) {
				UIScript.HideDefaultHolder ();
				if (tempData.UnlockType == EUnlockType.WithHoney) {
					UIScript.PopulateUnlockHoneyHolder (currencyStateModel.GetCurrency(Currency.softCurrency).value, tempData.Price);
					UIScript.ShowHoneyUnlock ();
					UIScript.BtnHoneyUnlockText.text = tempData.LocalizedPrice;
				} else {
					UIScript.PopulateUnlockScoreHolder (tempData.Price);
					UIScript.ShowScoreUnlock ();
					UIScript.BtnScoreUnlockText.text = tempData.LocalizedPrice;
				}
			}
		}

		Debug.Log ("Selected character  " + tempData.Name);
	}
	#endregion


	#region Inputs
	/// <summary>
	/// Sets the inactive flag, hides the row and unsubscribes gestures while a store or pop-up
	/// overlay is up.
	/// </summary>
	public void DisableInputsOnUnlockScreenOpen(){
		BearHolderActive = false;
		CharacterSlideHolder.gameObject.SetActive (false);
		removeGestureHandlers();
	}

	/// <summary>
	/// Reverses DisableInputsOnUnlockScreenOpen and puts the current preview back at
	/// showOfBearSpawn, undoing the lowered y that the unlock success handler sets.
	/// </summary>
	public void EnableInputsOnUnlockScreenClosed(){
		BearHolderActive = true;
		CharacterSlideHolder.gameObject.SetActive (true);
		PreviewCharacters [currentCharacterIndex].transform.position = showOfBearSpawn.position;
		addGestureHandlers();
	}
	#endregion
	//----------------------------------------------------------------------------
	#region Button Logic
	/// <summary>
	/// On button run tap.
	/// </summary>
	public void onButtonRunTap()
	{
		// Stores the selected entry as CurrentCharacter before logging it, showing the loading
		// panel and loading the Level scene asynchronously.
		UnlockCharacterManager.Core.CurrentCharacter = UnlockCharacterManager.Core.ListOfCharacters[currentCharacterIndex];

		GameManager.gaevents.PurchaseBearClick (UnlockCharacterManager.Core.CurrentCharacter.Name);

		MasterAudio.PlaySound ("default_button");

		GameManager.mainMenu.LoadingPanel.SetActive (true);
		Application.LoadLevelAsync("Level");
	}

	/// <summary>
	/// On button back tap.
	/// </summary>
	public void onButtonBackTap()
	{
		// Logs the exit time, then shows the loading panel and loads Level synchronously.
		GameManager.gaevents.StoreExitClicked(Time.time);

		GameManager.mainMenu.LoadingPanel.SetActive (true);
		Application.LoadLevel ("Level");
	}

	/// <summary>
	/// On button unlock tap.
	/// </summary>
	public void onButtonUnlockTap()
	{
		// Shows the store overlay, removes input, and subscribes to the purchase events for this
		// index's GameID; fail and cancel share one handler.
		UIScript.StoreContactHolder.gameObject.SetActive (true);
		DisableInputsOnUnlockScreenOpen ();

		HRShop.instance.purchaseSuccess += onUnlockSuccesful;
		HRShop.instance.purchaseFail += OnUnlockFail; 
		HRShop.instance.purchaseCancel += OnUnlockFail;
		HRShop.instance.BuyCharacter (UnlockCharacterManager.Core.ListOfCharacters[currentCharacterIndex].GameID); 
	}

	/// <summary>
	/// Input is restored and then removed again, leaving the row hidden and gestures off while the
	/// pop-up shows; onButtonClosePopUp brings them back.
	/// </summary>
	public void onUnlockSuccesful(string itemID)
	{
		EnableInputsOnUnlockScreenClosed ();

		rateUsService.SmallSatisfactionPointReached ();

		Debug.Log ("Unlock succesfull");
		UIScript.StoreContactHolder.gameObject.SetActive (false);
		MasterAudio.PlaySound ("character_unlocked");
		UnlockCharacterManager.Core.ListOfCharacters [currentCharacterIndex].owned = true;
		DisableInputsOnUnlockScreenOpen ();
			
		UnlockCharacterManager.Core.CurrentCharacter = UnlockCharacterManager.Core.ListOfCharacters [currentCharacterIndex];
		UIScript.PopulatePopUp (UnlockCharacterManager.Core.CurrentCharacter.GameName, UnlockCharacterManager.Core.CurrentCharacter.GameFlavor);
		UIScript.ShowPopUp ();
		// Lowers the preview to y −0.05 while the pop-up is shown.
		PreviewCharacters [currentCharacterIndex].transform.position = new Vector3 (showOfBearSpawn.position.x, -0.05f, showOfBearSpawn.position.z);

		//Remove listeners
		HRShop.instance.purchaseSuccess -= onUnlockSuccesful;
		HRShop.instance.purchaseFail -= OnUnlockFail; 
		HRShop.instance.purchaseCancel -= OnUnlockFail;
	}

	/// <summary>
	/// Serves both purchase flows, so it removes both success handlers; removing a delegate that
	/// was never added does nothing in C#.
	/// </summary>
	public void OnUnlockFail(string itemID)
	{
		HRShop.instance.purchaseSuccess -= onUnlockSuccesful;
		HRShop.instance.purchaseSuccess -= onUnlockMysterySuccess;
		HRShop.instance.purchaseFail -= OnUnlockFail; 
		HRShop.instance.purchaseCancel -= OnUnlockFail;

		EnableInputsOnUnlockScreenClosed ();
		UIScript.StoreContactHolder.gameObject.SetActive (false);
	}
		
	/// <summary>
	/// Same flow as onButtonUnlockTap, but success goes to onUnlockMysterySuccess.
	/// </summary>
	public void onButtonUnlockMysteryTap()
	{
		UIScript.StoreContactHolder.gameObject.SetActive (true);
		DisableInputsOnUnlockScreenOpen ();

		HRShop.instance.purchaseSuccess += onUnlockMysterySuccess;
		HRShop.instance.purchaseFail += OnUnlockFail; 
		HRShop.instance.purchaseCancel += OnUnlockFail;
		HRShop.instance.BuyCharacter (UnlockCharacterManager.Core.ListOfCharacters[currentCharacterIndex].GameID); 
	}

	/// <summary>
	/// Unsubscribes first. If the character is still Mystery, it becomes Normal and both its
	/// preview and row models are rebuilt from CharSelectionPrefab. It then marks the character
	/// owned and shows the pop-up with input off.
	/// </summary>
	public void onUnlockMysterySuccess(string itemID)
	{
		EnableInputsOnUnlockScreenClosed ();

		HRShop.instance.purchaseSuccess -= onUnlockMysterySuccess;
		HRShop.instance.purchaseFail -= OnUnlockFail; 
		HRShop.instance.purchaseCancel -= OnUnlockFail;

		UIScript.StoreContactHolder.gameObject.SetActive (false);
		MasterAudio.PlaySound ("character_unlocked");

		UnlockCharacterData tempCharData = UnlockCharacterManager.Core.ListOfCharacters [currentCharacterIndex];
		if(tempCharData.CharacterType == ECharacterType.Mystery)
		{
			tempCharData.CharacterType = ECharacterType.Normal;

			//Change Preview Bear;
			Vector3 spawn = Vector3.zero;
			Quaternion rot = Quaternion.identity;
			Vector3 scale = Vector3.one;

			// The new preview copies the old one's position, rotation and scale, so it appears in
			// place.
			GameObject tempGo = PreviewCharacters [currentCharacterIndex];
			spawn = tempGo.transform.position;
			rot = tempGo.transform.rotation;
			scale = tempGo.transform.localScale;

			GameObject newGo = Instantiate(tempCharData.CharSelectionPrefab.gameObject) as GameObject;
			newGo.transform.position = spawn;
			newGo.transform.rotation = rot;
			newGo.transform.localScale = scale;
			if(!tempCharData.seen){
				CharNotification tempNotification = newGo.GetComponent<CharNotification>();
				if(tempNotification != null){
					tempNotification.ExclamationMarkModel.gameObject.SetActive(false);
				}
			}

			Destroy(tempGo);
			// The list slot is overwritten so indices stay aligned with ListOfCharacters.
			PreviewCharacters [currentCharacterIndex] = newGo;

			//Change character in slider;
			tempGo = CharactersInSlider [currentCharacterIndex];
			spawn = tempGo.transform.position;
			rot = tempGo.transform.rotation;
			scale = tempGo.transform.localScale;

			newGo = Instantiate(tempCharData.CharSelectionPrefab.gameObject) as GameObject;
			newGo.transform.position = spawn;
			newGo.transform.rotation = rot;
			newGo.transform.localScale = scale;
			// The new row model is parented to the holder so it keeps sliding with the row.
			newGo.transform.parent = (CharacterSlideHolder);
			if(!tempCharData.seen){
				CharNotification tempNotification = newGo.GetComponent<CharNotification>();
				if(tempNotification != null){
					tempNotification.ExclamationMarkModel.gameObject.SetActive(false);
				}
			}

			Destroy(tempGo);
			CharactersInSlider [currentCharacterIndex] = newGo;
		}
		//------------------------

		UnlockCharacterManager.Core.ListOfCharacters [currentCharacterIndex].owned = true;
		// Removes input again while the pop-up is shown, as in onUnlockSuccesful.
		DisableInputsOnUnlockScreenOpen ();

		UnlockCharacterManager.Core.CurrentCharacter = UnlockCharacterManager.Core.ListOfCharacters [currentCharacterIndex];
		UIScript.PopulatePopUp (UnlockCharacterManager.Core.CurrentCharacter.GameName, UnlockCharacterManager.Core.CurrentCharacter.GameFlavor);
		UIScript.ShowPopUp ();
	}

	/// <summary>
	/// Rebuilds the panel for the current character as owned, honey or score unlock, then restores
	/// input and hides the pop-up.
	/// </summary>
	public void onButtonClosePopUp()
	{
		MasterAudio.PlaySound ("default_button");

		UnlockCharacterData tempData = UnlockCharacterManager.Core.ListOfCharacters[currentCharacterIndex];

		UIScript.HideMystery ();
		UIScript.HideDefaultHolder ();
		UIScript.HideScoreUnlock ();
		UIScript.HideHoneyUnlock ();

		if (tempData.owned)
		{
			UIScript.PopulateDefaultHolder (tempData.GameName, tempData.GameFlavor);
			UIScript.ShowDefault ();
		} 
		else if (tempData.UnlockType == EUnlockType.WithHoney) 
		{
			Debug.Log (">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> YOU HAVE " + currencyStateModel.GetCurrency(Currency.softCurrency).value);
			UIScript.PopulateUnlockHoneyHolder (currencyStateModel.GetCurrency(Currency.softCurrency).value, tempData.Price);
			UIScript.ShowHoneyUnlock ();
		} 
		else 
		{
			UIScript.PopulateUnlockScoreHolder (tempData.Price);
			UIScript.ShowScoreUnlock ();
		}

		EnableInputsOnUnlockScreenClosed ();

		UIScript.HidePopUp ();
	}

	public void onButtonUseNow()
	{
		MasterAudio.PlaySound ("default_button");
		// onButtonRunTap plays no button sound of its own, so this sound plays once before the
		// level loads.
		onButtonRunTap ();
	}
	#endregion
}
