/*
 * Tests of the title scene. The first play loads a new city and later launches pan to the saves.
 * The parents' sound setting mutes sounds after a restart, and Escape quits only once loading has
 * finished.
 */
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void FirstPlayLoadsANewCityAndLaterLaunchesPanToTheSaves()
    {
        host.Start("intro");
        TapPlay();
        Assert.Contains("Log: Current savegame: new city", log);
        Assert.Contains("Log: Loader: loading scene game", log);

        Relaunch();
        host.Start("intro");
        TapPlay();
        Assert.DoesNotContain("Log: Loader: loading scene game", log);
        // On a later launch, play pans the camera up to y 10 instead of loading a scene.
        Assert.Equal(10f, Camera.main.transform.position.y, 3);
    }

    [Fact]
    public void ParentsSoundSettingOffSilencesTheTitleAndTheCityAfterARestart()
    {
        DiskData.SetParentSetting(DiskData.ParentOption.SoundEnabled, false);
        Relaunch();
        host.Start("intro");
        host.Wait(1);

        Assert.Equal(0f, GameObject.Find("Sounds").GetComponent<AudioSource>().volume);
        // Only the sounds are muted; the music keeps its volume of 0.4.
        Assert.Equal(0.4f, GameObject.Find("Music").GetComponent<AudioSource>().volume, 3);

        TapPlay();
        host.Wait(1);
        Assert.Equal(0f, GameObject.Find("Source0").GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void EscapeQuitsOnlyOnceTheLoadingScreenHasUncoveredTheTitle()
    {
        host.Start("intro");
        host.Key(KeyCode.Escape);
        // While the loading screen still covers the title, Escape does not request a quit.
        Assert.False(host.QuitRequested);

        host.Wait(1);
        host.Key(KeyCode.Escape);
        Assert.True(host.QuitRequested);
    }
}
