using UnityEngine;

/// <summary>
/// A dial turned by a finger dragged round its centre on screen. Let go, it spins on at the speed
/// it had (at most maxIdleSpeed), slowing by idleDecelerationSec degrees per second each second.
/// Angles are in degrees about the local Z axis and not wrapped.
/// </summary>
[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class DragRotate : MonoBehaviour
{
	public delegate void DragRotateHandler(DragRotate dragRotate);

	public event DragRotateHandler OnDragStart;
	public event DragRotateHandler OnDragStop;
	/// <summary>
	/// Every frame of a drag.
	/// </summary>
	public event DragRotateHandler OnDrag;
	/// <summary>
	/// Every frame of the free spin.
	/// </summary>
	public event DragRotateHandler OnIdle;

	public float maxIdleSpeed = 720f;
	/// <summary>
	/// Degrees per second, signed.
	/// </summary>
	public float idleRotationSpeed;
	public float idleDecelerationSec;
	/// <summary>
	/// Whether a touch starts a drag.
	/// </summary>
	public bool autoStartStop = true;

	private float angle;
	private int fingerId = -1;
	private Camera touchCamera;
	private float lastTouchAngle;
	private float dragSpeed;

	void Start()
	{
		UnityInputDetectorBehaviour inputDetector = GetComponent<UnityInputDetectorBehaviour>();
		inputDetector.detectMove = true;
		inputDetector.OnTouch += OnTouch;
		UnityInputDetectorBehaviour.OnTouchMoveAnywhere += OnTouchMove;
		UnityInputDetectorBehaviour.OnTouchReleaseAnywhere += OnTouchRelease;
	}

	public float GetCurrentAngle()
	{
		return angle;
	}

	public void SetAngle(float newAngle)
	{
		angle = newAngle;
		transform.localRotation = Quaternion.Euler(0, 0, angle);
	}

	float TouchAngle(Vector2 screenPosition)
	{
		Vector3 centre = touchCamera.WorldToScreenPoint(transform.position);
		return Mathf.Atan2(screenPosition.y - centre.y, screenPosition.x - centre.x) * Mathf.Rad2Deg;
	}

	void OnTouch(UnityInputDetectorTouch touch)
	{
		if (!autoStartStop || fingerId != -1)
		{
			return;
		}

		fingerId = touch.fingerId;
		touchCamera = touch.camera;
		lastTouchAngle = TouchAngle(touch.position);
		idleRotationSpeed = 0;
		dragSpeed = 0;
		if (OnDragStart != null)
		{
			OnDragStart(this);
		}
	}

	void OnTouchMove(UnityInputDetectorTouch touch)
	{
		if (touch.fingerId != fingerId)
		{
			return;
		}

		float touchAngle = TouchAngle(touch.position);
		float delta = Mathf.DeltaAngle(lastTouchAngle, touchAngle);
		lastTouchAngle = touchAngle;
		dragSpeed = delta / Time.deltaTime;
		SetAngle(angle + delta);
	}

	void OnTouchRelease(UnityInputDetectorTouch touch)
	{
		if (touch.fingerId != fingerId)
		{
			return;
		}

		fingerId = -1;
		idleRotationSpeed = Mathf.Clamp(dragSpeed, -maxIdleSpeed, maxIdleSpeed);
		if (OnDragStop != null)
		{
			OnDragStop(this);
		}
	}

	void Update()
	{
		if (fingerId != -1)
		{
			if (OnDrag != null)
			{
				OnDrag(this);
			}
			return;
		}

		if (idleRotationSpeed == 0)
		{
			return;
		}

		idleRotationSpeed = Mathf.Clamp(idleRotationSpeed, -maxIdleSpeed, maxIdleSpeed);
		SetAngle(angle + idleRotationSpeed * Time.deltaTime);
		idleRotationSpeed = Mathf.MoveTowards(idleRotationSpeed, 0, idleDecelerationSec * Time.deltaTime);
		if (OnIdle != null)
		{
			OnIdle(this);
		}
	}

	void OnDestroy()
	{
		UnityInputDetectorBehaviour.OnTouchMoveAnywhere -= OnTouchMove;
		UnityInputDetectorBehaviour.OnTouchReleaseAnywhere -= OnTouchRelease;
	}
}
