using System;
using UnityEngine;
using System.Collections.Generic;

namespace NSObbeTorIAP
{
	/// <summary>
	/// Use whilst pagedswipecontainer item to control their positions
	/// </summary>
	/// 
	public class IAPPagedSwipeContainer : MonoBehaviour
	{
		/// <summary>
		/// Fraction of the collider's size along the scroll axis that the finger must travel before
		/// a touch becomes a drag; e.g. 0.05 on a collider 10 units tall needs 0.5 units.
		/// </summary>
		public float distanceBeforeDrag = 0.05f;

		/// <summary>
		/// Screendistance whilst out of bounds, where the speed will slow down linearly to 0, 
		/// full speed at distance 0, metri
		/// </summary>		
		public bool isVertical = true;
		/// <summary>
		/// While dragging out of bounds, drag is scaled by 1 - |correction| / endZoneDistance. At
		/// zero or less there is no damping; the target is pushed back by the full correction
		/// instead.
		/// </summary>
		public float endZoneDistance = 1.0f; /// end zone distance, 0 is no end zone. It will simply put the value there.
		public float maxFlickTime = 0.75f;
		bool allowFlick = true;
		public float maxListSwipeAngle = 20;
		bool allowInteraction = true;
		bool allowSwiping = true;
		
		[SerializeField]
		RolloutMode rolloutMode = RolloutMode.Paged;
		public enum RolloutMode {
			Paged,
			Coast
		}
		
		public float rollOutTime = 0.5f;
		public float maxDragSpeed = 1.5f;
		/// <summary>
		/// Each coasting frame removes coastDecelPerc * speed * deltaTime; e.g. 0.2 at deltaTime
		/// 0.02 keeps 99.6% of the speed per frame.
		/// </summary>
		public float coastDecelPerc = 0.2f; /// Deceleration percentage per time. When accelerating.
		
		private State state = State.InActive;
		private enum State {
			InActive,
			Dragging,
			RollingOut,
			WaitingForDrag
		}
	
		GameObject container; /// The container which owns the moveable items.
		int fingerId = -1; /// The finger id that started the touch on me
		
		Vector3 dragOffset = new Vector3();
		Vector3 lastWorldMouse = new Vector3();
		Vector3 screen = new Vector3();
		Vector3 lastMovement = new Vector3();
		
		float draggedDistance; /// whilst decidin gif we're dragging
		
		float dragStartTime;
		
		int currentPage = 0;
		
		/// <summary>
		/// The camera to use for touch camera casting, etc, etc. If null, it will find one.
		/// </summary>

		[SerializeField]
		Camera cameraForUserInput = null;
		
		[SerializeField]
		Camera cameraToFitHorizontallyTo = null;
		
		public AudioSource swipePageSound;
		public AudioSource itemSelectSound;
		public List<Collider> blockers;
				
		public event Action<int> OnPageChanged;
		public event System.Action OnRolledOut;
		public event SwipeHandler OnSwipeStarted;
		public event SwipeHandler OnSwipeCancel;
		public event SwipeHandler OnSwipeEnded;
		
		public delegate void SwipeHandler(IAPPagedSwipeContainer container);
		
		Vector3 newPosition;
		
		#region Events
		void Start() {
			// Requires a direct child named "contentcontainer"; FitToCamera must run before
			// RollOut because page size comes from this collider.
			container = transform.Find("contentcontainer").gameObject;
			
			IAPUnityInputDetectorBehaviour.OnTouchAnywhere += OnTouchAnywhere;
			IAPUnityInputDetectorBehaviour.OnTouchReleaseAnywhere += OnTouchReleaseAnywhere;
			dragStatistics = new IAPDragStatistics(dragStatisticsTime);
			FitToCamera();
			RollOut();
			AllowInteraction(allowInteraction);
		}
		
		public UnityEngine.Camera GetCameraToUse() {
			return cameraForUserInput != null ? cameraForUserInput : UnityEngine.Camera.mainCamera;
		}
		
		/// <summary>
		/// Before Start the container is null, so only the flag is stored and Start applies it.
		/// Disabling both colliders keeps the raycasts in OnTouchAnywhere from hitting the
		/// container.
		/// </summary>
		public void AllowInteraction(bool on) {
			allowInteraction = on;
			if(container!=null) {
				collider.enabled = on;
				container.collider.enabled = on;
				if(on) {
					RollToPage(currentPage, false);
				}
			}
		}
		
