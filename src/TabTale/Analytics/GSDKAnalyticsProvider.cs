/*
 * Forwards analytics events to ModelSyncService: the string-named overload maps the event name
 * onto GsdkAnalyticsEventType and sends the parameters as JSON text, while the typed overload and
 * Init do nothing.
 */
namespace TabTale.Analytics
{
	using System;

	public class GSDKAnalyticsProvider : IAnalyticsProvider
	{
        const string EVENT_LEVEL_REPORT = "levelReport";
        const string EVENT_REVIVE_REPORT = "reviveReport";
        const string EVENT_CINEMA_REPORT = "cinemaReport";

		#region Inject

		[Inject]
		public ModelSyncService modelSync{ get; set; }

		#endregion Inject

		public void LogEvent(string eventName, LitJson.JsonData eventParams)
		{   
            // Parsing ignores case and throws for a name that matches no GsdkAnalyticsEventType
            // member, so callers must pass member names.
            GsdkAnalyticsEventType GSDKeventType = (GsdkAnalyticsEventType)Enum.Parse(typeof(GsdkAnalyticsEventType), eventName, true);
			modelSync.AnalyticsReport(GSDKeventType, eventParams.ToJson());
		}
        
        /// <summary>
        /// not implemented
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="eventName"></param>
        /// <param name="eventParams"></param>
        public void LogEvent(AnalyticsEventType eventType, string eventName, LitJson.JsonData eventParams)
        {
        }

		public void Init()
		{
		}
	}
}
