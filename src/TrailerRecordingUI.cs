/*
 * Draws bottom-screen IMGUI buttons for recording footage: a 2x or 3x zoom applied to every
 * camera's orthographic size, and a toggle for the overlay camera.
 */
using UnityEngine;

public class TrailerRecordingUI : MonoBehaviour {
	float origCamSize;
	bool zoom = false;
	bool showUI = true;

	[SerializeField] Camera overlayCamera;

	// Use this for initialization
	void Start () {
		// The game camera's starting size becomes the size every camera gets on unzoom, even
		// cameras that began at a different size.
		origCamSize = GameCameraRig.GetInstance().GetCamera().orthographicSize;
	}

	void OnGUI() {
		if ( GUI.Button(new Rect(0, Screen.height - 25, 200, 25), zoom ? "Unzoom" : "Zoom 2x") ) {
			zoom = !zoom;
			Camera[] cameras = UnityObjectHelper.FindObjectsByType<Camera>();
			foreach ( Camera camera in cameras ) {
				camera.orthographicSize = zoom ? origCamSize / 2 : origCamSize;
			}
		}

		// The 3x button is drawn only while unzoomed; after it is used, the first button shows
		// Unzoom and restores all cameras.
		if ( !zoom )
		if ( GUI.Button(new Rect(200, Screen.height - 25, 200, 25), "Zoom 3x") ) {
			zoom = !zoom;
			Camera[] cameras = UnityObjectHelper.FindObjectsByType<Camera>();
			foreach ( Camera camera in cameras ) {
				camera.orthographicSize = zoom ? origCamSize / 3 : origCamSize;
			}
		}

		// Disabling the overlay camera hides whatever it renders without touching the game
		// cameras.
		if ( GUI.Button(new Rect(400, Screen.height - 25, 200, 25), "Toggle UI") ) {
			showUI = !showUI;
			overlayCamera.enabled = showUI;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
