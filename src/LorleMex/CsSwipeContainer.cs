/*
 * Lets the user drag a content transform along one axis inside this object's box collider. After
 * release the content coasts with deceleration, and it eases back when its collider edges leave
 * the limit. Press and release arrive through CsUnityInputDetectorBehaviour's static events. A
 * press over this collider arms WaitingForDrag, movement past minMoveDistance starts Dragging, and
 * release switches to RollingOut. LateUpdate runs the update for the current state. Bounds checks
 * compare this collider with the content's collider on the chosen axis, and the swipe events
 * report each transition.
 */
using UnityEngine;

namespace LorleMex
{
	public class CsSwipeContainer : MonoBehaviour
	{
		public delegate void CsSwipeContainerHandler(CsSwipeContainer swipeContainer);
		
		/// <summary>
		/// LateUpdate acts only in WaitingForDrag, Dragging and RollingOut. In any other state the
		/// content stays where it is.
		/// </summary>
		private enum State
		{
			InActive,
			Dragging,
			RollingOut,
			Centering,
			WaitingForDrag
		};		

		[SerializeField]
		private bool isVertical = true;
		
		[SerializeField]
		private Transform contentContainer;

		[SerializeField]
		private Camera cameraToUse;

		private State state;
		private float speed;

		[SerializeField]
		private float maxSpeed = 10;
		[SerializeField]
		private float deceleration = 1.5f;
				
		/// <summary>
		/// Fraction of finger movement applied while the content is past a bound. At 0.25, the
		/// content moves 1 unit for every 4 dragged.
		/// </summary>
		[SerializeField]
		private float endZoneSpeedPerc = 0.25f;
		/// <summary>
		/// Share of the out-of-bounds gap closed on each rolling-out frame. At 0.2, a 1-unit gap
		/// shrinks by 0.2 in the first frame.
		/// </summary>
		[SerializeField]
		private float endZoneRollBackEase = 0.2f;
		
		/// <summary>
		/// Content position minus the touch's world point at press. Adding it to later touch points
		/// gives where the content should sit, so the content does not jump to the finger.
		/// </summary>
		private Vector3 dragOffset;
		private Vector3 lastPosition;
		private Vector3 lastWorldMouse;				
		
		[SerializeField]
		private float minMoveDistance;
		
		private float correction;
		
		/// <summary>
		/// Sum of the absolute axis movement applied during a drag, including the reduced
		/// out-of-bounds steps. It is reset on each press.
		/// </summary>
		private float swipeDistance;
		
		[SerializeField]
		private float longSwipeDistance = 0.05f;
		
		public event CsSwipeContainerHandler OnSwipeStart;
		public event CsSwipeContainerHandler OnSwipeEnd;
		public event CsSwipeContainerHandler OnSwipeCancel;

		private void Start()
		{
			CsUnityInputDetectorBehaviour.OnTouchAnywhere += OnTouchAnywhere;
			CsUnityInputDetectorBehaviour.OnTouchReleaseAnywhere += OnTouchReleaseAnywhere;
			
			bool isCameraToUseNull = cameraToUse == null;
			if (isCameraToUseNull)
			{
				cameraToUse = Camera.main;
			}
			
			FitToCamera();
		}
		
		private void OnDestroy()
		{
			CsUnityInputDetectorBehaviour.OnTouchAnywhere -= OnTouchAnywhere;
			CsUnityInputDetectorBehaviour.OnTouchReleaseAnywhere -= OnTouchReleaseAnywhere;
		}

		private void FitToCamera()
		{
			float cameraAspect = cameraToUse.aspect;
			// Orthographic size is half the view height. For example, size 5 with aspect 1.5 gives
			// a 15×10 collider that covers the view.
			float cameraOrthographicHeight = 2 * cameraToUse.orthographicSize;
			float cameraOrthographicWidth = cameraAspect * cameraOrthographicHeight;
			
			BoxCollider boxCollider = GetComponent<BoxCollider>();
			boxCollider.size = CsVectorHelper.ModifyXY(boxCollider.size, cameraOrthographicWidth, cameraOrthographicHeight);
		}

		/// <summary>
		/// Moves the content so its collider's min edge meets this collider's min edge on the
		/// active axis, and halts any rolling.
		/// </summary>
		public void AlingContent()
		{
			state = State.InActive;
			KeepInBounds();
		}
		
