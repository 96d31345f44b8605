using UnityEngine;

/// <summary>
/// Moves the object with a finger across the drag area: the plane through dragArea that faces its
/// up. With autoStartAndStop, a touch on the object starts the drag; the release of that finger
/// ends it.
/// </summary>
[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class Drag : MonoBehaviour
{
	public bool autoStartAndStop = true;
	[SerializeField]
	private Transform dragArea;

	public delegate void DragHandler(Drag drag);
	public event DragHandler OnDragStart;
	public event DragHandler OnDrag;
	public event DragHandler OnDragEnd;

	private bool dragging = false;
	private int fingerId = -1;
	private Camera cameraToUse;

	void Start()
	{
		GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouch;
		UnityInputDetectorBehaviour.OnTouchReleaseAnywhere += OnTouchReleaseAnywhere;
	}

	void OnTouch(UnityInputDetectorTouch touch)
	{
		if (!autoStartAndStop || dragging)
		{
			return;
		}

		dragging = true;
		fingerId = touch.fingerId;
		cameraToUse = touch.camera;
		if (OnDragStart != null) OnDragStart(this);
	}

	void Update()
	{
		if (!dragging)
		{
			return;
		}

		// Read after OnDragStart, so a handler may move the drag area first.
		Ray ray = GetRay();
		float enter;
		if (new Plane(dragArea.up, dragArea.position).Raycast(ray, out enter))
		{
			transform.position = ray.GetPoint(enter);
		}
		if (OnDrag != null) OnDrag(this);
	}

	void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
	{
		if (!dragging || touch.fingerId != fingerId)
		{
			return;
		}

		dragging = false;
		fingerId = -1;
		if (OnDragEnd != null) OnDragEnd(this);
	}

	/// <summary>
	/// The nearest collider under the finger other than the dragged object's own, or null.
	/// </summary>
	public Collider GetCurrentCollider()
	{
		RaycastHit[] hits = Physics.RaycastAll(GetRay());
		System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.gameObject != gameObject)
			{
				return hit.collider;
			}
		}
		return null;
	}

	private Ray GetRay()
	{
		return cameraToUse.ScreenPointToRay(Input.mousePosition);
	}

	void OnDestroy()
	{
		UnityInputDetectorBehaviour.OnTouchReleaseAnywhere -= OnTouchReleaseAnywhere;
	}
}
