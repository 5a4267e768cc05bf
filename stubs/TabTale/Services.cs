// Stand-in for the TabTale framework: its services as plain stand-ins that print what they are
// asked (rate-us, network check, Google Play and Facebook sign-in, sound layers, model sync,
// coroutines), and the service base types (IService, IServiceResolver, MonoService).
using System;
using System.Collections;
using TabTale.Analytics;
using UnityEngine;

namespace TabTale
{
    public interface IService
    {
    }

    public interface IServiceResolver
    {
        T Get<T>();
    }

    /// <summary>
    /// A service that lives on the framework's object; the framework runs InitService as a
    /// coroutine when it starts the service.
    /// </summary>
    public abstract class MonoService : MonoBehaviour
    {
        protected abstract IEnumerator InitService(IServiceResolver resolver);

        internal IEnumerator RunInitService(IServiceResolver resolver)
        {
            return InitService(resolver);
        }
    }

    public interface ICoroutineFactory
    {
        Coroutine StartCoroutine(Func<IEnumerator> routine);
    }

    /// <summary>
    /// Runs coroutines on the framework's object, so they outlive scene loads.
    /// </summary>
    internal class CoroutineFactory : ICoroutineFactory
    {
        private readonly MonoBehaviour host;

        internal CoroutineFactory(MonoBehaviour host)
        {
            this.host = host;
        }

        public Coroutine StartCoroutine(Func<IEnumerator> routine)
        {
            return host.StartCoroutine(routine());
        }
    }

    public interface IRateUsService
    {
        void SmallSatisfactionPointReached();
    }

    internal class RateUsService : IRateUsService
    {
        public void SmallSatisfactionPointReached()
        {
            Debug.Log("[rate-us] small satisfaction point reached");
        }
    }

    public class NetworkCheck
    {
        /// <summary>
        /// What HasInternetConnection answers; on by default. A test or the example may turn it
        /// off.
        /// </summary>
        public static bool InternetAvailable = true;

        public bool HasInternetConnection()
        {
            Debug.Log("[network] internet connection: " + (InternetAvailable ? "yes" : "no"));
            return InternetAvailable;
        }
    }

    /// <summary>
    /// Google Play games services.
    /// </summary>
    public interface ISocialService
    {
        bool IsAuthenticated { get; }

        event Action<bool> onAuthenticateEvent;

        void Authenticate();

        void ShowLeaderboard();
    }

    /// <summary>
    /// Signs a local player in when asked.
    /// </summary>
    internal class GooglePlayService : ISocialService
    {
        public bool IsAuthenticated { get; private set; }

        public event Action<bool> onAuthenticateEvent;

        public void Authenticate()
        {
            Debug.Log("[social] Google Play sign-in: local player signed in");
            IsAuthenticated = true;
            if (onAuthenticateEvent != null)
            {
                onAuthenticateEvent(true);
            }
        }

        public void ShowLeaderboard()
        {
            Debug.Log("[social] Google Play leaderboard shown");
        }
    }

    /// <summary>
    /// Facebook.
    /// </summary>
    public interface ISocialNetworkService
    {
        bool IsLoggedIn { get; }

        void Login();
    }

    internal class FacebookService : ISocialNetworkService
    {
        public bool IsLoggedIn { get; private set; }

        public void Login()
        {
            Debug.Log("[social] Facebook login: local player logged in");
            IsLoggedIn = true;
        }
    }

    public class SoundManager
    {
        public void PauseAllLayers()
        {
            Debug.Log("[sound] pause all layers");
        }

        public void UnPauseAllLayers()
        {
            Debug.Log("[sound] unpause all layers");
        }
    }

    public class ModelSyncService
    {
        public enum FlowDisconnectReason
        {
            ConnectionLost
        }

        public void AnalyticsReport(GsdkAnalyticsEventType eventType, string json)
        {
            Debug.Log("[sync] analytics report " + eventType + " " + json);
        }
    }
}
