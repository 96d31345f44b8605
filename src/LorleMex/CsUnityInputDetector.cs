/*
 * Turns mouse and touch input into per-object and global touch events. The first detector to run
 * Update in a frame handles input for all detectors, behind a static flag that LateUpdate clears.
 * Each press, release or move is raycast from the cameras in depth order. The detector on the
 * first qualifying hit gets OnTouch, OnTouchRelease, OnTouchMove or OnTouchAndRelease. The static
 * Anywhere events fire whether or not anything was hit. Moves are processed only when some
 * detector has detectMove set.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

namespace LorleMex
{
	public class CsUnityInputDetectorTouch
	{
		public int fingerId;
		public Vector2 position;
		public CsUnityInputDetectorBehaviour source;
		public Vector3 worldPosition;
		
		public Camera camera;
		public Ray ray;
	}

	public class CsUnityInputDetectorBehaviour : MonoBehaviour
	{
		public bool detectMove = false;
		
		public static float maxRayCastDistance = 99999;
		/// <summary>
		/// When set, hits on colliders without a detector are skipped. The nearest collider that
		/// has a detector wins instead of the nearest collider overall.
		/// </summary>
		public static bool considerOnlyColliderWithScriptAttached = false;

		public delegate void TouchHandler (CsUnityInputDetectorTouch touch);

		public event TouchHandler OnTouch;

		public event TouchHandler OnTouchRelease;

		public event TouchHandler OnTouchAndRelease;

		public static event TouchHandler OnTouchReleaseAnywhere;

		public static event TouchHandler OnTouchAnywhere;

		public event TouchHandler OnTouchMove;

		public static event TouchHandler OnTouchMoveAnywhere;

		/// <summary>
		/// Set by the first Update of a frame and cleared in LateUpdate, so input is processed once
		/// per frame however many detectors exist.
		/// </summary>
		private static bool processed = false;
		
		private static List<CsUnityInputDetectorBehaviour> instances = new List<CsUnityInputDetectorBehaviour>();
		private static Dictionary<int, CsUnityInputDetectorBehaviour> lastTouchedDetectors = new Dictionary<int, CsUnityInputDetectorBehaviour>();
		
		private static Vector3 lastMousePosition = new Vector3();
		private static bool mouseDown = false;

		/// <summary>
		/// When non-empty, only these cameras are raycast. Otherwise every camera found in the
		/// scene is raycast.
		/// </summary>
		private static List<Camera> exclusiveCameras = new List<Camera>();

		void Awake ()
		{
			instances.Add (this);
		}
		
		public static void SetExclusiveCamera (Camera camera)
		{
			exclusiveCameras.Clear();
			if(camera != null)
				exclusiveCameras.Add(camera);
			
		}
		
		public static void AddExclusiveCamera (Camera camera)
		{
			exclusiveCameras.Add(camera);
			
		}
		
		public static void RemoveExclusiveCamera (Camera camera)
		{
			exclusiveCameras.Remove(camera);
			
		}

		/// <summary>
		/// These fields are static, so disabling any one detector clears the shared mouse state for
		/// all of them.
		/// </summary>
		void OnDisable ()
		{
			mouseDown = false;
			lastMousePosition = new Vector3();
		}
		
		/// <summary>
		/// -1 means each camera's own culling mask is used.
		/// </summary>
		public static int mask = -1;//use mask to filter the game object out for that camera.
		
		void Update ()
		{
			if(processed)
				return;
			processed = true;
			
			bool mouseEvent = false;
			TouchPhase phase = TouchPhase.Began;
			
			// The mouse is read only outside iOS and Android. This unbraced if governs the whole
			// mouse if/else chain below.
			if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			if (Input.GetMouseButtonDown(0))
			{
				mouseEvent = true;
				mouseDown = true;
				lastMousePosition = Input.mousePosition;
				phase = TouchPhase.Began;
			} 
			else if (Input.GetMouseButtonUp(0))
			{
				mouseEvent = true;
				mouseDown = false;
				phase = TouchPhase.Ended;
			} 
			else if (mouseDown)
			{
				mouseEvent = true;
				// While the button is held, an unmoved mouse is Stationary, which processTouchAt
				// drops, so only real moves are reported.
				if(Input.mousePosition != lastMousePosition)
				{
					lastMousePosition = Input.mousePosition;
					phase = TouchPhase.Moved;
				}
				else 
					phase = TouchPhase.Stationary;
			}

			
			foreach (Touch touch in Input.touches)
			{
				processTouchAt(touch.position, touch.phase, touch.fingerId);
			}
			
			// Mouse input uses finger id 0, the same key a first real touch can have in
			// lastTouchedDetectors.
			if(mouseEvent)
				processTouchAt(Input.mousePosition, phase, 0);
			
		}
		
		/// <summary>
		/// Orders cameras by depth with the highest first, so cameras drawn on top are tested
		/// first.
		/// </summary>
		int SortCamera (Camera a, Camera b)
		{
			if (a.depth > b.depth)
				return -1;
			else if (a.depth == b.depth)
				return 0;
			return 1;
		}
		
		/// <summary>
		/// Orders hits nearest first, so the closest collider with a detector is chosen.
		/// </summary>
		int SortHits (RaycastHit a, RaycastHit b)
		{
			if (a.distance < b.distance)
				return -1;
			else if (a.distance == b.distance)
				return 0;
			return 1;
		}
		
		bool RayCastCameras (Vector3 position, out RaycastHit info, out Camera hitCamera, out Ray rayOut)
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
				// Builds a new list on each call, so sorting it leaves no trace. The exclusive
				// list, by contrast, is sorted in place.
				Camera[] sceneCameras = FindObjectsOfType(typeof(Camera)) as Camera[];
				cameras = new List<Camera>(sceneCameras);
			}
			
			cameras.Sort (SortCamera);
			
			foreach (Camera c in cameras)
			{
				if (c.enabled)
				{
					ray = c.ScreenPointToRay (position);
					
					Debug.DrawLine(ray.origin,ray.origin + ray.direction*maxRayCastDistance);
					
					int usedMask = mask==-1?c.cullingMask:mask;
					
					if (considerOnlyColliderWithScriptAttached)
					{
						RaycastHit[] hits = Physics.RaycastAll (ray, maxRayCastDistance, usedMask);
						List <RaycastHit> sortedHits = new List <RaycastHit> (hits);
						sortedHits.Sort(SortHits);
						foreach (RaycastHit h in sortedHits)
						{
							if(h.collider.GetComponent<CsUnityInputDetectorBehaviour>()!=null)
							{
								info = h;
								hitCamera = c;
								rayOut = ray;
								return true;
							}
						}

					}
					else if (Physics.Raycast (ray, out hit, maxRayCastDistance, usedMask))
					{
						info = hit;
						hitCamera = c;
						rayOut = ray;
						return true;
					}
				}
			}
			
			// If no enabled camera hit, rayOut holds the last enabled camera's ray, or the default
			// ray if none was tried.
			info = new RaycastHit();
			rayOut = ray;
			hitCamera = null;
			return false;
		}

		void processTouchAt (Vector2 position, TouchPhase phase, int fingerId)
		{
			if (phase == TouchPhase.Stationary)
				return;
			if (phase == TouchPhase.Canceled)
				return;
			
			bool pressRelease = phase == TouchPhase.Ended;
			bool press = phase == TouchPhase.Began;
			
			bool move = false;
			
			// The move check is global: a single detector with detectMove makes moves raycast for
			// every detector.
			for (int i = 0; i < instances.Count; i++)
			{
				if(instances[i].detectMove)
					move = true;
			}
			
			if (!pressRelease && !press && !move)
				return;

			RaycastHit info;
			Camera hitCamera;
			Ray ray;

			bool hit = RayCastCameras (position, out info, out hitCamera, out ray);

			CsUnityInputDetectorBehaviour tracker = null;
			
			if(hit)
			{
				tracker = info.collider.gameObject.GetComponent<CsUnityInputDetectorBehaviour> ();
			}

			// Each finger remembers the detector its press hit; any press or release of that finger
			// ends its last gesture, on a detector or not.
			CsUnityInputDetectorBehaviour pressedDetector;
			lastTouchedDetectors.TryGetValue(fingerId, out pressedDetector);
			if (press || pressRelease)
				lastTouchedDetectors.Remove(fingerId);

			CsUnityInputDetectorTouch touch = new CsUnityInputDetectorTouch ();

			// A hit detector receives move events only if its own detectMove is set. Presses and
			// releases reach it regardless.
			if (tracker != null && (tracker.detectMove || pressRelease || press))
			{
				if (tracker && tracker.enabled)
				{
					touch.fingerId = fingerId;
					touch.position = position;
					touch.source = tracker;
					touch.worldPosition = info.point;
					touch.camera = hitCamera;
					touch.ray = ray;

					bool invokeOnAndRelease = false;

					if (press)
					{
						lastTouchedDetectors[fingerId] = tracker;

						if (tracker.OnTouch != null)
						{
							tracker.OnTouch (touch);
						}

					}
					else if (pressRelease)
					{
						// OnTouchAndRelease fires only when the same finger's press and release hit
						// the same detector.
						if (pressedDetector == tracker)
						{
							invokeOnAndRelease = true;
						}

						if (tracker.OnTouchRelease != null)
						{
							tracker.OnTouchRelease (touch);
						}
					}
					else 
					{
						if (tracker.OnTouchMove != null)
						{
							tracker.OnTouchMove (touch);
						}
					}

					if (invokeOnAndRelease)
					{
						if (tracker.OnTouchAndRelease != null)
						{
							tracker.OnTouchAndRelease (touch);
						}
					}
				}
			}
			
			
			
			// The same touch object is reused here. After a hit on an enabled detector, the
			// Anywhere events also carry its source, world point, camera and ray; otherwise they
			// carry only the finger id and position.
			if (press || pressRelease)
			{
				touch.fingerId = fingerId;
				touch.position = position;
				
				if(press)
				{
					
					if (OnTouchAnywhere != null)
					{
						OnTouchAnywhere (touch);
					}
				}
				else
				{
					if (OnTouchReleaseAnywhere != null)
					{
						OnTouchReleaseAnywhere (touch);
					}
					
				}
			}
			else
			{
				touch.fingerId = fingerId;
				touch.position = position;
			
				if (OnTouchMoveAnywhere != null)
				{
					OnTouchMoveAnywhere (touch);
				}
			}
		}

		void LateUpdate ()
		{
			processed = false;
		}

		void OnDestroy ()
		{
			instances.Remove (this);
		}
		
	}
}
