namespace LorleMex
{
	/// <summary>
	/// Fixed link targets exposed as read-only static properties. Instances hold no state.
	/// </summary>
	public class CsGeneralUrls
	{		
		private static string facebookUrl = "http://facebook.studio.example";
		private static string reviewUrl = "http://rdr.promogames.example/review";
		private static string subscribeUrl = "http://rdr.promogames.example/subscribe";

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
	}
}