		public void ResetState()
		{
			state = State.InActive;
		}

		private void LateUpdate()
		{
			switch (state)
			{
			case State.WaitingForDrag: 
				UpdateWaitingForDrag();
				break;
			case State.Dragging: 
				UpdateDragging();
				break;
			case State.RollingOut:
				UpdateRollingOut();
				break;
			}
		}
		
		private void UpdateWaitingForDrag()
		{
			Vector3 currentMouse = GetWorldMouse();
			float difference = Mathf.Abs((currentMouse + dragOffset - lastWorldMouse).magnitude);

			if (difference > minMoveDistance)
			{
				if (OnSwipeStart != null)
				{
					OnSwipeStart(this);
				}
				state = State.Dragging;
			}
		}
		
		private void UpdateDragging()
		{
			Vector3 worldMouse = GetWorldMouse();
			
			Vector3 difference = worldMouse + dragOffset - lastWorldMouse;
			
			bool isOutOfBounds = IsOutOfBounds();
			if (isOutOfBounds)
			{
				difference *= endZoneSpeedPerc;
			}

			float diff = isVertical ? difference.y : difference.x;
			swipeDistance += Mathf.Abs(diff);
			
			AddPositionChangeToContentContainer(diff);			
			
			// Stores the point the content now follows, so the next frame's difference holds only
			// new finger movement.
			lastWorldMouse = worldMouse + dragOffset;
			
			// Speed comes from the content's actual displacement this frame, clamped to ±maxSpeed.
			// RollingOut starts from this value after release.
			speed = MeasureAndLimitSpeed(isVertical);			
			lastPosition = contentContainer.position;			
		}
		
		private void UpdateRollingOut()
		{
			correction = 0;
			
			bool isOutOfBounds = IsOutOfBounds(out correction);
			if (isOutOfBounds)
			{
				// Dividing by smoothDeltaTime here cancels the multiply below, so each frame moves
				// the content endZoneRollBackEase of the remaining gap.
				speed = (correction / Time.smoothDeltaTime) * endZoneRollBackEase;
			}
			else
			{
				// Inside bounds the speed moves toward zero at deceleration units per second
				// squared. At 1.5, a speed of 4 comes to rest in about 2.7 s.
				speed = Mathf.MoveTowards(speed, 0, deceleration * Time.smoothDeltaTime);
			}
			
			float positionChange = speed * Time.smoothDeltaTime;
			AddPositionChangeToContentContainer(positionChange);
		}
		
		private void AddPositionChangeToContentContainer(float positionChange)
		{
			if (isVertical)
			{
				contentContainer.position += new Vector3(0, positionChange, 0);
			}
			else
			{
				contentContainer.position += new Vector3(positionChange, 0, 0);
			}
		}
		
		public bool IsSwiping()
		{
			return state == State.Dragging;
		}

		
		/// <summary>
		/// Without roll-out the content stops at once, unless it is out of bounds; then it still
		/// rolls back.
		/// </summary>
		public void StopSwiping(bool doRollOut)
		{
			if (doRollOut)
			{
				state = State.RollingOut;
			}
			else
			{
				bool isOutOfBounds = IsOutOfBounds();
				if (isOutOfBounds)
				{
					state = State.RollingOut;
				}
				else
				{
					state = State.InActive;
				}
			}
		}
		
		private void OnTouchAnywhere(CsUnityInputDetectorTouch touch)
		{
			if (IsTouchOverContainer())
			{
				Vector3 mouse = GetWorldMouse();
				
				dragOffset = contentContainer.position - mouse;
				lastWorldMouse = mouse + dragOffset;			
				lastPosition = contentContainer.position;
				
				state = State.WaitingForDrag;				
				swipeDistance = 0f;
			}		
		}
		
		private bool IsTouchOverContainer()
		{
			bool isTouchOverContainer = false;

			Vector3 inputPosition = GetInputPosition();
			Ray ray = cameraToUse.ScreenPointToRay(inputPosition);
			RaycastHit[] hitData = Physics.RaycastAll(ray);
			
			foreach (RaycastHit hit in hitData)
			{
				if (hit.transform == transform)
				{
					isTouchOverContainer = true;
					break;
				}							
			}
			
			return isTouchOverContainer;
		}
		
