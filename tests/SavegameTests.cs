using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Savegames: what a save writes and a load reads back, and the list on the title.</summary>
public class SavegameTests : GameTest
{
    public SavegameTests()
    {
        ResetStatic(typeof(PlatformChecker), "platformData");
        ResetStatic(typeof(SplashScreen), "firstTime", true);
        ResetStatic(typeof(PlayerPrefs), "values");
        ResetStatic(typeof(SavegameManager), "currentSavegame", -1);
    }

    /// <summary>Saves the map as a new city, screenshot included (taken once the camera has drawn).</summary>
    private void SaveNewCity(MapData map)
    {
        GameObject camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        bool saved = false;
        SavegameManager.SetCurrentSavegame(-1);
        SavegameManager.SaveCurrentSavegame(map, camera.AddComponent<CameraEventDispatcher>(), () => saved = true);
        host.Frames(1);
        Assert.True(saved);
    }

    [Fact]
    public void ASavedMapLoadsBackEqualWithAScreenshotOfTheScreensSize()
    {
        MapData map = new GameObject("map").AddComponent<MapData>();
        map.ApplyColorAt(PaintingColor.Red, map.GetCellAt(3, 3));
        for (int x = 4; x <= 6; x++) map.ApplyColorAt(PaintingColor.Grey, map.GetCellAt(x, 2));
        map.ApplyColorAt(PaintingColor.Blue, map.GetCellAt(10, 4));
        SaveNewCity(map);
        Assert.Equal(new[] { 0 }, SavegameManager.GetAllSavegames());

        MapData loaded = new GameObject("map").AddComponent<MapData>();
        Assert.NotSame(map.GetCellAt(3, 3), loaded.GetCellAt(3, 3));
        for (int i = 0; i < map.data.Length; i++)
        {
            MapCell a = map.data[i], b = loaded.data[i];
            Assert.Equal((a.buildingID, a.buildingSubID, a.buildingMainCell.index, a.topRightCell?.index, a.buildingWidth, a.trafficType, a.isWater, a.isBeach, a.waterType),
                (b.buildingID, b.buildingSubID, b.buildingMainCell.index, b.topRightCell?.index, b.buildingWidth, b.trafficType, b.isWater, b.isBeach, b.waterType));
        }

        Texture2D screenshot = null;
        loaded.StartCoroutine(SavegameManager.LoadScreenshot(0, shot => screenshot = shot));
        // The file is read in the background, as WWW does.
        for (int i = 0; i < 100 && screenshot == null; i++) { host.Frames(1); System.Threading.Thread.Sleep(10); }
        Assert.Equal((Screen.width, Screen.height), (screenshot.width, screenshot.height));
    }

    [Fact]
    public void TwoTapsOnACardsCrossInDeleteModeRemoveTheSaveAndTheNextCardMovesUp()
    {
        MapData map = new GameObject("map").AddComponent<MapData>();
        SaveNewCity(map);
        SaveNewCity(map);
        DiskData.SetGameEnteredBefore(true);
        string folder = Path.Combine(dataPath, "savegames");
        Assert.Equal(4, Directory.GetFiles(folder).Length);

        host.Start("intro");
        host.Wait(7);
        host.Tap(781, 192); // play: the camera pans up to the list
        host.Wait(2);
        host.Tap(942, 84); // delete mode
        host.Tap(635, 522); // the cross of the first save's card arms...
        host.Tap(635, 522); // ...and deletes it
        host.Wait(2);

        Assert.Equal(new[] { "1.png", "1.sav" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
        SavegameCard moved = System.Array.Find(Object.FindObjectsOfType<SavegameCard>(), c => c.GetSavegameID() == 1);
        Assert.Equal(0f, moved.transform.localPosition.x, 3);
    }
}
