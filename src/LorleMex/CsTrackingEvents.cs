/*
 * Enumerates tracking events for the overlay, cross-promotion screens, rating banner and pop-up,
 * parents page and parents lock.
 */
namespace LorleMex
{
	public enum CsTrackingEvents {
		/// <summary>
		/// No member has an explicit value, so OverlayShow is 0 and each later member is one
		/// higher; inserting a member shifts every value after it.
		/// </summary>
		OverlayShow,
		CrossPromoSeenSplash,
		CrossPromoClickSplash,
		CrossPromoEnter,
		CrossPromoExit,
		CrossPromoClickSmallIcon,
		CrossPromoEnterSmallIcon,
		CrossPromoClickLargeIcon,
		CrossPromoEnterLargeIcon,
		CrossPromoClickTrailer,
		CrossPromoEnterTrailer,
		CrossPromoClickNewsLetter,
		CrossPromoEnterNewsLetter,
		RateBannerClick,
		RateBannerEnter,
		RatePopUpSeen,
		RatePopUpClick,
		RatePopUpEnter,
		RatePopUpExit,
		ParentsClick,
		ParentsEnter,
		ParentsExit,
		ParentsNewsLetter,
		ParentsFacebook,
		ParentsPromoToggle,
		ParentsInAppPurchaseToggle,
		ParentsCustomToggle,
		LockShow,
		LockFail,
		LockSuccess,
		LockCancel
	}
}
