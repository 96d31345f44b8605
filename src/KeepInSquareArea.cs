/*
 * Keeps the object inside a box centred on worldCenter with extents size. On every FixedUpdate and
 * LateUpdate it clamps either the world or the local position, chosen by local, and then raises
 * OnPositionCorrect. OnDrawGizmos draws the same box in the editor.
 */
using UnityEngine;

public class KeepInSquareArea : MonoBehaviour
{
  public bool local = false;
  public Vector3 worldCenter = Vector3.zero;
  public Vector3 size;
  public delegate void EventHandler(KeepInSquareArea kisa);
  public event EventHandler OnPositionCorrect;

  private Drag drag;

  // Use this for initialization
  void Start()
  {
    drag = GetComponent<Drag>();
  }

  void FixedUpdate()
  {
    OnDrag(null);
  }

  void LateUpdate()
  {
    OnDrag(null);
  }
  
  void OnDrag(Drag drag)
  {
    Vector3 pos = local ? transform.localPosition : transform.position;
    
    // Each axis is clamped to the centre plus or minus half the size; for example, centre x 0 and
    // size x 4 limit x to -2..2.
    pos.x = Mathf.Clamp(pos.x, worldCenter.x - size.x / 2, worldCenter.x + size.x / 2);
    pos.y = Mathf.Clamp(pos.y, worldCenter.y - size.y / 2, worldCenter.y + size.y / 2);
    pos.z = Mathf.Clamp(pos.z, worldCenter.z - size.z / 2, worldCenter.z + size.z / 2);

    if (local)
    {
      transform.localPosition = pos;
    }
    else
    {
      transform.position = pos;
    }

    if (OnPositionCorrect != null) OnPositionCorrect(this);
  }

  void OnDrawGizmos()
  {
    if (!enabled) return;
    if (local)
    {
      // In local mode the box is drawn in the parent's space, so it matches the clamped
      // localPosition.
      if (transform.parent != null) Gizmos.matrix = transform.parent.localToWorldMatrix;
    }
    Gizmos.color = Color.blue;
    Gizmos.DrawWireCube(worldCenter, size);
  }
  
	// Update is called once per frame
	void Update () {
	
	}
}
