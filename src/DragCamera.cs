/*
 * Pans the camera sideways by following one finger at a time. The first touch claims the finger,
 * moves of that finger translate the camera, and a release of that finger anywhere frees it for
 * the next touch.
 */
using UnityEngine;

public class DragCamera : MonoBehaviour {
    Vector2 lastPosition;
    /// <summary>
    /// -1 means no finger is being tracked.
    /// </summary>
    int fingerId = -1;
	void Start () {
        GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouch;
        UnityInputDetectorBehaviour.OnTouchReleaseAnywhere += OnTouchReleaseAnywhere;      
        GetComponent<UnityInputDetectorBehaviour>().OnTouchMove += OnTouchMove;
	}
    void OnTouch(UnityInputDetectorTouch touch)
    {
        // Later fingers are ignored until the tracked one is released.
        if (fingerId == -1)
        {
            fingerId = touch.fingerId;  
            lastPosition = touch.position;
        }
    }

    void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
    {
        if (fingerId == touch.fingerId)
        {
            fingerId = -1;
        }
    }

    void OnTouchMove(UnityInputDetectorTouch touch)
    {
        if (touch.fingerId != fingerId)
        {
            return;
        }
        Vector2 diff = touch.position - lastPosition;
        // With y zeroed, Translate moves only along the camera's local x axis, opposite to the
        // drag, at 0.03 units per pixel.
        diff.y = 0;
        camera.transform.Translate(-diff*0.03f);
        lastPosition = touch.position;
    }

    void OnDestroy()
    {
        // The static event would keep calling this destroyed object, so it is detached here.
        UnityInputDetectorBehaviour.OnTouchReleaseAnywhere -= OnTouchReleaseAnywhere;
    }
}
