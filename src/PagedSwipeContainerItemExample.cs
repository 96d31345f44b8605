/*
 * Drag behaviour for a swipe-container item. Clicking it, or dragging it over a TargetSphere,
 * detaches it and hands it to physics. Dragging it anywhere else keeps it kinematic, and ending a
 * drag away from a TargetSphere calls PutBack on the container item.
 */
using NSObbeTorIAP;
using UnityEngine;

public class PagedSwipeContainerItemExample : MonoBehaviour
{
  private Drag drag;
  private IAPPagedSwipeContainerItem item;

  // Use this for initialization
  void Start()
  {
    // This is a static setting, so it changes input detection for every detector, not only this
    // object.
    UnityInputDetectorBehaviour.considerOnlyColliderWithScriptAttached = true;
    drag = GetComponent<Drag>();
    item = GetComponent<IAPPagedSwipeContainerItem>();
    drag.OnDragStart += OnDragStart;
    drag.OnDragEnd += OnDragEnd;
    drag.OnDrag += OnDrag;
    item.OnClick += OnClick;
  }

  void OnClick(IAPPagedSwipeContainerItem item)
  {
    // Moves the clicked item to a fixed world position and releases it to physics.
    transform.position = new Vector3(0.11f, -6.66f, 13.6f);
    transform.parent = null;
    rigidbody.isKinematic = false;
    drag.autoStartAndStop = true;
  }

  void OnDragStart(Drag drag)
  {
    drag.autoStartAndStop = true;
  }

  void OnDrag(Drag drag)
  {
    if (drag.GetCurrentCollider().GetComponent<TargetSphere>() != null)
    {
      transform.parent = null;
      rigidbody.isKinematic = false;
    }
    else
    {
      rigidbody.isKinematic = true;
    }
  }

  void OnDragEnd(Drag drag)
  {
    if (drag.GetCurrentCollider().gameObject.GetComponent<TargetSphere>() != null)
    {

    }
    else
    {
      rigidbody.isKinematic = true;
      GetComponent<IAPPagedSwipeContainerItem>().PutBack(1f);
    }
  }

  // Update is called once per frame
  void Update()
  {
  }
}
