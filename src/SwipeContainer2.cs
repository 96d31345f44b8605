/*
 * A paged or coasting scroller that moves the child "contentcontainer" along one axis inside this
 * object's box collider, which serves as the viewport. Start subscribes to the static touch events
 * of UnityInputDetectorBehaviour, widens the collider to the camera and snaps to the current page,
 * and OnDestroy unsubscribes. A first-finger touch that hits the content and no blocker enters
 * WaitingForDrag. Update turns it into Dragging once the pointer has travelled far enough close to
 * the axis, or cancels it. On release the content flicks to a neighbouring page, snaps to the
 * current one or coasts via iTween, whose completion callback returns to InActive.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeContainer2 : MonoBehaviour
{
	public delegate void SwipeHandler(SwipeContainer2 container);
	public event System.Action<int> OnPageChanged;
	public event System.Action OnRolledOut;
	public event SwipeHandler OnSwipeStarted;
	public event SwipeHandler OnSwipeCancel;
	public event SwipeHandler OnSwipeEnded;


	/// <summary>
	/// Fraction of the mask's size along the axis: 0.05 with a mask 4 units tall means 0.2 units of
	/// travel.
	/// </summary>
	public float distanceBeforeDrag = 0.05f;
	public bool isVertical = true;
	/// <summary>
	/// Out-of-bounds distance at which the drag is slowed to its minimum. A value of zero or less
	/// switches to a hard clamp instead.
	/// </summary>
	public float endZoneDistance = 1f;

	public enum RolloutMode{
		Paged, 
		Coast
	}
	[SerializeField]
	private RolloutMode rolloutMode = RolloutMode.Paged;

	/// <summary>
	/// Seconds measured from touch-down, including the WaitingForDrag time.
	/// </summary>
	public float maxFlickTime = 0.75f;
	private bool allowFlick  = true;
	public float maxListSwipeAngle = 20f;

	private bool allowInteraction = true;

	private bool allowSwiping = true;

	private enum State{InActive,Dragging,RollingOut,WaitingForDrag};
	private State state = State.InActive;
	public float rollOutTime = 0.5f;
	/// <summary>
	/// Maximum world units per second the content may move toward newPosition while dragging.
	/// </summary>
	public float maxDragSpeed = 1.5f;

	private GameObject container;
	private Vector3 dragOffset;
	private Vector3 lastWorldMouse;
	private Vector3 screen;
	private Vector3 lastMovement;
	private float draggedDistance;
	private float dragStartTime;
	private int currentPage;
	[SerializeField]
	private Camera cameraForUserInput;
	[SerializeField]
	private Camera cameraToFitHorizontallyTo;

	public AudioSource swipePageSound;
	public AudioSource itemSelectSound;

	/// <summary>
	/// A ray that also hits one of these colliders does not count as touching the content.
	/// </summary>
	public List<Collider> blockers = new List<Collider>();
	/// <summary>
	/// Drag target that accumulates the pointer movement. The content eases toward it at most
	/// maxDragSpeed.
	/// </summary>
	private Vector3 newPosition;

	void Start(){
		container = transform.Find("contentcontainer").gameObject;
		UnityInputDetectorBehaviour.OnTouchAnywhere += OnTouchAnywhere;
		UnityInputDetectorBehaviour.OnTouchReleaseAnywhere += new UnityInputDetectorBehaviour.TouchHandler (OnTouchReleaseAnywhere);

        FitToCamera();
		RollOut();
		AllowInteraction(allowInteraction);

	}
	public Camera GetCameraToUse(){
		return cameraForUserInput!=null?cameraForUserInput:Camera.mainCamera;
		
	}

	/// <summary>
	/// Before Start has found the content, only the flag is stored, and Start applies it later.
	/// Turning interaction on snaps back to the current page.
	/// </summary>
	public void AllowInteraction(bool on){
		allowInteraction = on;
		if(container!=null){
			collider.enabled = on;
			container.collider.enabled = on;

			if(on){
				RollToPage(currentPage, false);
			}
		}
	}
	/// <summary>
	/// Intersects the rays through viewport corners (0,0) and (1,1) with a plane through the
	/// collider centre facing the camera. It then sets the box's local x centre and half-width to
	/// span them, so local x -3 and 5 give centre 1 and half-width 4. Other axes are left
	/// unchanged.
	/// </summary>
	void FitToCamera(){
		if(cameraToFitHorizontallyTo==null){return;}

		BoxCollider c = collider as BoxCollider;

		
		Vector3 centreWorld = transform.TransformPoint(c.center);
		
		Plane p = new Plane(-cameraToFitHorizontallyTo.transform.forward, centreWorld);
		
		Debug.DrawLine(centreWorld, centreWorld-cameraToFitHorizontallyTo.transform.forward, Color.blue,10);

		Debug.DrawLine(centreWorld, centreWorld+Vector3.up, Color.green,10);

		Ray r1 = cameraToFitHorizontallyTo.ViewportPointToRay(Vector3.zero);
		Ray r2 = cameraToFitHorizontallyTo.ViewportPointToRay(Vector3.one);

		Debug.DrawLine(r1.origin, r1.origin+ r1.direction, Color.magenta,10);
		Debug.DrawLine(r2.origin, r2.origin+ r2.direction, Color.magenta,10);

		float d1, d2;
		bool h1 = p.Raycast(r1, out d1);
		bool h2 = p.Raycast(r2, out d2);

		if(h1&&h2){
	
			Vector3 pos1 = r1.GetPoint(d1);
			Vector3 pos2 = r2.GetPoint(d2);
			
			pos1 = transform.InverseTransformPoint(pos1);
			pos2 = transform.InverseTransformPoint(pos2);
			Debug.DrawLine(pos1, pos1+Vector3.one, Color.magenta,10);
			Debug.DrawLine(pos2, pos2+Vector3.one, Color.magenta,10);

			Vector3 centre = c.center;
			centre.x = pos1.x + ((pos2.x-pos1.x)/2);
			c.center = centre;
			centre = c.extents;
			centre.x = (pos2.x-pos1.x)/2;
			c.extents = centre;
		} else {
			Debug.Log("Cannot fit, collider is rotated perpendicular to the camera");
		}

	}
	/// <summary>
	/// Orders cameras by descending depth, so the top-most cameras are tested first.
	/// </summary>
	private int SortCamera(Camera a, Camera b){
		if(a.depth>b.depth){
			return -1;
		} else if(a.depth==b.depth){
			return 0;
		} else {
			return 1;
		}
	}
	void OnTouchAnywhere (UnityInputDetectorTouch touch) {
		if(!allowInteraction){
			return;
		}
		// Only the first finger drives the scroller.
		if(touch.fingerId > 0){
			return;
		}
		if(!allowSwiping && state==State.RollingOut){
			return;
		}
		Ray r;
		// See if the touch is on the container

		bool hitTouch = false;

		Camera[] cams = FindObjectsOfType(typeof(Camera)) as Camera[];
		List<Camera> sorted = new List<Camera>(cams);
		sorted.Sort(SortCamera);

		bool checkEnabled = true;
		// With a camera already chosen, only that one is tested, even when it is disabled.
		if(cameraForUserInput!=null){
			sorted.Clear();
			sorted.Add(cameraForUserInput);
			checkEnabled = false;
		}

		for(int i = 0 ; i < sorted.Count; i++){
			Camera c = sorted[i];
			if(!c.enabled && checkEnabled){
				continue;
			}
			
			// Perspective cameras use this object's screen depth so the ray passes through the
			// scroller's plane.
			if(c.orthographic){
				r = c.ScreenPointToRay(touch.position);
			} else {
				screen = c.WorldToScreenPoint(transform.position);
				r = c.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, screen.z));
			}
			
			RaycastHit[] hits = Physics.RaycastAll(r);
			
			bool blocked = false;
			foreach(RaycastHit hit in hits){
				if(hit.transform==container.transform){
					cameraForUserInput = c;
					hitTouch = true;
				} else if(blockers.Contains(hit.collider)){
					// blocked! ignore the hits!
					blocked = true;
				}
			}
			// A blocker anywhere on the same ray cancels the hit for this camera.
			hitTouch = blocked?false:hitTouch;

			if(hitTouch){
				break;
			}
		}
		
		if(hitTouch){
			if(state!=State.InActive){
				// let interrupt roll outs but nothing else, so if it ended up here, we should stop it
				StopSwiping(false);
			}
			Vector3 min = collider.bounds.min + new Vector3(0.01f, 0.01f, 0f);
			iTween.Stop(container.gameObject);
			
			Vector3 inputWorldPoint = GetWorldMouse();
			// Keeps the content at the same offset from the grab point. lastWorldMouse therefore
			// starts at the content's own position.
			dragOffset = container.transform.position-inputWorldPoint;
			draggedDistance = 0;
			lastWorldMouse = ( inputWorldPoint + dragOffset);

			dragStartTime = Time.realtimeSinceStartup;
			state = State.WaitingForDrag;
		}
		
	}

	void Update(){
		if(!allowInteraction){
			return;
		}

		switch(state){
		case State.InActive:


			
			break;
		case State.WaitingForDrag:
			Vector3 inputWorldPoint;
			Vector3 offset;
			if(allowSwiping){
				inputWorldPoint = GetWorldMouse();
				offset = inputWorldPoint+dragOffset-lastWorldMouse;
				
				// Accumulates path length, not net displacement, so wiggling also counts toward
				// the threshold.
				draggedDistance+=offset.magnitude;
				lastWorldMouse = ( inputWorldPoint + dragOffset);
				
				float maxDist = 0f;
				if(isVertical){
					maxDist = distanceBeforeDrag*collider.bounds.size.y;
				} else {
					maxDist = distanceBeforeDrag*collider.bounds.size.x;
				}
				// The direction test uses only this frame's offset. For example, with a vertical
				// offset of (0.1, 0.3), the angle to (0, 0.3) is about 18.4°, which is below the
				// default 20°, so dragging begins.
				if(draggedDistance>= maxDist){
					if(isVertical){
						Vector3 from = offset;
						Vector3 to = new Vector3(0,offset.y,0);
						from.Normalize();
						to.Normalize();
						
						float angle = Vector3.Angle(from, to);
						
						if(angle<maxListSwipeAngle){
							state = State.Dragging;
							// Starts the drag target at the content's current position so it does
							// not jump.
							newPosition = container.transform.position;
							if(OnSwipeStarted!=null){
								OnSwipeStarted(this);
								
							}
						} else { 
							StopSwiping(true);
							if(OnSwipeCancel!=null){
								OnSwipeCancel(this);
								
							}
						}
					} else {
						Vector3 from = offset;
						Vector3 to = new Vector3(offset.x,0,0);
						from.Normalize();
						to.Normalize();
						
						float angle = Vector3.Angle(from, to);
						
						if(angle<maxListSwipeAngle){
							state = State.Dragging;
							newPosition = container.transform.position;
							if(OnSwipeStarted!=null){
								OnSwipeStarted(this);
								
							}
						} else { 
							StopSwiping(true);
							if(OnSwipeCancel!=null){
								OnSwipeCancel(this);
								
							}
						}
					}
				}
			}
			break;
		case State.Dragging:
			if(allowSwiping){
				inputWorldPoint = GetWorldMouse();
				offset = inputWorldPoint+dragOffset-lastWorldMouse;

				Vector3 unmodifiedOffset = offset;// keep this without speed taken into account.. for flicking
				
				float correction = 0;
				if(IsOutOfBounds(out correction) && endZoneDistance>0){
					// yep.. on the edge let the last drag multiplier retard us a bit!
					Debug.Log("In endzone "+correction);
					// The multiplier falls linearly with overshoot. With endZoneDistance 1 and
					// correction 0.4, m is 0.6 and a 0.5 step becomes 0.3, and at 1 or more it
					// bottoms out at 0.0001.
					float m = 1f - Mathf.Abs(correction/endZoneDistance);
					m = Mathf.Clamp(m, 0.0001f,1f);
					offset*=m;
				}
				
				
				
				if(isVertical){
					newPosition +=new Vector3(0,offset.y,0);
				} else {
					newPosition +=new Vector3(offset.x,0,0);
				}		
				
				// Updated only on frames with movement, so pausing before release keeps the last
				// non-zero direction for the flick and coast.
				if(offset.magnitude>0){
					// Stricly while moving, for flicking purposes
					lastMovement = unmodifiedOffset;
					draggedDistance+=offset.magnitude;
				}
				
				// Hard clamp mode uses the content's current bounds, so the target is pulled back
				// by the current gap.
				if(IsOutOfBounds(out correction) && endZoneDistance<=0){
					if(isVertical){
						newPosition +=new Vector3(0,correction,0);
					} else {
						newPosition +=new Vector3(correction,0,0);
					}
				}

				lastWorldMouse = ( inputWorldPoint + dragOffset);
				
				// With maxDragSpeed 1.5 and a 0.02 s frame, the content moves at most 0.03 units
				// toward the target.
				container.transform.position = Vector3.MoveTowards(container.transform.position, newPosition, maxDragSpeed*Time.deltaTime);
				
			}
			break;
		case State.RollingOut:
			break;
		}
		// Runs after every state branch, so page changes during tweens are reported too.
		int oldPage = currentPage;
		SetCurrentPage();

		if(oldPage != currentPage && OnPageChanged != null){
			OnPageChanged(currentPage);
		}
	}

	void SetCurrentPage(){
		// Passes this object's position, so the page is how many mask sizes it lies above (or
		// right of) the content's min edge, truncated toward zero. Mask size 4 and a distance of 9
		// give page 2.
		currentPage = GetPageForContainerItem(transform.position, false);


	}
	void OnTouchReleaseAnywhere (UnityInputDetectorTouch touch) {
		if(!allowInteraction){
			return;
		}
		if(touch.fingerId > 0){
			return;
		}
		StopDragging();
	}
	public void StopDragging(){

			
			switch(state){
			case State.InActive: break;
			case State.RollingOut:  break;
			case State.Dragging:
				float t = Time.realtimeSinceStartup - dragStartTime;
				// Direction comes from the last raw drag step. Content moving up or right goes to
				// the previous page, and any other step goes to the next one, with RollToPage
				// clamping the result.
				if(allowFlick && t<=maxFlickTime && rolloutMode==RolloutMode.Paged){
					int p = 0;

					if(isVertical){
						p = lastMovement.y>0 ? currentPage-1 : currentPage+1 ;
					} else {
						
						Debug.Log("flick "+currentPage+" "+lastMovement.x);
						p = lastMovement.x>0 ? currentPage-1 : currentPage+1 ;
					}
					if(swipePageSound!=null){
						swipePageSound.Play();
					}
					RollToPage(p, false,false);
				} else {
					if(swipePageSound!=null){

						swipePageSound.Play();
					}
					RollOut();
					
				}


				// Raised for flicks and roll-outs alike, after the tween has started.
				if(OnSwipeEnded!=null){
					
					OnSwipeEnded(this);
					
				}
				break;
			// A touch that never passed the drag threshold just snaps back and reports a cancel.
			case State.WaitingForDrag:
				RollOut();
				if(OnSwipeCancel!=null){
					
					OnSwipeCancel(this);
				}
				break;
			}
		
	}
	void RollOut(){
		Vector3 min = collider.bounds.min + new Vector3(0.01f, 0.01f, 0f);
		switch(rolloutMode){
		case RolloutMode.Paged:
		RollToPage(currentPage,false);
			
			break;
		case RolloutMode.Coast:
			Coast();
			break;
		}
	}
	void Coast(){
		NSObbeTorIAP.IAPiTweenParams i = new NSObbeTorIAP.IAPiTweenParams();
		i.time = rollOutTime;
		i.easeType = iTween.EaseType.easeOutSine;
		
		
		// Extrapolates the last frame's movement over one second using the current deltaTime. 0.05
		// units over 0.02 s puts the target 2.5 units ahead, reached over rollOutTime.
		i.position = container.transform.position + lastMovement / Time.deltaTime ;
		// iTween moves the content in local space, so the target is converted into this object's
		// local space, the content's parent.
		i.position = transform.InverseTransformPoint(i.position);
		i.isLocal = true;
		// iTween calls OnRollOutComplete by name on this object when the move ends.
		i.onComplete = "OnRollOutComplete";
		i.onCompleteTarget = gameObject;
		
		iTween.Stop(container.gameObject);
		iTween.MoveTo(container.gameObject, i.ToHash());
		state = State.RollingOut;
	}
	public void RollToPage(int targetPage, bool immediate){
		RollToPage(targetPage, immediate, true);
	}
	/// <summary>
	/// count is how many whole mask-sized pages fit in the content: content 10 tall with mask 4
	/// gives 2, so pages 0 and 1. The offset puts the content's min edge at mask min minus
	/// page*maskSize. With mask min 0, content min -1 and page 1, the offset is -3.
	/// </summary>
	void RollToPage(int targetPage, bool immediate, bool tweenInOut){
		if(container==null){
			return;
		}

		Bounds maskBounds = collider.bounds;
		Bounds containerBounds = container.collider.bounds;
		float maskSize, containerDif;
		int count;
		if (isVertical)
		{
			containerDif = containerBounds.min.y - maskBounds.min.y;
			maskSize = maskBounds.size.y;
			count = (int)(containerBounds.size.y / maskSize);
		}
		else
		{
			containerDif = containerBounds.min.x - maskBounds.min.x;
			maskSize = maskBounds.size.x;
			count = (int)(containerBounds.size.x / maskSize);
		}

		// When the content is shorter than the mask, count is 0: the lower clamp comes last, so the
		// page stays 0.
		targetPage = Mathf.Min(count - 1, targetPage);
		targetPage = Mathf.Max(0, targetPage);


		float cellStart = -targetPage * maskSize;

		float offsetAmount = cellStart - containerDif;

		Vector3 offset = isVertical ? new Vector3(0, offsetAmount, 0) : new Vector3(offsetAmount, 0, 0);

		NSObbeTorIAP.IAPiTweenParams i = new NSObbeTorIAP.IAPiTweenParams();
		i.time = rollOutTime;
		i.easeType = tweenInOut ? iTween.EaseType.easeInOutSine : iTween.EaseType.easeOutSine;
		i.position = container.transform.position + offset;
		i.position = transform.InverseTransformPoint(i.position);
		i.isLocal = true;
		i.onComplete = "OnRollOutComplete";
		i.onCompleteTarget = gameObject;

		// Stops any previous tween so only this move drives the content.
		iTween.Stop(container.gameObject);

		// Already at the target: the state is reset without OnRolledOut being raised.
		if (Vector3.Distance(i.position, container.transform.localPosition) < 0.00001f)
		{
			state = State.InActive;
		}
		else if (!immediate)
		{
			iTween.MoveTo(container.gameObject, i.ToHash());

			state = State.RollingOut;
		}
		else
		{
			// An immediate jump updates the page silently without raising OnPageChanged, then
			// finishes as a tween would.
			container.transform.localPosition = i.position;
			SetCurrentPage();

			OnRollOutComplete();
		}
	}

	void OnRollOutComplete(){
		state = State.InActive;
		if(OnRolledOut != null){
			OnRolledOut();
		}

	}
	public bool IsSwiping(){
		return state==State.Dragging && allowSwiping;
	}
	/// <summary>
	/// Rolls out when forced or when out of bounds. Otherwise it finishes at once, which also
	/// raises OnRolledOut.
	/// </summary>
	void StopSwiping(bool doRollOut){
		if(doRollOut){
			RollOut();
	
			
		} else {
			if(IsOutOfBounds()){
				RollOut();
				
			} else {
				OnRollOutComplete();
			}
		}
	}

	Vector3 GetWorldMouse(){
		Vector3 inputWorldPoint = new Vector3();
		// Outside the editor this reads the first touch, so a touch must be present.
		Vector3 inputScreenPoint = Application.isEditor?Input.mousePosition:(Vector3)Input.touches[0].position;

		if(cameraForUserInput.isOrthoGraphic){
			inputWorldPoint = cameraForUserInput.ScreenToWorldPoint(inputScreenPoint);
		} else {
			screen = cameraForUserInput.WorldToScreenPoint(transform.position);
			inputWorldPoint = cameraForUserInput.ScreenToWorldPoint(new Vector3(
				inputScreenPoint.x,inputScreenPoint.y, screen.z));
		} 
		// Flattened to the content's depth so offsets only change along the screen plane.
		inputWorldPoint.z = container.transform.position.z;
		return inputWorldPoint;
	}
	public int GetPageForContainerItem(Vector3 worldPosition, bool round){
		float maskSize;
		Bounds containerBounds = container.collider.bounds;
		float val;
		if(isVertical){
			maskSize = collider.bounds.size.y;
			 val = (worldPosition.y - containerBounds.min.y)/maskSize;
		} else {
			maskSize = collider.bounds.size.x;
			val = (worldPosition.x - containerBounds.min.x)/maskSize;
		}
		// Without rounding, the cast truncates toward zero, so -0.5 yields 0.
		return round?Mathf.RoundToInt(val):(int)val;
	}
	bool IsOutOfBounds(){
		float f = 0;
		return IsOutOfBounds(out f);
	}
	/// <summary>
	/// The sign of correction says which way the content must move to close a gap. The low edge is
	/// tested first.
	/// </summary>
	bool IsOutOfBounds(out float correction){
		Bounds mask = collider.bounds;
		Bounds container = this.container.collider.bounds;
		bool value = false;
		if(isVertical){
			if(container.min.y>mask.min.y){
				value = true;
				correction = mask.min.y -container.min.y;
			} else if (container.max.y<mask.max.y){
				value = true;
				correction = mask.max.y - container.max.y;
			} else {
				correction = 0;
			}
		} else {
			if(container.min.x>mask.min.x){
				value = true;
				correction = mask.min.x -container.min.x;
			} else if (container.max.x<mask.max.x){
				value = true;
				correction = mask.max.x - container.max.x;
			} else {
				correction = 0;
			}
		}
		return value;
	}
	public int GetCurrentPage(){
		return currentPage;
	}


	void OnDestroy () {
        // Unsubscribes from the static events so a destroyed component is no longer called.
        UnityInputDetectorBehaviour.OnTouchAnywhere -= OnTouchAnywhere;
		UnityInputDetectorBehaviour.OnTouchReleaseAnywhere -= OnTouchReleaseAnywhere;
	}

	/// <summary>
	/// While off, Update stops advancing WaitingForDrag and Dragging, and touches during a roll-out
	/// are ignored.
	/// </summary>
	public void AllowSwiping(bool on)
	{
		allowSwiping = on;
	}
}
