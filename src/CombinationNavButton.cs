/*
 * Shows or hides a navigation sprite, keeping requests made before Start and applying them when
 * Start runs.
 */
using UnityEngine;

public class CombinationNavButton : MonoBehaviour {

	[SerializeField]
	private tk2dSprite sprite;

	private bool started;

	private bool visible = true;
	
	void Start () {
		started = true;
		ToggleVisible(visible);
	}

	public void ToggleVisible (bool on) {
		visible = on;

		if (!started) return;

		sprite.renderer.enabled = on;
	}

}
