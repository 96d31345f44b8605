using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map: Width columns round the cylinder and Height rows along it, row-major in data. Painting
/// runs the rules (MatchSolver, RoadSolver, WaterSolver) and reports every changed cell through
/// onBuildingSet. The map starts as grass, or as the current savegame left it.
/// </summary>
public class MapData : MonoBehaviour
{
    /// <summary>
    /// Columns round the cylinder, as MapView's comments count them.
    /// </summary>
    private const int Width = 36;
    /// <summary>
    /// Rows along the cylinder: room for a 5x5 sea with a beach row on either side.
    /// </summary>
    private const int Height = 8;

    private const string BuiltBeforeKey = "BuiltBefore";

    private static MapData instance;

    public delegate void OnColorApplyHandler(MapCell cell, bool success, BuildingType prevBuildingType);
    public delegate void OnButOneFailedToSolveHandler(MapCell cell);

    public event OnBuildingSet onBuildingSet;
    /// <summary>
    /// success is false when no rule takes the colour on that building.
    /// </summary>
    public event OnColorApplyHandler OnColorApply;
    /// <summary>
    /// The painted cell of a plus-colour rule that found no block to complete.
    /// </summary>
    public event OnButOneFailedToSolveHandler OnButOneFailedToSolve;

    public MapCell[] data;

    MatchSolver matchSolver;
    RoadSolver roadSolver;
    WaterSolver waterSolver;
    List<MapCell> blockCells = new List<MapCell>();

    public static MapData GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        CreateCells();
        SavegameManager.LoadCurrentSavegame(this);

