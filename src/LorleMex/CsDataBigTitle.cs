/*
 * Big promoted title; the parser fills each public string from a same-named XML child.
 */
namespace LorleMex
{
    public class CsDataBigTitle : CsData
	{
		public string name;
		public string image;
		public string headline;
		public string url;
		public string gid;
	}
}
