/*
 * Shows and hides a play button by tweening its scale with LeanTween. It listens to the
 * UnityInputDetectorBehaviour on the same object only while shown, and a touch while no overlay
 * covers the screen hides the button and raises OnClick.
 */
using UnityEngine;

/// <summary>
/// Wrapper class for ready object
/// </summary>
public class PlayButton : MonoBehaviour
{    
    UnityInputDetectorBehaviour detector;
    bool present;
    public event System.Action OnClick;    

    void Start()
    {
        detector = GetComponent<UnityInputDetectorBehaviour>();        
        // Starts at scale zero unless Show or ShowImmediate already made it present; both use the
        // detector set here, so they must run after Start.
        if (!present) 
            transform.localScale = Vector3.zero;                    
        
    }

    void OnTouch(UnityInputDetectorTouch touch)
    {
        if (present && !CsMainScreenOverlay.IsScreenCovering()) {
            // Unsubscribing here and again inside Hide is harmless, since removing a handler that
            // is not attached does nothing.
            detector.OnTouch -= OnTouch;
            Hide();
            if (OnClick != null)
                OnClick();
        }
    }


    public void Show() {
        if (!present) {
            present = true;

            LeanTweenParams par = new LeanTweenParams();
            par.easeType = LeanTweenType.easeOutElastic;
            // When the elastic scale-in ends, LeanTween sends OnButtonIn to this object, which
            // plays its Animation.
            par.onComplete = "OnButtonIn";
            par.onCompleteTarget = gameObject;
            // Cancelling first keeps a running tween from fighting the new one.
            LeanTween.cancel(gameObject);
            LeanTween.scale(gameObject, Vector3.one, 0.7f, par.ToHash());
            detector.OnTouch += OnTouch;            
        }
    }
    /// <summary>
    /// Hides the button with a scale animation.
    /// </summary>
    public void Hide()
    {
        if (present == true)
        {
            present = false;
            detector.OnTouch -= OnTouch;


            LeanTweenParams par = new LeanTweenParams();
            par.easeType = LeanTweenType.linear;
            LeanTween.cancel(gameObject);
            LeanTween.scale(gameObject, Vector3.zero, 0.5f, par.ToHash());

        }
    }

    public void ShowImmediate() {
        if (!present) {
            present = true;
            transform.localScale = Vector3.one;
            animation.Play();
            detector.OnTouch += OnTouch;
        }
    }


    void OnButtonIn() {
        animation.Play();
    }

}
