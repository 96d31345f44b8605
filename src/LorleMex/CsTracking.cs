// Stand-in for the analytics service, which is not rebuilt: each event is written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace LorleMex
{
	/// <summary>
	/// Event tracking. Started with the tracking key of the store the game is built for; with an
	/// empty key nothing is tracked. Each event is written to the log with its parameters.
	/// </summary>
	public static class CsTracking
	{
		private static string key = string.Empty;

		public static void StartSession(string trackingKey)
		{
			key = trackingKey ?? string.Empty;
		}

		public static void LogEvent(string e)
		{
			LogEvent(e, null);
		}

		public static void LogEvent(string e, Dictionary<string, string> pars)
		{
			Write("Event", e, pars);
		}

		public static void StartTimedEvent(string e)
		{
			StartTimedEvent(e, null);
		}

		public static void StartTimedEvent(string e, Dictionary<string, string> pars)
		{
			Write("Timed event start", e, pars);
		}

		public static void StopTimedEvent(string e)
		{
			Write("Timed event stop", e, null);
		}

		private static void Write(string kind, string e, Dictionary<string, string> pars)
		{
			if (string.IsNullOrEmpty(key)) return;
			string line = "CsTracking: " + kind + ": " + e;
			if (pars != null)
			{
				foreach (KeyValuePair<string, string> p in pars) line += " " + p.Key + "=" + p.Value;
			}
			Debug.Log(line);
		}
	}
}
