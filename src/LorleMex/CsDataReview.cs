/*
 * Review URL from the review element, also persisted in player prefs.
 */
namespace LorleMex
{
    public class CsDataReview : CsData
	{
		public string url;
	}
}
