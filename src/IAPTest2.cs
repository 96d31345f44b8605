using UnityEngine;
using NSObbeTorIAP;

public class IAPTest2 : MonoBehaviour
{
	public IAPTestUnityInputDetectorBehaviour testButton;
	public IAPTestUnityInputDetectorBehaviour backButton;

	private void Start()
	{
		ITPIAPConnector iapConnector = IAPTestConnector.GetInstance();
		ObbeTorIAP.Initialize (iapConnector);
		
		testButton.OnTouch += OnTouch;
		backButton.OnTouch += OnTouchBack;
		
		// Static flag: from here on, raycasts skip colliders without a detector, and it stays set
		// after returning to "iaptest".
		IAPTestUnityInputDetectorBehaviour.considerOnlyColliderWithScriptAttached = true;
	}

	private void OnTouch(IAPTestUnityInputDetectorTouch touch)
	{
		// Ignored while IsScreenCovered reports true.
		if(!ObbeTorIAP.IsScreenCovered())
		{
			ObbeTorIAP.OpenDialog("hat2", true, IAPTestTrackingSources.InGame.ToString());
		}
	}

	private void OnTouchBack(IAPTestUnityInputDetectorTouch touch)
	{
		if(!ObbeTorIAP.IsScreenCovered())
		{
			Application.LoadLevelAsync("iaptest");
		}
	}
}
