/*
 * Turns mouse and touch input into per-object and global touch events by raycasting from screen
 * points into the scene. Every detector registers in a static list, but a static processed flag
 * lets only the first Update of each frame read input, and LateUpdate clears the flag. Each press,
 * release or move goes through processTouchAt. It raycasts cameras in depth order, fires the hit
 * detector's events, then fires the static anywhere events. A per-finger map records which
 * detector a press hit, so a release on that same detector also fires OnTouchAndRelease. The mouse
 * uses finger 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityInputDetectorBehaviour : MonoBehaviour
{
	/// <summary>
	/// Maps a finger id to the detector its latest press hit. An entry is removed on each press or
	/// release of that finger.
	/// </summary>
	private static Dictionary<int, UnityInputDetectorBehaviour> lastTouchedDetectors = new Dictionary<int, UnityInputDetectorBehaviour>();
	
	public delegate void TouchHandler(UnityInputDetectorTouch touch);
	public event TouchHandler OnTouch;
	public event TouchHandler OnTouchRelease;
	public event TouchHandler OnTouchAndRelease;
	public static event TouchHandler OnTouchReleaseAnywhere;
	public static event TouchHandler OnTouchAnywhere;
	public event TouchHandler OnTouchMove;
	/// <summary>
	/// When any live detector sets this, moves are raycast and dispatched. Otherwise move phases
	/// return early and no move event fires, not even OnTouchMoveAnywhere.
	/// </summary>
	public bool detectMove;
	public static event TouchHandler OnTouchMoveAnywhere;
	
	/// <summary>
	/// When non-empty, only these cameras are raycast. When empty, every camera in the scene is
	/// used.
	/// </summary>
	private static List<Camera> exclusiveCameras = new List<Camera>();

	public static float maxRayCastDistance = 99999f;
	public static bool considerOnlyColliderWithScriptAttached = false;
	/// <summary>
	/// Shared by all instances, so input is read once per frame rather than once per detector.
	/// </summary>
	private static bool processed = false;
	private static bool handlingInput = true;
	private static List<UnityInputDetectorBehaviour> instances = new List<UnityInputDetectorBehaviour>();

	private void Awake()
	{
		UnityInputDetectorBehaviour.instances.Add(this);
	}

	/// <summary>
	/// Replaces the list with this one camera. Passing null empties it, which restores raycasting
	/// through all scene cameras.
	/// </summary>
	public static void SetExclusiveCamera(Camera camera)
	{
		exclusiveCameras.Clear();
		
		if(camera != null)
		{
			exclusiveCameras.Add(camera);
		}
	}
	
	/// <summary>
	/// While off, no touch event fires, per object or anywhere.
	/// </summary>
	public static void ToggleInputHandling(bool on)
	{
		handlingInput = on;
	}

	public static bool IsHandlingInput()
	{
		return handlingInput;
	}

	public static void AddExclusiveCamera(Camera camera)
	{
		exclusiveCameras.Add(camera);
	}
	
	public static void RemoveExclusiveCamera(Camera camera)
	{
		exclusiveCameras.Remove(camera);
	}

	private static Vector3 lastMousePosition = new Vector3();
	private static bool mouseDown = false;
	private void OnDisable()
	{
		// Disabling any detector resets the shared mouse state, so a held button produces no moves
		// until it is pressed again. Its release is still reported.
		mouseDown = false;
		lastMousePosition = new Vector3();
	}
	
	/// <summary>
	/// -1 means each camera's own culling mask is used. Any other value replaces the mask for every
	/// camera.
	/// </summary>
	public static int mask = -1;
	
	private void Update()
	{
		if (processed)
		{
			return;
		}

		processed = true;
		
		bool processMouse = false;
		TouchPhase phase = new TouchPhase();
		// The mouse is read only off iPhone and Android; on those platforms only touches are
		// processed.
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			if (Input.GetMouseButtonDown(0))
			{
				processMouse = true;
				UnityInputDetectorBehaviour.mouseDown = true;
				UnityInputDetectorBehaviour.lastMousePosition = Input.mousePosition;
				phase = TouchPhase.Began;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				processMouse = true;
				UnityInputDetectorBehaviour.mouseDown = false;
				phase = TouchPhase.Ended;
			}
			else if (UnityInputDetectorBehaviour.mouseDown)
			{
				processMouse = true;
				if (Input.mousePosition != UnityInputDetectorBehaviour.lastMousePosition)
				{
					UnityInputDetectorBehaviour.lastMousePosition = Input.mousePosition;
					phase = TouchPhase.Moved;
				}
				else
				{
					phase = TouchPhase.Stationary;
				}
			}
		}

		foreach (Touch touch in Input.touches)
		{
			processTouchAt(touch.position, touch.phase, touch.fingerId);
		}

		if (processMouse)
		{
			processTouchAt(Input.mousePosition, phase, 0);
		}
	}

	/// <summary>
	/// Sorts by descending depth, so the camera drawn on top is tried first.
	/// </summary>
	private int SortCamera(Camera a, Camera b)
	{
		if (a.depth > b.depth)
		{
			return -1;
		}
		else if (a.depth == b.depth)
		{
			return 0;
		}
		else
		{
			return 1;
		}
	}
	
	private int SortHits(RaycastHit a, RaycastHit b)
	{
		if(a.distance < b.distance)
		{
			return -1;
		}
		else if(a.distance == b.distance)
		{
			return 0;
		}
		else
		{
			return 1;
		}
	}
	
	private bool RayCastCameras(Vector3 position, out RaycastHit info, out Camera hitCamera, out Ray rayOut)
	{
		RaycastHit hit;
		Ray ray = new Ray(Vector3.zero, Vector3.one);
		
		List<Camera> cameras;
		if (exclusiveCameras != null && exclusiveCameras.Count > 0)
		{
			cameras = exclusiveCameras;
		}
		else
		{
			Camera[] origCameras = FindObjectsOfType(typeof(Camera)) as Camera[];
			cameras = new List<Camera>(origCameras);
		}

		// When the exclusive list is in use, this sorts that static list in place, so its stored
		// order becomes depth order.
		cameras.Sort(SortCamera);

		// The first enabled camera with a qualifying hit ends the search, and lower-depth cameras
		// are not tried.
		foreach (Camera cam in cameras)
		{
			if (cam.enabled)
			{
				ray = cam.ScreenPointToRay(position);
				Debug.DrawLine(ray.origin, ray.origin + ray.direction * maxRayCastDistance);
				int maskForCamera = (mask == -1) ? cam.cullingMask : mask;

				// This flag makes colliders without a detector get passed over. Without it, the
				// nearest collider wins even when it has no detector, and processTouchAt then has
				// no detector to notify.
				if (considerOnlyColliderWithScriptAttached)
				{
					RaycastHit[] origHits = Physics.RaycastAll(ray, maxRayCastDistance, maskForCamera);
					List<RaycastHit> hits = new List<RaycastHit>(origHits);
					hits.Sort(SortHits);
					foreach (RaycastHit aHit in hits)
					{
						if (aHit.collider.GetComponent<UnityInputDetectorBehaviour>() != null)
						{
							info = aHit;
							hitCamera = cam;
							rayOut = ray;
							return true;
						}
					}
				}
				else if (Physics.Raycast(ray, out hit, maxRayCastDistance, maskForCamera))
				{
						info = hit;
						hitCamera = cam;
						rayOut = ray;
						return true;
				}
			}
		}

		// With no hit on any camera, info is empty, hitCamera is null, and ray is the last enabled
		// camera's ray, or the initial ray if no camera was enabled.
		info = new RaycastHit();
		rayOut = ray;
		hitCamera = null;
		return false;
	}

	private void processTouchAt(Vector2 position, TouchPhase phase, int fingerId)
	{
		if (!handlingInput)
		{
			return;
		}

		// Stationary and canceled phases never raise events and skip the raycast.
		if (phase == TouchPhase.Stationary || phase == TouchPhase.Canceled)
		{
			return;
		}

		bool mouseUp = phase == TouchPhase.Ended;
		bool mouseDown = phase == TouchPhase.Began;
		bool mouseMove = false;
		// A move is worth a raycast only if at least one detector listens for moves.
		for (int i = 0; i < instances.Count; i++)
		{
			if (instances[i].detectMove)
			{
				mouseMove = true;
			}
		}

		//if no event we want to notice
		if (!mouseUp && !mouseDown && !mouseMove)
		{
			return;
		}

		RaycastHit info;

		Camera hitCamera;
		Ray ray;
		bool didHit = RayCastCameras(position, out info, out hitCamera, out ray);
		
		UnityInputDetectorBehaviour detector = null;
		if (didHit)
		{
			// The detector must be on the hit collider's own GameObject; parents are not searched.
			detector = info.collider.gameObject.GetComponent<UnityInputDetectorBehaviour>();
		}

		// Each finger remembers the detector its press hit; any press or release of that finger ends
		// its last gesture, on a detector or not.
		UnityInputDetectorBehaviour pressedDetector;
		lastTouchedDetectors.TryGetValue(fingerId, out pressedDetector);
		if (mouseDown || mouseUp)
		{
			lastTouchedDetectors.Remove(fingerId);
		}

		UnityInputDetectorTouch touch = new UnityInputDetectorTouch();

		if (detector == null)
		{
			//nothing hit. Although dispatch anonymous events later.
		}
		else
		{
			if (detector.detectMove || mouseUp || mouseDown)
			{
				// A disabled detector still stops the ray but gets no events of its own. The
				// anywhere events below still fire.
				if (detector && detector.enabled)
				{
					touch.fingerId = fingerId;
					touch.position = position;
					touch.source = detector;
					touch.worldPosition = info.point;
					touch.camera = hitCamera;
					touch.ray = ray;
					
					bool releaseAndTouch = false;
					if (mouseDown)
					{
						// Remembers the pressed detector so a release of the same finger on the same
						// one also fires OnTouchAndRelease.
						lastTouchedDetectors[fingerId] = detector;
						if (detector.OnTouch != null)
						{
							detector.OnTouch(touch);
						}
					}
					else if (mouseUp)
					{
						// Example: a press on A and a release on B fire only B.OnTouchRelease.
						// Releasing on A would also fire A.OnTouchAndRelease.
						if (pressedDetector == detector)
						{
							releaseAndTouch = true;
						}

						if (detector.OnTouchRelease != null)
						{
							detector.OnTouchRelease(touch);
						}
					}
					else if (detector.OnTouchMove != null)
					{
						detector.OnTouchMove(touch);
					}

					if (releaseAndTouch && detector.OnTouchAndRelease != null)
					{
						detector.OnTouchAndRelease(touch);
					}
				}
			}
		}

		// The global events receive the same touch object. When nothing was hit, or the detector
		// is disabled, only fingerId and position are filled.
		if (mouseDown || mouseUp)
		{
			touch.fingerId = fingerId;
			touch.position = position;
			if (mouseDown)
			{
				if (OnTouchAnywhere != null)
				{
					OnTouchAnywhere(touch);
				}
			}
			else
			{
				if (OnTouchReleaseAnywhere != null)
				{
					OnTouchReleaseAnywhere(touch);
				}
			}
		}
		else
		{
			touch.fingerId = fingerId;
			touch.position = position;
			if (OnTouchMoveAnywhere != null)
			{
				OnTouchMoveAnywhere(touch);
			}
		}
	}

	private void LateUpdate()
	{
		// Any instance's LateUpdate clears the shared flag, which lets input be read again next
		// frame.
		processed = false;
	}
	
	private void OnDestroy()
	{
		UnityInputDetectorBehaviour.instances.Remove(this);
	}
}
