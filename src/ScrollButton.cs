/*
 * Turns a DragRotate dial into a singleton on-screen control. The dial slides in from an offscreen
 * point, and drag start, drag end and rotation angles are passed on through its own events. Any
 * screen touch can stop the dial's coasting spin. On release, the coasting speed is set to run
 * down over easeOutDuration. A tutorial sequence scales the dial up, spins it, then scales it
 * back, using timed Invoke calls.
 */
using UnityEngine;

public class ScrollButton : MonoBehaviour 
{
	private UnityInputDetectorBehaviour inputDetector;
	[SerializeField] private DragRotate dragRotate;
	public float maxAngleSecond = 22;
	Vector3 origLocalPosition;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GetInstance returns null before Awake and after
	/// destruction.
	/// </summary>
	static ScrollButton instance;
	[SerializeField] Transform offscreenPoint;
	public float tweenInDuration = 1;
	bool dragging = false;
	[SerializeField] Transform[] cogs;
	float[] cogSpeedRatios;
	float rotationOnStart;
	[SerializeField] AudioSource sunRotate, sunAppear;
	public float drag2RotationRatio = 0.5f;
	bool allowBrake = true;
	[SerializeField] public float easeOutDuration = 2f;
	float lastAngle;
	float scaleDuration = 0f;

	public event System.Action<float> OnDragStart;
	public event System.Action OnDragEnd;
	public event System.Action<float> OnRotate;

	public static ScrollButton GetInstance()
	{
		return instance;
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{	
		dragRotate.maxIdleSpeed = float.MaxValue;

		dragRotate.OnDragStart += OnDragRotateStart;
		dragRotate.OnDragStop += OnDragRotateStop;
		dragRotate.OnDrag += OnDragUserRotate;
		dragRotate.OnIdle += OnDragIdleRotate;
		// OnDragStop gets two handlers: one sets the easing and raises OnDragEnd, the other clears
		// dragging.
		dragRotate.OnDragStop += OnDragStop;
		
		origLocalPosition = transform.localPosition;

		// The event is static, so it keeps this instance referenced until OnDestroy unsubscribes.
		UnityInputDetectorBehaviour.OnTouchAnywhere += OnTouchAnywhere;

		//	Start position	
		transform.localPosition = offscreenPoint.localPosition;
		

		// Each cog gets a random speed ratio between 0.4 and 1.
		cogSpeedRatios = new float[cogs.Length];
		for ( int i = 0; i < cogSpeedRatios.Length; ++i ) {
			cogSpeedRatios[i] = UnityEngine.Random.Range(0.4f, 1f);
		}
	}

	public void ToggleAllowBrake( bool allow ) {
		allowBrake = allow;
	}

	void OnDragRotateStart( DragRotate dragRotate ) {
		rotationOnStart = dragRotate.GetCurrentAngle();
		lastAngle = rotationOnStart;

		if ( OnDragStart != null ) {
			OnDragStart( rotationOnStart );
		}
	}

	void OnDragRotateStop( DragRotate dragRotate ) {
		// The deceleration is the release speed divided by easeOutDuration: for example, a speed
		// of -90 with a duration of 2 gives 45.
		dragRotate.idleDecelerationSec = Mathf.Abs( dragRotate.idleRotationSpeed / easeOutDuration );

		if ( OnDragEnd != null ) {
			OnDragEnd();
		}
	}

	public float GetCurrentAngle()
	{
		return dragRotate.GetCurrentAngle();
	}

	public void Show()
	{		
		LeanTweenParams ltparams = new LeanTweenParams();
		ltparams.easeType =LeanTweenType.easeOutCubic;
		// Tweens from the current position, which is the offscreen point after Start, back to the
		// position recorded at Start.
		LeanTween.moveLocal( this.gameObject, origLocalPosition, tweenInDuration, ltparams.ToHash() );
		sunAppear.Play();
	}

	public void StartTutorialSequence( float _scaleDuration, float timeTillScaleBack ) {
		scaleDuration = _scaleDuration;
		LeanTweenParams ltparams = new LeanTweenParams();
		ltparams.easeType =LeanTweenType.linear;
		LeanTween.scale( dragRotate.gameObject, Vector3.one * 1.1f, scaleDuration );

		// The swipe starts half a second after scaling up ends, while ScaleBack is timed from the
		// start of the call.
		Invoke( "Swipe", scaleDuration + 0.5f );
		Invoke( "ScaleBack", timeTillScaleBack);
	}

	public void StopTutorialSequence() {
		// Cancels every pending Invoke on this behaviour, so neither Swipe nor the timed ScaleBack
		// runs, then scales back at once.
		CancelInvoke();
		ScaleBack();
	}

	void Swipe() {
		// Sets a coasting speed so the dial turns on its own, just as if it had been flicked.
		dragRotate.idleRotationSpeed = 45f;
	}

	void ScaleBack() {
		LeanTweenParams ltparams = new LeanTweenParams();
		ltparams.easeType = LeanTweenType.easeOutCubic;
		LeanTween.scale( dragRotate.gameObject, Vector3.one, scaleDuration, ltparams.ToHash() );
	}
	
	public void ToggleActive( bool on )
	{
		dragRotate.autoStartStop = on;
	}
	
	void OnDragUserRotate( DragRotate dragRotate )
	{	
		dragging = true;
		OnDragRotate( dragRotate );

		if ( OnRotate != null ) {
			OnRotate( dragRotate.GetCurrentAngle() );
		}
	}
	
	void OnDragIdleRotate( DragRotate dragRotate )
	{
		OnDragRotate( dragRotate );
		
		if ( OnRotate != null ) {
			OnRotate( dragRotate.GetCurrentAngle() );
		}
	}
	
	void OnDragRotate( DragRotate dragRotate )
	{	
	}
	
	void OnDragStop( DragRotate dragRotate )
	{		
		dragging = false;
	}

	void OnTouchAnywhere( UnityInputDetectorTouch touch ) {
		if ( allowBrake ) {
			dragging = false;
			// With braking allowed, a touch anywhere zeroes the coasting speed.
			dragRotate.idleRotationSpeed = 0f;
		}
	}

	public void SetAngle( float angle )
	{
		// Converts by dividing by the negated ratio: an angle of 10 with a ratio of 0.5 becomes
		// -20.
		dragRotate.SetAngle( -angle / drag2RotationRatio );
	}

	void OnDestroy()
	{
		instance = null;
		UnityInputDetectorBehaviour.OnTouchAnywhere -= OnTouchAnywhere;
	}
}
