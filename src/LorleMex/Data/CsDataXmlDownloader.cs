using System.Collections;

using UnityEngine;

namespace LorleMex.Data
{
	/// <summary>
	/// Fetches the promotion XML for a game once per run and hands its text to CsDataXmlParser. A
	/// failed fetch is only logged, and the next call tries again.
	/// </summary>
	public class CsDataXmlDownloader
	{
		private static bool isDownloadStarted = false;

		public static void DownloadOnce(int gameId)
		{
			if (isDownloadStarted)
			{
				return;
			}
			isDownloadStarted = true;

			string xmlUrl = CsGeneralUrls.PromotionXmlUrl + gameId;
			new CsTask(DoXmlRequest(xmlUrl), true);
		}

		private static IEnumerator DoXmlRequest(string xmlUrl)
		{
			CsLogger.Log("CrossPromotion -> Downloading the promotion xml (url: " + xmlUrl + ").");
			WWW xmlRequest = new WWW(xmlUrl);
			yield return xmlRequest;

			if (string.IsNullOrEmpty(xmlRequest.error))
			{
				CsLogger.Log("CrossPromotion -> The promotion xml, size " + xmlRequest.size + ", downloaded successfully.");
				CsDataXmlParser.ParseXmlAndStoreAsData(xmlRequest.text);
			}
			else
			{
				CsLogger.Log("CrossPromotion -> The promotion xml request failed: " + xmlRequest.error + ". Url: " + xmlUrl + ".");
				isDownloadStarted = false;
			}
		}
	}
}
