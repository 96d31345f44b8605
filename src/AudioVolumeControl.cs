using UnityEngine;
using System.Collections.Generic;

public class AudioVolumeControl : MonoBehaviour
{
	public bool isMusic;
	
	// Behind the scenes fading stuff.
	float fadeTarget = 1.0f;
	float fadeVolume = 1.0f;		// multiplier amount from 0 to 1 based on the current target and speed of fade.
	float fadeSpeed;

	public float maxVolume = 1;		// Inspector-assigned max volume for this particular sound effect
	
	bool fading			= false;
	bool destroyAfterFade = false;
	
	private AudioSource source;
	
	/// <summary>
	/// Shared by all instances so the static setters can reach every registered source.
	/// </summary>
	private static List<AudioVolumeControl> instances;
	
	private static void tryCreateInstanceList()
	{
		if(instances == null)
		{
			instances = new List<AudioVolumeControl>();
		}
	}
	
	void Awake()
	{
		tryCreateInstanceList();
	}
	
	void Start()
	{
		this.source = this.GetComponent<AudioSource>();
		// Sources register in Start, so settings made earlier are applied from the static fields
		// below.
		instances.Add(this);
		// Only one of these two calls changes anything, depending on isMusic.
		_setSoundVolume(soundVolume);
		_setMusicVolume(musicVolume);
	}

	void Update()
	{
		// Do necessary updating for fading in or out.
		if (fading)
		{
			// If we've reached our target, no more updating.
			if (Mathf.Approximately(fadeVolume, fadeTarget))
			{
				fading = false;
				// If we're fading out, this is how we destroy the sound.
				if (fadeTarget == 0 && destroyAfterFade)
				{
					// Only a finished fade-out destroys the object; a fade-in never does.
					GameObject.Destroy(gameObject);
				}
				return;
			}
			
			// otherwise, keep changing it
			fadeVolume += fadeSpeed * Time.deltaTime;
			// fading in
			if (fadeSpeed > 0)
			{
				// Clamping lands exactly on the target, so the Approximately check ends the fade
				// next frame.
				fadeVolume = Mathf.Min(fadeVolume, fadeTarget);
			}
			// fading out
			else
			{
				fadeVolume = Mathf.Max(fadeVolume, fadeTarget);
			}
			
			
			// Apply the faded volume to this source.
			_setMusicVolume(musicVolume);
			_setSoundVolume(soundVolume);
		}
	}
	
	void OnDestroy()
	{
		// Unregister so later volume changes skip destroyed sources.
		instances.Remove(this);
	}
	
	private static float soundVolume = 1;
	private static float musicVolume = 1;

	// Set the sound volume of all instances. (getter/setter)
	
	public static void SetSoundVolume(float v)
	{
		soundVolume = v;
		
		tryCreateInstanceList();
		
		instances.ForEach(vc => vc._setSoundVolume(v));
	}
	
	public static void SetMusicVolume(float v)
	{
		musicVolume = v;
		
		tryCreateInstanceList();
		
		instances.ForEach(vc => vc._setMusicVolume(v));
	}
	
	public static float getSoundVolume()
	{
		return soundVolume;
	}
	
	public static float getMusicVolume()
	{
		return musicVolume;
	}
	

	
	
	private void _setSoundVolume(float v)
	{
		// skip if this audio source is music type
		if(isMusic)
		{
			return;
		}
		
		if(this.source == null)
		{
			this.source = this.GetComponent<AudioSource>();
		}
		
		// Set the volume taking fading into account
		if(this.source != null)
		{
			// Example: sound 0.5, fade 0.5, max 0.8 gives volume 0.2.
			source.volume = v * fadeVolume * maxVolume;
		}
	}
	
	private void _setMusicVolume(float v)
	{
		// skip if this audio source is not music type
		if(!isMusic)
		{
			return;
		}
		
		if(this.source == null)
		{
			this.source = this.GetComponent<AudioSource>();
		}
		
		// set the volume taking fading into account
		if(this.source != null)
		{
			source.volume = v * fadeVolume * maxVolume;
		}
	}
	
	// Changes the current sound volume to a "faded in" state over a certain amount of time.
	public void FadeIn(float duration)
	{
		float difference = 1 - fadeVolume;

		// Speed is per second: from 0.25 over 2 seconds gives 0.375 per second.
		fadeSpeed = difference / duration;
		fadeTarget = 1;
		fading = true;
	}
	
	// Fades out the current sound over a certain duration, destroying the sound if "destroyAfter" is true.
	public void FadeOut(float duration, bool destroyAfter)
	{
		destroyAfterFade = destroyAfter;
		
		float difference = 0 - fadeVolume;
		
		fadeSpeed = difference / duration;
		fadeTarget = 0;
		fading = true;
	}
	
	// Allows the relative volume (multiplier) to be set
	public void SetRelativeVolume(float v)
	{			
		// Not clamped to 0..1; a later fade starts from this value.
		fadeVolume = v;
		
		_setMusicVolume(musicVolume);
		_setSoundVolume(soundVolume);
	}
	
	public float GetRelativeVolume()
	{
		return fadeVolume;
	}
}
