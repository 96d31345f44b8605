using UnityEngine;

/// <summary>
/// Marker only; other scripts test for its presence on a collider.
/// </summary>
public class TargetSphere : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
  }
}
