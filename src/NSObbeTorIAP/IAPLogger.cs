using System.Collections.Generic;
using UnityEngine;

namespace NSObbeTorIAP
{
	/// <summary>
	/// Log of the purchase module. Keeps the last messages, to find bugs faster in a debugger; printing is
	/// chosen per call.
	/// </summary>
	public static class IAPLogger
	{
		private const int MaxLogHistory = 20;

		private static List<string> logHistory = new List<string>();

		public static void Log(string message, bool print)
		{
			Keep(message);
			if(print) Debug.Log(message);
		}

		public static void LogError(string message, bool print)
		{
			Keep("ERROR: " + message);
			if(print) Debug.LogError(message);
		}

		private static void Keep(string message)
		{
			logHistory.Add(message);
			if(logHistory.Count > MaxLogHistory) logHistory.RemoveAt(0);
		}
	}
}
