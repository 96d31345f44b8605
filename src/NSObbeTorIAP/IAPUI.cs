using System;
using UnityEngine;

namespace NSObbeTorIAP {
	/// <summary>
	/// State of the shop's UI: hidden, the shop button, or the dialog open over the game (or in a
	/// scene of its own when the connector wants that). The state is static and lasts across
	/// scenes; a scene that shows the shop holds one IAPUI with its dialog and button.
	/// </summary>
	public class IAPUI : MonoBehaviour {

		public enum State {
			Hidden,
			Button,
			Open,
			OpenFullscreen
		}

		/// <summary>
		/// Name of the dialog's own scene, passed to the connector for OpenFullscreen.
		/// </summary>
		private const string IAPSceneName = "IAPScene";

		public static event Action<State> OnStateChangeStatic;

		private static State state = State.Hidden;

		private static IAPUI instance;

		[SerializeField]
		private IAPDialog dialog;

		[SerializeField]
		private IAPDialogButton button;

		void Awake() {
			instance = this;
			button.OnTouch += OnButtonTouch;
			Show(state);
		}

		void OnDestroy() {
			if (instance == this) {
				instance = null;
			}
			button.OnTouch -= OnButtonTouch;
		}

		/// <summary>
		/// Runs on every start of the purchase module; loads the item pictures once.
		/// </summary>
		public static void Initialize() {
			IAPDialog.PreloadTextures();
		}

		public static State GetStateStatic() {
			return state;
		}

		public static bool IsOpen() {
			return state == State.Open || state == State.OpenFullscreen;
		}

		public static void SwitchStateStatic(State newState, bool animate) {
			if (newState == state) {
				return;
			}
			bool wasOpen = IsOpen();
			State oldState = state;
			state = newState;

			if (newState == State.OpenFullscreen) {
				ObbeTorIAP.GetConnector().LoadIAPScene(IAPSceneName);
			} else if (oldState == State.OpenFullscreen) {
				ObbeTorIAP.GetConnector().CloseIAP();
			}
			if (wasOpen && !IsOpen()) {
				LorleMex.CsIAPMediator.GetTrackingInterface().LogEvent(IAPTrackingEvent.IAPDialogClose.ToString());
			}

			if (instance != null) {
				instance.Show(newState);
			}
			if (OnStateChangeStatic != null) {
				OnStateChangeStatic(newState);
			}
		}

		/// <summary>
		/// The button opens the dialog, and closes it back to the button while the main screen
		/// overlay shows, else to hidden.
		/// </summary>
		void OnButtonTouch() {
			if (IsOpen()) {
				SwitchStateStatic(CsMainScreenOverlay.IsOverlayOnScreen() ? State.Button : State.Hidden, true);
			} else {
				SwitchStateStatic(State.Open, true);
			}
		}

		/// <summary>
		/// The dialog is active only while open; the button shows in every state but Hidden.
		/// </summary>
		void Show(State newState) {
			dialog.gameObject.SetActive(newState == State.Open || newState == State.OpenFullscreen);
			button.Toggle(newState != State.Hidden);
		}
	}
}
