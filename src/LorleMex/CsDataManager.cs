/*
 * Holds the promotion data in one shared instance reached through GetDataManager. Test mode,
 * rate-me, review, mail and Facebook data are loaded from CsDataPrefsManager on the first get and
 * written through to it on every set, so they survive restarts. Game-full, splash, custom strings,
 * trailer and promoted titles live only in memory and stay unset until something sets them, such
 * as the XML parser.
 */
using System.Collections.Generic;
using LorleMex.Data;
namespace LorleMex
{
	public class CsDataManager
	{	
		private CsDataTestMode testModeData;
		private CsDataGameFull gameFullData;
		private CsDataSplash splashData;
		private CsDataReview reviewData;
		private CsDataRateMe rateMeData;
		private CsDataMail mailData;
		private CsDataFacebook facebookData;
		private List<CsDataCustomString> customStringsData;
		private CsDataTrailer trailerData;
		private CsDataBigTitle bigTitleData;
		private List<CsDataSmallTitle> smallTitlesData;
		//*************************************************************************
		//  SINGLETON
		//*************************************************************************
		private CsDataManager()
		{
		}

		static private CsDataManager dataManager = null;
		static public CsDataManager GetDataManager()
		{
			if (dataManager == null)
			{
				dataManager = new CsDataManager();
			}
			return dataManager;
		}
		//*************************************************************************
		//  PUBLIC METHODS
		//*************************************************************************
		public CsDataTestMode GetTestModeData ()
		{
			// A null result from prefs is not remembered, so each call retries the prefs lookup
			// until a value exists.
			if (testModeData == null)
			{
				this.testModeData = CsDataPrefsManager.GetManager().GetTestModeData();
			}

			return this.testModeData;
		}

		/// <summary>
		/// Passing null clears this copy, and the prefs manager nulls its own field too, so later
		/// gets return null.
		/// </summary>
		public void SetTestModeData (CsDataTestMode testModeData)
		{
			this.testModeData = testModeData;
			CsDataPrefsManager.GetManager().SetTestModeData(this.testModeData);
		}

		public CsDataGameFull GetGameFullData()
		{
			return gameFullData;
		}
		
		public void SetGameFullData(CsDataGameFull gameFullData)
		{
			this.gameFullData = gameFullData;
		}
		
		
		public CsDataRateMe GetRateMeData()
		{
			CsDataRateMe rateMeData = this.rateMeData;
			if (rateMeData == null)
			{
				rateMeData = CsDataPrefsManager.GetManager().GetRateMeData();
				this.rateMeData = rateMeData;
			}
			return rateMeData;
		}
		/// <summary>
		/// The prefs manager logs and swallows save failures, so the in-memory value changes even
		/// when saving fails; the other persisted setters behave the same way.
		/// </summary>
		public void SetRateMeData(CsDataRateMe rateMeData)
		{
			this.rateMeData = rateMeData;
			CsDataPrefsManager.GetManager().SetRateMeData(this.rateMeData);
		}
		
		public CsDataReview GetReviewData()
		{
			CsDataReview reviewData = this.reviewData;
			if (reviewData == null)
			{
				reviewData = CsDataPrefsManager.GetManager().GetReviewData();
				this.reviewData = reviewData;
			}
			return reviewData;
		}
		public void SetReviewData(CsDataReview reviewData)
		{
			this.reviewData = reviewData;
			CsDataPrefsManager.GetManager().SetReviewData(this.reviewData);
		}
		
		public CsDataMail GetMailData()
		{
			CsDataMail mailData = this.mailData;
			if (mailData == null)
			{
				mailData = CsDataPrefsManager.GetManager().GetMailData();
				this.mailData = mailData;
			}
			return mailData;
		}
		public void SetMailData(CsDataMail mailData)
		{
			this.mailData = mailData;
			CsDataPrefsManager.GetManager().SetMailData(this.mailData);
		}
		
		public CsDataFacebook GetFacebookData()
		{
			CsDataFacebook facebookData = this.facebookData;
			if (facebookData == null)
			{
				facebookData = CsDataPrefsManager.GetManager().GetFacebookData();
				this.facebookData = facebookData;
			}
			return facebookData;
		}

		public void SetFacebookData(CsDataFacebook facebookData)
		{
			this.facebookData = facebookData;
			CsDataPrefsManager.GetManager().SetFacebookData(this.facebookData);
		}
		
		
		/// <summary>
		/// Searches a copy of the list and returns the first entry whose key matches exactly. It
		/// returns null when no entry matches or no list was set.
		/// </summary>
		public CsDataCustomString GetCustomStringData(string key)
		{
			List<CsDataCustomString> customStrings = GetCustomStringsData();
			
			CsDataCustomString customString = customStrings.Find(delegate(CsDataCustomString stringData)
			                                                     {
				return stringData.key == key;
			}
			);
			return customString;
		}
		public List<CsDataCustomString> GetCustomStringsData()
		{
			// Callers get a new list, so adding or removing entries never alters the stored one,
			// though the entries themselves are shared. With nothing set, the result is empty, not
			// null.
			List<CsDataCustomString> customStringsDataCopy = new List<CsDataCustomString>();
			if (this.customStringsData != null)
			{
				customStringsDataCopy.AddRange(this.customStringsData);
			}
			return customStringsDataCopy;
		}
		public void SetCustomStringsData(List<CsDataCustomString> customStringsData)
		{
			// Keeps the caller's list itself, not a copy, so later changes to it show up here.
			this.customStringsData = customStringsData;
		}
		
		public CsDataTrailer GetTrailerData ()
		{
			return this.trailerData;
		}
		public void SetTrailerData (CsDataTrailer trailerData)
		{
			this.trailerData = trailerData;
		}
		
		public bool HasTrailerData()
		{
			return trailerData != null;
		}
		
		
		public CsDataSplash GetSplashData()
		{
			return this.splashData;
		}
		public void SetSplashData(CsDataSplash splashData)
		{
			this.splashData = splashData;
		}
		
		public CsDataBigTitle GetBigTitleData()
		{
			return this.bigTitleData;
		}
		public void SetBigTitleData(CsDataBigTitle bigTitleData)
		{
			this.bigTitleData = bigTitleData;
		}
		
		public List<CsDataSmallTitle> GetSmallTitlesData()
		{
			// Returns the stored list itself, or null when none was set, unlike
			// GetCustomStringsData.
			return this.smallTitlesData;
		}
		public void SetSmallTitlesData(List<CsDataSmallTitle> smallTitlesData)
		{
			this.smallTitlesData = smallTitlesData;
		}
	}
}
