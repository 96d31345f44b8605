using UnityEngine;

/// <summary>
/// Plays the title's sounds by name on its AudioSource, whose AudioVolumeControl applies the sound
/// volume.
/// </summary>
public class splashSoundSupplier : MonoBehaviour {

	[SerializeField] private AudioClip[] sounds;

	public void PlaySound(string name) {
		foreach (AudioClip sound in sounds) {
			if (sound.name == name) {
				audio.clip = sound;
				audio.Play();
				return;
			}
		}
		Debug.LogWarning("splashSoundSupplier: no sound named " + name);
	}
}
