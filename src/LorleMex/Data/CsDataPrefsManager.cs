using System;
using UnityEngine;

namespace LorleMex.Data
{
	public class CsDataPrefsManager
	{
		//PlayerPref keys
		private string keyMailUrl = "csmailurl";
		private string keyReviewUrl = "csreviewurl";
		private string keyRateMeLastPlayTime = "csratelastplaytime";
		private string keyRateMePopUpShowTimes = "csratepopupshowtimes";
		private string keyRateMeRatedVersion = "csrateratedversion";
		private string keyFacebookUrl = "csfacebookurllike";
		private string keyFacebookAppUrl = "csfacebookappurllike";
		private string keyTestMode = "csleftimagehash";
		
		private CsDataMail mailData;
		private CsDataReview reviewData;
		private CsDataRateMe rateMeData;		
		private CsDataFacebook facebookData;
		private CsDataTestMode testModeData;		
		
		private CsDataPrefsManager()
		{	
			LoadData();
		}
		
		static private CsDataPrefsManager dataManager = null;
		static public CsDataPrefsManager GetManager()
		{
			if (dataManager == null)
			{
				dataManager = new CsDataPrefsManager();
			}
			return dataManager;
		}
		
		private void LoadData()
		{
			#if !UNITY_WEBPLAYER
			try
			{
				this.mailData = LoadMailData();
				this.reviewData = LoadReviewData();
				this.rateMeData = LoadRateMeData();
				this.facebookData = LoadFacebookData();
				this.testModeData = LoadTestModeData();
			}
			catch (Exception exception)
			{
				CsLogger.Log("CrossPromotion -> Couldn't load data from player prefs. Exception: " + exception.Message);
				EreaseData();
				LoadData();
			}
			#endif
		}
		
		private void EreaseData()
		{
			#if !UNITY_WEBPLAYER
			try
			{
				PlayerPrefs.DeleteKey(keyMailUrl);
				PlayerPrefs.DeleteKey(keyReviewUrl);
				PlayerPrefs.DeleteKey(keyRateMeLastPlayTime);
				PlayerPrefs.DeleteKey(keyRateMePopUpShowTimes);
				PlayerPrefs.DeleteKey(keyRateMeRatedVersion);
				PlayerPrefs.DeleteKey(keyFacebookUrl);
				PlayerPrefs.DeleteKey(keyFacebookAppUrl);
				PlayerPrefs.DeleteKey(keyTestMode);
			}
			catch (Exception exception)
			{
				CsLogger.Log("CrossPromotion -> Couldn't erease data from player prefs. Exception: " + exception.Message);
			}
			#endif
		}

		public CsDataTestMode GetTestModeData()
		{
			return this.testModeData;
		}

		public void SetTestModeData (CsDataTestMode testModeData)
		{
			try
			{
				this.testModeData = testModeData;
				SaveTestModeData (this.testModeData);
			}
			catch (Exception exception)
			{
				CsLogger.Log("CrossPromotion -> Couldn't set test mode data to player prefs. Exception: " + exception.Message);
			}

		}

		public CsDataMail GetMailData()
		{
			return mailData;
		}
		
		public void SetMailData(CsDataMail mailData)
		{
			try
			{
				this.mailData = mailData;
				SaveMailData(this.mailData);
			}
			catch (Exception exception)
			{
				CsLogger.Log("CrossPromotion -> Couldn't set mail data to player prefs. Exception: " + exception.Message);
			}
		}
		
		public CsDataReview GetReviewData()
		{
			return reviewData;
		}
		
		public void SetReviewData(CsDataReview reviewData)
		{
			try
			{
				this.reviewData = reviewData;
				SaveReviewData(this.reviewData);
			}
			catch (Exception exception)
			{
				CsLogger.Log("CrossPromotion -> Couldn't set review data to player prefs. Exception: " + exception.Message);
			}
		}
		
		
		public CsDataRateMe GetRateMeData()
		{
			return rateMeData;
		}
		
		public void SetRateMeData(CsDataRateMe rateMeData)
		{
			try
			{
				this.rateMeData = rateMeData;
				SaveRateMeData(this.rateMeData);
			}
			catch (Exception exception)
			{
				CsLogger.Log("CrossPromotion -> Couldn't set rate me data to player prefs. Exception: " + exception.Message);
			}
		}
		
		public CsDataFacebook GetFacebookData()
		{
			return facebookData;
		}
		
