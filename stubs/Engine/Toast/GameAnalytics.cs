// Stand-in for the Toast Analytics SDK (Toast.Analytics.GameAnalytics): records and logs each call, answers 0 (success).
using System.Collections.Generic;
using UnityEngine;

namespace Toast.Analytics
{
	public static class GameAnalytics
	{
		/// Every call made, in order, as "name(arguments)", for tests to read.
		public static readonly List<string> Calls = new List<string>();

		public static int initializeSdk(string appId, string companyId, string appVersion, bool useLoggingUserId)
		{
			return Record("initializeSdk(" + appId + ", " + companyId + ", " + appVersion + ", " + useLoggingUserId + ")");
		}

		public static int setUserId(string userId, bool useCampaignOrPromotion)
		{
			return Record("setUserId(" + userId + ", " + useCampaignOrPromotion + ")");
		}

		public static int traceActivation()
		{
			return Record("traceActivation()");
		}

		public static int traceDeactivation()
		{
			return Record("traceDeactivation()");
		}

		static int Record(string call)
		{
			lock (Calls) Calls.Add(call);
			Debug.Log("[GameAnalytics] " + call);
			return 0;
		}
	}
}
