/*
 * Sets up the sample intro scene: it creates the connector once, hands it to CsMainScreenOverlay,
 * and wires Escape and two touch buttons to quitting, showing and hiding the overlay. The overlay
 * animates in on the first Awake of the process and appears at once on later loads, because
 * firstTime and connector are static.
 */
using UnityEngine;

using LorleMex;

public class CsSampleIntro : MonoBehaviour
{
    static bool firstTime = true;
    static bool testMode = false;
    
    static CsSampleConnector connector;
    
    [SerializeField]
    private CsUnityInputDetectorBehaviour showButton;
    [SerializeField]
    private CsUnityInputDetectorBehaviour hideButton;

    void Awake()
    {
        // Created only once, so OnEnableTestMode is subscribed a single time across scene reloads,
        // while Initialize still runs on every Awake.
        if (connector == null) {
            connector = new CsSampleConnector();
            connector.OnEnableTestMode += OnEnableTestMode;
        }
        
        CsMainScreenOverlay.Initialize(connector);
    
        if (firstTime) {
            firstTime = false;

            CsMainScreenOverlay.AnimateInOverlay();
        }
        else {
            CsMainScreenOverlay.ImmediatelyShowOverlay();    
        }
    }

    // Use this for initialization
    void Start()
    {
        GetComponent<CsSampleBackButton>().OnSampleBackButtonTouched += OnSampleBackButtonTouched;
        
        showButton.OnTouch += OnShowOverlayButtonTouched;
        hideButton.OnTouch += OnHideOverlayButtonTouched;
    }
    
    void OnShowOverlayButtonTouched(CsUnityInputDetectorTouch touch)
    {
        CsMainScreenOverlay.AnimateInOverlay();
    }
    
    void OnHideOverlayButtonTouched(CsUnityInputDetectorTouch touch)
    {
        CsMainScreenOverlay.AnimateOutOverlay();
    }

    void OnGUI()
    {
        if (testMode)
        {
            GUI.Button (new Rect(0, 100, 100, 100), "Test Button");
        }
    }
    
    void OnEnableTestMode()
    {
        testMode = true;
    }
    
    void OnSampleBackButtonTouched(CsSampleBackButton sampleBackButton)
    {
        // Escape quits only when the overlay is not covering the screen; otherwise the press is
        // ignored here.
        if (!CsMainScreenOverlay.IsScreenCovering()) {
            Application.Quit();
        }
    }
}
