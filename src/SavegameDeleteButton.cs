/*
 * A touch button that flips a delete-mode flag on each release and then raises OnClick. Show and
 * Hide switch the renderer and the touch subscription together, and a state set before Start is
 * applied there.
 */
using UnityEngine;
using System;

public class SavegameDeleteButton: MonoBehaviour {

	public event Action<SavegameDeleteButton> OnClick;

	private UnityInputDetectorBehaviour detector;
	private bool inDeleteMode;
	[SerializeField] private Renderer renderer;
	private bool on = true;

	private void Start() {
		detector = GetComponent<UnityInputDetectorBehaviour>();
		Toggle(on);
	}
	
	private void OnTouchRelease(UnityInputDetectorTouch touch) {
		// The flag flips before OnClick, so handlers read the new mode through InDeleteMode.
		ToggleDeleteMode(!inDeleteMode);
		if(OnClick != null) {
			OnClick(this);
		}
	}
	
	public void Show() {
		Toggle(true);
	}
	
	private void Toggle(bool _on) {
		on = _on;
		if(detector == null) {
			return;
		}
		if(on) {
			// Removing the handler before adding it leaves at most one subscription.
			detector.OnTouchRelease -= OnTouchRelease;
			detector.OnTouchRelease += OnTouchRelease;
		} else {
			detector.OnTouchRelease -= OnTouchRelease;
		}
		renderer.enabled = on;
	}

	public void ToggleDeleteMode(bool on) {
		inDeleteMode = on;
	}
	
	public void Hide() {
		Toggle(false);
	}

	public bool InDeleteMode() {
		return inDeleteMode;
	}
}
