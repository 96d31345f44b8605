/*
 * A touch button that raises OnClick on each touch release while it is shown. Show and Hide switch
 * the renderer and the subscription together, and a state requested before Start is applied once
 * the input detector is found. Removing the handler before adding it keeps at most one
 * subscription.
 */
using UnityEngine;
using System;

public class SavegameNavButton: MonoBehaviour {

	public event Action<SavegameNavButton> OnClick;

	private UnityInputDetectorBehaviour detector;
	[SerializeField] private Renderer renderer;
	private bool on = true;

	private void Start() {
		detector = GetComponent<UnityInputDetectorBehaviour>();
		Toggle(on);
	}
	
	private void OnTouchRelease(UnityInputDetectorTouch touch) {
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
			detector.OnTouchRelease -= OnTouchRelease;
			detector.OnTouchRelease += OnTouchRelease;
		} else {
			detector.OnTouchRelease -= OnTouchRelease;
		}
		renderer.enabled = on;
	}
	
	public void Hide() {
		Toggle(false);
	}

}
