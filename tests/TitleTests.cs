using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    // The intro scene's play button, world (3.5, -2.5) under the orthographic camera, on screen.
    private const float PlayX = 781f, PlayY = 192f;

    private void StartAndTapPlay()
    {
        host.Start("intro");
        host.Wait(7);
        host.Tap(PlayX, PlayY);
        host.Wait(2);
    }

    [Fact]
    public void FirstPlayLoadsANewCityAndLaterLaunchesPanToTheSaves()
    {
        StartAndTapPlay();
        Assert.Contains("Log: Current savegame: new city", log);
        Assert.Contains("Log: Loader: loading scene game", log);

        Relaunch();
        StartAndTapPlay();
        Assert.DoesNotContain("Log: Loader: loading scene game", log);
        Assert.Equal(10f, Camera.main.transform.position.y, 3);
    }

    [Fact]
    public void ParentsSoundSettingOffSilencesTheTitleAfterARestart()
    {
        DiskData.SetParentSetting(DiskData.ParentOption.SoundEnabled, false);
        Relaunch();
        host.Start("intro");
        host.Wait(1);

        Assert.Equal(0f, GameObject.Find("Sounds").GetComponent<AudioSource>().volume);
        Assert.Equal(0.4f, GameObject.Find("Music").GetComponent<AudioSource>().volume, 3);
    }

    [Fact]
    public void EscapeQuitsOnlyOnceTheLoadingScreenHasUncoveredTheTitle()
    {
        host.Start("intro");
        host.Key(KeyCode.Escape);
        Assert.False(host.QuitRequested);

        host.Wait(1);
        host.Key(KeyCode.Escape);
        Assert.True(host.QuitRequested);
    }
}
