/*
 * Turns a tap on a child of a paged swipe container into a click. Start finds the nearest ancestor
 * IAPPagedSwipeContainer, subscribes to that container's swipe-cancel event and to touch events
 * from this object's required detector, and stores the item's starting parent and local position.
 * LateUpdate raises OnClick only when a swipe cancel and a release on this item arrive in the same
 * frame. Touches with finger id above zero are ignored.
 */
using UnityEngine;

namespace NSObbeTorIAP
{
	[RequireComponent(typeof(IAPUnityInputDetectorBehaviour))]
	public class IAPPagedSwipeContainerItem : MonoBehaviour
	{
		private IAPPagedSwipeContainer container;
		private Vector3 origPosition;
		private Transform origParent;
		private bool swipeCanceledThisFrame = false;
		private bool releasedOnMeThisFrame = false;
		private int fingerId = -1;
		private IAPUnityInputDetectorBehaviour detector;
		
		public delegate void OnClickHandler(IAPPagedSwipeContainerItem item);
		
		public event OnClickHandler OnClick;
		
		private Camera cameraToUse = null;
		
		#region Events
		/// <summary>
		/// The search starts at the direct parent, not this object. If no ancestor has the
		/// component, an error is logged and no events are subscribed, so OnClick never fires.
		/// </summary>
		void Start() {
			if(container == null) {
				Transform parent = transform.parent;
				
				for(; parent != null; parent = parent.parent) {
					container = parent.GetComponent<IAPPagedSwipeContainer>(); 
					if(container != null) {
						break;
					}
				}
			}
			
			if(container == null) {
				Debug.LogError("Couldn't find PagedSwipeContainer in parents");
				return;
			}
			
			origPosition = transform.localPosition;
			origParent = transform.parent;
			container.OnSwipeCancel += OnSwipeCancel;
			detector = GetComponent<IAPUnityInputDetectorBehaviour>();
			detector.OnTouch += OnTouch;
			detector.OnTouchRelease += OnTouchRelease;
			
			IAPUnityInputDetectorBehaviour.OnTouchReleaseAnywhere += OnTouchReleaseAnywhere;
		}

		void OnTouch(IAPUnityInputDetectorTouch touch) {
			if(touch.fingerId > 0) {
				return;
			}
			
			cameraToUse = touch.camera;
			
			fingerId = touch.fingerId;
		}

		void OnTouchReleaseAnywhere(IAPUnityInputDetectorTouch touch) {
			if(touch.fingerId > 0) {
				return;
			}
			
			fingerId = -1;
		}
		
		void OnTouchRelease(IAPUnityInputDetectorTouch touch) {
			if(touch.fingerId > 0) {
				return;
			}
			
			releasedOnMeThisFrame = true;
		}
		#endregion
		
		public Transform GetOriginalParent() {
			return origParent;
		}
		
		public Vector3 GetOriginalLocalPosition() {
			return origPosition;
		}
		
		void OnSwipeCancel(IAPPagedSwipeContainer container) {
			swipeCanceledThisFrame = true;
		}
		
		/// <summary>
		/// The container cancels when a touch ends before it became a drag, or when a drag is too
		/// far off its axis. So a cancel paired with a release on this item counts as a tap. Both
		/// flags are cleared every frame, so they cannot pair across frames.
		/// </summary>
		void LateUpdate() {
			if(swipeCanceledThisFrame && releasedOnMeThisFrame) {
				if(OnClick != null) {
					OnClick(this);
				}
			}
			
			swipeCanceledThisFrame = false;
			releasedOnMeThisFrame = false;
		}
		
		/// <summary>
		/// Returns the item to its original parent and tweens it to its original local position.
		/// </summary>
		public void PutBack(float seconds) {
			// The parent is restored before the tween because the stored position is local to that
			// parent.
			transform.parent = origParent;
			
			IAPiTweenParams prms = new IAPiTweenParams();
			prms.time = seconds;
			prms.position = origPosition;
			prms.isLocal = true;
			IAPiTween.Stop(gameObject);
			IAPiTween.MoveTo(gameObject, prms.ToHash());
		}
		
		public IAPPagedSwipeContainer GetContainer() {
			return container;
		}
		
		void OnDestroy() {
			// Static and container events would otherwise keep calling this destroyed object.
			IAPUnityInputDetectorBehaviour.OnTouchReleaseAnywhere -= OnTouchReleaseAnywhere;
			if(container != null) {
				container.OnSwipeCancel -= OnSwipeCancel;
			}
		}

		// Update is called once per frame
		void Update ()
		{
		}
	}
}
