using UnityEngine;

namespace LorleMex.PromoPage
{
	/// <summary>
	/// The promo page: starts its parts, sends every touched title, trailer or subscribe button
	/// through the parents' gate, and closes through the camera's move out.
	/// </summary>
	public class CsPromoPage : MonoBehaviour
	{
		[SerializeField]
		private CsPromoPageCamera pageCamera;
		[SerializeField]
		private CsPromoPageCloseButton closeButton;
		[SerializeField]
		private CsPromoPageHeadline headline;
		[SerializeField]
		private CsPromoPageContent content;
		[SerializeField]
		private CsPromoPageTrailer trailer;
		[SerializeField]
		private CsPromoPageSubscribeButton subscribeButton;
		[SerializeField]
		private CsSwipeContainer swipeContainer;

		private void Start()
		{
			closeButton.OnPromoPageCloseButtonTouched += OnCloseButtonTouched;
			pageCamera.OnPageCameraOut += OnPageCameraOut;
			trailer.OnTrailerTouched += OnOpenUnlockable;
			subscribeButton.OnSubscribeButtonTouched += OnOpenUnlockable;

			headline.ShowHeadline();
			content.ShowSmallTitles();

			CsDataManager dataManager = CsDataManager.GetDataManager();
			if (dataManager.HasTrailerData())
			{
				trailer.ShowTrailer(dataManager.GetTrailerData());
			}

			subscribeButton.ShowButton();
			pageCamera.AnimateCameraIn();

			CsTracking.LogEvent(CsTrackingEvents.CrossPromoEnter.ToString());
		}

		/// <summary>
		/// A touch that ends a long swipe, or one made while the gate is up, opens nothing.
		/// </summary>
		public void OnOpenUnlockable(ICsParentsLockUnlockable unlockable)
		{
			bool isSwipeTouch = swipeContainer.IsSwiping() && swipeContainer.IsSwipeLong();
			if (isSwipeTouch || CsParentsLockScreen.IsShowing())
			{
				return;
			}

			unlockable.OnTryingToOpen();

			CsParentsLockScreen parentsLockScreen = CsParentsLockScreen.Show();
			parentsLockScreen.OnLocked += unlockable.OnParentsLockLocked;
			parentsLockScreen.OnUnlocked += unlockable.OnParentsLockUnlocked;
		}

		private void OnCloseButtonTouched(CsPromoPageCloseButton promoPageCloseButton)
		{
			// The back key also reaches the close button; while the gate is up it belongs to the gate.
			if (CsParentsLockScreen.IsShowing())
			{
				return;
			}

			CsTracking.LogEvent(CsTrackingEvents.CrossPromoExit.ToString());
			pageCamera.AnimateCameraOut();
		}

		private void OnPageCameraOut(CsPromoPageCamera promoPageCamera)
		{
			CsMainScreenOverlay.GetConnector().ClosePromoPage();
		}
	}
}
