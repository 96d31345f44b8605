/*
 * Second sample scene. It initializes the purchase system again with the shared connector, then
 * wires a hat2 dialog button and a back button that loads iaptest. Both act only while the screen
 * is not covered.
 */
using UnityEngine;
using NSObbeTorIAP;

public class IAPTest2 : MonoBehaviour
{
	public UnityInputDetectorBehaviour testButton;
	public UnityInputDetectorBehaviour backButton;

	private void Start()
	{
		ITPIAPConnector iapConnector = IAPTestConnector.GetInstance();
		ObbeTorIAP.Initialize (iapConnector);
		
		testButton.OnTouch += OnTouch;
		backButton.OnTouch += OnTouchBack;
		
		// This setting is static, so it stays on after returning to iaptest, and from then on rays
		// skip colliders that have no detector.
		UnityInputDetectorBehaviour.considerOnlyColliderWithScriptAttached = true;
	}

	private void OnTouch(UnityInputDetectorTouch touch)
	{
		if(!ObbeTorIAP.IsScreenCovered())
		{
			ObbeTorIAP.OpenDialog("hat2", true, IAPTestTrackingSources.InGame.ToString());
		}
	}

	private void OnTouchBack(UnityInputDetectorTouch touch)
	{
		if(!ObbeTorIAP.IsScreenCovered())
		{
			Application.LoadLevelAsync("iaptest");
		}
	}
}
