/// <summary>
/// Registers a scene-to-clip lookup with MusicManager, caps music volume, and sets each channel to
/// full or silent from stored parent settings.
/// </summary>
public class CitySoundSettings
{
    public static string GetClipFor(string sceneName)
    {
        // Only the exact name "game" gets game music; any other name, null included, falls back to
        // intro music.
        if (sceneName == "game")
        {
            return "gamemusic";
        }
        return "intromusic";
    }

    public static void ApplyVolumeSettings()
    {
        MusicManager.SetClipNameSupplier(new MusicClipNameSupplier(CitySoundSettings.GetClipFor));
        MusicManager.maxVolume = 0.4f;
        AudioVolumeControl.SetSoundVolume((!DiskData.GetParentSetting(DiskData.ParentOption.SoundEnabled)) ? 0f : 1f);
        AudioVolumeControl.SetMusicVolume((!DiskData.GetParentSetting(DiskData.ParentOption.MusicEnabled)) ? 0f : 1f);
    }
}
