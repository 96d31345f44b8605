/*
 * Tests of effects in the game scene. Rain's particles, sound and dial icon follow the weather
 * changes found in the log. The new-building effect plays only for the first building of a type.
 */
using UnityEngine;
using Xunit;

public class WeatherTests : GameTest
{
    public WeatherTests()
    {
        host.Start("game");
        host.Wait(4);
    }

    /// <summary>Waits, at most two minutes of game time, for the weather to log that change.</summary>
    private void WaitForWeather(string type)
    {
        // Waits up to 120 seconds of game time, one second at a time, stopping as soon as the
        // change is logged.
        for (int i = 0; i < 120 && !log.Contains("Log: Weather: " + type); i++) host.Wait(1);
        Assert.Contains("Log: Weather: " + type, log);
    }

    [Fact]
    public void RainStartsAndStopsAndTheRainAndTheDialsIconFollow()
    {
        GameObject rain = GameObject.Find("Rain");
        Transform icon = GameObject.Find("WeatherIcon").transform;
        // In fair weather the dial's icon has scale 0.
        Assert.Equal(0f, icon.localScale.x);

        WaitForWeather("Rain");
        // Two more seconds let the rain and the icon finish starting up.
        host.Wait(2);
        Assert.True(rain.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(rain.GetComponentInChildren<AudioSource>().isPlaying);
        Assert.True(icon.localScale.x > 0.9f);

        WaitForWeather("Fair");
        host.Wait(2);
        Assert.False(rain.GetComponent<ParticleSystem>().isPlaying);
        Assert.False(rain.GetComponentInChildren<AudioSource>().isPlaying);
        Assert.True(icon.localScale.x < 0.01f);
    }

    [Fact]
    public void OnlyTheFirstBuildingOfATypeShowsTheNewBuildingEffect()
    {
        ParticleSystem effect = GameObject.Find("NewBuildingEffect").GetComponent<ParticleSystem>();
        host.Tap(236f, 707f);
        // The cell at column 0, row 2; the first building of its type there plays the effect.
        host.Tap(547f, 279f);
        host.Wait(0.5f);
        Assert.True(effect.isPlaying);
        host.Wait(2f);
        // The effect plays for less than two and a half seconds.
        Assert.False(effect.isPlaying);

        host.Tap(408f, 419f);
        host.Wait(0.5f);
        // A second house at (34, 4) is built, but the effect stays off.
        Assert.Contains("Log: House: House/0 at (34, 4)", log);
        Assert.False(effect.isPlaying);
    }
}
