using UnityEngine;

/// <summary>
/// Data passed with a sample touch event: finger, screen and world position, and the camera and ray
/// used for the hit.
/// </summary>
public class CsSampleUnityInputDetectorTouch
{
    public int fingerId;
    public Vector2 position;
    public CsSampleUnityInputDetectorBehaviour source;
    public Vector3 worldPosition;
    public Camera camera;
    public Ray ray;
}
