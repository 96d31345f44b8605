/*
 * Splash image string from the splash element; kept only in memory.
 */
namespace LorleMex
{
    public class CsDataSplash : CsData
	{
		public string image;
	}
}
