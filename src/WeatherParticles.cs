/*
 * Plays the rain particle system and its child audio when the weather changes to Rain, and stops
 * both for any other weather type, following events subscribed to in Start.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class WeatherParticles : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		Weather.GetInstance().OnWeatherChange += OnWeatherChange;
	}

	private void OnWeatherChange(Weather.WeatherType type)
	{
		if (type == Weather.WeatherType.Rain)
		{
			this.particleSystem.Play();
			GetComponentInChildren<AudioSource>().Play();
		}
		else
		{
			this.particleSystem.Stop();
			GetComponentInChildren<AudioSource>().Stop();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
