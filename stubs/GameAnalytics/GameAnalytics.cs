// Stand-in for the GameAnalytics SDK: events are logged ("GameAnalytics: Design:<name>",
// "GameAnalytics: Error:<severity>:<message>"); nothing is sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static class SettingsGA
		{
			public static bool VerboseLogBuild;
		}

		public static void NewDesignEvent(string eventName)
		{
			Record("Design:" + eventName);
		}

		public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string message)
		{
			Record("Error:" + severity + ":" + message);
		}

		static void Record(string gaEvent)
		{
			Debug.Log("GameAnalytics: " + gaEvent);
		}
	}

	public class GA_Error
	{
		public enum GAErrorSeverity
		{
			GAErrorSeverityError,
		}
	}
}
