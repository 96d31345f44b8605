/*
 * Lets a child named "contentcontainer" be dragged along one axis inside this object's collider,
 * which acts as the mask. A touch whose ray hits this object's collider records where the content
 * sits relative to the pointer and enters Dragging. Each Dragging frame then moves the content
 * along the axis by the pointer's movement, slowed while it is out of bounds, and stores its
 * velocity. Release switches to RollingOut. There the content is either pulled back by a fraction
 * of its out-of-bounds gap each frame or coasts while its speed decays.
 */
using UnityEngine;

public class SwipeContainer : MonoBehaviour
{

	public delegate void SwipeHandler(SwipeContainer container);
	public event SwipeHandler swipeStarted; 
	public event SwipeHandler swipeEnded; 

	public float distanceBeforeDrag = 0.1f;
	/// <summary>
	/// Speed lost per second while coasting inside the bounds, in world units per second.
	/// </summary>
	public float deceleration = 1.5f;
	public bool isVertical = true;
	public float endZoneSpeedPerc = 0.25f; // how fast can you drag when travelling away from the centre during dragging
	public float endZoneRollBackEase = 0.2f; // ease at which the container rolls back

	private enum State{InActive,Dragging,RollingOut,Centering};
	private State state = State.InActive;

	/// <summary>
	/// Velocity along the active axis in world units per second. MeasureSpeed sets it while
	/// dragging, and RollingOut starts from it.
	/// </summary>
	private float speed; // speed of the container out of the bounds based back in
	private GameObject container;
	private Vector3 dragOffset;
	private Vector3 lastPosition;
	private Vector3 lastWorldMouse;
	/// <summary>
	/// Screen-space position of this object, filled in OnTouchAnywhere only in 3D mode. Its z is
	/// reused as the depth for ScreenToWorldPoint while dragging.
	/// </summary>
	private Vector3 screen;

	public bool is3dCamera;
	public Camera overrideCamera;

	void Start(){
		container = transform.Find("contentcontainer").gameObject;

	}
	void Update(){
		switch(state){
		case State.InActive:

			break;
		case State.Dragging:

			// set new position for team container
			Vector3 inputWorldPoint = new Vector3();
			Camera c = overrideCamera!=null?overrideCamera:Camera.mainCamera;
			
			if(!is3dCamera){
				inputWorldPoint = c.ScreenToWorldPoint(Input.mousePosition);
			} else {
				inputWorldPoint = c.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y, screen.z));
			}
			inputWorldPoint.z = container.transform.position.z;

			// Distance the grab point moved this frame, because dragOffset is content minus
			// pointer. If the pointer goes from y 1.0 to 1.3, offset.y is 0.3.
			Vector3 offset = inputWorldPoint+dragOffset-lastWorldMouse;
			// With endZoneSpeedPerc 0.25, a 0.3 step becomes 0.075.
			if(IsOutOfBounds()){
				// you are in the endzone so movement should be slower
				offset*=endZoneSpeedPerc;
			}
			Vector3 newPos = lastWorldMouse+offset;

			if(isVertical){
				container.transform.position += new Vector3(0,offset.y,0);
			} else {
				container.transform.position += new Vector3(offset.x,0,0);
			}
			// Stored without the endzone scaling, so the next frame measures only new pointer
			// movement and the content does not catch up on the distance scaled away.
			lastWorldMouse = inputWorldPoint+dragOffset;


			MeasureSpeed();

			break;
		case State.RollingOut:
			float correction = 0;

			if(IsOutOfBounds(out correction)){
				// Moving speed*deltaTime equals correction*endZoneRollBackEase, so with ease 0.2 a
				// 1.0 gap closes by 0.2, then 0.16, and so on each frame.
				speed = ((correction/Time.deltaTime)*endZoneRollBackEase);
			} else {
				
				// For example, speed 3 with deceleration 1.5 and deltaTime 0.02 becomes 2.97.
				speed = Mathf.MoveTowards(speed, 0, deceleration*Time.deltaTime);
			}
			
			
			
			if(isVertical){
				container.transform.position += new Vector3(0,speed*Time.deltaTime ,0);
			} else {
				container.transform.position += new Vector3(speed*Time.deltaTime ,0,0);
			}
			
			break;
		}
		
	
		
	}

	public bool IsSwiping(){
		return state==State.Dragging;
	}
	/// <summary>
	/// Forcing the roll-out keeps the current speed. Otherwise the content only rolls back when it
	/// is out of bounds, and stops dead when it is not.
	/// </summary>
	public void StopSwiping(bool doRollOut){
		if(doRollOut){
			
			state = State.RollingOut;
		} else {
			if(IsOutOfBounds()){
				
				state = State.RollingOut;
			} else {
				
				state = State.InActive;
			}
		}
	}

	/// <summary>
	/// Hit-tests with Input.mousePosition, not the touch argument. Dragging starts only when some
	/// hit along the ray is this object's own transform.
	/// </summary>
	void OnTouchAnywhere (UnityInputDetectorTouch touch){
		Ray r;
		Camera c = overrideCamera!=null?overrideCamera:Camera.mainCamera;

		if(!is3dCamera){
			r = c.ScreenPointToRay(Input.mousePosition);
		} else {
			screen = c.WorldToScreenPoint(transform.position);
			r = c.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screen.z));
		}
		
		RaycastHit[] hits = Physics.RaycastAll(r);

		bool hitIt = false;
		foreach(RaycastHit hit in hits){
			if(hit.transform==transform){
				hitIt = true;
			}
		}
		
		if(hitIt){
			// Stops any running tween on the content so it does not fight the drag.
			iTween.Stop(container.gameObject);
			if(swipeStarted!=null){
				swipeStarted(this);

			}

			Vector3 inputWorldPoint = new Vector3();
			if(!is3dCamera){
				inputWorldPoint = c.ScreenToWorldPoint(Input.mousePosition);
			} else {
				inputWorldPoint = c.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y, screen.z));
			}
			inputWorldPoint.z = container.transform.position.z;
			// Keeps the content at the same offset from the grab point for the rest of the drag.
			dragOffset = container.transform.position-inputWorldPoint;

			lastWorldMouse = ( inputWorldPoint + dragOffset);

			// Baseline for the first MeasureSpeed call.
			lastPosition = container.transform.position;
			state = State.Dragging;
		}
	}

	void OnCenteringUpdate(){
	}
	void OnCenteringComplete(){
		state = State.InActive;
	}
	/// <summary>
	/// Has an effect only while dragging. swipeEnded fires after the state has already changed to
	/// RollingOut.
	/// </summary>
	void OnTouchReleaseAnywhere (UnityInputDetectorTouch touch) {
		if(state==State.Dragging){
			state = State.RollingOut;
			if(swipeEnded!=null){
				swipeEnded(this);
			}
		}
	}

	bool IsOutOfBounds(){
		float f = 0;
		return IsOutOfBounds(out f);
	}
	/// <summary>
	/// A gap at the low edge gives a negative correction and a gap at the high edge a positive one.
	/// With mask min y 0 and content min y 0.5, correction is -0.5. The low edge is tested first,
	/// so content smaller than the mask reports only that side.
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
	void MeasureSpeed(){
		// Converts this frame's displacement into units per second: 0.06 moved in a 0.02 s frame
		// gives 3.
		Vector3 delta = container.transform.position-lastPosition;
		if(isVertical){
			speed = delta.y/Time.deltaTime;
			
		} else {
			speed = delta.x/Time.deltaTime;
		}
		lastPosition = container.transform.position;
	}
}