		public void SetFacebookData(CsDataFacebook facebookData)
		{
			try
			{
				this.facebookData = facebookData;
				SaveFacebookData(this.facebookData);
			}
			catch (Exception exception)
			{
				CsLogger.Log("CrossPromotion -> Couldn't set facebook data to player prefs. Exception: " + exception.Message);
			}
		}		
		private void SaveTestModeData(CsDataTestMode testModeData)
		{
			if (testModeData != null)
			{
				int testModeHash = (int)UnityEngine.Random.Range(0f, 10000000000f);
				int testModeEnabled;
				
				if (testModeData.testmodeenabled == true)
				{
					testModeEnabled = testModeHash | (1 << 12);
				}
				else
				{
					testModeEnabled = testModeHash & ~(1 << 12);
				}
				
				
				PlayerPrefs.SetInt(keyTestMode, testModeEnabled);
			}
		}
		
		private void SaveMailData(CsDataMail mailData)
		{
			if (mailData != null)
			{
				PlayerPrefs.SetString(keyMailUrl, mailData.url);
			}
		}		
		private void SaveReviewData(CsDataReview reviewData)
		{
			if (reviewData != null)
			{
				PlayerPrefs.SetString(keyReviewUrl, reviewData.url);
			}
		}

		private void SaveRateMeData(CsDataRateMe rateMeData)
		{
			if (rateMeData != null)
			{
				PlayerPrefs.SetFloat(keyRateMeLastPlayTime, rateMeData.lastplaytime);
				PlayerPrefs.SetInt(keyRateMePopUpShowTimes, rateMeData.popupshowtimes);
				PlayerPrefs.SetString(keyRateMeRatedVersion, rateMeData.ratedversion);
			}
		}
		
		private void SaveFacebookData(CsDataFacebook facebookData)
		{
			if (facebookData != null)
			{
				PlayerPrefs.SetString(keyFacebookUrl, facebookData.urllike);
				PlayerPrefs.SetString(keyFacebookAppUrl, facebookData.appurllike);
			}
		}

		private CsDataTestMode LoadTestModeData ()
		{
			CsDataTestMode testModeData = null;
			
			if (PlayerPrefs.HasKey(keyTestMode) == true)
			{
				testModeData = new CsDataTestMode();
				
				int testModeEnabled = PlayerPrefs.GetInt(keyTestMode) & (1 << 12);
				
				testModeData.testmodeenabled = (testModeEnabled > 0);
			}
			
			return testModeData;
		}

		private CsDataMail LoadMailData ()
		{
			CsDataMail mailData = null;

			if (PlayerPrefs.HasKey(keyMailUrl) == true)
			{
				mailData = new CsDataMail();
				mailData.url = PlayerPrefs.GetString(keyMailUrl);
			}

			return mailData;

		}

		private CsDataReview LoadReviewData ()
		{
			CsDataReview reviewData = null;
			
			if (PlayerPrefs.HasKey(keyReviewUrl) == true)
			{
				reviewData = new CsDataReview();
				reviewData.url = PlayerPrefs.GetString(keyReviewUrl);
			}
			
			return reviewData;
			
		}


		private CsDataRateMe LoadRateMeData ()
		{
			CsDataRateMe rateMeData = null;
			
			bool hasLastPlayTime = PlayerPrefs.HasKey(keyRateMeLastPlayTime);
			bool hasPopUpShowTimes = PlayerPrefs.HasKey(keyRateMePopUpShowTimes);
			bool hasRatedVersion = PlayerPrefs.HasKey(keyRateMeRatedVersion);

			if (hasLastPlayTime == true && hasPopUpShowTimes == true && hasRatedVersion == true)
			{
				rateMeData = new CsDataRateMe();

				rateMeData.lastplaytime = PlayerPrefs.GetFloat(keyRateMeLastPlayTime, 0);
				rateMeData.popupshowtimes = PlayerPrefs.GetInt(keyRateMePopUpShowTimes, 0);
				rateMeData.ratedversion = PlayerPrefs.GetString(keyRateMeRatedVersion);
			}
			
			return rateMeData;
			
		}
		
		private CsDataFacebook LoadFacebookData ()
		{			
			CsDataFacebook facebookData = null;
			
			if (PlayerPrefs.HasKey(keyFacebookUrl) == true && PlayerPrefs.HasKey(keyFacebookAppUrl) == true)
			{
				facebookData = new CsDataFacebook();
				facebookData.urllike = PlayerPrefs.GetString(keyFacebookUrl);
				facebookData.appurllike = PlayerPrefs.GetString(keyFacebookAppUrl);
			}
			
			return facebookData;
		}		
	}

}
