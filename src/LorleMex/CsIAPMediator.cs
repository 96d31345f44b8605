using System;

namespace LorleMex
{
	/// <summary>
	/// Joins the purchase module with the main screen overlay: tracking, the parents lock, the
	/// parents' purchase setting, and the shop's animation and screen covering.
	/// </summary>
	public static class CsIAPMediator
	{
		public static event Action OnParentLockUnlock;
		public static event Action OnParentLockUnlockFailed;

		private static ICsTracking tracking = new CsTrackingProxy();
		private static ICsIAPAnimation iapAnimation;
		private static CheckScreenCoveringFunction checkIAPCoveringScreen;

		public static ICsTracking GetTrackingInterface()
		{
			return tracking;
		}

		/// <summary>
		/// True while the overlay's own screens cover the screen (the parents lock).
		/// </summary>
		public static bool IsCsCoveringScreen()
		{
			return CsParentsLockScreen.IsShowing();
		}

		/// <summary>
		/// Shows the parents lock; false when IAP was not started together with the main screen
		/// overlay, which supplies the lock.
		/// </summary>
		public static bool ShowParentsLock()
		{
			if (CsMainScreenOverlay.GetConnector() == null) return false;

			CsParentsLockScreen lockScreen = CsParentsLockScreen.Show();
			// Removing first keeps a lock shown twice from reporting twice.
			lockScreen.OnUnlocked -= OnLockUnlocked;
			lockScreen.OnLocked -= OnLockLocked;
			lockScreen.OnUnlocked += OnLockUnlocked;
			lockScreen.OnLocked += OnLockLocked;
			return true;
		}

		private static void OnLockUnlocked(CsParentsLockScreen lockScreen)
		{
			if (OnParentLockUnlock != null) OnParentLockUnlock();
		}

		private static void OnLockLocked(CsParentsLockScreen lockScreen)
		{
			if (OnParentLockUnlockFailed != null) OnParentLockUnlockFailed();
		}

		public static void SetIAPAnimationInterface(ICsIAPAnimation animation)
		{
			iapAnimation = animation;
		}

		public static ICsIAPAnimation GetIAPAnimationInterface()
		{
			return iapAnimation;
		}

		public static void SetCheckIAPCoveringScreenFunction(CheckScreenCoveringFunction function)
		{
			checkIAPCoveringScreen = function;
		}

		/// <summary>
		/// True while the shop covers the screen, as the function handed over by the purchase
		/// module tells.
		/// </summary>
		public static bool IsIAPCoveringScreen()
		{
			return checkIAPCoveringScreen != null && checkIAPCoveringScreen();
		}

		/// <summary>
		/// The parents' setting for in-app purchases, kept by the overlay's connector.
		/// </summary>
		public static bool IsAllowedByParent()
		{
			ICsConnector connector = CsMainScreenOverlay.GetConnector();
			return connector != null && connector.GetInAppPurchaseEnabled();
		}
	}
}
