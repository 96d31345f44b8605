/*
 * Implements ICsConnector with fixed sample answers: scene loads for opening and closing the
 * parents and promo pages, fixed analytics key strings, and settings flags kept in static fields.
 * Because the flags are static, every instance shares them, they start true each run, and they
 * keep their values across scene loads. EnableTestMode only forwards to whatever delegate is
 * assigned to OnEnableTestMode.
 */
using System;

using UnityEngine;

public class CsSampleConnector : ICsConnector
{
    /// <summary>
    /// A public delegate field rather than an event, so any holder can assign or clear it;
    /// CsSampleIntro adds its handler here once.
    /// </summary>
    public Action OnEnableTestMode;

    public int GetGameId()
    {
        return 0;
    }

    static bool showPromotion = true;
    public bool GetShowPromotion()
    {
        return showPromotion;
    }
    public void SetShowPromotion(bool on)
    {
        showPromotion = on;
    }
    
    
    static bool soundEnabled = true;
    public bool HasSoundSettings()
    {
        return true;
    }
    public bool GetSoundEnabled()
    {
        return soundEnabled;
    }
    public void SetSoundEnabled(bool on)
    {
        soundEnabled = on;
    }
    

    static bool musicEnabled = true;
    public bool GetMusicEnabled()
    {
        return musicEnabled;
    }
    public void SetMusicEnabled(bool on)
    {
        musicEnabled = on;
    }


    public void CloseParentsPage()
    {
        // Both close methods return to SampleIntro, whose Awake shows the overlay without
        // animation on every visit after the first.
        Application.LoadLevel("SampleIntro");
    }
    
    public void OpenParentsPage()
    {
        Application.LoadLevel("ParentsPage");
    }


    public void ClosePromoPage()
    {
        Application.LoadLevel("SampleIntro");
    }
    
    public void OpenPromoPage()
    {
        Application.LoadLevel("PromoPage");
    }

    public bool IsOnScreenPromoPage()
    {
        // Always true, so CsPromoPageCamera places its camera at pointCameraOut on Awake when this
        // connector is in use.
        return true;
    }


    public string GetGooglePlayFlurryKey()
    {
        return "YOUR_GOOGLE_PLAY_FLURRY_KEY";
    }

    public string GetIOSFlurryKey()
    {
        return "YOUR_IOS_FLURRY_KEY";
    }

    public string GetSamsungFlurryKey()
    {
        return string.Empty;
    }

    public string GetAmazonFlurryKey() 
    {
        return string.Empty;
    }

    public string GetOfficeFlurryKey()
    {
        // Returns the same string as GetGooglePlayFlurryKey.
        return "YOUR_GOOGLE_PLAY_FLURRY_KEY";
    }
    
    public string GetToysRUsFlurryKey()
    {
        return string.Empty;
    }


    public void EnableTestMode()
    {
        if (OnEnableTestMode != null) {
            OnEnableTestMode();
        }
    }


    public bool HasInAppPurchase()
    {
        return true;
    }

    static bool inAppPurchaseEnabled = true;
    public bool GetInAppPurchaseEnabled()
    {
        return inAppPurchaseEnabled;
    }
    public void SetInAppPurchaseEnabled(bool on)
    {
        inAppPurchaseEnabled = on;
    }


    public bool HasCustomToggle()
    {
        return true;
    }

    static bool customToggleEnabled = true;
    public bool GetCustomToggleEnabled()
    {
        return customToggleEnabled;
    }
    public void SetCustomToggleEnabled(bool on)
    {
        customToggleEnabled = on;
    }
}
