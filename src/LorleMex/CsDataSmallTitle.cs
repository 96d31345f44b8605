/*
 * One small promoted title, created per smalltitle element in document order.
 */
namespace LorleMex
{
    public class CsDataSmallTitle : CsData
	{
		public string name;
		public string image;
		public string url;
		public string gid;
	}
}
