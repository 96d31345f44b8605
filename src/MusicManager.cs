using UnityEngine;

/// <summary>
/// Plays one looping music clip, named per scene by the clip name supplier and loaded from
/// Resources. Its source carries an AudioVolumeControl marked as music, so the music volume
/// setting applies on top of maxVolume. The music object is kept across scene loads.
/// </summary>
public static class MusicManager
{
    public static float maxVolume = 1f;

    private static MusicClipNameSupplier clipNameSupplier;
    private static AudioSource source;

    public static void SetClipNameSupplier(MusicClipNameSupplier supplier)
    {
        clipNameSupplier = supplier;
    }

    /// <summary>
    /// Starts the scene's clip; a clip that already plays goes on without a restart.
    /// </summary>
    public static void StartMusicFor(string sceneName)
    {
        string clipName = clipNameSupplier(sceneName);

        if (source == null)
        {
            GameObject music = new GameObject("Music");
            Object.DontDestroyOnLoad(music);
            source = music.AddComponent<AudioSource>();
            source.loop = true;
            music.AddComponent<AudioVolumeControl>().isMusic = true;
        }
        source.GetComponent<AudioVolumeControl>().maxVolume = maxVolume;

        if (source.isPlaying && source.clip.name == clipName)
        {
            return;
        }
        source.clip = Resources.Load(clipName) as AudioClip;
        source.Play();
        Debug.Log("Music: " + clipName);
    }
}
