// Stand-in for the GameAnalytics SDK: events are logged and kept in GameAnalytics.Events
// ("Design:<name>", "Error:<severity>:<message>"); nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static class SettingsGA
		{
			public static bool VerboseLogBuild;
		}

		public static readonly List<string> Events = new List<string>();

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
			Events.Add(gaEvent);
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
