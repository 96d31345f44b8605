/*
 * Implements ICsTracking by passing every event call, with or without parameters, unchanged to the
 * static CsTracking methods, so callers can hold the interface instead.
 */
using System.Collections.Generic;

namespace LorleMex
{
	public class CsTrackingProxy : ICsTracking
	{
	#region ICsTracking implementation
		public void LogEvent (string e)
		{
			CsTracking.LogEvent(e);
		}
		
		public void StartTimedEvent (string e)
		{
			CsTracking.StartTimedEvent(e);
		}
		
		public void LogEvent (string e, Dictionary<string, string> pars)
		{
			CsTracking.LogEvent(e, pars);
		}
		
		public void StartTimedEvent (string e, Dictionary<string, string> pars)
		{
			CsTracking.StartTimedEvent(e, pars);
		}
		
		public void StopTimedEvent (string e)
		{
			CsTracking.StopTimedEvent(e);
		}
	#endregion
	}
}
