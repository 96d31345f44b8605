namespace LorleMex
{
    /// <summary>
    /// Facebook links, also persisted in player prefs.
    /// </summary>
    public class CsDataFacebook : CsData
	{
		public string urllike;
		public string appurllike;
	}
}
