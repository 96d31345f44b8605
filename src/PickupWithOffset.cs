/*
 * When a drag starts, moves the serialized dragArea to this object's height using
 * Vector3Helper.ModifyY, then raises OnDragAreaUpdate so listeners can react to the moved area.
 */
using UnityEngine;

public class PickupWithOffset : MonoBehaviour
{
  private Drag drag;
  [SerializeField]
  private Transform dragArea;

  public delegate void EventHandler(PickupWithOffset puwo);
  public event EventHandler OnDragAreaUpdate;

  // Use this for initialization
  void Start()
  {
    UnityInputDetectorBehaviour.considerOnlyColliderWithScriptAttached = true;
    drag = GetComponent<Drag>();
    drag.OnDragStart += OnDragStart;
  }

  void OnDragStart(Drag drag)
  {
    dragArea.position = Vector3Helper.ModifyY(dragArea.position, transform.position.y);
    if (OnDragAreaUpdate != null) OnDragAreaUpdate(this);
  }

  // Update is called once per frame
  void Update()
  {
  }
}
