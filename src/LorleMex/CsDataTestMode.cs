/*
 * Test mode flag, stored in prefs as bit 12 of a random integer.
 */
namespace LorleMex
{
	public class CsDataTestMode : CsData
	{
		public bool testmodeenabled;
	}
	
}
