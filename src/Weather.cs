using UnityEngine;

/// <summary>
/// The city's weather. Nothing else changes it: showers start and stop by themselves after random
/// spells, and every change raises OnWeatherChange.
/// </summary>
public class Weather : MonoBehaviour
{
	public enum WeatherType
	{
		Fair,
		Rain
	}

	public event System.Action<WeatherType> OnWeatherChange;

	[SerializeField] private float minFairSeconds = 40, maxFairSeconds = 90;
	[SerializeField] private float minRainSeconds = 15, maxRainSeconds = 30;
	private WeatherType current = WeatherType.Fair;
	private static Weather instance;

	public static Weather GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		Invoke("Change", Random.Range(minFairSeconds, maxFairSeconds));
	}

	void Change()
	{
		current = current == WeatherType.Rain ? WeatherType.Fair : WeatherType.Rain;
		Debug.Log("Weather: " + current);

		if (OnWeatherChange != null) {
			OnWeatherChange(current);
		}

		if (current == WeatherType.Rain) {
			Invoke("Change", Random.Range(minRainSeconds, maxRainSeconds));
		}
		else {
			Invoke("Change", Random.Range(minFairSeconds, maxFairSeconds));
		}
	}

	void OnDestroy()
	{
		instance = null;
	}
}
