/*
 * Shows a button whose open or close graphic follows the IAP UI state, and passes touches from the
 * IAPUnityInputDetectorBehaviour on the same object on as its own OnTouch event. Toggle hides the
 * button by scaling it to zero and stops passing touches on. The original scale is captured once,
 * by whichever of Start or Toggle runs first.
 */
using System;
using UnityEngine;

namespace NSObbeTorIAP {
	public class IAPDialogButton : MonoBehaviour {

		public event Action OnTouch;

		[SerializeField]
		private Renderer closeGraphic;

		[SerializeField]
		private Renderer openGraphic;

		private IAPUnityInputDetectorBehaviour detector;

		private Vector3 origScale;
		private bool origScaleSet;

		bool on = true;

		void Start() {
			if (!origScaleSet) {
				origScale = transform.localScale;
				origScaleSet = true;
			}
			OnUIStateChange(IAPUI.GetStateStatic());
			IAPUI.OnStateChangeStatic += OnUIStateChange;
			detector = GetComponent<IAPUnityInputDetectorBehaviour>();
			// Removing before adding keeps a single subscription when Toggle has already
			// subscribed before Start runs, and leaves none if Toggle turned the button off.
			detector.OnTouch -= OnDetectorTouch;
			if (on) {
				detector.OnTouch += OnDetectorTouch;
			}
		}

		public void Toggle(bool _on) {
			on = _on;
			detector = GetComponent<IAPUnityInputDetectorBehaviour>();
			detector.OnTouch -= OnDetectorTouch;
			if (on) {
				detector.OnTouch += OnDetectorTouch;
			}
			if (!origScaleSet) {
				origScale = transform.localScale;
				origScaleSet = true;
			}
			transform.localScale = on ? origScale : Vector3.zero;
		}

		void OnUIStateChange(IAPUI.State state) {
			if (CsMainScreenOverlay.IsOverlayOnScreen()) {
				switch (state) {
				case IAPUI.State.Open:
					openGraphic.enabled = false;
					closeGraphic.enabled = true;
					break;
				default:
					openGraphic.enabled = true;
					closeGraphic.enabled = false;
					break;
				}
			} else { //No mainscreen overlay
				openGraphic.enabled = false;
				closeGraphic.enabled = true;
			}
		}

		void OnDetectorTouch(IAPUnityInputDetectorTouch touch) {
			if (OnTouch != null) {
				OnTouch();
			}
		}

		void OnDestroy() {
			detector.OnTouch -= OnDetectorTouch;
			IAPUI.OnStateChangeStatic -= OnUIStateChange;
		}
	}
}
