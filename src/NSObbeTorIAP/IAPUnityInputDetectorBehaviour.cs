/*
 * Turns mouse and touch input into touch events for scene objects that carry this component. Every
 * instance runs Update, but a static flag lets only the first one each frame read input, and
 * LateUpdate clears that flag for the next frame. Each press, release or move is ray cast through
 * the cameras, highest depth first, to find a collider. The detector on that collider gets
 * per-object events, and static "anywhere" events fire for each processed input whether or not
 * anything was hit. A static per-finger map pairs a press with its release so that a tap on a
 * single detector can be reported.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NSObbeTorIAP
{
	/// <summary>
	/// Carries one input's data to handlers. When a detector handled the input, all fields are set
	/// and the same object then reaches the "anywhere" events. Otherwise only fingerId and position
	/// are filled in.
	/// </summary>
	public class IAPUnityInputDetectorTouch
    {
        public int fingerId;
        public Vector2 position;
        public IAPUnityInputDetectorBehaviour source;
        public Vector3 worldPosition;
        public Camera camera;
        public Ray ray;
    }

    public class IAPUnityInputDetectorBehaviour : MonoBehaviour
    {
        public delegate void TouchHandler(IAPUnityInputDetectorTouch touch);

        /// <summary>
        /// Registered in Awake and removed in OnDestroy; processTouchAt scans this list to decide
        /// whether moves need ray casting at all.
        /// </summary>
        private static List<IAPUnityInputDetectorBehaviour> instances = new List<IAPUnityInputDetectorBehaviour>();

        /// <summary>
        /// Maps a finger id to the detector its current press landed on; entries are replaced or
        /// dropped on that finger's next press or release.
        /// </summary>
        private static Dictionary<int, IAPUnityInputDetectorBehaviour> lastTouchedDetectors = new Dictionary<int, IAPUnityInputDetectorBehaviour>();

        /// <summary>
        /// If any live instance sets this, moves of every finger are ray cast, but only detectors
        /// with it set receive OnTouchMove.
        /// </summary>
        public bool detectMove = false;

        public static float maxRayCastDistance = 99999;
        /// <summary>
        /// When true, colliders without a detector are skipped, so a detector behind them can still
        /// be hit.
        /// </summary>
        public static bool considerOnlyColliderWithScriptAttached = false;
        /// <summary>
        /// When non-empty, only these cameras are searched instead of every camera found in the
        /// scene.
        /// </summary>
        private static List<Camera> exclusiveCameras = new List<Camera>();
        private static bool processed = false;

        public event TouchHandler OnTouch;
        public event TouchHandler OnTouchRelease;
        public event TouchHandler OnTouchAndRelease;
        public static event TouchHandler OnTouchReleaseAnywhere;
        public static event TouchHandler OnTouchAnywhere;
        public event TouchHandler OnTouchMove;
        public static event TouchHandler OnTouchMoveAnywhere;

        void Awake()
        {
            instances.Add(this);
        }

        /// <summary>
        /// Passing null clears the list, which returns the search to all scene cameras.
        /// </summary>
        public static void SetExclusiveCamera(Camera camera)
        {
            exclusiveCameras.Clear();
            if (camera != null)
            {
                exclusiveCameras.Add(camera);
            }
        }

        public static void AddExclusiveCamera(Camera camera)
        {
            exclusiveCameras.Add(camera);
        }

        public static void RemoveExclusiveCamera(Camera camera)
        {
            exclusiveCameras.Remove(camera);
        }

        private static Vector3 lastMousePosition;
        /// <summary>
        /// Static mouse state shared by all instances; disabling any instance resets it.
        /// </summary>
        private static bool mouseDown = false;

        void OnDisable()
        {
            mouseDown = false;
            lastMousePosition = new Vector3();
        }

        // Update is called once per frame
        void Update()
        {
            if (processed) return;
            processed = true;

            // local variables
            bool processMouse = false;
            TouchPhase mousePhase = new TouchPhase();
            // On Android and iPhone only Input.touches is read; elsewhere the left mouse button
            // acts as finger 0.
            if (Application.platform != RuntimePlatform.Android
                && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    processMouse = true;
                    mouseDown = true;
                    lastMousePosition = Input.mousePosition;
                    mousePhase = TouchPhase.Began;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    processMouse = true;
                    mouseDown = false;
                    mousePhase = TouchPhase.Ended;
                }
                else if (mouseDown)
                {
                    // A held button reports Moved only when the pointer changed position;
                    // Stationary is later ignored by processTouchAt.
                    processMouse = true;
                    if (Input.mousePosition != lastMousePosition)
                    {
                        lastMousePosition = Input.mousePosition;
                        mousePhase = TouchPhase.Moved;
                    }
                    else {
                        mousePhase = TouchPhase.Stationary;
                    }
                }
            }

            foreach (Touch touch in Input.touches)
            {
                processTouchAt(touch.position, touch.phase, touch.fingerId);
            }

            if (processMouse)
            {
                // Uses finger id 0, the same key as a first touch, in the press map.
                processTouchAt(Input.mousePosition, mousePhase, 0);
            }
        }

        /// <summary>
        /// Sorts by descending depth, e.g. cameras at depths 1 and -1 are searched with depth 1
        /// first.
        /// </summary>
        private int SortCamera(Camera a, Camera b)
        {
            if (a.depth > b.depth) return -1;
            if (a.depth == b.depth) return 0;
            return 1;
        }

        /// <summary>
        /// -1 means each camera's own culling mask is used as the layer mask.
        /// </summary>
        public static int mask = -1;

        /// <summary>
        /// Orders hits nearest first, so the nearest collider that carries a detector wins.
        /// </summary>
        private int SortHits(RaycastHit a, RaycastHit b)
        {
            if (a.distance < b.distance) return -1;
            if (a.distance == b.distance) return 0;
            return 1;
        }

        private bool RayCastCameras(Vector3 position, out RaycastHit info, out Camera hitCamera, out Ray rayOut)
        {
            RaycastHit hitInfo;
            // Placeholder so rayOut still has a value when no camera is enabled.
            Ray r = new Ray(Vector3.zero, Vector3.one);
            List<Camera> toSearch;
            if (exclusiveCameras != null && exclusiveCameras.Count > 0)
            {
                toSearch = exclusiveCameras;
            }
            else {

                Camera[] camerasArray = FindObjectsOfType(typeof(Camera)) as Camera[];
                toSearch = new List<Camera>(camerasArray);
            }
            // When exclusive cameras are set, this sorts that static list in place.
            toSearch.Sort(SortCamera);
            foreach (Camera camera in toSearch)
            {
                if (camera.enabled)
                {
                    r = camera.ScreenPointToRay(position);
                    Debug.DrawLine(r.origin, r.origin + r.direction * maxRayCastDistance);
                    int layerMask = mask == -1 ? camera.cullingMask : mask;
                    if (!considerOnlyColliderWithScriptAttached)
                    {
                        // The first collider hit ends the search even if it has no detector, in
                        // which case only the "anywhere" events fire.
                        if (Physics.Raycast(r, out hitInfo, maxRayCastDistance, layerMask))
                        {
                            info = hitInfo;
                            hitCamera = camera;
                            rayOut = r;
                            return true;
                        }
                    }
                    else {
                        RaycastHit[] hits = Physics.RaycastAll(r, maxRayCastDistance, layerMask);
                        List<RaycastHit> sortedHits = new List<RaycastHit>(hits);
                        sortedHits.Sort(SortHits);
                        foreach (RaycastHit hit in sortedHits)
                        {
                            if (hit.collider.GetComponent<IAPUnityInputDetectorBehaviour>() != null)
                            {
                                info = hit;
                                hitCamera = camera;
                                rayOut = r;
                                return true;
                            }
                        }
                    }
                }
            }
            info = new RaycastHit();
            rayOut = r;
            hitCamera = null;
            return false;
        }

        private void processTouchAt(Vector2 position, TouchPhase phase, int fingerId)
        {
            // A canceled touch leaves its finger's press entry in place until that finger's next
            // press or release.
            if (phase == TouchPhase.Stationary) return;
            if (phase == TouchPhase.Canceled) return;
            bool isTouchRelease = phase == TouchPhase.Ended;
            bool isTouchStart = phase == TouchPhase.Began;
            bool isMovement = false;
            // Moves matter if any detector wants them; otherwise only presses and releases are ray
            // cast.
            for (int i = 0; i < instances.Count; i++)
            {
                if (instances[i].detectMove)
                {
                    isMovement = true;
                }
            }
            if (!isTouchRelease && !isTouchStart && !isMovement) return;
            RaycastHit hit;
            Camera cameraHit;
            Ray ray;
            bool checkHit = RayCastCameras(position, out hit, out cameraHit, out ray);

            IAPUnityInputDetectorBehaviour source = null;
            if (checkHit)
            {
                // Engage input on object
                source = hit.collider.gameObject.GetComponent<IAPUnityInputDetectorBehaviour>();
            }

            // Each finger remembers the detector its press hit; any press or release of that finger
            // ends its last gesture, on a detector or not.
            IAPUnityInputDetectorBehaviour pressedDetector;
            lastTouchedDetectors.TryGetValue(fingerId, out pressedDetector);
            if (isTouchStart || isTouchRelease) lastTouchedDetectors.Remove(fingerId);

            IAPUnityInputDetectorTouch touch = new IAPUnityInputDetectorTouch();
            if (source != null)
            {
                // Presses and releases go to any hit detector, moves only to one with detectMove
                // set.
                bool handleSource = source.detectMove || isTouchRelease || isTouchStart;
                // The implicit bool check also rejects a detector whose object has been destroyed.
                if (handleSource && source && source.enabled)
                {
                    touch.fingerId = fingerId;
                    touch.position = position;
                    touch.source = source;
                    touch.worldPosition = hit.point;
                    touch.camera = cameraHit;
                    touch.ray = ray;
                    bool releasedOnPressedDetector = false;

                    if (isTouchStart)
                    {
                        // Records the press so the matching release can be recognised as a tap.
                        lastTouchedDetectors[fingerId] = source;
                        if (source.OnTouch != null) source.OnTouch.Invoke(touch);
                    }
                    else if (isTouchRelease)
                    {
                        if (pressedDetector == source) releasedOnPressedDetector = true;
                        if (source.OnTouchRelease != null) source.OnTouchRelease.Invoke(touch);
                    }
                    else
                    {
                        if (source.OnTouchMove != null) source.OnTouchMove.Invoke(touch);
                    }
                    // Fires only when the release lands on the detector that took the same finger's
                    // press, e.g. a press on A and a release on B gives no tap.
                    if (releasedOnPressedDetector && source.OnTouchAndRelease != null) source.OnTouchAndRelease.Invoke(touch);
                }
            }

            // These fire after any per-object events, for hits and misses alike.
            if (isTouchStart || isTouchRelease)
            {
                touch.fingerId = fingerId;
                touch.position = position;
                if (isTouchStart)
                {
                    if (OnTouchAnywhere != null) OnTouchAnywhere.Invoke(touch);
                }
                else {
                    if (OnTouchReleaseAnywhere != null) OnTouchReleaseAnywhere.Invoke(touch);
                }
            }
            else
            {
                touch.fingerId = fingerId;
                touch.position = position;
                if (OnTouchMoveAnywhere != null) OnTouchMoveAnywhere.Invoke(touch);
            }
        }

        void LateUpdate()
        {
            processed = false;
        }

        void OnDestroy()
        {
            instances.Remove(this);
        }
    }
}
