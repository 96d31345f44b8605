using System;

/// <summary>
/// City specific functionality.
/// </summary>
public class CsCityConnector : ICsConnector
{
    private CsCityConnector()
    {
    }

    /// <summary>
    /// Gets a singleton instance.
    /// </summary>
    /// <returns>The instance.</returns>
    public static CsCityConnector GetInstance()
    {
        // Created on first use; every later call returns the same object.
        if (instance == null)
        {
            instance = new CsCityConnector();
        }

        return instance;
    }

    /// <summary>
    /// Gets a value indicating whether test mode is enabled or not.
    /// </summary>
    /// <returns><c>true</c> if test enabled; otherwise, <c>false</c>.</returns>
    public bool GetTestEnabled()
    {
        // Static, so once test mode is enabled it stays on for the rest of the session. It is not
        // written to DiskData.
        return testEnabled;
    }

    /// <summary>
    /// Gets the game identifier.
    /// </summary>
    /// <returns>The game identifier.</returns>
    public int GetGameId()
    {
        return 26;
    }

    /// <summary>
    /// Gets a value indicating whether to show the promotion or not.
    /// </summary>
    /// <returns><c>true</c> if show the promotion; otherwise, <c>false</c>.</returns>
    public bool GetShowPromotion()
    {
        // The parent settings are read from and written to DiskData, so they last between
        // sessions.
        return (DiskData.GetParentSetting(DiskData.ParentOption.ShowPromotion));
    }

    /// <summary>
    /// Sets the show the promotion on or off.
    /// </summary>
    /// <param name="on">If set to <c>true</c> on.</param>
    public void SetShowPromotion(bool on)
    {
        DiskData.SetParentSetting(DiskData.ParentOption.ShowPromotion, on);
    }

    /// <summary>
    /// Gets a value indicating whether sound is enabled or not.
    /// </summary>
    /// <returns><c>true</c> if the sound is enabled; otherwise, <c>false</c>.</returns>
    public bool GetSoundEnabled()
    {
        return (DiskData.GetParentSetting(DiskData.ParentOption.SoundEnabled));
    }

    /// <summary>
    /// Sets the sound on or off.
    /// </summary>
    /// <param name="on">If set to <c>true</c> on.</param>
    public void SetSoundEnabled(bool on)
    {
        DiskData.SetParentSetting(DiskData.ParentOption.SoundEnabled, on);

        // The volume is applied straight after saving, so the change is heard at once.
        CitySoundSettings.ApplyVolumeSettings();
    }

    /// <summary>
    /// Gets a value indicating whether music is enabled or not.
    /// </summary>
    /// <returns><c>true</c> if music enabled; otherwise, <c>false</c>.</returns>
    public bool GetMusicEnabled()
    {
        return (DiskData.GetParentSetting(DiskData.ParentOption.MusicEnabled));
    }

    /// <summary>
    /// Sets the music on or off.
    /// </summary>
    /// <param name="on">If set to <c>true</c> on.</param>
    public void SetMusicEnabled(bool on)
    {
        DiskData.SetParentSetting(DiskData.ParentOption.MusicEnabled, on);

        CitySoundSettings.ApplyVolumeSettings();
    }

    /// <summary>
    /// Closes the parents page.
    /// </summary>
    public void CloseParentsPage()
    {
        // Closing the parents page or the promo page both return to the intro scene.
        CityBuilderLoader.LoadIntro();
    }

    /// <summary>
    /// Opens the parents page.
    /// </summary>
    public void OpenParentsPage()
    {
        CityBuilderLoader.LoadParents();
    }

    /// <summary>
    /// Closes the promo page.
    /// </summary>
    public void ClosePromoPage()
    {
        CityBuilderLoader.LoadIntro();
    }

    /// <summary>
    /// Opens the promo page.
    /// </summary>
    public void OpenPromoPage()
    {
        // This loads the scene directly instead of through Loader, so there is no background fade
        // and no load-complete check.
        UnityEngine.Application.LoadLevel("PromoPage");
    }

    public bool IsOnScreenPromoPage()
    {
        return true;
    }

    /// <summary>
    /// Gets the Google Play flurry key.
    /// </summary>
    /// <returns>The Google Play flurry key.</returns>
    public string GetGooglePlayFlurryKey()
    {
        return "GOOGLE_PLAY_FLURRY_KEY";
    }

    /// <summary>
    /// Gets the IOS flurry key.
    /// </summary>
    /// <returns>The IOS flurry key.</returns>
    public string GetIOSFlurryKey()
    {
        return "IOS_FLURRY_KEY";
    }

    /// <summary>
    /// Gets the samsung flurry key.
    /// </summary>
    /// <returns>The samsung flurry key.</returns>
    public string GetSamsungFlurryKey()
    {
        // No key is set for this store, so the caller gets an empty string.
        return String.Empty;
    }

    /// <summary>
    /// Gets the amazon flurry key.
    /// </summary>
    /// <returns>The amazon flurry key.</returns>
    public string GetAmazonFlurryKey()
    {
        return "AMAZON_FLURRY_KEY";
    }
    /// <summary>
    /// Gets the office flurry key.
    /// </summary>
    /// <returns>The office flurry key.</returns>
    public string GetOfficeFlurryKey()
    {
        return "OFFICE_FLURRY_KEY";
    }

    /// <summary>
    /// Gets the flurry key for toys r us
    /// </summary>
    /// <returns>The toys r us flurry key.</returns>
    public string GetToysRUsFlurryKey()
    {
        return String.Empty;
    }

    /// <summary>
    /// Enables test mode.
    /// </summary>
    public void EnableTestMode()
    {
        testEnabled = true;

        // Listeners run only when the mode is enabled, not on later reads of GetTestEnabled.
        if (OnEnableTestMode != null)
        {
            OnEnableTestMode.Invoke();
        }
    }

    public bool HasInAppPurchase()
    {
        // Always false, even though the purchase setting below is still stored and read.
        return false;
    }

    public bool GetInAppPurchaseEnabled()
    {
        return (DiskData.GetParentSetting(DiskData.ParentOption.IAPEnabled));
    }

    public void SetInAppPurchaseEnabled(bool on)
    {
        DiskData.SetParentSetting(DiskData.ParentOption.IAPEnabled, on);
    }
    public bool HasCustomToggle()
    {
        return false;
    }
    public bool GetCustomToggleEnabled()
    {
        // Held only in memory, unlike the DiskData settings, so it goes back to false on every
        // launch.
        return CsCityConnector.customToggleEnabled;
    }
    public void SetCustomToggleEnabled(bool on)
    {
        CsCityConnector.customToggleEnabled = on;
    }
    public bool HasSoundSettings()
    {
        return true;
    }

    public Action OnEnableTestMode;

    private static bool showPromotion = true;
    private static bool soundEnabled = true;
    private static bool musicEnabled = true;
    private static bool inAppPurchaseEnabled = false;
    private static bool customToggleEnabled = false;
    private static bool testEnabled = false;
    private static CsCityConnector instance;
}
