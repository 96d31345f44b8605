/*
 * Newsletter button behind the parents lock: a touch release raises OnSubscribeButtonTouched,
 * OnTryingToOpen logs the click, and OnParentsLockUnlocked opens the subscribe URL and logs the
 * visit. The URL starts as CsGeneralUrls.SubscribeUrl, and ShowButton replaces it with the mail
 * data's url when the data manager has mail data.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LorleMex.PromoPage
{
	public class CsPromoPageSubscribeButton : MonoBehaviour, ICsParentsLockUnlockable
	{
		[SerializeField]
		private List<TextMesh> subscribeTexts;
		
		private string subscribeUrl = CsGeneralUrls.SubscribeUrl;
		
		public delegate void CsSubscribeButtonHandler(CsPromoPageSubscribeButton subscribeButton);
		public event CsSubscribeButtonHandler OnSubscribeButtonTouched;
		
		private void Start()
		{
			GetComponent<CsUnityInputDetectorBehaviour>().OnTouchRelease += OnTouchRelease;
		}
		
		public void ShowButton()
		{
			subscribeUrl = GetSubscribeUrl();
		}
		
		private string GetSubscribeUrl()
		{
			// Starts from the current field, so without mail data the previous URL is kept rather
			// than reset.
			string subscribeUrl = this.subscribeUrl;
			
			CsDataManager dataManager = CsDataManager.GetDataManager();
			
			CsDataMail mailData = dataManager.GetMailData();
			
			if (mailData != null) {
				subscribeUrl = mailData.url;
			}
			
			return subscribeUrl;
		}
		
		void OnTouchRelease(CsUnityInputDetectorTouch touch)
		{
			if (OnSubscribeButtonTouched != null) {
				OnSubscribeButtonTouched(this);
			}
		}

        public void OnOpen()
        {
            CsLogger.Log("CrossPromotion -> Opening subscibe page (url: " + subscribeUrl + ").");
            Application.OpenURL(subscribeUrl);
            
            CsTracking.LogEvent(CsTrackingEvents.CrossPromoEnterNewsLetter.ToString());
        }

		public void OnTryingToOpen()
		{
            CsTracking.LogEvent(CsTrackingEvents.CrossPromoClickNewsLetter.ToString());
		}

        public void OnParentsLockLocked(CsParentsLockScreen parentsLockScreen)
        {
            // Dropping both handlers in either outcome keeps one lock attempt from opening this
            // button again on a later one.
            parentsLockScreen.OnLocked -= OnParentsLockLocked;
            parentsLockScreen.OnUnlocked -= OnParentsLockUnlocked;
        }
		
        public void OnParentsLockUnlocked(CsParentsLockScreen parentsLockScreen)
        {
            parentsLockScreen.OnLocked -= OnParentsLockLocked;
            parentsLockScreen.OnUnlocked -= OnParentsLockUnlocked;

            // The subscribe page opens only after a successful unlock.
            OnOpen();
        }
	}
}
