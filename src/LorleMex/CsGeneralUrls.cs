/*
 * Holds fixed service URLs as private statics exposed through read-only static properties; nothing
 * in the class changes them.
 */
namespace LorleMex
{
	public class CsGeneralUrls
	{		
		private static string facebookUrl = "http://facebook.studio.example";
		private static string reviewUrl = "http://rdr.promogames.example/review";
		private static string subscribeUrl = "http://rdr.promogames.example/subscribe";
		/// <summary>
		/// Ends with an open query parameter, so the id string is concatenated as is; it is not
		/// URL-encoded here.
		/// </summary>
		private static string promotionXmlUrl = "http://rdr.promogames.example/promotion?gid=";

        public CsGeneralUrls()
		{
		}

		public static string FacebookUrl
		{
			get { return facebookUrl; }
		}

		public static string ReviewUrl
		{
			get { return reviewUrl; }
		}

		public static string SubscribeUrl
		{
			get { return subscribeUrl; }
		}

		/// <summary>
		/// The game id is appended as the parameter's value.
		/// </summary>
		public static string PromotionXmlUrl
		{
			get { return promotionXmlUrl; }
		}
	}
}
