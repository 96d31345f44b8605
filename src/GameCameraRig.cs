using UnityEngine;

/// <summary>
/// Turns the game camera about the cylinder's axis (world Z). The sun dial (ScrollButton) drives it:
/// the camera angle is the dial's angle, negated and scaled by the dial's drag2RotationRatio, the
/// inverse of ScrollButton.SetAngle. The angle is not wrapped.
/// </summary>
public class GameCameraRig : MonoBehaviour
{
	private static GameCameraRig instance;

	public delegate void AngleChangeHandler(float newAngle);
	public delegate void BrakeHandler(float speedBeforeBrake);

	public event AngleChangeHandler OnAngleChange;
	/// <summary>
	/// Raised when a turning camera stops without a drag holding it, with its speed in degrees per
	/// second just before.
	/// </summary>
	public event BrakeHandler OnBrake;

	[SerializeField]
	private Camera gameCamera;

	private ScrollButton scrollButton;
	private float zAngle;
	private float speed;
	private bool turnedThisFrame;
	private bool dragging;

	public static GameCameraRig GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		scrollButton = ScrollButton.GetInstance();
		scrollButton.OnDragStart += OnScrollDragStart;
		scrollButton.OnDragEnd += OnScrollDragEnd;
		scrollButton.OnRotate += OnScrollRotate;
	}

	public float GetZAngle()
	{
		return zAngle;
	}

	public Camera GetCamera()
	{
		return gameCamera;
	}

	void OnScrollDragStart(float dialAngle)
	{
		dragging = true;
	}

	void OnScrollDragEnd()
	{
		dragging = false;
	}

	void OnScrollRotate(float dialAngle)
	{
		float newAngle = -dialAngle * scrollButton.drag2RotationRatio;
		speed = (newAngle - zAngle) / Time.deltaTime;
		turnedThisFrame = true;
		if (newAngle == zAngle)
		{
			return;
		}

		zAngle = newAngle;
		transform.rotation = Quaternion.Euler(0, 0, zAngle);
		if (OnAngleChange != null)
		{
			OnAngleChange(zAngle);
		}
	}

	void LateUpdate()
	{
		if (turnedThisFrame)
		{
			turnedThisFrame = false;
			return;
		}

		if (speed != 0)
		{
			float speedBeforeBrake = speed;
			speed = 0;
			if (!dragging && OnBrake != null)
			{
				OnBrake(speedBeforeBrake);
			}
		}
	}

	void OnDestroy()
	{
		instance = null;
	}
}
