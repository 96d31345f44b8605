using System.Collections;
using System.Text;

using UnityEngine;

namespace LorleMex.Data
{
	/// <summary>
	/// Fetches the promotion XML for a game once per run and hands its text to CsDataXmlParser. The
	/// XML is kept in the cache, so without a connection the last one fetched is used; after a
	/// failed fetch the next call tries again.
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
				CsDataCacheManager.GetManager().WriteToCache(xmlRequest.bytes, xmlUrl);
				CsDataXmlParser.ParseXmlAndStoreAsData(xmlRequest.text);
			}
			else
			{
				CsLogger.Log("CrossPromotion -> The promotion xml request failed: " + xmlRequest.error + ". Url: " + xmlUrl + ".");
				isDownloadStarted = false;

				CsDataCacheManager cacheManager = CsDataCacheManager.GetManager();
				if (cacheManager.IsCached(xmlUrl))
				{
					cacheManager.ReadFromCache(xmlUrl, OnCachedXmlRead);
				}
			}
		}

		private static void OnCachedXmlRead(byte[] xmlBytes)
		{
			CsDataXmlParser.ParseXmlAndStoreAsData(Encoding.UTF8.GetString(xmlBytes));
		}
	}
}
