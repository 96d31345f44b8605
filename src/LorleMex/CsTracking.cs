using System.Collections.Generic;
using System.Text;

namespace LorleMex
{
	/// <summary>
	/// Stand-in for the analytics service: each event is written to the log with its parameters.
	/// Tracking runs under the connector's key for the current deployment platform; with an empty
	/// key, or before StartTracking, nothing is tracked.
	/// </summary>
	public class CsTracking
	{
		private static string trackingKey = string.Empty;

		/// <summary>
		/// Safe to repeat; the last connector's key is used.
		/// </summary>
		public static void StartTracking(ICsConnector connector)
		{
			trackingKey = GetTrackingKey(connector, PlatformChecker.GetPlatform());
		}

		public static void LogEvent(string e)
		{
			LogEvent(e, null);
		}

		public static void LogEvent(string e, Dictionary<string, string> pars)
		{
			Track("event", e, pars);
		}

		public static void StartTimedEvent(string e)
		{
			StartTimedEvent(e, null);
		}

		public static void StartTimedEvent(string e, Dictionary<string, string> pars)
		{
			Track("timed event start", e, pars);
		}

		public static void StopTimedEvent(string e)
		{
			Track("timed event stop", e, null);
		}

		public static bool IsTracking()
		{
			return !string.IsNullOrEmpty(trackingKey);
		}

		private static string GetTrackingKey(ICsConnector connector, DeploymentPlatform platform)
		{
			switch (platform)
			{
			case DeploymentPlatform.Android:
				return connector.GetGooglePlayFlurryKey();
			case DeploymentPlatform.iOS:
				return connector.GetIOSFlurryKey();
			case DeploymentPlatform.Amazon:
				return connector.GetAmazonFlurryKey();
			case DeploymentPlatform.Samsung:
				return connector.GetSamsungFlurryKey();
			case DeploymentPlatform.ToysRUs:
				return connector.GetToysRUsFlurryKey();
			default:
				return connector.GetOfficeFlurryKey();
			}
		}

		private static void Track(string kind, string e, Dictionary<string, string> pars)
		{
			if (!IsTracking())
			{
				return;
			}

			StringBuilder line = new StringBuilder("Tracking (" + trackingKey + ") -> " + kind + " " + e);
			if (pars != null)
			{
				foreach (KeyValuePair<string, string> par in pars)
				{
					line.Append(" " + par.Key + "=" + par.Value);
				}
			}
			CsLogger.Log(line.ToString());
		}
	}
}
