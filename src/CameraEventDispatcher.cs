/*
 * Relays the camera's post-render callback to anything subscribed to onPostRender.
 */
using UnityEngine;

public class CameraEventDispatcher : MonoBehaviour
{
	public event System.Action onPostRender;
	
	void OnPostRender()
	{
		if ( onPostRender != null ) {
			onPostRender();
		}
	}
}
