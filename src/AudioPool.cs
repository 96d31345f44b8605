using UnityEngine;

/// <summary>
/// A few audio sources shared by the effects: GetSource hands out one that is not playing, with
/// the clip set, or null when all play.
/// </summary>
public class AudioPool : MonoBehaviour
{
	[SerializeField]
	private AudioSource[] sources;

	public AudioSource GetSource(AudioClip clip)
	{
		foreach (AudioSource source in sources)
		{
			if (!source.isPlaying)
			{
				source.clip = clip;
				return source;
			}
		}
		return null;
	}
}
