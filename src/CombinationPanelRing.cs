/*
 * Clickable ring that raises OnClick when touched, unless IAPCityConnector reports the screen
 * covered or the panel is already open. It hangs up or releases its wind force, and a call made
 * before Start is applied there.
 */
using UnityEngine;

public class CombinationPanelRing : MonoBehaviour {

	public event System.Action<CombinationPanelRing> OnClick;

	private bool hungup;
	private bool started;

	private ButtonWindForce windForce;
	
	void Start () {
		GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouch;
		windForce = GetComponent<ButtonWindForce>();
		started = true;

		if (hungup) Hangup();
		else Release();
	}

	private void OnTouch(UnityInputDetectorTouch touch) {
		if (IAPCityConnector.GetInstance().IsScreenCovered()) {
			return;
		}
		if (CombinationPanel.GetInstance().IsOpen()) {
			return;
		}

		if (OnClick != null) OnClick(this);
	}

	public void Hangup () {
		hungup = true;
		if (!started) return;
		windForce.Hangup();
	}

	public void Release () {
		hungup = false;
		if (!started) return;
		windForce.Release();
	}
}
