/*
 * Plays an icon in when rain starts, freezes it once OnAnimatedIn runs, and resumes playback on
 * the next weather change.
 */
using UnityEngine;

public class ScrollButtonWeatherIcon : MonoBehaviour
{	
	bool visible = false;
	
	void Start()
	{
		Weather.GetInstance().OnWeatherChange += OnWeatherChange;

		AnimationHelper.SetToPercentage( animation, 0 );
	}
	
	void OnWeatherChange( Weather.WeatherType weatherType ) 
	{	
		if ( weatherType == Weather.WeatherType.Rain && !visible ) {
			visible = true;
			animation.Rewind();
			animation.Play();
		}
		else if ( visible ) {
			visible = false;
			AnimationHelper.SetPlaySpeed( animation, 1 );
		}
	}
	
	void OnAnimatedIn()
	{	
		AnimationHelper.SetPlaySpeed( animation, 0 );
	}
}
