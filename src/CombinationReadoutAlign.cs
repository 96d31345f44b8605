/*
 * Keeps a vertical chain of AlignToNeighbour elements centred on this object's starting position.
 * It measures from the bottom of the last element to the top of the farthest neighbour, then moves
 * by their midpoint whenever the last element reports a change.
 */
using UnityEngine;

public class CombinationReadoutAlign : MonoBehaviour {

	[SerializeField]
	private AlignToNeighbour lastAlign;

	private Vector3 center;
	
	void Start () {
		center = transform.localPosition;
		Align ();

		lastAlign.OnChange += OnChange;
	}

	private void OnChange (Bounds bounds) {
		Align ();
	}

	private void Align () {
		float bottomY = lastAlign.GetBounds().min.y + lastAlign.transform.localPosition.y;
		AlignToNeighbour topAlign = lastAlign;
		while(topAlign.GetNeighbour() != null) {
			topAlign = topAlign.GetNeighbour();
		}
		float topY = topAlign.GetBounds().max.y + topAlign.transform.localPosition.y;

		float meanY = (bottomY + topY) / 2f;

		transform.localPosition = Vector3Helper.ModifyY(center, center.y - meanY);
	}

}
