/*
 * A page-indicator dot that shows frame 1 when selected and frame 0 otherwise. A selection set
 * before Start is stored and applied in Start.
 */
using UnityEngine;

public class SavegameDot : MonoBehaviour {

	[SerializeField] private tk2dAnimatedSprite sprite;
	private bool on;
	private bool started;

	private void Start() {
		started = true;
		ToggleSelected(on);
	}

	public void ToggleSelected(bool _on) {
		on = _on;

		if(!started) {
			return;
		}

		sprite.Play();
		sprite.SetFrame(on ? 1 : 0);
		sprite.Stop();

	}

	private void Update() {

	}
}
