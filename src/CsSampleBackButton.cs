/*
 * Turns an Escape key press, which Unity also reports for the Android back key, into the
 * OnSampleBackButtonTouched event, checked once per frame in LateUpdate.
 */
using UnityEngine;

public class CsSampleBackButton : MonoBehaviour
{
    public delegate void CsSampleBackButtonListenerHandler(CsSampleBackButton backButtonListener);
    public event CsSampleBackButtonListenerHandler OnSampleBackButtonTouched;

    // Use this for initialization
    void Start()
    {
    }

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (OnSampleBackButtonTouched != null) {
                OnSampleBackButtonTouched(this);
            }
        }
    }
}
