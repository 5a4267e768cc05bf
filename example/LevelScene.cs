/*
 * Builds the "Level" scene in code. Build makes each manager as its own root object with its
 * component, sets tuning values on the config components, then calls the helpers for the player,
 * chasers, camera and UI, and adds WorldManager last. BuildPlayer returns the controller, and
 * BuildChasers and BuildInterface read its playerCharacter, playerMesh and rush animator, so the
 * player must be built before them. Object names matter: GameSession.Press finds buttons by their
 * names, ignoring case. Slide reads an element's position when it is called, so it runs after the
 * element is parented.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The "Level" scene: GameManager and each subsystem on its own object, the player with its
    /// colliders and models, the chasers, the camera and the UI with the references each script
    /// reads.
    /// </summary>
    public static class LevelScene
    {
        /// <summary>
        /// Nothing here looks up existing objects, so calling Build twice makes a second copy of
        /// every manager, panel and button.
        /// </summary>
        public static void Build()
        {
            Example.Build.Add<GameManager>("GameManager");

            GameConfig config = Example.Build.Add<GameConfig>("GameConfig");
            // Plain offset vectors: the start view sits at z -1.2, following moves in to -0.8,
            // death closer still at -0.6, and the death screen pulls back farthest to -1.3.
            config.cameraStartOffsetPosition = new Vector3(0f, 0.6f, -1.2f);
            config.cameraFollowOffsetPosition = new Vector3(0f, 0.9f, -0.8f);
            config.cameraDeathOffsetPosition = new Vector3(0f, 0.6f, -0.6f);
            config.cameraDeathScreenOffsetPosition = new Vector3(0f, 0.4f, -1.3f);
            config.cameraTargetRollOffsetPosition = new Vector3(0f, -0.1f, 0f);
            // Each ramp kind has its own sound name, but all four share the "ObstacleHit" visual.
            // Effects builds a new set on each call, so no two fields share one instance.
            config.rampHard = Effects("obstacle-hit", "ObstacleHit");
            config.rampSoft = Effects("obstacle-soft", "ObstacleHit");
            config.rampBump = Effects("obstacle-bump", "ObstacleHit");
            config.rampRush = Effects("obstacle-smash", "ObstacleHit");

            // The config object is created but not returned, so code that needs PlayerConfig has
            // to find it in the scene.
            BuildPlayerConfig();
            Example.Build.Add<PowerUps>("PowerUps");
            // GameStats starts first, so DeathManager's first revive report reads its heart price.
            Example.Build.Add<GameStats>("GameStats");
            Example.Build.Add<DeathManager>("DeathManager");
            Example.Build.Add<TrackBuilder>("TrackBuilder");
            Example.Build.Add<PlayerInput>("PlayerInput");
            Example.Build.Add<GAevents>("GAevents");
            Example.Build.Add<GameRuntimeData>("GameRuntimeData");
            Example.Build.Add<EffectManager>("EffectManager");

            HRPool pool = Example.Build.Add<HRPool>("HRPool");
            // The pool starts with 2 entries.
            pool.initialPoolSize = 2;

            DoubleJarTweenManager jars = Example.Build.Add<DoubleJarTweenManager>("DoubleJarTweenManager");
            // Both ease fields get the same up-and-down arc, as two separate curve instances from
            // two Arc calls.
            jars.easeTypeBackOut = Example.Build.Arc();
            jars.easeTypeBackIn = Example.Build.Arc();

            Sky sky = Example.Build.Add<Sky>("Sky");
            sky.height = 3f;
            sky.speedOffset = 0.01f;
            sky.density = 5f;

            // Must come before BuildChasers and BuildInterface, which read fields this sets on the
            // controller and character.
            PlayerController player = BuildPlayer();
            BuildChasers(player);
            BuildCamera();
            BuildInterface(player);

            // The world comes last so the subsystems above are registered when it starts the run.
            Example.Build.Add<WorldManager>("WorldManager");
        }

        private static InteractionEffectsSet Effects(string sound, string effect)
        {
            // Builds a plain object with new rather than AddComponent, so it lives only in the
            // config fields that hold it.
            return new InteractionEffectsSet { soundEffect = sound, visualEffect = effect };
        }

        private static void BuildPlayerConfig()
        {
            // Heights and durations come in pairs for each jump or bounce kind. The default jump
            // rises 0.5 over 0.6, and jack-in-the-box is the biggest at 1.6 over 1.4.
            PlayerConfig p = Example.Build.Add<PlayerConfig>("PlayerConfig");
            p.defaultJumpHeight = 0.5f;
            p.defaultJumpDuration = 0.6f;
            p.rushJumpHeight = 0.7f;
            p.rushJumpDuration = 0.7f;
            p.shortBounceHeight = 0.3f;
            p.shortBounceDuration = 0.4f;
            p.pigBounceHeight = 1f;
            p.pigBounceDuration = 0.9f;
            p.mushroomBounceHeight = 1.2f;
            p.mushroomBounceDuration = 1f;
            p.watermillBounceHeight = 1f;
            p.watermillBounceDuration = 0.9f;
            p.jackInTheBoxBounceHeight = 1.6f;
            p.jackInTheBoxBounceDuration = 1.4f;
            // Each fall pair is a starting speed and an acceleration. Falling from flight uses
            // 0.05, half the 0.1 of the other falls.
            p.defaultFallSpeed = 1f;
            p.defaultFallAcceleration = 0.1f;
            p.jumpToFallSpeed = 1f;
            p.jumpToFallAcceleration = 0.1f;
            p.switchLaneToFallSpeed = 1f;
            p.switchLaneToFallAcceleration = 0.1f;
            p.flyToFallSpeed = 1f;
            p.flyToFallAcceleration = 0.05f;
            p.maxRotationAngle = 30f;
            p.rotationSpeed = 90f;
            p.rollingTime = 0.8f;
            p.jumpToRollSpeed = 3f;
            p.jumpToRollAcceleration = 0.2f;
            p.laneSwitchSpeed = 3f;
            p.slideToFallDistance = 0.5f;
            p.flyHeight = 1.2f;
            p.takeOffSpeed = 2f;
        }

        /// <summary>
        /// The player: the controller on the root, the character with its six detectors and its body
        /// (the one collider on the Player layer) under one "Colliders" group and a kinematic body,
        /// the run and rush models, the shadow, the chicken effect and the sky line of honey the
        /// flight uses.
        /// </summary>
        private static PlayerController BuildPlayer()
        {
            // Player is a root object. CameraTarget, Shadow and Chickens hang under it, so they
            // move with it.
            PlayerController player = Example.Build.Add<PlayerController>("Player");
            Transform root = player.transform;
            player.cameraTarget = Example.Build.Object("CameraTarget", root).transform;
            player.jumpCurve = Example.Build.Arc();
            player.rushJumpCurve = Example.Build.Arc();
            player.rotationCurve = Example.Build.Arc();
            player.shadowBlob = Example.Build.Add<Projector>("Shadow", root);
            player.ChickenSFX = Example.Build.Object("Chickens", root).transform;
            player.ChickenSFX.gameObject.AddComponent<Animator>();
            // The sky line is instantiated from Resources at the scene root, not under the player.
            // Resources.Load returns null for a missing path, and instantiating null throws, which
            // stops the scene build.
            player.skyLine = (Object.Instantiate(Resources.Load<GameObject>(SoftCurrencySkyLine.ResourcePath)) as GameObject).GetComponent<SoftCurrencySkyLine>();

            PlayerCharacter character = Example.Build.Add<PlayerCharacter>("PlayerCharacter", root);
            player.playerCharacter = character;
            // The rigidbody lets the trigger boxes below report contacts, since Unity needs a
            // rigidbody on one side for trigger events. isKinematic and no gravity keep physics
            // from moving the character.
            Example.Build.Kinematic(character.gameObject);
            character.TrownBearDestination = Example.Build.Object("ThrownBearDestination", character.transform).transform;
            // The Colliders group has to exist first, because Detector parents each box under
            // character.colliders.
            character.colliders = Example.Build.Object("Colliders", character.transform).transform;
            // The forward box is 0.05 deep, centred 0.1 ahead, so it spans z 0.075 to 0.125 in
            // front of the body's 0.1 half-depth.
            character.forwardCollider = Detector(character, "Forward", Direction.FORWARD, new Vector3(0.2f, 0.3f, 0.05f), new Vector3(0f, 0.15f, 0.1f));
            // The backward detector reaches the centre, where the magnet brings the jars.
            character.backwardCollider = Detector(character, "Backward", Direction.BACKWARDS, new Vector3(0.2f, 0.3f, 0.125f), new Vector3(0f, 0.15f, -0.0625f));
            // Thin side walls 0.05 wide at x ±0.12, just outside the body's 0.1 half-width.
            character.leftCollider = Detector(character, "Left", Direction.LEFT, new Vector3(0.05f, 0.3f, 0.15f), new Vector3(-0.12f, 0.15f, 0f));
            character.rightCollider = Detector(character, "Right", Direction.RIGHT, new Vector3(0.05f, 0.3f, 0.15f), new Vector3(0.12f, 0.15f, 0f));
            // A flat 0.05 box centred at the feet, so it spans y -0.025 to 0.025.
            character.downCollider = Detector(character, "Down", Direction.DOWN, new Vector3(0.18f, 0.05f, 0.15f), new Vector3(0f, 0f, 0f));
            // The rush box is larger than the forward one (0.3 by 0.4 by 0.2) and starts inactive,
            // so it detects nothing until something switches it on.
            character.rushPowerupCollider = Detector(character, "Rush", Direction.FORWARD, new Vector3(0.3f, 0.4f, 0.2f), new Vector3(0f, 0.2f, 0.1f));
            character.rushPowerupCollider.gameObject.SetActive(false);
            // Box defaults to a trigger, so the body is a trigger too. It is the only object given
            // the Player layer and tag.
            GameObject body = Example.Build.Object("Body", character.colliders);
            body.layer = Scenes.PlayerLayer;
            body.tag = "Player";
            Example.Build.Box(body, new Vector3(0.2f, 0.3f, 0.2f), new Vector3(0f, 0.15f, 0f));

            // Two models with their own Animators. The run bear starts visible and the rush bear
            // hidden. playerMesh points at the run bear, which BuildInterface hands to the menu.
            GameObject bear = Example.Build.Object("BearModel", character.transform);
            character.playerAnimator = bear.AddComponent<Animator>();
            bear.AddComponent<AttachmentNodeTree>();
            GameObject rushBear = Example.Build.Object("RushBearModel", character.transform);
            character.playerRushAnimator = rushBear.AddComponent<Animator>();
            rushBear.SetActive(false);
            player.playerMesh = bear;
            return player;
        }

        private static CollisionDetector Detector(PlayerCharacter character, string name, Direction direction, Vector3 size, Vector3 center)
        {
            // Each detector sits on the detector layer with a trigger box and reports to the
            // character with the direction it was given.
            GameObject gameObject = Example.Build.Object(name, character.colliders);
            gameObject.layer = Scenes.DetectorLayer;
            Example.Build.Box(gameObject, size, center);
            CollisionDetector detector = gameObject.AddComponent<CollisionDetector>();
            detector.target = character;
            detector.direction = direction;
            return detector;
        }

        /// <summary>
        /// Three chasers behind the player; their chase targets move with the player.
        /// </summary>
        private static void BuildChasers(PlayerController player)
        {
            NpcBase npcBase = Example.Build.Add<NpcBase>("NpcBase");
            TailCharacter chasers = Example.Build.Add<TailCharacter>("Chasers");
            npcBase.chaser = chasers;
            chasers.catchTarget = player.playerCharacter.transform;
            // x = (i - 1) * 0.3 gives -0.3, 0 and 0.3. Chase targets sit 0.6 behind under the
            // player. The chaser models are root objects at world z 0.6, so they do not move with
            // it.
            for (int i = 0; i < 3; i++)
            {
                float x = (i - 1) * 0.3f;
                // Each chaser is a plain object added to the Beechez list, not a component, all
                // with power 3.
                chasers.Beechez.Add(new ChaserCharacter
                {
                    Name = "Chaser" + i,
                    ChaseTarget = Example.Build.Object("ChaseTarget" + i, player.transform, new Vector3(x, 0f, -0.6f)).transform,
                    ChaserAnimator = Example.Build.Object("Chaser" + i, null, new Vector3(x, 0f, 0.6f)).AddComponent<Animator>(),
                    power = 3f,
                });
            }
        }

        private static void BuildCamera()
        {
            Camera camera = Example.Build.Add<Camera>("Main Camera");
            // The MainCamera tag is what Camera.main looks up.
            camera.gameObject.tag = "MainCamera";
            camera.fieldOfView = 60f;
            camera.gameObject.AddComponent<Animator>();
            camera.gameObject.AddComponent<CameraController>();
        }

        /// <summary>
        /// The HUD, menus and dialogs under one canvas, each object named as the screen shows it, and
        /// the buttons wired as the scene wires their onClick.
        /// </summary>
        private static void BuildInterface(PlayerController player)
        {
            // Each object's name here is what "press NAME" matches. Buttons count only while they
            // and their parents are active, so hidden panels' buttons cannot be pressed.
            Transform canvas = Example.Build.Object("Canvas").transform;
            UserInterface ui = Example.Build.Add<UserInterface>("UserInterface");
            UISlideSystem slides = Example.Build.Add<UISlideSystem>("UISlideSystem");
            MainMenu menu = Example.Build.Add<MainMenu>("MainMenu");
            SoundAndMusic sound = Example.Build.Add<SoundAndMusic>("SoundAndMusic");
            SocialServicesLogin social = Example.Build.Add<SocialServicesLogin>("SocialServicesLogin");
            PrivacyPolicy privacy = Example.Build.Add<PrivacyPolicy>("PrivacyPolicy");
            ui.soundAndMusic = sound;
            slides.counterGrowSpeed = 1f;

            // Main menu.
            ui.mainMenuPanel = Panel("MainMenu", canvas);
            // The tap area gets a Button but no Image, unlike Build.Button. GameSession.Tap
            // presses it by its "taptostart" name while the level is loaded.
            GameObject tapArea = Example.Build.Object("taptostart", ui.mainMenuPanel.transform);
            tapArea.AddComponent<InvisibleClickablePanel>();
            tapArea.AddComponent<Button>().onClick.AddListener(menu.TapToStart);
            // Settings and shop sit on the canvas, not inside the main menu panel, so hiding that
            // panel leaves them as they are.
            ui.settingsButt = Example.Build.Button("settings", canvas, ui.OpenSettingsModal).gameObject;
            ui.chooseBearButt = Example.Build.Button("shop", canvas, menu.SelectBear).gameObject;
            ui.moreGamesButton = Panel("moregames", canvas);
            Example.Build.Button("exit", ui.mainMenuPanel.transform, menu.ExitApplication);
            // The banner starts hidden, and dontShowBanner is cleared so the banner is allowed to
            // appear.
            ui.BanerToUnlock = Panel("NextCharacterBanner", canvas);
            ui.BanerToUnlock.SetActive(false);
            ui.dontShowBanner = false;
            ui.NextCharBannerText = Example.Build.Text("nextCharacterUnit", ui.BanerToUnlock.transform);
            ui.NextCharBannerPointsNumber = Example.Build.Text("nextCharacterNeeds", ui.BanerToUnlock.transform);
            ui.SmallBearIcon = Example.Build.Add<Image>("nextCharacterIcon", ui.BanerToUnlock.transform);

            // HUD: score, honey, hearts, honey-rush bar and pause.
            ui.highScoreLabelScript = Example.Build.Add<NewHighScoreAnimation>("HighScoreLabel", canvas);
            Transform label = ui.highScoreLabelScript.transform;
            ui.HighScoreText = Example.Build.Text("score", label);
            ui.highScoreLabelScript.CrownImage = Example.Build.Add<Image>("crown", label);
            ui.highScoreLabelScript.NewScoreAchievedLabel = Example.Build.Text("newHighScore", label, "New high score!");
            ui.highScoreLabelScript.NewScoreAchievedLabel.gameObject.SetActive(false);
            ui.highScoreLabelScript.ConfettiLeftSFX = Example.Build.Add<ParticleSystem>("confettiLeft", label);
            ui.highScoreLabelScript.ConfettiRightSFX = Example.Build.Add<ParticleSystem>("confettiRight", label);
            ui.highScoreLabelScript.WhiteFlashSFX = Example.Build.Add<Animator>("flash", label);
            ui.highScoreLabelScript.WhiteFlashSFX.gameObject.SetActive(false);
            ui.highScoreLabelScript.CrownTweenEaseType = Example.Build.Linear();
            ui.highScoreLabelScript.TextTweenEaseType = Example.Build.Linear();

            GameObject honeyPanel = Panel("HoneyPanel", canvas);
            ui.honeyImage = Panel("honeyIcon", honeyPanel.transform);
            // Honey starts showing "0".
            ui.honey = Example.Build.Text("honey", honeyPanel.transform, "0");
            GameObject heartsPanel = Panel("HeartsPanel", canvas);
            ui.heartsHudTxt = Example.Build.Text("hearts", heartsPanel.transform);
            // The hearts panel starts hidden, while honey stays on screen.
            heartsPanel.SetActive(false);
            ui.HRbar = Panel("HoneyRushBar", canvas);
            ui.honeyRushFillBar = Example.Build.Add<Image>("rushFill", ui.HRbar.transform);
            ui.honeyRushGlowingFillBar = Example.Build.Add<Image>("rushGlow", ui.HRbar.transform);
            ui.star = Example.Build.Object("star", ui.HRbar.transform).transform;
            ui.starStartPosition = Example.Build.Object("starStart", ui.HRbar.transform).transform;
            ui.pauseHudButton = Example.Build.Button("pause", canvas, ui.PauseGame).gameObject;
            ui.countDownScreen = Panel("CountDown", canvas);
            ui.countDownTxt = Example.Build.Text("countDown", ui.countDownScreen.transform);

            // Pause.
            ui.pauseGamePanel = Panel("PausePanel", canvas);
            Example.Build.Button("resume", ui.pauseGamePanel.transform, ui.OnResume);
            // Listeners run in the order added, so the pause "restart" first resets the level and
            // then hides the pause panel. The busted panel's restart has no second listener.
            Example.Build.Button("restart", ui.pauseGamePanel.transform, menu.ResetLevel).onClick.AddListener(() => ui.pauseGamePanel.SetActive(false));
            // "restart" and "home" also exist on the busted panel. Press takes the first visible
            // match, and since only one of the two panels is normally active, the name picks the
            // one on screen.
            Example.Build.Button("home", ui.pauseGamePanel.transform, menu.RetryRun);
            ui.pauseGamePanel.SetActive(false);

            // Revive, with the hearts dialog and the store's contacting label.
            ui.backgroundScreen = Panel("Background", canvas);
            ui.revivePanel = Panel("RevivePanel", canvas);
            Transform revive = ui.revivePanel.transform;
            // The lambdas read GameManager.deathManager when pressed, not now, so it need not be
            // set while Build runs.
            ui.revivebutton = Example.Build.Button("revive", revive, () => GameManager.deathManager.ResolveHardCurrencyRevive());
            ui.freeVideoButton = Example.Build.Button("video", revive, () => GameManager.deathManager.VideoRevive()).gameObject;
            Example.Build.Button("speedup", revive, () => GameManager.deathManager.SpeedUpCooldown());
            ui.ReviveFillBarImage = Example.Build.Add<Image>("reviveTime", revive);
            ui.reviveHeartFillBarImage = Example.Build.Add<Image>("reviveHearts", revive);
            ui.hearts = Example.Build.Text("heartsOwned", revive);
            ui.heartsNeded = Example.Build.Text("heartsNeeded", revive);
            ui.revivePanel.SetActive(false);
            ui.buyHeartsPanel = Panel("BuyHeartsDialog", canvas);
            ui.buyHeartsDialogContent = Example.Build.Text("buyHeartsText", ui.buyHeartsPanel.transform);
            // These also fetch gameStats when pressed.
            Example.Build.Button("buy", ui.buyHeartsPanel.transform, () => GameManager.gameStats.OnBuyHardCurrencyPackDialog());
            Example.Build.Button("cancelbuy", ui.buyHeartsPanel.transform, () => GameManager.gameStats.OnBuyHardCurrencyPackDialogCancelButton());
            ui.buyHeartsPanel.SetActive(false);
            ui.ContactingStoreLabel = Example.Build.Text("ContactingStore", canvas, "Contacting store...");
            ui.ContactingStoreLabel.gameObject.SetActive(false);

            // Busted, with the unlocked-character pop-up that comes first.
            ui.bustedPanel = Panel("BustedPanel", canvas);
            // The grow curve is a straight ramp from (0, 0) to (1, 1).
            BustedPanel busted = ui.bustedPanel.AddComponent<BustedPanel>();
            busted.growCurve = Example.Build.Curve(0f, 0f, 1f, 1f);
            ui.scoreBusted = Example.Build.Text("runScore", ui.bustedPanel.transform);
            ui.scoreBusted.gameObject.AddComponent<Animator>();
            ui.totalScoreBusted = Example.Build.Text("topScore", ui.bustedPanel.transform);
            ui.lvlFillBar = Example.Build.Add<Image>("levelBar", ui.bustedPanel.transform);
            ui.lvlAtBustedPanel = Example.Build.Text("level", ui.bustedPanel.transform);
            Example.Build.Button("restart", ui.bustedPanel.transform, menu.ResetLevel);
            Example.Build.Button("home", ui.bustedPanel.transform, menu.RetryRun);
            ui.bustedPanel.SetActive(false);
            ui.unlockCharacterPopup = Panel("UnlockedPopup", canvas);
            // An empty spot that the unlocked character's model is placed under.
            ui.PopUpCharacterHolder = Example.Build.Object("unlockedModelSpot", ui.unlockCharacterPopup.transform).transform;
            ui.PopUpCharacterName = Example.Build.Text("unlockedName", ui.unlockCharacterPopup.transform);
            ui.PopUpFlavor = Example.Build.Text("unlockedFlavor", ui.unlockCharacterPopup.transform);
            Example.Build.Button("next", ui.unlockCharacterPopup.transform, () => GameManager.deathManager.PopUp());
            Example.Build.Button("close", ui.unlockCharacterPopup.transform, () => GameManager.deathManager.ClosePopUp());
            Example.Build.Button("usenow", ui.unlockCharacterPopup.transform, () => GameManager.deathManager.onButtonUseNow());
            ui.unlockCharacterPopup.SetActive(false);
            ui.unlockStuffCamera = Panel("UnlockCamera", canvas);
            ui.unlockStuffCamera.SetActive(false);

            // Settings, with sound, music, sign-in, privacy and quit.
            ui.settingsModal = Panel("Settings", canvas);
            Transform settings = ui.settingsModal.transform;
            ui.soundButton = Example.Build.Button("sound", settings, sound.SoundOnOff);
            ui.musicButton = Example.Build.Button("music", settings, sound.MusicOnOff);
            ui.googleButton = Example.Build.Button("google", settings, social.GPInit);
            ui.facebookButton = Example.Build.Button("facebook", settings, social.FBInit);
            // Both fields point at one button, so the logged-in state shares the facebook button
            // and its FBInit listener.
            ui.facebookLoggedinButton = ui.facebookButton;
            Example.Build.Button("leaderboard", settings, social.GetLeaderboard);
            Example.Build.Button("privacy", settings, privacy.PolicyBttn);
            Example.Build.Button("quit", settings, ui.Quit);
            Example.Build.Button("closesettings", settings, ui.HideSettingsModal);
            // Status texts are objects under settings. The signed-in ones start hidden and the
            // signed-out ones shown.
            social.gpLoggedIn = Example.Build.Text("googleSignedIn", settings, "Google Play: signed in").gameObject;
            social.gpLoggedOut = Example.Build.Text("googleSignedOut", settings, "Google Play: signed out").gameObject;
            social.fbLoggedIn = Example.Build.Text("facebookSignedIn", settings, "Facebook: logged in").gameObject;
            social.fbLoggedOut = Example.Build.Text("facebookSignedOut", settings, "Facebook: logged out").gameObject;
            social.gpLoggedIn.SetActive(false);
            social.fbLoggedIn.SetActive(false);
            ui.settingsModal.SetActive(false);
            ui.EndGameDialog = Panel("QuitDialog", canvas);
            // The quit dialog has only a cancel button here.
            Example.Build.Button("cancelquit", ui.EndGameDialog.transform, ui.CancelQuit);
            ui.EndGameDialog.SetActive(false);

            // Alerts and the wait box.
            ui.genericAlertPanel = Panel("Alert", canvas);
            ui.genericAlertPanelImage = ui.genericAlertPanel.AddComponent<Image>();
            ui.genericAlertTitle = Example.Build.Text("alertTitle", ui.genericAlertPanel.transform);
            ui.genericAlertMessage = Example.Build.Text("alertMessage", ui.genericAlertPanel.transform);
            // The alert's button text sits under the button, so it shows and hides with it.
            ui.genericAlertButton = Example.Build.Button("ok", ui.genericAlertPanel.transform, ui.CloseAlert);
            ui.genericButtonText = Example.Build.Text("okText", ui.genericAlertButton.transform);
            ui.genericAlertPanel.SetActive(false);
            ui.genericWaitBox = Panel("WaitBox", canvas);
            ui.genericWaitBoxMessage = Example.Build.Text("waitMessage", ui.genericWaitBox.transform);
            ui.genericWaitBox.SetActive(false);

            // Panels that slide in and out, each between a hidden and a shown spot.
            Transform spots = Example.Build.Object("SlideSpots").transform;
            // Each slide takes the panel's position now as its shown spot, so the panels must
            // already be parented. The hidden ones keep their slide data even while inactive.
            slides.softCurrencyPanel = Slide(honeyPanel.transform, spots);
            slides.hardCurrencyPanel = Slide(heartsPanel.transform, spots);
            slides.revivePanel = Slide(revive, spots);
            slides.pauseButton = Slide(ui.pauseHudButton.transform, spots);
            slides.rushPowerupBar = Slide(ui.HRbar.transform, spots);
            slides.unlockBanner = Slide(ui.BanerToUnlock.transform, spots);

            // The main menu's jars that the chasers steal in the intro.
            menu.canvas = canvas.gameObject;
            // Reads Scenes.loadingPanel as it is when Build runs.
            menu.LoadingPanel = Scenes.loadingPanel;
            menu.selectedBear = player.playerMesh;
            menu.selectedRushBear = player.playerCharacter.playerRushAnimator.gameObject;
            // The jars sit at x -0.2, 0 and 0.2, at z 0.8 in the world. The HoneyJars and HoneySFX
            // arrays need at least three slots, or indexing throws.
            for (int i = 0; i < 3; i++)
            {
                menu.HoneyJars[i] = Example.Build.Object("HoneyJar" + i, null, new Vector3((i - 1) * 0.2f, 0f, 0.8f)).transform;
                // Each jar's particle effect is parented to its jar, so it moves with it.
                menu.HoneySFX[i] = Example.Build.Add<ParticleSystem>("HoneyJarEffect" + i, menu.HoneyJars[i]);
            }
        }

        private static GameObject Panel(string name, Transform parent)
        {
            // A named empty object, with no Image or other component, unlike Build.Button.
            return Example.Build.Object(name, parent);
        }

        private static UISlideElement Slide(Transform element, Transform spots)
        {
            // Every panel here sits at its parent's origin on a canvas at the origin, so each
            // shown spot is (0, 0, 0) and each hidden spot (0, 300, 0).
            Vector3 shown = element.position;
            // A plain object made with new. The spots are separate objects under SlideSpots, so
            // moving the element never moves its targets.
            UISlideElement slide = new UISlideElement();
            slide.slideElement = element;
            slide.activePosition = Example.Build.Object(element.name + "Shown", spots, shown).transform;
            slide.inactivePosition = Example.Build.Object(element.name + "Hidden", spots, shown + new Vector3(0f, 300f, 0f)).transform;
            // Targeting the shown spot first means each slide starts heading to its visible place.
            // Both speeds are 1500, so sliding in and out take equal time.
            slide.targetPosition = slide.activePosition;
            slide.activateSpeed = 1500f;
            slide.deactivateSpeed = 1500f;
            return slide;
        }
    }
}
