using UnityEngine;

namespace NSObbeTorIAP
{
	/// <summary>
	/// Log of the purchase module; printing is chosen per call.
	/// </summary>
	public static class IAPLogger
	{
		public static void Log(string message, bool print)
		{
			if(print) Debug.Log(message);
		}

		public static void LogError(string message, bool print)
		{
			if(print) Debug.LogError(message);
		}
	}
}