        matchSolver = MatchSolver.GetInstance();
        roadSolver = RoadSolver.GetInstance();
        waterSolver = WaterSolver.GetInstance();
        matchSolver.Initialize(Width, Height);
        waterSolver.Initialize(Width, Height);
        BuildingRules.Register(matchSolver);
    }

    void CreateCells()
    {
        data = new MapCell[Width * Height];
        for (int i = 0; i < data.Length; i++)
        {
            MapCell cell = new MapCell();
            cell.index = i;
            cell.xIndex = i % Width;
            cell.yIndex = i / Width;
            cell.buildingSubID = GrassIdAt(cell.xIndex, cell.yIndex);
            cell.buildingMainCell = cell;
            data[i] = cell;
        }

        // e and w wrap round the cylinder; n and s stop at the top and bottom rows.
        foreach (MapCell cell in data)
        {
            int x = cell.xIndex;
            int y = cell.yIndex;
            cell.e = GetCellAt((x + 1) % Width, y);
            cell.w = GetCellAt((x + Width - 1) % Width, y);
            cell.n = y + 1 < Height ? GetCellAt(x, y + 1) : null;
            cell.s = y > 0 ? GetCellAt(x, y - 1) : null;

            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    if ((dx != 0 || dy != 0) && Mathf2.Between(y + dy, 0, Height - 1))
                    {
                        cell.allNeighbours.Add(GetCellAt((x + dx + Width) % Width, y + dy));
                    }
                }
            }
        }
    }

    public int GetWidth()
    {
        return Width;
    }

    public int GetHeight()
    {
        return Height;
    }

    public MapCell GetCellAt(int x, int y)
    {
        return data[y * Width + x];
    }

    /// <summary>
    /// The grass sub ID of a cell: the two grass kinds alternate like a chessboard.
    /// </summary>
    public int GrassIdAt(int column, int row)
    {
        return (column + row) % 2 == 0 ? (int)MapCell.EmptyType.Grass : (int)MapCell.EmptyType.GrassAlternate;
    }

    public bool WillCombine(PaintingColor color, MapCell cell)
    {
        return matchSolver.WillCombine(color, cell);
    }

    /// <summary>
    /// Runs the colour rule on the cell, shapes its traffic and the water, then solves the blocks.
    /// Returns false when no rule takes the colour.
    /// </summary>
    public bool ApplyColorAt(PaintingColor color, MapCell cell)
    {
        BuildingType prevBuildingType = cell.buildingID;

        bool success = matchSolver.ApplyColorAt(color, cell, OnSingleUpdate);
        // A plus-colour rule only flags the cell; the block solve below decides.
        bool butOne = cell.useForButOneMatch;

        if (success)
        {
            roadSolver.SolveTrafficAdd(cell, OnSingleIDUpdate);
            waterSolver.CrudeSolve(ref data, Width, Height, OnWaterUpdate);
        }

        MapCell butOneFailedToSolve;
        matchSolver.CrudeSolve(ref data, Width, Height, OnBlockUpdate, out butOneFailedToSolve);

        if (butOneFailedToSolve != null && OnButOneFailedToSolve != null)
        {
            OnButOneFailedToSolve(butOneFailedToSolve);
        }

        success = success || butOne;
        if (OnColorApply != null)
        {
            OnColorApply(cell, success, prevBuildingType);
        }
        return success;
    }

    /// <summary>
    /// Gives grass back to the whole building at the cell and re-shapes the traffic and water around it.
    /// </summary>
    public void DeleteAt(int x, int y)
    {
        MapCell mainCell = GetCellAt(x, y).buildingMainCell;
        MapCell topRightCell = mainCell.topRightCell != null ? mainCell.topRightCell : mainCell;
        int width = mainCell.buildingWidth;
        int height = topRightCell.yIndex - mainCell.yIndex + 1;

        MapCell row = mainCell;
        for (int j = 0; j < height; j++)
        {
            MapCell cell = row;
            for (int i = 0; i < width; i++)
            {
                roadSolver.SolveTrafficDelete(cell, OnSingleIDUpdate);

                cell.prevBuildingID = cell.buildingID;
                cell.buildingID = BuildingType.None;
                cell.buildingSubID = GrassIdAt(cell.xIndex, cell.yIndex);
                cell.trafficType = MapCell.TrafficType.None;
                cell.straightTrafficConnectionOnly = false;
                cell.isWater = false;
                cell.isBeach = false;
                cell.waterType = MapCell.WaterType.None;
                cell.buildingMainCell = cell;
                cell.topRightCell = null;
                cell.buildingWidth = 1;

                if (onBuildingSet != null)
                {
                    onBuildingSet(cell, cell.prevBuildingID);
                }
                cell = cell.e;
            }
            row = row.n;
        }

        waterSolver.CrudeSolve(ref data, Width, Height, OnWaterUpdate);
    }

    /// <summary>
    /// Counts the buildings of that type, one per main cell.
    /// </summary>
    public int GetAmountOfBuildingType(BuildingType type)
    {
        int amount = 0;
        foreach (MapCell cell in data)
        {
            if (cell.buildingID == type && cell.buildingMainCell == cell)
            {
                amount++;
            }
        }
        return amount;
    }

    /// <summary>
    /// True once a building of the type has been built, in any map; kept in PlayerPrefs.
    /// </summary>
    public bool CheckBuildingBuiltBefore(BuildingType type)
    {
        return PlayerPrefs.GetInt(BuiltBeforeKey + (int)type, 0) == 1;
    }

    /// <summary>
    /// The first building of its type shows the new-building effect on its house, when in view.
    /// </summary>
    void SetBuiltBefore(MapCell cell)
    {
        if (!CheckBuildingBuiltBefore(cell.buildingID))
        {
            PlayerPrefs.SetInt(BuiltBeforeKey + (int)cell.buildingID, 1);
            if (cell.building != null)
            {
                NewBuildingEffect.GetInstance().ShowAt(cell.building, delegate { });
            }
        }
    }

    #region Solver callbacks
    void OnSingleUpdate(MapCell cell, BuildingData buildingData, bool useForButOneMatch)
    {
        cell.prevBuildingID = cell.buildingID;
        cell.buildingID = buildingData.buildingID;
        cell.trafficType = buildingData.trafficType;
        cell.straightTrafficConnectionOnly = buildingData.straightTrafficOnly;
        cell.isWater = buildingData.isWater;
        cell.waterType = buildingData.isWater ? MapCell.WaterType.River : MapCell.WaterType.None;
        // Water takes its water type as sub ID, as WaterSolver writes it.
        cell.buildingSubID = buildingData.buildingID == BuildingType.Water ? (int)cell.waterType : Random.Range(0, buildingData.randomAmount);
        cell.useForButOneMatch = useForButOneMatch;

        if (onBuildingSet != null)
        {
            onBuildingSet(cell, cell.prevBuildingID);
        }
        SetBuiltBefore(cell);
    }

    /// <summary>
    /// Writes the block that starts at the south-west cell and runs east and north.
    /// </summary>
    void OnBlockUpdate(MapCell cell, BuildingData buildingData, bool markProcessed)
    {
        int subID = Random.Range(0, buildingData.randomAmount);
        blockCells.Clear();

        MapCell row = cell;
        for (int j = 0; j < buildingData.height; j++)
        {
            MapCell current = row;
            for (int i = 0; i < buildingData.width; i++)
            {
                // Traffic taken into the block lets go of its neighbours first.
                roadSolver.SolveTrafficDelete(current, OnSingleIDUpdate);

                current.prevBuildingID = current.buildingID;
                current.buildingID = buildingData.buildingID;
                current.buildingSubID = subID;
                current.trafficType = buildingData.trafficType;
                current.straightTrafficConnectionOnly = buildingData.straightTrafficOnly;
                current.isWater = buildingData.isWater;
                current.waterType = MapCell.WaterType.None;
                current.buildingMainCell = cell;
                current.topRightCell = null;
                current.buildingWidth = 1;
                current.processed = markProcessed;
                blockCells.Add(current);
                current = current.e;
            }
            row = row.n;
        }
        cell.topRightCell = blockCells[blockCells.Count - 1];
        cell.buildingWidth = buildingData.width;

        // The main cell comes first, so the other cells find its new actor.
        for (int i = 0; i < blockCells.Count; i++)
        {
            if (onBuildingSet != null)
            {
                onBuildingSet(blockCells[i], blockCells[i].prevBuildingID);
            }
        }
        SetBuiltBefore(cell);
    }

    /// <summary>
    /// Sets the type and sub ID; onBuildingSet fires only when the cell changed.
    /// </summary>
    void OnSingleIDUpdate(MapCell cell, BuildingType type, int subID)
    {
        if (cell.buildingID == type && cell.buildingSubID == subID)
        {
            return;
        }
        OnWaterUpdate(cell, type, subID);
    }

    /// <summary>
    /// WaterSolver reports only cells whose sub ID or water type changed; a water type change can
    /// come with the sub ID already written, so every report fires onBuildingSet.
    /// </summary>
    void OnWaterUpdate(MapCell cell, BuildingType type, int subID)
    {
        cell.prevBuildingID = cell.buildingID;
        cell.buildingID = type;
        cell.buildingSubID = subID;

        if (onBuildingSet != null)
        {
            onBuildingSet(cell, cell.prevBuildingID);
        }
    }
    #endregion
}
