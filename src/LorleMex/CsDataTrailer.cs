/*
 * Trailer strings from the trailer element; HasTrailerData tests for it.
 */
namespace LorleMex
{
	public class CsDataTrailer : CsData
	{
		public string splashtext;
		public string splashimage;
		public string bigimage;
		public string bigimageredirection;
		public string gid;
	}
}
