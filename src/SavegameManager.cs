using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The savegames: per id a map file ("id.sav") and its screenshot ("id.png"), in the folder
/// "savegames" under the persistent data path.
/// </summary>
public static class SavegameManager
{
    private static int currentSavegame = -1;

    private static string GetFolder()
    {
        return Path.Combine(Application.persistentDataPath, "savegames");
    }

    private static string GetMapPath(int id)
    {
        return Path.Combine(GetFolder(), id + ".sav");
    }

    private static string GetScreenshotPath(int id)
    {
        return Path.Combine(GetFolder(), id + ".png");
    }

    /// <summary>
    /// The ids of all savegames, lowest first.
    /// </summary>
    public static List<int> GetAllSavegames()
    {
        List<int> ids = new List<int>();
        if (Directory.Exists(GetFolder()))
        {
            foreach (string file in Directory.GetFiles(GetFolder(), "*.sav"))
            {
                int id;
                if (int.TryParse(Path.GetFileNameWithoutExtension(file), out id))
                {
                    ids.Add(id);
                }
            }
        }
        ids.Sort();
        return ids;
    }

    /// <summary>
    /// The savegame the game scene loads; -1 starts a new city.
    /// </summary>
    public static void SetCurrentSavegame(int id)
    {
        currentSavegame = id;
        Debug.Log("Current savegame: " + (id == -1 ? "new city" : id.ToString()));
    }

    /// <summary>
    /// Reads the screenshot of a savegame; the callback gets null when there is none.
    /// </summary>
    public static IEnumerator LoadScreenshot(int savegameID, Action<Texture2D> onLoaded)
    {
        WWW www = new WWW("file://" + GetScreenshotPath(savegameID));
        yield return www;

        Texture2D screenshot = null;
        if (www.error == null)
        {
            screenshot = www.texture;
            screenshot.name = "savegame" + savegameID;
        }
        onLoaded(screenshot);
    }

    /// <summary>
    /// Writes the map into the current savegame's cells; a new city or a save without its file
    /// keeps the map as it is.
    /// </summary>
    public static void LoadCurrentSavegame(MapData map)
    {
        if (currentSavegame == -1 || !File.Exists(GetMapPath(currentSavegame)))
        {
            return;
        }

        using (BinaryReader reader = new BinaryReader(File.OpenRead(GetMapPath(currentSavegame))))
        {
            foreach (MapCell cell in map.data)
            {
                cell.buildingID = (BuildingType)reader.ReadInt32();
                cell.buildingSubID = reader.ReadInt32();
                cell.buildingMainCell = map.data[reader.ReadInt32()];
                int topRight = reader.ReadInt32();
                cell.topRightCell = topRight == -1 ? null : map.data[topRight];
                cell.buildingWidth = reader.ReadInt32();
                cell.trafficType = (MapCell.TrafficType)reader.ReadInt32();
                cell.straightTrafficConnectionOnly = reader.ReadBoolean();
                cell.isWater = reader.ReadBoolean();
                cell.isBeach = reader.ReadBoolean();
                cell.waterType = (MapCell.WaterType)reader.ReadInt32();
                cell.useForButOneMatch = reader.ReadBoolean();
            }
        }
        Debug.Log("Loaded savegame " + currentSavegame);
    }

    /// <summary>
    /// Writes the map into the current savegame (a new city gets the next free id), then, once the
    /// camera has drawn, its screenshot; onSaved follows the screenshot.
    /// </summary>
    public static void SaveCurrentSavegame(MapData map, CameraEventDispatcher cameraEvents, Action onSaved)
    {
        if (currentSavegame == -1)
        {
            List<int> ids = GetAllSavegames();
            currentSavegame = ids.Count == 0 ? 0 : ids[ids.Count - 1] + 1;
        }
        int id = currentSavegame;

        Directory.CreateDirectory(GetFolder());
        using (BinaryWriter writer = new BinaryWriter(File.Create(GetMapPath(id))))
        {
            foreach (MapCell cell in map.data)
            {
                writer.Write((int)cell.buildingID);
                writer.Write(cell.buildingSubID);
                writer.Write(cell.buildingMainCell.index);
                writer.Write(cell.topRightCell == null ? -1 : cell.topRightCell.index);
                writer.Write(cell.buildingWidth);
                writer.Write((int)cell.trafficType);
                writer.Write(cell.straightTrafficConnectionOnly);
                writer.Write(cell.isWater);
                writer.Write(cell.isBeach);
                writer.Write((int)cell.waterType);
                writer.Write(cell.useForButOneMatch);
            }
        }

        Action onPostRender = null;
        onPostRender = delegate
        {
            cameraEvents.onPostRender -= onPostRender;
            Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            File.WriteAllBytes(GetScreenshotPath(id), screenshot.EncodeToPNG());
            Debug.Log("Saved savegame " + id);
            if (onSaved != null)
            {
                onSaved();
            }
        };
        cameraEvents.onPostRender += onPostRender;
    }

    /// <summary>
    /// Removes the savegame's map and screenshot.
    /// </summary>
    public static void DeleteSavegame(int id)
    {
        File.Delete(GetMapPath(id));
        File.Delete(GetScreenshotPath(id));
        Debug.Log("Deleted savegame " + id);
    }
}
