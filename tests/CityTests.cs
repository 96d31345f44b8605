/*
 * Drives the game scene with screen taps, drags and keys, then checks map cells and log lines:
 * painting and deleting by tap, which columns the view shows as the camera turns, and whether the
 * dial's touch handler is released. Screen points map to the named cells only at camera angle 0,
 * so tests that turn the camera work from GetZAngle. Ten degrees of turn move the view one column,
 * so the centre column is minus the angle over ten.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CityTests : GameTest
{
    // Screen points of the game scene (see host/GameScene.cs): the grey and the delete button, and
    // cells at camera angle 0: column 0 right of the centre, column 34 left of it.
    private const float GreyX = 51f, DeleteX = 927f, ButtonY = 707f;

    public CityTests()
    {
        host.Start("game");
        host.Wait(4);
    }

    /// <summary>Row 0 as X (a house shown) and . (none), by column.</summary>
    private static string ShownColumns()
    {
        string shown = "";
        for (int x = 0; x < MapData.GetInstance().GetWidth(); x++) shown += Cell(x, 0).building != null ? "X" : ".";
        return shown;
    }

    [Fact]
    public void ATapPaintsTheCellUnderItAndDeleteGivesGrassBack()
    {
        // Selects grey, then taps the cells (0, 2) and (34, 4), as the asserts below show.
        host.Tap(GreyX, ButtonY);
        host.Tap(547f, 279f);
        host.Tap(408f, 419f);
        host.Wait(1);

        Assert.Equal(BuildingType.Road, Cell(0, 2).buildingID);
        Assert.Equal(BuildingType.Road, Cell(34, 4).buildingID);
        Assert.Equal(BuildingType.Road, Cell(0, 2).building.buildingType);
        Assert.Contains("Log: House: Road/0 at (34, 4)", log);

        // Delete clears (0, 2), then tries (0, 5), which holds only grass, so that cell shakes
        // instead.
        host.Tap(DeleteX, ButtonY);
        host.Tap(547f, 279f);
        host.Tap(547f, 489f);
        host.Wait(1);
        // A deleted cell keeps a building object, now of type None.
        Assert.Equal(BuildingType.None, Cell(0, 2).building.buildingType);
        Assert.Contains("Log: House: None/1 at (0, 5) shakes", log);
    }

    [Fact]
    public void TheViewShowsAndHidesHousesAsTheCameraTurns()
    {
        // At start six columns on each side of the seam between 35 and 0 are shown: 0 to 5 and 30
        // to 35.
        Assert.Equal("XXXXXX........................XXXXXX", ShownColumns());

        host.Drag(820f, 130f, 940f, 130f, 0.5f);
        host.Wait(3);
        // For example an angle of 200 degrees gives centre -20, and (centre + 36) % 36 turns that
        // into column 16.
        int centre = Mathf.RoundToInt(-GameCameraRig.GetInstance().GetZAngle() / 10f);
        Assert.InRange(centre, -30, -10);
        Assert.NotNull(Cell((centre + 36) % 36, 0).building);
        Assert.Null(Cell(0, 0).building);
        Assert.Equal(12, ShownColumns().Replace(".", "").Length);

        // A turn so fast that the old view and the new one don't overlap.
        DragRotate dial = GameObject.Find("Sun").GetComponent<DragRotate>();
        // Idle rotation for a single frame makes the jump, and resetting it to 0 stops the camera
        // so its angle can be read.
        dial.idleRotationSpeed = 20000f;
        host.Frames(1);
        dial.idleRotationSpeed = 0f;
        host.Frames(1);
        centre = Mathf.RoundToInt(-GameCameraRig.GetInstance().GetZAngle() / 10f);
        // centre % 36 comes first because this jump can pass a full turn, where adding 36 alone
        // could leave a negative column.
        Assert.NotNull(Cell((centre % 36 + 36) % 36, 0).building);
        Assert.Equal(12, ShownColumns().Replace(".", "").Length);
    }

    [Fact]
    public void ACellThatLeavesTheViewDuringThePaintEffectCanBePaintedAgain()
    {
        DragRotate dial = GameObject.Find("Sun").GetComponent<DragRotate>();
        // Picks another colour and taps (0, 2), then swings the view away in the very next frame,
        // while the paint effect still plays.
        host.Tap(143f, ButtonY);
        host.Tap(547f, 279f);
        dial.idleRotationSpeed = 20000f;
        host.Frames(1);
        dial.idleRotationSpeed = 0f;
        host.Wait(0.5f);
        // Out of view, (0, 2) has no building object.
        Assert.Null(Cell(0, 2).building);

        // An equal and opposite one-frame spin brings the angle back to exactly 0, so the same
        // screen point hits (0, 2) again.
        dial.idleRotationSpeed = -20000f;
        host.Frames(1);
        dial.idleRotationSpeed = 0f;
        host.Wait(0.5f);
        Assert.Equal(0f, GameCameraRig.GetInstance().GetZAngle());
        host.Tap(547f, 279f);
        host.Wait(1);
        // The second tap must paint, ending as Trees, so the interrupted effect left the cell
        // paintable.
        Assert.Equal(BuildingType.Trees, Cell(0, 2).buildingID);
    }

    [Fact]
    public void TheDialLetsGoOfTheScreensTouchesOnceTheCityIsLeft()
    {
        host.Key(KeyCode.Escape);
        host.Wait(2);
        // Reads the private static event by reflection; a null field means no handler at all
        // remains.
        Delegate touches = (Delegate)typeof(UnityInputDetectorBehaviour).GetField("OnTouchAnywhere", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Assert.DoesNotContain(touches == null ? new Delegate[0] : touches.GetInvocationList(), d => d.Target is ScrollButton);
    }
}
