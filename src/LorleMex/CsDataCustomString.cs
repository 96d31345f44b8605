namespace LorleMex
{
    /// <summary>
    /// One key/value pair looked up by key through CsDataManager.
    /// </summary>
    public class CsDataCustomString : CsData
	{
		public string key;
		public string value;
	}
}
