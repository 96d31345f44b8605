/*
 * Tests of savegames. A city is saved when the player quits to the title, and its card there shows
 * a screenshot and loads the saved map again. A saved airport loads in a fresh run, and deleting a
 * save removes its files and moves the next card up. Map contents are compared as one string per
 * cell.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Savegames: the city kept as the game quits, listed on the title, resumed and deleted.</summary>
public class SavegameTests : GameTest
{
    /// <summary>
    /// Marks the game as entered before, so that play on the title is a later play and pans to the
    /// list of saves.
    /// </summary>
    public SavegameTests()
    {
        DiskData.SetGameEnteredBefore(true);
    }

    private static List<string> MapState()
    {
        // Each cell's building, terrain and traffic fields become one string, so two maps compare
        // as plain lists. The ?. turns a missing top-right cell into an empty field.
        return MapData.GetInstance().data.Select(c => string.Join(" ", c.buildingID, c.buildingSubID, c.buildingMainCell.index,
            c.topRightCell?.index, c.buildingWidth, c.trafficType, c.isWater, c.isBeach, c.waterType)).ToList();
    }

    [Fact]
    public void ACityQuitToTheTitleIsListedAndItsCardBringsItBackAsItWasLeft()
    {
        host.Start("game");
        host.Wait(4);
        host.Tap(51, 707); // grey
        host.Tap(547, 279); // a road at column 0, row 2
        host.Tap(408, 419);
        host.Wait(1);
        List<string> left = MapState();

        // Escape leaves the city for the title, and that is when the save is written.
        host.Key(KeyCode.Escape);
        host.Wait(2);
        Assert.Equal(new[] { 0 }, SavegameManager.GetAllSavegames());
        TapPlay();
        // Several cards can carry id 0; only the one at full scale is taken.
        SavegameCard card = Object.FindObjectsOfType<SavegameCard>().Single(c => c.GetSavegameID() == 0 && c.transform.localScale == Vector3.one);
        Renderer shot = card.transform.Find("Screenshot").renderer;
        // The screenshot is read in the background, as WWW does.
        WaitFor(() => shot.sharedMaterial.mainTexture.name == "savegame0");
        Texture texture = shot.sharedMaterial.mainTexture;
        // The screenshot is as large as the screen.
        Assert.Equal(("savegame0", Screen.width, Screen.height), (texture.name, texture.width, texture.height));

        host.Tap(512, 430); // the save's card, next to the new-city card
        host.Wait(3);
        Assert.Equal("game", Application.loadedLevelName);
        // The loaded map must equal the map as it was before quitting, cell by cell.
        Assert.Equal(left, MapState());
    }

    [Fact]
    public void ASavedAirportAppearsAtOnceInAFreshRunWithoutError()
    {
        host.Start("game");
        host.Wait(1);
        MapData map = MapData.GetInstance();
        // A grey block three columns wide and two rows high, in which column 0 follows column 35.
        // Blue on one of its cells then makes the airport.
        foreach (int[] c in new[] { new[] { 35, 3 }, new[] { 0, 3 }, new[] { 1, 3 }, new[] { 35, 4 }, new[] { 0, 4 }, new[] { 1, 4 } })
        {
            map.ApplyColorAt(PaintingColor.Grey, map.GetCellAt(c[0], c[1]));
        }
        map.ApplyColorAt(PaintingColor.Blue, map.GetCellAt(0, 3));
        host.Key(KeyCode.Escape);
        host.Wait(2);

        Relaunch();
        // Loads save 0 straight into the game scene, past the title.
        SavegameManager.SetCurrentSavegame(0);
        host.Execute("scene game");
        host.Wait(1);
        Assert.Equal(BuildingType.AirportHorizontal, Cell(35, 3).buildingID);
        // Only exceptions thrown from the airport logic fail this test.
        Assert.DoesNotContain(log, l => l.StartsWith("Exception") && l.Contains("at AirportLogic."));
    }

    [Fact]
    public void TwoTapsOnACardsCrossInDeleteModeRemoveTheSaveAndTheNextCardMovesUp()
    {
        // A bare map and camera, made in code, are enough to write saves without loading a scene.
        MapData map = new GameObject("map").AddComponent<MapData>();
        GameObject camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        CameraEventDispatcher cameraEvents = camera.AddComponent<CameraEventDispatcher>();
        for (int i = 0; i < 2; i++)
        {
            // Setting the current save to -1 before each save gives the two saves the ids 0 and 1.
            SavegameManager.SetCurrentSavegame(-1);
            SavegameManager.SaveCurrentSavegame(map, cameraEvents, null);
            host.Frames(1);
        }
        string folder = Path.Combine(dataPath, "savegames");
        // Two saves, each written as one .png file and one .sav file.
        Assert.Equal(4, Directory.GetFiles(folder).Length);

        host.Start("intro");
        TapPlay();
        host.Tap(942, 84); // delete mode
        // The first tap only arms the cross; the second tap deletes the save.
        host.Tap(635, 522); // the cross of the first save's card arms...
        host.Tap(635, 522); // ...and deletes it
        host.Wait(2);

        Assert.Equal(new[] { "1.png", "1.sav" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
        SavegameCard moved = Object.FindObjectsOfType<SavegameCard>().Single(c => c.GetSavegameID() == 1);
        // The remaining card has moved into the place of the deleted one, at x 0.
        Assert.Equal(0f, moved.transform.localPosition.x, 3);
    }
}
