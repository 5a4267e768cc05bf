// Stand-in for the GameAnalytics Unity SDK: the event calls the game makes. It sends nothing; it
// prints each event ("[GA] ...") and keeps the list of events, readable by the host and tests.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GA_Progression
    {
        /// <summary>
        /// The GameAnalytics SDK's enum also has a GAProgressionStatusUndefined member at 0, so
        /// Start is 1 there, unlike 0 in this stub.
        /// </summary>
        public enum GAProgressionStatus
        {
            GAProgressionStatusStart,
            GAProgressionStatusComplete,
            GAProgressionStatusFail
        }
    }

    public class GA_Resource
    {
        /// <summary>
        /// In the GameAnalytics SDK this enum also starts with GAResourceFlowTypeUndefined at 0, so
        /// Source is 1 there, unlike 0 in this stub.
        /// </summary>
        public enum GAResourceFlowType
        {
            GAResourceFlowTypeSource,
            GAResourceFlowTypeSink
        }
    }

    public static class GameAnalytics
    {
        private static readonly List<string> sentEvents = new List<string>();

        /// <summary>
        /// Every event sent, as printed without the "[GA] " prefix.
        /// </summary>
        public static IList<string> SentEvents
        {
            get { return sentEvents; }
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01)
        {
            Send("progression " + Status(progressionStatus) + " " + progression01);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Send("progression " + Status(progressionStatus) + " " + progression01 + " " + score);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Send("progression " + Status(progressionStatus) + " " + progression01 + ":" + progression02);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            Send("progression " + Status(progressionStatus) + " " + progression01 + ":" + progression02 + " " + score);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            Send("progression " + Status(progressionStatus) + " " + progression01 + ":" + progression02 + ":" + progression03);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Send("progression " + Status(progressionStatus) + " " + progression01 + ":" + progression02 + ":" + progression03 + " " + score);
        }

        public static void NewDesignEvent(string eventName)
        {
            Send("design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Send("design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Send("business " + currency + " " + amount + " " + itemType + ":" + itemId + " " + cartType);
        }

        public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            string flow = flowType == GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource ? "Source" : "Sink";
            Send("resource " + flow + " " + currency + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + itemType + ":" + itemId);
        }

        private static string Status(GA_Progression.GAProgressionStatus status)
        {
            return status.ToString().Replace("GAProgressionStatus", string.Empty);
        }

        /// <summary>
        /// Every event is recorded at once, with no GameAnalytics.Initialize needed first and none
        /// of the SDK's checks on event ids.
        /// </summary>
        private static void Send(string gaEvent)
        {
            sentEvents.Add(gaEvent);
            Debug.Log("[GA] " + gaEvent);
        }
    }
}

// Imported by the game's GameAnalyticsProvider; it must declare no GameAnalytics type. The internal
// marker class makes the namespace exist for another assembly.
namespace GameAnalyticsSDK.Net
{
    internal static class NamespaceMarker
    {
    }
}
