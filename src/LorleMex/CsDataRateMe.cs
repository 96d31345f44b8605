/*
 * Rate-me state kept in player prefs; not filled by the XML parser.
 */
namespace LorleMex
{
	public class CsDataRateMe : CsData
	{
		public float lastplaytime;
		public int popupshowtimes;
		public string ratedversion;
	}
}
