using UnityEngine;

namespace LorleMex
{
	/// <summary>
	/// The plug-in's log: one line each.
	/// </summary>
	public class CsLogger
	{
		public static void Log(string message)
		{
			Debug.Log(message);
		}
	}
}