		private void OnTouchReleaseAnywhere(CsUnityInputDetectorTouch touch)
		{
			if (state == State.Dragging)
			{
				state = State.RollingOut;
				
				if (OnSwipeEnd != null)
				{
					OnSwipeEnd(this);
				}
			}
			else if (state == State.WaitingForDrag)
			{
				// A release before movement passes minMoveDistance cancels the swipe. It still
				// switches to RollingOut, so content outside the limit returns.
				state = State.RollingOut;
				
				if (OnSwipeCancel != null)
				{
					OnSwipeCancel(this);
				}
			}
		}
		
		private void KeepInBounds()
		{
			Bounds limitBounds = this.collider.bounds;
			Bounds containerBounds = contentContainer.collider.bounds;
			
			Vector3 boundsLimitsDifference = limitBounds.min - containerBounds.min;
			
			float difference = isVertical ? boundsLimitsDifference.y : boundsLimitsDifference.x;
			AddPositionChangeToContentContainer(difference);
		}

		private bool IsOutOfBounds()
		{
			float correction = 0f;
			return IsOutOfBounds(out correction);
		}
		
		private bool IsOutOfBounds(out float correction)
		{
			Bounds limitBounds = this.collider.bounds;
			Bounds containerBounds = contentContainer.collider.bounds;
			
			return CalculatePositionCorrection(limitBounds, containerBounds, isVertical, out correction);
		}

		private bool CalculatePositionCorrection(Bounds limitBounds, Bounds containerBounds, bool isVertical, out float correction)
		{
			correction = 0;
			bool isOutOfBounds = false;

			float limitMin = isVertical ? limitBounds.min.y : limitBounds.min.x;
			float containerMin = isVertical ? containerBounds.min.y : containerBounds.min.x;
			
			float limitMax = isVertical ? limitBounds.max.y : limitBounds.max.x;
			float containerMax = isVertical ? containerBounds.max.y : containerBounds.max.x;
			
			// The min edge is checked first. For example, a limit from 0 to 10 with content from 2
			// to 20 gives a correction of -2. Content from -15 to 8 fails only the max check and
			// gives +2.
			if (Mathf.Approximately(containerMin, limitMin))
			{
				isOutOfBounds = false;
				correction = 0;
			}			
			else if (containerMin > limitMin)
			{
				isOutOfBounds = true;
				correction = limitMin - containerMin;
			}
			else if (containerMax < limitMax)
			{
				isOutOfBounds = true;
				correction = limitMax - containerMax;
			}
			
			return isOutOfBounds;
		}

		private float MeasureAndLimitSpeed(bool isVerticalMovement)
		{
			float speed = CalculateSpeed(isVerticalMovement);
			speed = LimitSpeed(speed);
			
			return speed;
		}
		
		private float CalculateSpeed(bool isVerticalMovement)
		{
			Vector3 positionDifference = contentContainer.position - lastPosition;
			
			return isVerticalMovement ? positionDifference.y / Time.smoothDeltaTime : positionDifference.x / Time.smoothDeltaTime;
		}
		
		private float LimitSpeed(float speed)
		{
			return Mathf.Clamp(speed, -maxSpeed, maxSpeed);
		}
		
		private Vector3 GetWorldMouse()
		{
			Vector3 inputPosition = GetInputPosition();
			Vector3 worldMouse = cameraToUse.ScreenToWorldPoint(inputPosition);
			
			// Sets z to the content's depth so that differences with content positions stay on its
			// plane.
			worldMouse.z = contentContainer.position.z;
			
			return worldMouse;
		}
		
		private Vector3 GetInputPosition()
		{
			// Outside the editor this reads the first touch, so it requires Input.touches to be
			// non-empty.
			return Application.isEditor ? Input.mousePosition : (Vector3)Input.touches[0].position;
		}
		
		public bool IsSwipeLong()
		{
			bool isSwipeLong = false;
			
			bool isSwipeDistanceLongEnough = swipeDistance >= longSwipeDistance;
			if (isSwipeDistanceLongEnough)
			{
				isSwipeLong = true;
			}
			
			return isSwipeLong;
		}
	}
}
