/*
 * Shows or hides a plus sign. While hidden it gives its AlignToNeighbour empty bounds so
 * neighbours close up. Requests made before Start are replayed there.
 */
using UnityEngine;

public class CombinationPlusSign : MonoBehaviour {

	private bool on = true;

	private bool started;
	private AlignToNeighbour aligning;
	private Bounds origBounds;

	void Start () {
		aligning = GetComponent<AlignToNeighbour>();
		origBounds = aligning.GetBounds();

		started = true;

		ToggleVisible(on);
	}

	public void ToggleVisible (bool _on) {
		on = _on;

		if (!started) return;

		renderer.enabled = on;
		aligning.SetBounds (on ? origBounds : new Bounds());
	}

}
