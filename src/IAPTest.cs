/*
 * Controller for the first sample scene. On start it hands the shared connectors to the overlay
 * and the purchase system, then shows the overlay. It wires two buttons: one opens the hat3 dialog
 * and the other loads iaptest2. Both act only while the overlay is not covering the screen.
 */
using UnityEngine;
using NSObbeTorIAP;

public class IAPTest : MonoBehaviour
{
	public UnityInputDetectorBehaviour testButton;
	public UnityInputDetectorBehaviour nextButton;

	private static IAPTestCrossPromoConnector cpConnector;
	private static ITPIAPConnector iapConnector;
	
	/// <summary>
	/// Static, so it survives scene loads. Only the first Start of the session animates the overlay
	/// in; later returns to this scene show it at once.
	/// </summary>
	private static bool firstTime = true;

	private void Start()
	{
		IAPTestCrossPromoConnector cpConnector = IAPTestCrossPromoConnector.GetInstance();
		ITPIAPConnector iapConnector = IAPTestConnector.GetInstance();
		
		CsMainScreenOverlay.Initialize(cpConnector);
		ObbeTorIAP.Initialize(iapConnector);
		
		if (firstTime)
		{
			firstTime = false;
			CsMainScreenOverlay.AnimateInOverlay();
		}
		else
		{
			CsMainScreenOverlay.ImmediatelyShowOverlay();
		}
		
		testButton.OnTouch += OnTouch;
		nextButton.OnTouch += OnTouchNext;
	}

	private void OnTouch(UnityInputDetectorTouch touch)
	{
		if(!CsMainScreenOverlay.IsScreenCovering())
		{
			// Tags the dialog with the IntroScreen tracking source.
			ObbeTorIAP.OpenDialog("hat3", true, IAPTestTrackingSources.IntroScreen.ToString());
		}
	}

	private void OnTouchNext(UnityInputDetectorTouch touch)
	{
		if(!CsMainScreenOverlay.IsScreenCovering())
		{
			Application.LoadLevelAsync("iaptest2");
		}
	}
}
