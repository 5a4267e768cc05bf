/*
 * Coordinates the app-start ("session start") ad placement with banner ads and sound pausing. The
 * shared flag shouldShowOnSessionStart decides whether session start is still requested and
 * whether banners wait before showing. A successful session start clears it, as do a 15-second
 * timeout coroutine and the timeout signal. A PSDK resume sets it again. Init must run before
 * ShowBanners, since both start coroutines through the factory it stores.
 */
using TabTale.Plugins.PSDK;
using System.Collections;
using TabTale.Publishing;
using UnityEngine;

namespace TabTale
{
    public class PublishingEvents : GameView
    {
        private const float _bannersDelayTime = 5f;
        private const float _sessionStartTimeout = 15f;
        private ICoroutineFactory _coroutineFactory;
        /// <summary>
        /// Starts true; every path that clears it means session start no longer needs showing, and
        /// OnPsdkResumed sets it back to true.
        /// </summary>
        private bool shouldShowOnSessionStart = true;

        [Inject]
        public ILocationManager locationManager { get; set; }

        [Inject]
        public RequestBannersSignal requestBannersSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public SessionStartTimeOutSignal sessionStartTimeOutSignal { get; set; }

        /// <summary>
        /// Starts the 15-second countdown that ends the window for showing session start.
        /// </summary>
        public void Init(ICoroutineFactory coroutineFactory)
        {
            _coroutineFactory = coroutineFactory;
            _coroutineFactory.StartCoroutine(() => SessionStartTimeout());
		}

        protected override void AddListeners()
        {
            // Closing any location resumes sound paused by session start or an interstitial and
            // asks for banners again.
            PsdkSingleton<PsdkLocationListnerService>.Instance.onClosedEvent += (location) =>
            {
                if(Debug.isDebugBuild)
                    Debug.Log("Requesting banners");

                soundManager.UnPauseAllLayers();
                requestBannersSignal.Dispatch();
            };

            PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationFailedEvent += (location, err) =>
            {
                if(Debug.isDebugBuild)
                    Debug.Log("PublishingEvents - failed loading location: " + location);

                // Only a failure of the app-loaded location requests banners, so banners still
                // appear when session start cannot load.
                if(ApplicationLocation.AppLoaded.Name == location)
                    requestBannersSignal.Dispatch();
            };

            PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationLoadedEvent += (location) =>
            {
                if(ApplicationLocation.AppLoaded.Name == location)
                {
                    if(Debug.isDebugBuild)
                        Debug.Log("PublishingEvents - location loaded: session start");

                    if(shouldShowOnSessionStart)
                        ShowSessionStart();
                }
            };

            PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent += OnPsdkResumed;

            // Requests session start right away; the loaded handler above asks again once the
            // location is ready, while the flag is still set.
            ShowSessionStart();

            sessionStartTimeOutSignal.AddListener(() =>
            {
                shouldShowOnSessionStart = false;
            });
        }

        private void ShowSessionStart()
        {
            if(shouldShowOnSessionStart)
            {
                if(Debug.isDebugBuild)
                    Debug.Log("PublishingEvents - loading sessionStart");

                // OnSessionStart receives the outcome of this request.
                GameApplication.Instance.LocationManager.Show(ApplicationLocation.AppLoaded, OnSessionStart);
            }
        }

        protected override void RemoveListeners()
        {
        }

        public void ShowBanners()
        {
            _coroutineFactory.StartCoroutine(() => ShowBannersWithDelay());
        }

        private IEnumerator ShowBannersWithDelay()
        {
            // While session start may still appear, banners wait 5 seconds; once it has shown or
            // timed out, they show with no wait.
            float delay = shouldShowOnSessionStart? _bannersDelayTime : 0;
            yield return new WaitForSeconds(delay);

            if(Debug.isDebugBuild)
                Debug.Log("Showing banners");

            GameApplication.Instance.BannerAds.Show(ApplicationLocation.BannerAds);
        }

        public void OnAppShelfResult(IModalHandle handle, PopupResult result)
        {
            if(Debug.isDebugBuild)
                Debug.Log("Received app shelf result");

            if (result.Result == PopupEndResult.Close)
            {
                if(Debug.isDebugBuild)
                    Debug.Log("Closed app shelf");

                requestBannersSignal.Dispatch();
            }
        }

        public void OnInterstitial(IModalHandle handle, PopupResult result)
        {
			if(Debug.isDebugBuild)
                Debug.Log("PublishingEvents: OnInterstitial Result=" + result.Result);

            // Only consumed content pauses sound; it is resumed in the onClosedEvent handler.
            if(result.Result == PopupEndResult.ContentConsumed)
                soundManager.PauseAllLayers();
        }

		public void OnSessionStart(IModalHandle handle, PopupResult result)
        {
            if(Debug.isDebugBuild)
                Debug.Log("Received session start result");

            // Any result except Fail counts as shown: sound is paused, banners are hidden and the
            // flag is cleared. On Fail, banners are requested instead.
            if(result.Result != PopupEndResult.Fail)
            {
                if(Debug.isDebugBuild)
                    Debug.Log("Succeded on session start");

                soundManager.PauseAllLayers();

                GameApplication.Instance.BannerAds.Hide();
                shouldShowOnSessionStart = false;
            }
            else
            {
                requestBannersSignal.Dispatch();
            }
        }

        private IEnumerator SessionStartTimeout()
        {
			yield return new WaitForSeconds(_sessionStartTimeout);
			shouldShowOnSessionStart = false;
        }

        private void OnPsdkResumed(AppLifeCycleResumeState rs)
        {
            if(Debug.isDebugBuild)
                Debug.Log("PSDK Resumed - rs: " + rs);

            // Every resume re-arms session start, but only the AoftopLoaded state shows it at
            // once; other states rely on the location-loaded event.
            shouldShowOnSessionStart = true;

            if(rs.Equals(AppLifeCycleResumeState.AoftopLoaded))
            {
                ShowSessionStart();
            }
        }
    }
}
