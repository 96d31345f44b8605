namespace LorleMex
{
    /// <summary>
    /// Filled from the "gamefull" element's url child.
    /// </summary>
    public class CsDataGameFull : CsData
	{
		public string url;
	}
}
