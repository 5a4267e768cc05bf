// Stand-in for the TabTale framework: the analytics service, which hands each of its events to the
// game's analytics providers (src/TabTale/Analytics), and the provider contract.
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace TabTale.Analytics
{
    public enum AnalyticsEventType
    {
        GainedResources,
        LostResources,
        MoneyPurchase,
        Progress,
        Other
    }

    /// <summary>
    /// The events the framework reports to its own backend.
    /// </summary>
    public enum GsdkAnalyticsEventType
    {
        levelReport,
        reviveReport
    }

    public interface IAnalyticsProvider
    {
        void Init();

        void LogEvent(string eventName, JsonData eventParams);

        void LogEvent(AnalyticsEventType eventType, string eventName, JsonData eventParams);
    }

    public class AnalyticsService
    {
        private readonly List<IAnalyticsProvider> providers = new List<IAnalyticsProvider>();

        internal void AddProvider(IAnalyticsProvider provider)
        {
            providers.Add(provider);
        }

        public void ReviveReport(string level, bool videoAvailable, bool lifeAvailable, bool videoUsed, bool lifeUsed,
            bool boughtItems, int revivesUsed, int value)
        {
            JsonData report = new JsonData();
            report["level"] = level;
            report["videoAvailable"] = videoAvailable;
            report["lifeAvailable"] = lifeAvailable;
            report["videoUsed"] = videoUsed;
            report["lifeUsed"] = lifeUsed;
            report["boughtItems"] = boughtItems;
            report["revivesUsed"] = revivesUsed;
            report["value"] = value;
            Send(GsdkAnalyticsEventType.reviveReport.ToString(), report);
        }

        /// <summary>
        /// Sent by MatchStateModel.EndMatch.
        /// </summary>
        internal void LevelReport(string level, string configVersion, bool firstTime, int score, bool win)
        {
            JsonData report = new JsonData();
            report["level"] = level;
            report["configVersion"] = configVersion;
            report["firstTime"] = firstTime;
            report["score"] = score;
            report["win"] = win;
            Send(GsdkAnalyticsEventType.levelReport.ToString(), report);
        }

        private void Send(string eventName, JsonData report)
        {
            Debug.Log("[analytics] " + eventName + " " + report.ToJson());
            foreach (IAnalyticsProvider provider in providers)
            {
                provider.LogEvent(eventName, report);
            }
        }
    }
}
