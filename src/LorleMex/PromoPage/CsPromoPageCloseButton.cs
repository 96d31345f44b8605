/*
 * Forwards both a touch release on this object and a back-button press from its
 * CsBackButtonListener to one OnPromoPageCloseButtonTouched event. Both components must sit on the
 * same GameObject, since Start finds them with GetComponent.
 */
using UnityEngine;

namespace LorleMex.PromoPage
{
	public class CsPromoPageCloseButton : MonoBehaviour
	{
		public delegate void CsPromoPageCloseButtonHandler(CsPromoPageCloseButton promoPageCloseButton);
		public event CsPromoPageCloseButtonHandler OnPromoPageCloseButtonTouched;
		
		private void Start()
        {
            GetComponent<CsUnityInputDetectorBehaviour>().OnTouchRelease += OnTouchRelease;
            GetComponent<CsBackButtonListener>().OnBackButtonTouched += OnTouchBackButton;
        }
		
		private void OnTouchRelease(CsUnityInputDetectorTouch touch)
		{
			OnCloseButtonTouched();
		}
		
		private void OnTouchBackButton(CsBackButtonListener backButtonListener)
		{
			OnCloseButtonTouched();
		}
		
		private void OnCloseButtonTouched()
		{
			if (OnPromoPageCloseButtonTouched != null) {
				OnPromoPageCloseButtonTouched(this);
			}
		}
	}
}
