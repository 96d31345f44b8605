/*
 * One promo tile: ShowTitle stores a title's name, image, link and game id, shows the name and
 * starts loading the image, raising OnSmallTitleLoaded when the image arrives. A touch release
 * only raises OnSmallTitleTouched; the link opens through the ICsParentsLockUnlockable calls,
 * where OnTryingToOpen logs the click and OnParentsLockUnlocked opens the URL and logs the entry,
 * both tagged with the game and tile ids.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LorleMex.PromoPage
{
	public class CsPromoPageSmallTitle : MonoBehaviour, ICsParentsLockUnlockable
	{
		string nameText;
		string imageUrl;
		string url;
		string gameId;
		/// <summary>
		/// The tile's index in the order CsPromoPageContent created it, from 0; it is sent with the
		/// tracking events.
		/// </summary>
		int tileId;
		
		[SerializeField]
		CsLoadableImage loadableImage;
		[SerializeField]
		TextMesh titleText;
		
		public delegate void CsPromoPageSmallTitleHandler(CsPromoPageSmallTitle smallTitle);
		public event CsPromoPageSmallTitleHandler OnSmallTitleLoaded;
		public event CsPromoPageSmallTitleHandler OnSmallTitleTouched;
		
		void Start()
		{
			loadableImage.OnImageLoaded += OnTitleImageLoaded;
			
			GetComponent<CsUnityInputDetectorBehaviour>().OnTouchRelease += OnTouchRelease;
		}
		
		void OnTouchRelease(CsUnityInputDetectorTouch touch)
		{
			if (OnSmallTitleTouched != null) {
				OnSmallTitleTouched(this);
			}
		}
		
		public void ShowTitle(CsDataSmallTitle smallTitleData, int tileId)
		{
			nameText = smallTitleData.name;
			imageUrl = smallTitleData.image;
			url  = smallTitleData.url;
			gameId = smallTitleData.gid;
            this.tileId = tileId;
			
			titleText.text = nameText;
			
			LoadTitleImage(imageUrl);
		}
		
		void LoadTitleImage(string imageUrl)
		{
			loadableImage.LoadImage(imageUrl);
		}
		
		void OnTitleImageLoaded(CsLoadableImage loadableImage)
		{
			if (OnSmallTitleLoaded != null) {
				OnSmallTitleLoaded(this);
			}
		}
		
        public void OnOpen()
        {
            CsLogger.Log("CrossPromotion -> Opening url for a small title " + nameText + 
                                    " (url: " + url + ").");
            Application.OpenURL(url);
            
            Dictionary<string, string> logParameters = new Dictionary<string, string>();
            // The parameter keys are the CsTrackingParams enum names, produced by ToString.
            logParameters.Add(CsTrackingParams.GameID.ToString(), gameId);
            logParameters.Add(CsTrackingParams.TileID.ToString(), tileId.ToString());
            CsTracking.LogEvent(CsTrackingEvents.CrossPromoEnterSmallIcon.ToString(), logParameters);

        }
		
		public void OnTryingToOpen()
		{
            Dictionary<string, string> logParameters = new Dictionary<string, string>();
            logParameters.Add(CsTrackingParams.GameID.ToString(), gameId);
            logParameters.Add(CsTrackingParams.TileID.ToString(), tileId.ToString());
            CsTracking.LogEvent(CsTrackingEvents.CrossPromoClickSmallIcon.ToString(), logParameters);
        }

        public void OnParentsLockLocked(CsParentsLockScreen parentsLockScreen)
        {
            // Both handlers unsubscribe whichever way the lock ends, so each subscription answers
            // only one lock attempt.
            parentsLockScreen.OnLocked -= OnParentsLockLocked;
            parentsLockScreen.OnUnlocked -= OnParentsLockUnlocked;
        }
		
        public void OnParentsLockUnlocked(CsParentsLockScreen parentsLockScreen)
        {
            parentsLockScreen.OnLocked -= OnParentsLockLocked;
            parentsLockScreen.OnUnlocked -= OnParentsLockUnlocked;

            // The URL opens only after the lock reports unlocked.
            OnOpen();
        }
	}
}
