/*
 * Checks debugging aids of the game scene by tap: a soak test switch, a drag camera that pans only
 * for its own finger, and trailer buttons that zoom the cameras. The soak test is measured by
 * counting House log lines.
 */
using UnityEngine;
using Xunit;

public class DevToolsTests : GameTest
{
    public DevToolsTests()
    {
        // What the title does before the city opens: the purchase module starts (SplashScreen.Awake).
        ObbeTorIAP.Initialize(IAPCityConnector.GetInstance());
        host.Start("game");
        host.Wait(4);
    }

    private int Houses() { return log.FindAll(l => l.StartsWith("Log: House: ")).Count; }

    [Fact]
    public void TheSoakTestPaintsAndDeletesUntilItsSwitchIsTouchedAgain()
    {
        // A fixed seed makes the soak test's random paints the same on every run.
        Random.seed = 1;
        host.Tap(36f, 384f);
        host.Wait(20);
        host.Tap(36f, 384f);
        // The count is taken as the switch is touched again; two more seconds with no new House
        // line show it stopped.
        int houses = Houses();
        host.Wait(2);

        Assert.True(houses > 20);
        Assert.Contains(log, l => l.StartsWith("Log: House: None/"));
        Assert.DoesNotContain(log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
        Assert.Equal(houses, Houses());
        Assert.Contains("Log: Frame rate: 60.0 fps", log);
    }

    [Fact]
    public void TheDragCameraPansOnlyForTheFingerItTook()
    {
        Transform camera = GameCameraRig.GetInstance().GetCamera().transform;
        Vector3 start = camera.localPosition;
        host.Drag(990f, 400f, 1010f, 400f, 0.5f);
        // A 20 pixel drag to the right moves the camera 0.6 units left, compared to three
        // decimals.
        Assert.Equal(start.x - 0.6f, camera.localPosition.x, 3);

        // A dial drag that ends over the drag camera's box.
        start = camera.localPosition;
        host.Drag(820f, 130f, 940f, 130f, 0.5f);
        host.Drag(940f, 130f, 990f, 400f, 0.5f);
        // The dial took this finger, so the drag camera must not pan when it reaches its box.
        Assert.Equal(start, camera.localPosition);
    }

    [Fact]
    public void TheTrailerButtonsZoomEveryCameraAndThreeTimesOnlyFromUnzoomed()
    {
        Camera game = GameCameraRig.GetInstance().GetCamera();
        Camera hud = GameObject.Find("HudCamera").GetComponent<Camera>();
        host.Tap(100f, 12f);
        // The tap at x 100 takes both cameras from 5.5 to 2.75, and x 300 then changes nothing
        // while zoomed.
        Assert.Equal(2.75f, game.orthographicSize);
        Assert.Equal(2.75f, hud.orthographicSize);
        host.Tap(300f, 12f);
        Assert.Equal(2.75f, game.orthographicSize);

        host.Tap(100f, 12f);
        // A second tap at x 100 unzooms, and only then does x 300 zoom by three, to 5.5 / 3.
        Assert.Equal(5.5f, hud.orthographicSize);
        host.Tap(300f, 12f);
        Assert.Equal(5.5f / 3f, game.orthographicSize);

        host.Tap(500f, 12f);
        // The tap at x 500 switches the HUD camera off.
        Assert.False(hud.enabled);
    }
}
