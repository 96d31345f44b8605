using UnityEngine;

/// <summary>
/// The delete-mode jiggle: while on, the object rocks about its z axis; off puts it back in its
/// rest pose.
/// </summary>
public class WiggleEffect : MonoBehaviour {

	public float angle = 3f;
	public float wigglesPerSecond = 3f;

	private bool on;
	private float wiggleTime;
	private Quaternion restRotation;

	public void Toggle(bool _on) {
		if(_on && !on) {
			restRotation = transform.localRotation;
			wiggleTime = 0f;
		} else if(!_on && on) {
			transform.localRotation = restRotation;
		}
		on = _on;
	}

	private void Update() {
		if(on) {
			wiggleTime += Time.deltaTime;
			transform.localRotation = restRotation * Quaternion.Euler(0f, 0f, angle * Mathf.Sin(wiggleTime * wigglesPerSecond * 2f * Mathf.PI));
		}
	}
}
