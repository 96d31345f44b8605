/*
 * Keeps an editor-only reference camera: it is destroyed in builds, disabled in editor play mode,
 * and tilted to CameraXAngle in edit mode.
 */
using UnityEngine;

public class BuildingEditCamera : MonoBehaviour 
{
	public const float CameraXAngle = 44.18711f;
	
	// Use this for initialization
	void Awake() 
	{
		if(!Application.isEditor)
			Destroy(gameObject);
		else if(Application.isPlaying)
			camera.enabled = false;
	}
	
	void OnDrawGizmos () 
	{
		if(!Application.isPlaying)
			transform.rotation = Quaternion.Euler(CameraXAngle, 0, 0);
	}
}