		/// <summary>
		/// Stretches the box collider horizontally to span the camera's view where it crosses the
		/// collider's plane; only X of center and extents change.
		/// </summary>
		void FitToCamera() {
			if(cameraToFitHorizontallyTo == null) {
				return;
			}
			
			// Get the world coordinates for the corners of the camera space.
			BoxCollider col = collider as BoxCollider;
			
			Vector3 worldCenter = transform.TransformPoint(col.center);
			
			// Build a plane and project ourselves through that plane, we need to be faced towards the plane, 
			// the camera is facing towards the element.
			Plane p = new Plane(-cameraToFitHorizontallyTo.transform.forward, worldCenter);
			
			// project ourselves through the plane.
			Debug.DrawLine(worldCenter, worldCenter - cameraToFitHorizontallyTo.transform.forward, Color.blue, 10.0f);
			Debug.DrawLine(worldCenter, worldCenter + Vector3.up, Color.green, 10.0f);
			
			// Viewport (0,0) and (1,1) are the bottom-left and top-right corners of the camera.
			Ray r = cameraToFitHorizontallyTo.ViewportPointToRay(Vector3.zero);
			Ray r2 = cameraToFitHorizontallyTo.ViewportPointToRay(Vector3.one);
			Debug.DrawLine(r.origin, r.origin+r.direction, Color.magenta, 10.0f);
			Debug.DrawLine(r2.origin, r2.origin+r2.direction, Color.magenta, 10.0f);
			
			float rayScale = 0;
			float rayScale2 = 0;
			
			bool didHitBottomLeft = p.Raycast(r, out rayScale);
			bool didHitTopRight = p.Raycast(r2, out rayScale2);
			
			if(didHitBottomLeft && didHitTopRight) {
				Vector3 rayPoint = r.GetPoint(rayScale);
				Vector3 rayPoint2 = r2.GetPoint(rayScale2);
				
				rayPoint = transform.InverseTransformPoint(rayPoint);
				rayPoint2 = transform.InverseTransformPoint(rayPoint2);

				
				Debug.DrawLine(rayPoint, rayPoint+Vector3.one, Color.magenta, 10.0f);
				Debug.DrawLine(rayPoint2, rayPoint2+Vector3.one, Color.magenta, 10.0f);
				
				// Set the collider
				Vector3 newCenter = col.center;
				// e.g. local corner x values of -3 and 5 give center 1 and half-width 4.
				newCenter.x = rayPoint.x + (rayPoint2.x - rayPoint.x) / 2.0f; // halfway between the two points.
				col.center = newCenter;
				
				Vector3 newExtents = col.extents;
				newExtents.x = (rayPoint2.x - rayPoint.x) / 2.0f;
				col.extents = newExtents;				
			} else {
				Debug.Log("Cannot fit, collider is rotated perpendicular to the camera");
			}
		}
		
		/// <summary>
		/// Highest depth first, so the camera drawn on top is raycast first.
		/// </summary>
		int SortCamera(Camera a, Camera b) {
			if(a.depth > b.depth) {
				return -1;
			}
			
			if(a.depth == b.depth) {
				return 0;
			}
			
			return 1;
		}

		void OnTouchAnywhere(IAPUnityInputDetectorTouch touch) {
			if(allowInteraction == false) {
				return;
			}
			
			// Only the first finger (id 0) is handled.
			if(touch.fingerId > 0) {
				return;
			}
			
			// If we've already swiped and we're rolling out, also accept it as we need to capture multiple user touch inputs,
			// if we want to.
			if(allowSwiping == false) {
				// With swiping off, a new touch does not interrupt a roll-out in progress.
				if(state == State.RollingOut) {
					return;
				}
			}
			
			// Check for existence of some camera bollocks				
			bool didHit = false;
			// Every camera in the scene is gathered on each touch unless cameraForUserInput is
			// set.
			Camera[] cams = GameObject.FindObjectsOfType(typeof(Camera)) as Camera[];
			List<Camera> camsToCheck = new List<Camera>(cams);
			camsToCheck.Sort(SortCamera);
			
			// if we have a camera to use for user input already, very simple, just assume that we want to use it.
			bool checkForCameraEnabled = true;
			if(cameraForUserInput != null) {
				camsToCheck.Clear();
				camsToCheck.Add(cameraForUserInput);
				checkForCameraEnabled = false; // don't check for if the camera is enabled, user may want to use his someone else's
			}
			
			
			for(int i = 0; i < camsToCheck.Count; i++) {
				Camera cam = camsToCheck[i];
				
				// Expensive, until we know the fingers are on it.
				if(cam.enabled == false) {
					// A configured input camera is used even when disabled.
					if(checkForCameraEnabled) {
						continue;
					}
				}
				
				Ray r;
				
				if(cam.orthographic) {
					r = cam.ScreenPointToRay(touch.position);
				} else {
					screen = cam.WorldToScreenPoint(transform.position);
					// Perspective rays use the screen depth of this object's position.
					r = cam.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, screen.z));
				}
				
