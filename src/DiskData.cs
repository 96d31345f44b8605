using UnityEngine;

/// <summary>
/// Settings kept on the device between launches: the parents' settings and whether the game was
/// entered before.
/// </summary>
public static class DiskData
{
    public enum ParentOption
    {
        ShowPromotion,
        SoundEnabled,
        MusicEnabled,
        IAPEnabled
    }

    private const string ParentSettingPrefix = "ParentSetting";
    private const string GameEnteredBeforeKey = "GameEnteredBefore";

    /// <summary>
    /// Gets a parents' setting; unset ones read as on.
    /// </summary>
    public static bool GetParentSetting(ParentOption option)
    {
        return PlayerPrefs.GetInt(ParentSettingPrefix + option, 1) == 1;
    }

    public static void SetParentSetting(ParentOption option, bool on)
    {
        PlayerPrefs.SetInt(ParentSettingPrefix + option, on ? 1 : 0);
    }

    public static bool GetGameEnteredBefore()
    {
        return PlayerPrefs.GetInt(GameEnteredBeforeKey, 0) == 1;
    }

    public static void SetGameEnteredBefore(bool was)
    {
        PlayerPrefs.SetInt(GameEnteredBeforeKey, was ? 1 : 0);
    }
}
