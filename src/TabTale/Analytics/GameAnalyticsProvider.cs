/*
 * Translates the app's generic analytics calls into GameAnalytics SDK events. The typed LogEvent
 * overload switches on AnalyticsEventType and reads fixed keys from the JSON parameters for
 * resource, business and progression events, while Other falls through to the string overload. The
 * string overload diverts levelReport and reviveReport to their own handlers and sends every other
 * name as a design event. All progression events pass through LogProgress, and no state is kept
 * between calls.
 */
using System;

namespace TabTale.Analytics
{
	using GameAnalyticsSDK;
	using GameAnalyticsSDK.Net;
	using UnityEngine;

	public class GameAnalyticsProvider : IAnalyticsProvider
	{
        const string EVENT_LEVEL_REPORT = "levelReport";
        const string EVENT_REVIVE_REPORT = "reviveReport";

		private void MoneyPurchase(string currency, int amount, string itemType, string itemId, string purchaseLocation)
		{
			GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemId, purchaseLocation);
		}

		private void GainedResources(string resourceName, float amount, string itemType, string itemId)
		{
            GameAnalytics.NewResourceEvent(
					GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, 
					resourceName, amount, itemType, itemId);
		}

		private void LostRsources(string resourceName, float amount, string itemType, string itemId)
		{
            GameAnalytics.NewResourceEvent(
					GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, 
					resourceName, amount, itemType, itemId);
		}

		private void ProgressStarted(LitJson.JsonData eventParams)
		{
			LogProgress(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart, eventParams);
		}

		private void ProgressCompleted(LitJson.JsonData eventParams)
		{
			LogProgress(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, eventParams);
		}

		private void ProgressFailed(LitJson.JsonData eventParams)
		{
			LogProgress(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusFail, eventParams);
		}

		/// <summary>
		/// Picks one of six NewProgressionEvent overloads from the keys present: "value" adds an
		/// int value, and progression03 or else progression02 decides how many tier strings follow
		/// progression01. Only progression03 is checked before the three-tier call, so
		/// progression02 must be present whenever progression03 is.
		/// </summary>
		private void LogProgress(GameAnalyticsSDK.GA_Progression.GAProgressionStatus status, LitJson.JsonData eventParams)
		{
			// event with value
			if (eventParams.Keys.Contains("value"))
			{
				//value with 3 prog
				if (eventParams.Keys.Contains("progression03"))
				{
                    GameAnalytics.NewProgressionEvent(
							status,
							(string)eventParams["progression01"],
							(string)eventParams["progression02"],
							(string)eventParams["progression03"], 
							(int)eventParams["value"]
				        );
				}
				//value with 2 prog
				else if (eventParams.Keys.Contains("progression02"))
				{
                    GameAnalytics.NewProgressionEvent(
							status,
							(string)eventParams["progression01"],
							(string)eventParams["progression02"],
							(int)eventParams["value"]);
				}
				//value with 1 prog
				else
				{
                    GameAnalytics.NewProgressionEvent(
							status,
							(string)eventParams["progression01"],
							(int)eventParams["value"]);
				}
			}
			else
			{
				//no value with 3 prog
				if (eventParams.Keys.Contains("progression03"))
				{
                    GameAnalytics.NewProgressionEvent(
						status,
						(string)eventParams["progression01"],
						(string)eventParams["progression02"],
						(string)eventParams["progression03"]);
				}
				//no value with 2 prog
				else if (eventParams.Keys.Contains("progression02"))
				{
                    GameAnalytics.NewProgressionEvent(
						status,
						(string)eventParams["progression01"],
						(string)eventParams["progression02"]);
				}
				//no value with 1 prog
				else
				{
                    GameAnalytics.NewProgressionEvent(
						status,
						(string)eventParams["progression01"]);
				}
			
			}

		}

		public void LogEvent(string eventName, LitJson.JsonData eventParams)
		{
		    // levelReport and reviveReport return early, so they are never also sent as design
		    // events.
		    if (eventName == EVENT_LEVEL_REPORT)
		    {
		        HandleLevelReport(eventParams);
		        return;
		    }
		    else if (eventName == EVENT_REVIVE_REPORT)
		    {
		        HandleReviveReport(eventParams);
		        return;
		    }
		    
			//value
			if (eventParams.Keys.Contains("value"))
			{
                GameAnalytics.NewDesignEvent(eventName, (float)eventParams["value"]);


			}
			//no value
			else
			{
                GameAnalytics.NewDesignEvent(eventName);
			}
		}

        public void LogEvent(AnalyticsEventType eventType, string eventName, LitJson.JsonData eventParams)
		{
			// Each case reads fixed keys through the JsonData indexer, which throws for a missing
			// key, so callers must supply every key the chosen case reads.
			switch (eventType)
			{
				case AnalyticsEventType.GainedResources:
					GainedResources((string)eventParams["resourceName"], (float)eventParams["amount"], (string)eventParams["itemType"], (string)eventParams["itemId"]);
					break;
				case AnalyticsEventType.LostResources:
					LostRsources((string)eventParams["resourceName"], (float)eventParams["amount"], (string)eventParams["itemType"], (string)eventParams["itemId"]);
					break;
				case AnalyticsEventType.MoneyPurchase:
					MoneyPurchase((string)eventParams["currency"], (int)eventParams["amount"], (string)eventParams["itemType"], (string)eventParams["itemId"], (string)eventParams["purchaseLocation"]);
					break;
				case AnalyticsEventType.Progress:
					// progressionStatus must be exactly "failed", "completed" or "started"; any
					// other text, including a different case, sends nothing.
					if ((string)eventParams["progressionStatus"] == "failed")
					{
						ProgressFailed(eventParams);
					}
					else if ((string)eventParams["progressionStatus"] == "completed")
					{
						ProgressCompleted(eventParams);
					}
					else if ((string)eventParams["progressionStatus"] == "started")
					{
						ProgressStarted(eventParams);
					}
					break;
				case AnalyticsEventType.Other:
					// Other reuses the string overload, so levelReport and reviveReport are routed
					// to their handlers from here too.
					LogEvent(eventName, eventParams);
					break;
				default:
					break;
			}
		}


		public void Init()
		{
            Debug.Log("GameAnalyticsProvider init");
        }

	    /// <summary>
	    /// Repackages a level report as a three-tier progression with a value. For example level 7,
	    /// configVersion 3 and score 250 give tiers "7", "3" and the firstTime text with value 250;
	    /// since both progression03 and value are set, LogProgress takes its three-tier call with a
	    /// value.
	    /// </summary>
	    private void HandleLevelReport(LitJson.JsonData eventParams)
	    {
	        LitJson.JsonData data = new LitJson.JsonData();
	        data["progression01"]= (LitJson.JsonData)eventParams["level"].ToString();
	        data["progression02"]= (LitJson.JsonData)eventParams["configVersion"].ToString();
	        data["progression03"]= (LitJson.JsonData)eventParams["firstTime"].ToString();
	        // score is copied as JsonData and only cast to int later in LogProgress, so it must
	        // hold an integer.
	        data["value"] = eventParams["score"];

	        // win chooses between a completed and a failed progression; level reports never
	        // produce a started status.
	        if ((bool)eventParams["win"])
	            ProgressCompleted(data);
	        else
	        {
	            ProgressFailed(data);
	        }

	    }

	    private void HandleReviveReport(LitJson.JsonData eventParams)
	    {
	        
	    }
	}
}
