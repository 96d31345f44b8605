/*
 * A two-tap delete control on a savegame card: the first touch release switches the sprite to its
 * armed frame, and the second raises OnClick. Toggle shows or hides the control along with its
 * collider and touch subscription. Each time it turns on, it resets to unarmed. A Toggle call made
 * before Start is replayed there.
 */
using UnityEngine;
using System;

public class SavegameCardDeleteButton: MonoBehaviour {

	public event Action<SavegameCardDeleteButton> OnClick;

	[SerializeField] private tk2dAnimatedSprite sprite;
	private UnityInputDetectorBehaviour detector;
	private bool touched;
	private bool on = true;

	private void Start() {
		detector = GetComponent<UnityInputDetectorBehaviour>();
		Toggle(on);
	}

	private void OnTouchRelease(UnityInputDetectorTouch touch) {
		if(!touched) {
			touched = true;
			UpdateFrame();
		} else {
			if(OnClick != null) {
				OnClick(this);
			}
		}

	}
	
	public void Toggle(bool _on) {
		on = _on;
		if(detector == null) {
			return;
		}
		if(on) {
			touched = false;
			// Removing the handler before adding it keeps repeated Toggle(true) calls from
			// subscribing twice.
			detector.OnTouchRelease -= OnTouchRelease;
			detector.OnTouchRelease += OnTouchRelease;
			UpdateFrame();
		} else {
			detector.OnTouchRelease -= OnTouchRelease;
		}
		collider.enabled = on;
		sprite.renderer.enabled = on;
	}

	private void UpdateFrame() {
		sprite.Play();
		sprite.SetFrame(touched ? 1 : 0);
		sprite.Stop();
	}
}
