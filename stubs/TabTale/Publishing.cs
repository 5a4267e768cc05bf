// Stand-in for the TabTale framework's publishing layer (TabTale.Publishing) and its PSDK plug-in
// (TabTale.Plugins.PSDK): pop-up locations, interstitials, rewarded videos, banners and the
// leaderboard score, as plain stand-ins that print what they are asked. A pop-up "shows" and is
// closed on the next frame, or fails to load while NetworkCheck.InternetAvailable is off (then it
// answers Fail and never closes); a rewarded video counts as watched.
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using UnityEngine;

namespace TabTale.Publishing
{
    public enum PopupEndResult
    {
        Close,
        ContentConsumed,
        Fail
    }

    public class PopupResult
    {
        public PopupResult(PopupEndResult result)
        {
            Result = result;
        }

        public PopupEndResult Result { get; private set; }
    }

    public interface IModalHandle
    {
    }

    public delegate void PopupResultHandler(IModalHandle handle, PopupResult result);

    /// <summary>
    /// A place in the app where the publisher may show something.
    /// </summary>
    public class ApplicationLocation
    {
        public static readonly ApplicationLocation AppLoaded = new ApplicationLocation("AppLoaded");
        public static readonly ApplicationLocation Interstitial = new ApplicationLocation("Interstitial");
        public static readonly ApplicationLocation RewardedAds = new ApplicationLocation("RewardedAds");
        public static readonly ApplicationLocation BannerAds = new ApplicationLocation("BannerAds");

        private ApplicationLocation(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public interface IPopupsProvider
    {
        void Show(ApplicationLocation location, bool immediate);

        void Show(ApplicationLocation location, PopupResultHandler handler);
    }

    public interface ILocationManager : IPopupsProvider
    {
    }

    internal class ModalHandle : IModalHandle
    {
    }

    /// <summary>
    /// Shows a pop-up: it prints, and on the next frame answers the handler (if any) and reports
    /// the location closed.
    /// </summary>
    internal class PopupShow
    {
        internal static void Run(ICoroutineFactory coroutines, ApplicationLocation location, PopupResultHandler handler, PopupEndResult result)
        {
            coroutines.StartCoroutine(() => Answer(location, handler, result));
        }

        private static IEnumerator Answer(ApplicationLocation location, PopupResultHandler handler, PopupEndResult result)
        {
            yield return null;
            if (handler != null)
            {
                handler(new ModalHandle(), new PopupResult(result));
            }

            if (result == PopupEndResult.Fail)
            {
                yield break;
            }

            PsdkSingleton<PsdkLocationListnerService>.Instance.RaiseClosed(location.Name);
        }
    }

    internal class LocationManager : ILocationManager
    {
        private readonly ICoroutineFactory coroutines;

        internal LocationManager(ICoroutineFactory coroutines)
        {
            this.coroutines = coroutines;
        }

        public void Show(ApplicationLocation location, bool immediate)
        {
            Show(location, null);
        }

        public void Show(ApplicationLocation location, PopupResultHandler handler)
        {
            if (!NetworkCheck.InternetAvailable)
            {
                Debug.Log("[ads] pop-up " + location.Name + " failed to load: no connection");
                PopupShow.Run(coroutines, location, handler, PopupEndResult.Fail);
                return;
            }

            Debug.Log("[ads] pop-up " + location.Name + " shown, then closed");
            PopupShow.Run(coroutines, location, handler, PopupEndResult.Close);
        }
    }

    public class RewardedAdsService : IPopupsProvider
    {
        private readonly ICoroutineFactory coroutines;

        internal RewardedAdsService(ICoroutineFactory coroutines)
        {
            this.coroutines = coroutines;
        }

        public bool IsReady
        {
            get { return true; }
        }

        public void Show(ApplicationLocation location, bool immediate)
        {
            Debug.Log("[ads] rewarded video at " + location.Name + " watched");
            PopupShow.Run(coroutines, location, null, PopupEndResult.ContentConsumed);
        }

        public void Show(ApplicationLocation location, PopupResultHandler handler)
        {
            Debug.Log("[ads] rewarded video at " + location.Name + " watched");
            PopupShow.Run(coroutines, location, handler, PopupEndResult.ContentConsumed);
        }
    }

    public class BannerAdsService
    {
        public bool IsShowing { get; private set; }

        public void Show(ApplicationLocation location)
        {
            Debug.Log("[ads] banner shown at " + location.Name);
            IsShowing = true;
        }

        public void Hide()
        {
            Debug.Log("[ads] banner hidden");
            IsShowing = false;
        }
    }

    public class SocialServicesProvider
    {
        private readonly Dictionary<string, int> scores = new Dictionary<string, int>();

        /// <summary>
        /// The last score set on each leaderboard.
        /// </summary>
        public IDictionary<string, int> Scores
        {
            get { return scores; }
        }

        public void SetPlayerScore(string leaderboardId, int score)
        {
            Debug.Log("[social] score " + score + " set on leaderboard " + leaderboardId);
            scores[leaderboardId] = score;
        }
    }
}

namespace TabTale.Plugins.PSDK
{
    public enum AppLifeCycleResumeState
    {
        Resumed,
        AoftopLoaded
    }

    /// <summary>
    /// One instance of T per framework start.
    /// </summary>
    public static class PsdkSingleton<T> where T : new()
    {
        private static T instance = new T();

        public static T Instance
        {
            get { return instance; }
        }

        internal static void Reset()
        {
            instance = new T();
        }
    }

    public class PsdkLocationListnerService
    {
        public event Action<string> onClosedEvent;

        public event Action<string, string> onLocationFailedEvent;

        public event Action<string> onLocationLoadedEvent;

        internal void RaiseClosed(string location)
        {
            if (onClosedEvent != null)
            {
                onClosedEvent(location);
            }
        }
    }

    public class PsdkEventSystem
    {
        public event Action<AppLifeCycleResumeState> onResumeEvent;

        internal void RaiseResume(AppLifeCycleResumeState state)
        {
            if (onResumeEvent != null)
            {
                onResumeEvent(state);
            }
        }
    }
}