				RaycastHit[] hits = Physics.RaycastAll(r);
				bool hadBlocker = false;
				foreach(RaycastHit hit in hits) {
					// The matching camera is kept and used by GetWorldMouse for the rest of the
					// gesture.
					if(hit.transform == container.transform) {
						// Set our camera for user input to be this one, as it was match
						// Set cam to be the one we should be using for the next phase - searching for quads etc etc - now we're begun.
						cameraForUserInput = cam;
						didHit = true;
					} else {
						// Check if we're going through a blocker collider. If so, early outin.
						if(blockers.Contains(hit.collider) == true) {
							hadBlocker = true;
						}
					}
				}
				// Any blocker hit on the ray cancels this camera's hit, whatever the hit order.
				didHit = hadBlocker ? false : didHit;
				
				if(didHit) {
					break;
				}
			}
			
			if(didHit == true) {
				fingerId = touch.fingerId;
				
				if(state != State.InActive) {
					// Stops the current motion first; StopSwiping(false) only rolls out if content
					// is out of bounds.
					StopSwiping(false);
				}
					
				// Stops any tween so it doesn't fight the finger.
				IAPiTween.Stop(container.gameObject);
				
				
				Vector3 worldMouse = GetWorldMouse();
				// Keeps the container's offset from the finger so later frames compare container
				// positions, not finger positions.
				dragOffset = container.transform.position - worldMouse;
				draggedDistance = 0;
				lastWorldMouse = worldMouse + dragOffset;
				
				// Realtime, so flick timing ignores Time.timeScale.
				dragStartTime = Time.realtimeSinceStartup;
				
				state = State.WaitingForDrag;
			}
		}

		void Update() {
			if(allowInteraction == false) {
				return;
			}
						
			switch(state) {
			case State.InActive:
				break;
				
			case State.WaitingForDrag:
				// try and determine if it's a drag, or if it's merely a touchdown
				// use a distance measurement to do it.
				// The distance we measure is the weighted distance along the direction (optimal moveable direction)

				if(allowSwiping == false) {
					break;
				}

				Vector3 mouseVector = GetWorldMouse();
				Vector3 dragVector = mouseVector + dragOffset - lastWorldMouse;
				draggedDistance += dragVector.magnitude;
				
				lastWorldMouse = mouseVector + dragOffset;
				float threshold = 0;
				if(isVertical) {
					threshold = distanceBeforeDrag * collider.bounds.size.y;
				}
				else {
					// horizontal
					threshold = distanceBeforeDrag * collider.bounds.size.x;
				}

				// The axis check uses only the movement of the frame that crossed the threshold.
				if(draggedDistance >= threshold) {
					// Check if we're moving in a straight axis
					if(isVertical) {
						Vector3 v = dragVector;
						Vector3 cmp = new Vector3(0, dragVector.y, 0);
						
						v.Normalize();
						cmp.Normalize();
						
						float angle = Vector3.Angle(v, cmp);
						if(angle < maxListSwipeAngle) {
							state = State.Dragging;
							newPosition = container.transform.position;
							if(OnSwipeStarted != null) {
								OnSwipeStarted(this);
							}
						} else {
							// Too diagonal: the gesture is given up and OnSwipeCancel fires while
							// the finger may still be down.
							StopSwiping(true);
							if(OnSwipeCancel != null) {
								OnSwipeCancel(this);
							}
						}
					} else {
						Vector3 v = dragVector;
						Vector3 cmp = new Vector3(dragVector.x, 0, 0);
						
						v.Normalize();
						cmp.Normalize();
						
						float angle = Vector3.Angle(v, cmp);
						if(angle < maxListSwipeAngle) {
							state = State.Dragging;
							newPosition = container.transform.position;
							if(OnSwipeStarted != null) {
								OnSwipeStarted(this);
							}
						} else {
							StopSwiping(true);
							if(OnSwipeCancel != null) {
								OnSwipeCancel(this);
							}
						}
					}
				}
				
				break;
			case State.Dragging:
				
				if(allowSwiping) {
					// 1) Original mouse position
					// 2) Original item position
					// 3) Delta from real mouse position to original position = limited.
					// 4) Keep following mouse position through original setup.
					mouseVector = GetWorldMouse();
					dragVector = mouseVector + dragOffset - lastWorldMouse;
					
					Vector3 unmodifiedVector = dragVector;
					
					float corr = 0;
					if(IsOutOfBounds(out corr) && endZoneDistance > 0.0f) {
						// Calculate end zone dampen percentage
						
						// 1 (at first end zone distance, down to 0 at the end).
						// Progress effectively along the normal.
						// Calculate percentage and lerp.
						
						float percentage = 1.0f - Mathf.Abs(corr/endZoneDistance);
						// The lower bound keeps drag from stopping completely; e.g. correction 0.5
						// with endZoneDistance 1 halves the drag.
						percentage = Mathf.Clamp(percentage, 0.0001f, 1);
						dragVector = dragVector * percentage;
					}
					
					if(isVertical) {
						newPosition += new Vector3(0, dragVector.y, 0);
					} else {
					
						newPosition += new Vector3(dragVector.x, 0, 0);
					}
										
					if(dragVector.magnitude > 0) {
						// Statistics get the undamped finger movement, so flick and coast follow
						// the finger, not the damped content.
						lastMovement = unmodifiedVector;
						draggedDistance += dragVector.magnitude;
						dragStatistics.Record(lastMovement, Time.deltaTime);
					} else {
						// record no movement
						dragStatistics.Record(Vector3.zero, Time.deltaTime);
					}
						
					// Without an end zone, the target is put back at the edge every frame.
					if(IsOutOfBounds(out corr)) {
						if(endZoneDistance <= 0.0f) {
							if(isVertical) {
								newPosition += new Vector3(0, corr, 0);
							} else {
						
								newPosition += new Vector3(corr, 0, 0);
							}
						}
					}
					
					// there's nothing more we need to do with the data, now we have it all.
					lastWorldMouse = mouseVector + dragOffset;
				
					// If we're moving slowly, and we stop, the user may get confused by how much distance we moved
					// to stop the animation, try and keep a fixed rate of movement.
					
					// Move towards the new position
					container.transform.position = Vector3.MoveTowards(container.transform.position, newPosition, maxDragSpeed * Time.deltaTime);
				}
				
				break;
				
			case State.RollingOut:
				// A page roll-out is driven by the tween; only coasting is stepped here.
				if(coasting) {
					UpdateCoast();
				}
				break;
			}
			
			// Runs in every state, so OnPageChanged also fires during tweens and coasting.
			SetCurrentPage();
		}
		
		private void SetCurrentPage() {
			int oldPage = currentPage;
			
			Vector3 currentPosition = transform.position;
			
			// Truncated, measured from this object's position against the container's minimum
			// edge.
			currentPage = GetPageForContainerItem(currentPosition, false);
			if(oldPage != currentPage) {
				if(OnPageChanged != null) {
					OnPageChanged(currentPage);
				}
			}
		}

		void OnTouchReleaseAnywhere(IAPUnityInputDetectorTouch touch) {
			// Only the finger that started the gesture ends it.
			if(touch.fingerId != fingerId){
				return;
			}
			
			if(allowInteraction == false) {
				return;
			}
			
			if(touch.fingerId > 0) {
				return;
			}
			
			StopDragging();
			fingerId = -1;
		}
		#endregion
		
		public void StopDragging() {
			switch(state)
			{
			case State.InActive:
			case State.RollingOut:
				break;
			case State.Dragging:
				// Calculate the duration of the drag
				// if be a potential flick, do some checking.
				// measured by distance?	
				float timeDiff = Time.realtimeSinceStartup - dragStartTime;
				// Flicks apply only in Paged mode; the time includes the wait before the drag was
				// recognised.
				if(allowFlick && timeDiff <= maxFlickTime && rolloutMode == RolloutMode.Paged) {
					// Work out the direction we moved, check direction between dragstart and dragend, and then work out the page
					// based upon that
					int pageToMoveTo = 0;
					
					Vector3 statResult = dragStatistics.GetResult();
					dragStatistics.Reset();
					if(isVertical) {
						// Positive movement along the axis goes to the previous page; a flick
						// always moves exactly one page, and RollToPage clamps it into range.
						pageToMoveTo = statResult.y > 0.0f ? currentPage - 1 : currentPage + 1;
					} else {
						pageToMoveTo = statResult.x > 0.0f ? currentPage - 1 : currentPage + 1;
					}
	
					if(swipePageSound != null) {
						swipePageSound.Play();
					}					

					// tweenInOut false gives easeOutExpo, so the content leaves at speed instead
					// of easing in.
					RollToPage(pageToMoveTo, false, false);
				} else {
					if(swipePageSound != null) {
						swipePageSound.Play();
					}
					RollOut();
				}
				
				if(OnSwipeEnded != null) {
					OnSwipeEnded(this);
				}
				break;
			case State.WaitingForDrag:
				// User hasn't moved much, so it's just an interaction.
				RollOut();
				if(OnSwipeCancel != null) {
					OnSwipeCancel(this);
				}
				break;
			}
		}
	
		void RollOut() {
			switch(rolloutMode) {
			case RolloutMode.Paged:
				RollToPage(currentPage, false);
				break;
			case RolloutMode.Coast:
				Coast();
				break;
			}
		}
		
		bool coasting = false;
		Vector3 coastSpeed = new Vector3();
		IAPDragStatistics dragStatistics;
		
		[SerializeField]
		private float dragStatisticsTime = 0.3f;
		
		private float coastCorrectionSign = 0;
		
		/// <summary>
		/// A coast speed is computed only when leaving Dragging; other states just snap back or
		/// finish.
		/// </summary>
		private void Coast() {
			if(state == State.Dragging) {
				// grab percentages.
				float corr = 0;
				IsOutOfBounds(out corr);
				
				// Work out the coast speed
				Vector3 statResult = dragStatistics.GetResult();
				dragStatistics.Reset();
				
				float moveSign = isVertical ? Mathf.Sign(statResult.y) : Mathf.Sign(statResult.x);
				float speed = Mathf.Abs(isVertical ? statResult.y : statResult.x);
				if(speed > distanceBeforeDrag) {	
					// Moving in the same direction as the correction means heading back toward
					// bounds.
					bool willContinueInBounds = moveSign == Mathf.Sign(corr);
					
					if(willContinueInBounds || corr == 0) {
						if(willContinueInBounds) {
							// Stored opposite to the release-time correction so UpdateCoast does
							// not push back on the side the content is returning from, but still
							// clamps an overshoot on the other side.
							this.coastCorrectionSign = -Mathf.Sign(corr);
						} else {
							this.coastCorrectionSign = 0;
						}
						// Uses the release frame's deltaTime, then the magnitude is capped at
						// maxDragSpeed.
						coastSpeed = statResult / Time.deltaTime;
						// Calculate the coast speed, divide the amount we've dragged by the time elapsed for the drag operation
						
						// Clamp the coast speed to the max
						float clampedSpeed = Mathf.Clamp(coastSpeed.magnitude, 0, maxDragSpeed);
						coastSpeed.Normalize();
						coastSpeed *= clampedSpeed;
						
						// Ignore changes in axis, this is a one directional coast. Calculated is the X axis even if we're within a vertical view
						coastSpeed.x = isVertical ? 0 : coastSpeed.x;
						coastSpeed.y = isVertical ? coastSpeed.y : 0;
						coasting = true;
						state = State.RollingOut;
					} else {
						// we're too far off and going further away, instant snapback, rather annoying.
						RollToPage(currentPage, false);
					}
				} else if(corr != 0) {
					// not moving fast, snap back though.
					RollToPage(currentPage, false);
				} else if(IsOutOfBounds()) {
					RollToPage(currentPage, false);
				} else {	
					state = State.InActive;
					if(OnRolledOut != null) {
						OnRolledOut();
					}
				}
			} else if(IsOutOfBounds()) {
				// on our last drag so we're out of bounds, ignore the flick and snap to page.
				RollToPage(currentPage, false);
			} else {	
				state = State.InActive;
				if(OnRolledOut != null) {
					OnRolledOut();
				}
			}
			
		}
		
		void UpdateCoast() {
			// Exponential decay: speed shrinks by a fixed fraction per second.
			coastSpeed = coastSpeed - (coastDecelPerc * coastSpeed) * Time.deltaTime;
			
			Vector3 newLocalPosition = container.transform.localPosition + coastSpeed * Time.deltaTime;
			// update new position
			container.transform.localPosition = newLocalPosition;
			
			// goign to be out of bounds, gently tween in whilst we have coast speed
			float corr = 0;
			if(IsOutOfBounds(out corr)) {
				if(coastCorrectionSign == 0 || coastCorrectionSign == Mathf.Sign(corr)) {
					if(isVertical) {
						newLocalPosition += new Vector3(0, corr, 0);
					} else {
				
						newLocalPosition += new Vector3(corr , 0, 0);
					}
				}
			}
			
			// update new position
			container.transform.localPosition = newLocalPosition;
			
			// If out of bounds, coast proportinally to members out of bounds.
			// If in bounds, decelerate until a frame moves less than RollToPage's in-place distance,
			// no more extra speed on the drag.
			if(coastSpeed.magnitude * Time.deltaTime < 0.00001f) {
				if(IsOutOfBounds()) {
					RollToPage(currentPage, false);
				} else {
					OnRollOutComplete();
				}
			}
		}
		
		public void RollToPage(int targetPage, bool immediate) {
			RollToPage(targetPage, immediate, true);
		}
		
		/// <summary>
		/// Page count is truncated; e.g. content 35 tall in a 10-tall view gives 3 pages, indices 0
		/// to 2.
		/// </summary>
		private void RollToPage(int targetPage, bool immediate, bool tweenInOut) {
			if(container == null) {
				return;
			}
			
			coasting = false;
			
			Bounds bounds = this.collider.bounds;
			Bounds cBounds = container.collider.bounds;
			
			float pageSize;
			float offscreenDistance;
			int totalPages;
			if(isVertical) {
				offscreenDistance = cBounds.min.y - bounds.min.y;
				pageSize = bounds.size.y;
				totalPages = (int)(cBounds.size.y / pageSize);
			} else {
				offscreenDistance = cBounds.min.x - bounds.min.x;
				pageSize = bounds.size.x;
				totalPages = (int)(cBounds.size.x / pageSize);
			}
			
			targetPage = Mathf.Min(totalPages-1, targetPage);
			targetPage = Mathf.Max(0, targetPage);
			
			// Page n puts the container's minimum edge n page-lengths past this collider's; e.g.
			// page 2 of size 10 puts it 20 below.
			float extraDistance = (-targetPage * pageSize);
			
			float dist = extraDistance - offscreenDistance;
			Vector3 offset = isVertical ? new Vector3(0, dist, 0) : new Vector3(dist, 0, 0);
			
			IAPiTweenParams prms = new IAPiTweenParams();
			prms.time = rollOutTime;
			prms.easeType = tweenInOut ? IAPiTween.EaseType.easeInOutExpo : IAPiTween.EaseType.easeOutExpo;
			prms.position = container.transform.position + offset;
			// Converted to this object's local space because the container is its direct child and
			// the tween runs in local space.
			prms.position = transform.InverseTransformPoint(prms.position);
			prms.isLocal = true;
			// Called by name on this object, so OnRollOutComplete must keep its name.
			prms.onComplete = "OnRollOutComplete";
			prms.onCompleteTarget = gameObject;
			
			// Stopped before the distance check so an earlier tween cannot keep moving.
			IAPiTween.Stop(container.gameObject);
			
			// Already in place: no tween starts and OnRolledOut is not raised.
			if(Vector3.Distance(prms.position, container.transform.localPosition) < 0.00001f) {
				state = State.InActive;
			} else {
				if(!immediate) {
					IAPiTween.MoveTo(container.gameObject, prms.ToHash());
					state = State.RollingOut;
				} else {
					container.transform.localPosition = prms.position;
					
					SetCurrentPage();
					
					// We're not going to be calling OnRollOutComplete otherwise so we'll miss out on vertical alignments.
					OnRollOutComplete();
				}
			}
		}
		
		/// <summary>
		/// Jumps the content, without a tween, to a fraction of its scroll range: 0 lines its top
		/// (vertical) or left edge up with this collider's, 1 its opposite edge. The current page
		/// follows.
		/// </summary>
		public void SetToPercentage(float percentage) {
			if(container == null) {
				return;
			}
			
			IAPiTween.Stop(container.gameObject);
			
			Bounds bounds = collider.bounds;
			Bounds cBounds = container.collider.bounds;
			Vector3 delta;
			if(isVertical) {
				delta = new Vector3(0, Mathf.Lerp(bounds.max.y - cBounds.max.y, bounds.min.y - cBounds.min.y, percentage), 0);
			} else {
				delta = new Vector3(Mathf.Lerp(bounds.min.x - cBounds.min.x, bounds.max.x - cBounds.max.x, percentage), 0, 0);
			}
			container.transform.position += delta;
			
			SetCurrentPage();
			state = State.InActive;
		}
		
		void OnRollOutComplete() {
			state = State.InActive;
			
			if(OnRolledOut != null) {
				OnRolledOut();
			}
		}
		
		public bool IsSwiping() {
			return state == State.Dragging && allowSwiping;
			
		}

		void StopSwiping(bool doRollOut) {
			if(doRollOut) {
				RollOut();
			} else {
				if(IsOutOfBounds()) {
					RollOut();
				} else {
					OnRollOutComplete();
				}
			}
		}
		
		Vector3 GetWorldMouse() {
			Vector3 v = new Vector3();
			// On device this reads the first touch, so at least one touch must be active when it
			// is called.
			Vector3 mousePos = Application.isEditor ? Input.mousePosition : (Vector3)Input.touches[0].position;
	
			if(cameraForUserInput.isOrthoGraphic == true) {
				v = cameraForUserInput.ScreenToWorldPoint(mousePos);
			} else {
				screen = cameraForUserInput.WorldToScreenPoint(transform.position);
				v = cameraForUserInput.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, screen.z));
			}
			
			// Z is pinned to the container so drag offsets stay in its plane.
			v.z = container.transform.position.z;
			return v;
		}
		
		/// <summary>
		/// Gets the page currently closest to this container item.
		/// </summary>
		/// <returns>
		/// The page for container item.
		/// </returns>
		/// <param name='worldPosition'>
		/// World position.
		/// </param>
		public int GetPageForContainerItem(Vector3 worldPosition, bool round) {
			float pageSize;
			float pagePosition;
			int page;
			if(isVertical) {
				pageSize = collider.bounds.size.y;
				pagePosition = (worldPosition.y - container.collider.bounds.min.y) / pageSize;
				// round false truncates; e.g. 1.7 gives 1, with rounding 2.
				page = round ? Mathf.RoundToInt(pagePosition) : (int) pagePosition;
			} else {
				// horizontal
				pageSize = collider.bounds.size.x;
				pagePosition = (worldPosition.x - container.collider.bounds.min.x) / pageSize;
				page = round ? Mathf.RoundToInt(pagePosition) : (int) pagePosition;
			}
			
			return page;
		}
		
		bool IsOutOfBounds() {
			float correction = 0f;
			return IsOutOfBounds(out correction);
		}

		/// <summary>
		/// Correction is the shift that brings the exceeded edge back. The minimum edge is checked
		/// first, so content shorter than the view only reports that side.
		/// </summary>
		bool IsOutOfBounds(out float correction) {
			// Check the collider corners against the container collider.
			Bounds bounds = collider.bounds;
			Bounds cBounds = container.collider.bounds;
			bool result = false;
			if(isVertical) {
				// Check for our top is lower than my bottom or something.
				if(cBounds.min.y > bounds.min.y) {
					result = true;
					correction = bounds.min.y - cBounds.min.y;
				} else if(cBounds.max.y < bounds.max.y) {
					result = true;
					correction = bounds.max.y - cBounds.max.y;
				} else {
					correction = 0;
				}
			} else {
				if(cBounds.min.x > bounds.min.x) {
					result = true;
					correction = bounds.min.x - cBounds.min.x;
				} else if(cBounds.max.x < bounds.max.x) {
					result = true;
					correction = bounds.max.x - cBounds.max.x;
				} else {
					correction = 0;
				}
			}
			return result;
		}
		
		public int GetCurrentPage() {
			return currentPage;
		}
		
		void OnDestroy() {
			// Static events would otherwise keep calling this destroyed object.
			IAPUnityInputDetectorBehaviour.OnTouchAnywhere -= OnTouchAnywhere;
			IAPUnityInputDetectorBehaviour.OnTouchReleaseAnywhere -= OnTouchReleaseAnywhere;
		}

		public void AllowSwiping(bool on)
		{
			allowSwiping = on;
		}
	}
}
