/*
 * Raises OnClick when the touch detector on this GameObject reports a touch, or when Escape is
 * pressed while UnityInputDetectorBehaviour.IsHandlingInput() returns true.
 */
using UnityEngine;

public class CombinationBackButton : MonoBehaviour {
    public event System.Action<CombinationBackButton> OnClick;

    void Start () {
        // Requires a UnityInputDetectorBehaviour on this same GameObject.
        GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouch;
    }

    void OnTouch( UnityInputDetectorTouch touch ) {
        if (OnClick != null) {
            OnClick(this);
        }
    }

	void Update () {
	    if (Input.GetKeyDown(KeyCode.Escape) && UnityInputDetectorBehaviour.IsHandlingInput() ) {
            if (OnClick != null) {
                OnClick(this);
            }
        }
	}
}
