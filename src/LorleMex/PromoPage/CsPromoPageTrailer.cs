/*
 * Large trailer banner: ShowTrailer stores the image URL, redirect URL and game id from
 * CsDataTrailer, then loads the image and raises OnTrailerLoaded when it is ready. A touch release
 * only raises OnTrailerTouched; opening goes through the ICsParentsLockUnlockable calls, where
 * OnTryingToOpen logs a click and passing the lock opens the redirect URL and logs the entry, both
 * tagged with the game id.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LorleMex.PromoPage
{
	public class CsPromoPageTrailer : MonoBehaviour, ICsParentsLockUnlockable
	{
		string imageUrl;
		string url;
		string gameId;
		
		[SerializeField]
		CsLoadableImage loadableImage;
		
		public delegate void CsPromoPageTrailerHandler(CsPromoPageTrailer trailer);
		public event CsPromoPageTrailerHandler OnTrailerLoaded;
		public event CsPromoPageTrailerHandler OnTrailerTouched;
		
		void Start()
		{
			loadableImage.OnImageLoaded += OnTrailerImageLoaded;
			
			GetComponent<CsUnityInputDetectorBehaviour>().OnTouchRelease += OnTouchRelease;
		}
		
		void OnTouchRelease(CsUnityInputDetectorTouch touch)
		{
			if (OnTrailerTouched != null) {
				OnTrailerTouched(this);
			}
		}
		
		public void ShowTrailer(CsDataTrailer trailerData)
		{
			imageUrl = trailerData.bigimage;
			// The page opened on touch is bigimageredirection, not the image address.
			url = trailerData.bigimageredirection;
			gameId = trailerData.gid;
			
			LoadTrailerImage(imageUrl);
		}
		
		void LoadTrailerImage(string imageUrl)
		{
			loadableImage.LoadImage(imageUrl);
		}
		
		void OnTrailerImageLoaded(CsLoadableImage loadableImage)
		{
			if (OnTrailerLoaded != null) {
				OnTrailerLoaded(this);
			}
		}
		
        public void OnOpen()
        {
            CsLogger.Log("CrossPromotion -> Opening url for the trailer (url: " + url + ").");
            Application.OpenURL(url);

            // Unlike the small tiles, only the game id is sent here, with no tile id.
            Dictionary<string, string> logParameters = new Dictionary<string, string>();
            logParameters.Add(CsTrackingParams.GameID.ToString(), gameId);
            CsTracking.LogEvent(CsTrackingEvents.CrossPromoEnterTrailer.ToString(), logParameters);
        }

		/// <summary>
		/// The click before the gate is tracked here; OnOpen tracks the open after it.
		/// </summary>
		public void OnTryingToOpen()
		{
			Dictionary<string, string> logParameters = new Dictionary<string, string>();
			logParameters.Add(CsTrackingParams.GameID.ToString(), gameId);
			CsTracking.LogEvent(CsTrackingEvents.CrossPromoClickTrailer.ToString(), logParameters);
		}

        public void OnParentsLockLocked(CsParentsLockScreen parentsLockScreen)
        {
            // Both outcomes drop both subscriptions, so the next lock attempt has to subscribe
            // again.
            parentsLockScreen.OnLocked -= OnParentsLockLocked;
            parentsLockScreen.OnUnlocked -= OnParentsLockUnlocked;
        }
		
        public void OnParentsLockUnlocked(CsParentsLockScreen parentsLockScreen)
        {
            parentsLockScreen.OnLocked -= OnParentsLockLocked;
            parentsLockScreen.OnUnlocked -= OnParentsLockUnlocked;

            // The redirect URL opens only after the lock reports unlocked.
            OnOpen();
        }
	}
}
