namespace LorleMex
{
    /// <summary>
    /// Mail link. It is filled by the parser and kept in player prefs.
    /// </summary>
    public class CsDataMail : CsData
	{
		public string url;
	}
}
