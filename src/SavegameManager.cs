using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The savegames: one file each, named by its id, in the folder "savegames" under the persistent
/// data path.
/// </summary>
public static class SavegameManager
{
    private static int currentSavegame = -1;

    private static string GetFolder()
    {
        return Path.Combine(Application.persistentDataPath, "savegames");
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
}
