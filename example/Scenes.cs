using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The three scenes, built in code as the scene files would hold them: the boot scene with the
    /// framework and the objects that last the whole game, "Level" and the "ChoseCharacter" store.
    /// </summary>
    public static class Scenes
    {
        public const int BootIndex = 0;
        public const int LevelIndex = 1;
        public const int StoreIndex = 2;

        /// <summary>The player's detectors: the layer that flight's clipping parts from the obstacles (9).</summary>
        public const int DetectorLayer = 8;
        public const int ObstacleLayer = 9;
        public const int MagnetLayer = 10;
        public const int PickupLayer = 11;
        /// <summary>"Player": only the player's body, which trips the obstacles' triggers.</summary>
        public const int PlayerLayer = 12;

        /// <summary>The characters in the store, with the inspector price each row starts with.</summary>
        private static readonly string[] characterIds = { "BearGummy", "BearIndy", "BearChoco", "BearGirl", "BearPanda", "BearFlash", "BearPolar", "BearBumble" };
        private static readonly int[] characterPrices = { 0, 300, 800, 1500, 2000, 3000, 5000, 10000 };

        // Objects of the boot scene that the later scenes point at, as their inspector fields would.
        internal static GameObject loadingPanel;
        internal static Camera uiCamera;

        public static void Register()
        {
            EngineHost.RegisterScene("Boot", BootIndex, BuildBoot);
            EngineHost.RegisterScene("Level", LevelIndex, LevelScene.Build);
            EngineHost.RegisterScene("ChoseCharacter", StoreIndex, BuildStore);
            RegisterCharacterPrefabs();

            // The project's layer matrix: the magnet field sees only currency, pickups only the player.
            Physics.IgnoreLayerCollision(MagnetLayer, ObstacleLayer, true);
            Physics.IgnoreLayerCollision(MagnetLayer, PickupLayer, true);
            Physics.IgnoreLayerCollision(PickupLayer, ObstacleLayer, true);
        }

        /// <summary>
        /// The boot scene: the framework's start with its publishing events, the loading panel, the
        /// shop, the character rows and the UI camera, all kept for the whole game. Its play button
        /// shows the loading panel and the host goes on to "Level".
        /// </summary>
        private static void BuildBoot()
        {
            GameApplication framework = Build.Add<GameApplication>("Framework");
            Build.Add<PublishingEvents>("PublishingEvents", framework.transform);

            Transform canvas = Build.Object("BootCanvas").transform;
            loadingPanel = Build.Object("LoadingPanel");
            loadingPanel.AddComponent<DoNotDestroyLoadingPanel>();
            Build.Text("loading", loadingPanel.transform, "Loading...");
            loadingPanel.SetActive(false);

            StartMenuInterface startMenu = Build.Add<StartMenuInterface>("StartMenu", canvas);
            startMenu.loading = loadingPanel;
            Build.Button("play", canvas, () =>
            {
                startMenu.EnableLoadingTxt();
                Application.LoadLevel("Level");
            });

            Build.Add<HRShop>("HRShop");

            UnlockCharacterManager unlocks = Build.Add<UnlockCharacterManager>("UnlockCharacterManager");
            for (int i = 0; i < characterIds.Length; i++)
            {
                string id = characterIds[i];
                unlocks.ListOfCharacters.Add(new UnlockCharacterData
                {
                    Name = id,
                    GameID = id,
                    StoreID = id,
                    Price = characterPrices[i],
                    CharSelectionPrefab = Resources.Load<Transform>("Characters/" + id + "/Selection"),
                    InGameModelPrefab = Resources.Load<Transform>("Characters/" + id + "/InGame"),
                    InGameRushModelPrefab = Resources.Load<Transform>("Characters/" + id + "/Rush"),
                    MysteryModel = Resources.Load<Transform>("Characters/Mystery"),
                });
            }

            uiCamera = Build.Add<Camera>("UICamera");
            uiCamera.gameObject.AddComponent<UI_Camera>();
            uiCamera.transform.position = new Vector3(0f, -100f, 0f);
        }

        /// <summary>
        /// The character models the rows point at: the store model (a tap collider and a shadow),
        /// the run model and the rush model, plus the mystery model.
        /// </summary>
        private static void RegisterCharacterPrefabs()
        {
            foreach (string id in characterIds)
            {
                string name = id;
                EngineHost.RegisterPrefab("Characters/" + name + "/Selection", () =>
                {
                    GameObject model = Build.Object(name);
                    model.AddComponent<Animator>();
                    Build.Box(model, new Vector3(0.3f, 0.4f, 0.3f), new Vector3(0f, 0.2f, 0f));
                    Build.Object("Shadow", model.transform).AddComponent<MeshRenderer>();
                    CharNotification notification = model.AddComponent<CharNotification>();
                    notification.ExclamationMarkModel = Build.Object("Exclamation", model.transform).transform;
                    notification.ExclamationSFX = Build.Add<ParticleSystem>("ExclamationSFX", model.transform);
                    IdleBreaker idle = model.AddComponent<IdleBreaker>();
                    idle.AnimRef = model.GetComponent<Animator>();
                    return model;
                });
                EngineHost.RegisterPrefab("Characters/" + name + "/InGame", () =>
                {
                    GameObject model = Build.Object(name + "Model");
                    model.AddComponent<Animator>();
                    model.AddComponent<AttachmentNodeTree>();
                    return model;
                });
                EngineHost.RegisterPrefab("Characters/" + name + "/Rush", () =>
                {
                    GameObject model = Build.Object(name + "RushModel");
                    model.AddComponent<Animator>();
                    return model;
                });
            }
            EngineHost.RegisterPrefab("Characters/Mystery", () =>
            {
                GameObject model = Build.Object("MysteryBear");
                Build.Box(model, new Vector3(0.3f, 0.4f, 0.3f), new Vector3(0f, 0.2f, 0f));
                Build.Object("Shadow", model.transform).AddComponent<MeshRenderer>();
                return model;
            });
        }

        /// <summary>
        /// The store: the carousel and its panels, the touch reader, the tweens and a camera looking
        /// at the carousel. Its play button starts a new game (StartNewGame, which needs the main
        /// menu that "Level" registered, so it has its place here and not in the boot scene).
        /// </summary>
        private static void BuildStore()
        {
            Camera camera = Build.Add<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(3.7f, 0.15f, 0f);

            Build.Add<InputTouchMobileManager>("InputTouchMobileManager");
            Build.Add<TweenManager>("TweenManager").tweenCurve = Build.Curve(0f, 0f, 1f, 1f);

            Transform storeCanvas = Build.Object("StoreCanvas").transform;
            UICharacterSelectionHolder ui = Build.Add<UICharacterSelectionHolder>("CharacterPanel", storeCanvas);
            Transform panel = ui.transform;
            ui.TopRightScoreText = Build.Text("honeyTotal", panel);
            ui.DefaultHolder = Build.Object("OwnedPanel", panel).transform;
            ui.CharacterNameText = Build.Text("name", panel);
            ui.FlavorText = Build.Text("flavor", ui.DefaultHolder);
            ui.HoneyUnlockHolder = Build.Object("HoneyUnlockPanel", panel).transform;
            ui.HoneyUnlockCurrentSoftCurrency = Build.Text("honeyHave", ui.HoneyUnlockHolder);
            ui.HoneyUnlockRequiredSofCurrency = Build.Text("honeyNeeded", ui.HoneyUnlockHolder);
            ui.HoneyUnlockBar = Build.Add<Image>("honeyProgress", ui.HoneyUnlockHolder);
            ui.ScoreUnlockHolder = Build.Object("ScoreUnlockPanel", panel).transform;
            ui.ScoreUnlockRequired = Build.Text("scoreNeeded", ui.ScoreUnlockHolder);
            ui.UnlockPopUpHolder = Build.Object("UnlockedPopup", panel).transform;
            ui.UnlockPopUpCharacterName = Build.Text("unlockedName", ui.UnlockPopUpHolder);
            ui.UnlockPopUpFlavorText = Build.Text("unlockedFlavor", ui.UnlockPopUpHolder);
            ui.UnlockMysteryHolder = Build.Object("MysteryPanel", panel).transform;
            ui.StoreContactHolder = Build.Object("ContactingStore", panel).transform;
            ui.StoreContactLabel = Build.Text("contacting", ui.StoreContactHolder, "Contacting store...");
            ui.UnlockPopUpHolder.gameObject.SetActive(false);
            ui.StoreContactHolder.gameObject.SetActive(false);

            CharacterSelectSystem store = Build.Add<CharacterSelectSystem>("CharacterSelectSystem");
            store.UIScript = ui;
            store.center = Build.Object("Center", null, new Vector3(3.7f, 0f, 1.5f)).transform;
            store.showOfBearSpawn = Build.Object("PreviewSpot", null, new Vector3(3.7f, -0.3f, 2.5f)).transform;
            store.CharacterSlideHolder = Build.Object("CharacterSlideHolder").transform;
            store.UICam = uiCamera;
            store.blackOverLay = Build.Add<Image>("overlay", storeCanvas);
            store.shadowBlack = new Material();
            store.shadowGold = new Material();

            ui.BtnHoneyUnlockText = Build.Text("price", Build.Button("unlock", ui.HoneyUnlockHolder, store.onButtonUnlockTap).transform);
            ui.BtnScoreUnlockText = Build.Text("price", Build.Button("unlock", ui.ScoreUnlockHolder, store.onButtonUnlockTap).transform);
            ui.BTNUnlockMysteryText = Build.Text("price", Build.Button("unlockmystery", ui.UnlockMysteryHolder, store.onButtonUnlockMysteryTap).transform);
            Build.Button("run", ui.DefaultHolder, store.onButtonRunTap);
            Build.Button("back", storeCanvas, store.onButtonBackTap);
            Build.Button("play", storeCanvas, Build.Add<StartNewGame>("StartNewGame").StartNewGameLevel);
            Build.Button("closepopup", ui.UnlockPopUpHolder, store.onButtonClosePopUp);
            Build.Button("usenow", ui.UnlockPopUpHolder, store.onButtonUseNow);

            // The lower part of the UI camera's view holds the buttons; taps there do not reach
            // the carousel.
            GameObject blocker = Build.Object("ButtonsBlocker", null, new Vector3(0f, -101f, 2f));
            blocker.tag = "BoxBlocker";
            Build.Box(blocker, new Vector3(4f, 1.2f, 0.1f), Vector3.zero);
        }
    }
}
