// Stand-in for the TabTale framework: GameApplication, the framework's start. The host places it
// once in its boot scene; it keeps itself across scene loads, reads the game's data file and the
// save file, creates the container and the services, starts the game's billing provider and
// analytics providers, turns purchases into inventory items, and serves PublishingEvents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TabTale.Analytics;
using TabTale.Plugins.PSDK;
using TabTale.Publishing;
using UnityEngine;

namespace TabTale
{
    public class GameApplication : MonoBehaviour
    {
        public const string SaveFileName = "progress.json";

        private static GameApplication instance;

        private GameView publishingView;

        /// <summary>
        /// The running framework (null before it starts, and once its object is destroyed).
        /// </summary>
        public static GameApplication Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Application.persistentDataPath/progress.json.
        /// </summary>
        public static string SaveFilePath
        {
            get { return Path.Combine(Application.persistentDataPath, SaveFileName); }
        }

        /// <summary>
        /// The container of this run: Context.Get&lt;T&gt;() gives the one instance of a model,
        /// signal or service.
        /// </summary>
        public GameContext Context { get; private set; }

        public ILocationManager LocationManager { get; private set; }

        public RewardedAdsService RewardedAds { get; private set; }

        public BannerAdsService BannerAds { get; private set; }

        public SocialServicesProvider SocialServices { get; private set; }

        /// <summary>
        /// The running framework; a view that registers before the host has placed one starts it.
        /// </summary>
        internal static GameApplication Started()
        {
            if (instance == null)
            {
                new GameObject("GameApplication").AddComponent<GameApplication>();
            }

            return instance;
        }

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(this);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);

            PsdkSingleton<PsdkLocationListnerService>.Reset();
            PsdkSingleton<PsdkEventSystem>.Reset();

            GameDataFile data = GameDataFile.Load();
            Context = new GameContext(data, SaveFile.Load(SaveFilePath, data.Section("NewPlayerState")));
            ICoroutineFactory coroutines = new CoroutineFactory(this);
            Context.Bind(typeof(ICoroutineFactory), coroutines);
            Context.Bind(typeof(IRateUsService), typeof(RateUsService));
            Context.Bind(typeof(ISocialService), typeof(GooglePlayService));
            Context.Bind(typeof(ISocialNetworkService), typeof(FacebookService));
            Context.Bind(typeof(ILocationManager), new LocationManager(coroutines));

            LocationManager = Context.Get<ILocationManager>();
            RewardedAds = new RewardedAdsService(coroutines);
            BannerAds = new BannerAdsService();
            SocialServices = new SocialServicesProvider();

            StartBilling();
            StartAnalytics();
            Context.Get<RequestBannersSignal>().AddListener(ShowBanners);
        }

        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                PsdkSingleton<PsdkEventSystem>.Instance.RaiseResume(AppLifeCycleResumeState.Resumed);
            }
        }

        /// <summary>
        /// Called once per view when it has registered. The publishing view (the one with a public
        /// Init(ICoroutineFactory), PublishingEvents) gets the framework's coroutine factory.
        /// </summary>
        internal void ViewRegistered(GameView view)
        {
            MethodInfo init = view.GetType().GetMethod("Init", new Type[] { typeof(ICoroutineFactory) });
            if (init != null)
            {
                publishingView = view;
                init.Invoke(view, new object[] { Context.Get<ICoroutineFactory>() });
            }
        }

        private void ShowBanners()
        {
            if (publishingView != null)
            {
                publishingView.GetType().GetMethod("ShowBanners", Type.EmptyTypes).Invoke(publishingView, null);
            }
        }

        /// <summary>
        /// Adds the game's billing provider (the MonoService that is an IBillingService) to this
        /// object, binds it and runs its InitService.
        /// </summary>
        private void StartBilling()
        {
            List<Type> providerTypes = GameTypes(typeof(IBillingService), typeof(MonoService));
            if (providerTypes.Count == 0)
            {
                Debug.Log("[billing] no billing provider found");
                return;
            }

            MonoService provider = (MonoService)gameObject.AddComponent(providerTypes[0]);
            Context.Inject(provider);
            IBillingService billing = (IBillingService)provider;
            Context.Bind(typeof(IBillingService), billing);
            billing.OnPurchasedEvent += OnPurchased;
            StartCoroutine(provider.RunInitService(Context));
        }

        /// <summary>
        /// Creates each of the game's analytics providers, starts it and hands it the analytics
        /// service's events.
        /// </summary>
        private void StartAnalytics()
        {
            AnalyticsService analytics = Context.Get<AnalyticsService>();
            foreach (Type type in GameTypes(typeof(IAnalyticsProvider), typeof(object)))
            {
                IAnalyticsProvider provider = (IAnalyticsProvider)Context.Get(type);
                provider.Init();
                analytics.AddProvider(provider);
            }
        }

        /// <summary>
        /// The bought item (found by its store id) goes into the inventory, then PurchasedItemSignal
        /// tells the game.
        /// </summary>
        private void OnPurchased(InAppPurchasableItem purchased)
        {
            IAPConfigData iap = Context.Get<IAPConfigModel>().GetIAPByInAppId(purchased.id);
            ItemConfigData item = iap != null ? Context.Get<ItemConfigModel>().GetItemByIapConfigId(iap.id) : null;
            if (item == null)
            {
                Debug.Log("[billing] purchased " + purchased.id + " is no item of the game");
                return;
            }

            Context.Get<InventoryStateModel>().AddItem(item.id, item.quantity);
            Debug.Log("[billing] " + item.id + " x" + item.quantity + " added to the inventory");
            Context.Get<PurchasedItemSignal>().Dispatch(item);
        }

        /// <summary>
        /// Concrete classes outside this assembly that implement the interface and derive from the
        /// base, in the loaded assemblies.
        /// </summary>
        private static List<Type> GameTypes(Type contract, Type baseType)
        {
            List<Type> found = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly == typeof(GameApplication).Assembly || assembly.IsDynamic)
                {
                    continue;
                }

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }

                foreach (Type type in types)
                {
                    if (type != null && type.IsClass && !type.IsAbstract && contract.IsAssignableFrom(type) && baseType.IsAssignableFrom(type))
                    {
                        found.Add(type);
                    }
                }
            }

            return found;
        }
    }
}
