/*
 * Holds one touch's finger id, screen position, source, camera, ray and world point.
 */
using UnityEngine;

public class UnityInputDetectorTouch {
	public int fingerId;
	public Vector2 position;
	public UnityInputDetectorBehaviour source;
	public Vector3 worldPosition; // nearPlane position
	public Camera camera;
	public Ray ray;
}
