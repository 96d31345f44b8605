/*
 * Recomputes which water cells count as sea and which grass cells show beach after the map
 * changes. CrudeSolve first records each cell's subID and water type, demotes all water to river
 * and rechecks existing beaches. It then flood-fills sea from each river cell where Match finds a
 * 5 by 5 water block, and finally reports every changed cell through the callback. Initialize must
 * run before CrudeSolve, because it sizes the per-cell arrays and the fill stack by width times
 * height and builds the beach option table.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterSolver
{
    // Match size
    private const int SeaMatchWidth = 5;
    private const int SeaMatchHeight = 5;

    #region Singleton
    private static WaterSolver instance;
    #endregion


    // Tile providing dudes
    private MapData mapData;


    // Local vars
    private int[] beaches;
    /// <summary>
    /// Snapshots taken in the first pass of CrudeSolve and indexed by cell.index. The last pass
    /// compares cells against them to find what changed.
    /// </summary>
    private int[] prevSubIDs;
    private MapCell.WaterType[] prevWaterTypes;
    private List<MapCell> foundCells;
    private MapCell situationCell;

    // Fill helpers
    public MapCell[] stackArray;
    /// <summary>
    /// Explicit stack for Fill. stackArray has width * height slots, and stackCount is the number
    /// of live entries.
    /// </summary>
    public int stackCount;

    // Helpers
    public MapCell position;
    private int newBuildingID;
    private int count;
    /// <summary>
    /// Neighbour flags. ProcessNeighbours writes them on each call and reads them only within that
    /// call.
    /// </summary>
    private bool n, s, e, w, h, v, isLine;

    // Vars
    MapCell neighbour;

    // Calculated vars
    int newBuildingSubID;
    int beachIndex;


    #region Constructeur
    private WaterSolver()
    {

    }

    /// <summary>
    /// Arrays are indexed by cell.index, which must therefore stay below width * height.
    /// </summary>
    public void Initialize(int width, int height)
    {
        // Init stack
        stackArray = new MapCell[width * height];

        prevSubIDs = new int[width * height];
        prevWaterTypes = new MapCell.WaterType[width * height];

        mapData = MapData.GetInstance();
        foundCells = new List<MapCell>();

        FillBeachOptions();
    }

    private void FillBeachOptions()
    {
        // The beach sub IDs run from BeachA to the last member of EmptyType: 2, 3, 4 and 5.
        int optionCount = System.Enum.GetValues(typeof(MapCell.EmptyType)).Length;
        // Relies on EmptyType values being consecutive from zero, so the member count minus
        // BeachA's value is the number of members from BeachA onward.
        int beachOptions = optionCount - (int)MapCell.EmptyType.BeachA;

        beaches = new int[beachOptions];
        int val = (int)MapCell.EmptyType.BeachA;
        for (int i = 0; i < beachOptions; i++) {
            beaches[i] = val;
            val++;
        }
    }
    #endregion


    #region Singleton
    public static WaterSolver GetInstance()
    {
        if(instance == null)
        {
            instance = new WaterSolver();
        }

        return instance;
    }
    #endregion

    /// <summary>
    /// This and IsSea are predicates handed to the MapCellHelper searches in CrudeSolve.
    /// </summary>
    private bool IsWater(MapCell cell)
    {
        return cell.isWater;
    }

    private bool IsSea(MapCell cell)
    {
        return cell.isWater && cell.waterType == MapCell.WaterType.Sea;
    }



    /// <summary>
    /// map[0] is the origin cell: e steps along a row and n steps to the next row. Each of the
    /// three passes walks width by height cells this way.
    /// </summary>
    public void CrudeSolve(ref MapCell[] map, int width, int height, OnDetermineMapSingleIDUpdate singleCallback)
    {
        MapCell row = map[0];
        MapCell cell = row;

        // Reset everything
        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {

                prevSubIDs[cell.index] = cell.buildingSubID;
                prevWaterTypes[cell.index] = cell.waterType;

                // A grass beach is kept if any of its eight surrounding cells is sea. Failing
                // that, it is kept if FindValidCellAround finds water. Failing that, it is kept if
                // a diagonal water cell has both cells that share a side with it and the beach
                // marked as beach.
                if (cell.buildingID == BuildingType.None && cell.isBeach) {
                    MapCell seaCell = MapCellHelper.FindValidCellAround8 (cell, IsSea, false);

                    if (seaCell == null) {
                        seaCell = MapCellHelper.FindValidCellAround (cell, IsWater, false);

                        if (seaCell == null) {
                            foundCells.Clear ();
                            
                            MapCellHelper.FindValidCellsAroundDiagonallyOnly(cell, IsWater, false, ref foundCells);
                            for (int j = 0; j < foundCells.Count; j++) {
                                MapCell diagonalCell = foundCells [j];
                                if (CheckNeighbourBeaches (diagonalCell, cell)) {
                                    seaCell = diagonalCell;
                                }
                            }
                        }
                    }

                    // No water supports this beach, so it reverts to the grass subID that MapData
                    // gives for this x and y.
                    if (seaCell == null) {
                        cell.isBeach = false;
                        cell.buildingSubID = mapData.GrassIdAt(x, y);
                    }
                } else if(cell.waterType != MapCell.WaterType.None)
                {
                    // Every water cell is demoted to river, so the fill pass below rebuilds sea
                    // from scratch; a cell no fill reaches stops being sea.
                    cell.waterType = MapCell.WaterType.River;
                }

                cell.processed = false;
                cell = cell.e;
            }

            row = row.n;
            cell = row;
        }

        row = map[0];
        cell = row;


        // Process sea creation
        // Search for areas that match the search pattern for sea
        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {

                // Only river cells can start a fill, so a cell already turned to sea earlier in
                // this pass does not start another fill.
                if (cell.waterType == MapCell.WaterType.River && Match(cell))
                {
                    Fill(cell, singleCallback);
                }

                cell = cell.e;
            }

            row = row.n;
            cell = row;
        }

        row = map[0];
        cell = row;
        int prevSubID;
        for (int y = 0; y < height; y++) {
            for (int x = 0; x < width; x++) {

                // If there is a changed subID on a sea, we need to take care of it
                if(cell.buildingSubID != prevSubIDs[cell.index])
                {
                    // The cell is put back to its old subID and the new subID goes to the
                    // callback. For example, an old value of 3 and a new value of 5 restores 3 and
                    // reports 5.
                    prevSubID = cell.buildingSubID;
                    cell.buildingSubID = prevSubIDs[cell.index];

                    singleCallback(cell, cell.buildingID, prevSubID);
                }
                else if(prevWaterTypes[cell.index] != cell.waterType)
                {
                    if(cell.buildingID == BuildingType.Water) // If any other building type was on top of the highest priority type, we just don't care
                    {
                        // Water tiles use their water type as their subID, so the enum value of
                        // Sea or River is written before reporting.
                        cell.buildingSubID = (int)cell.waterType;
                    }

                    singleCallback(cell, cell.buildingID, cell.buildingSubID);
                }

                cell = cell.e;
            }

            row = row.n;
            cell = row;
        }
    }

    /// <summary>
    /// A diagonal water cell supports a beach only if both cells sharing a side with the beach and
    /// that water are beaches. For example, water to the south-west needs the west and south cells
    /// to be beach.
    /// </summary>
    private bool CheckNeighbourBeaches(MapCell waterCell, MapCell beachCell)
    {
        if (beachCell.s != null) {
            if (waterCell == beachCell.w.s) {
                return beachCell.w.isBeach && beachCell.s.isBeach;
            } else if (waterCell == beachCell.e.s) {
                return beachCell.e.isBeach && beachCell.s.isBeach;
            }
        }

        if (beachCell.n != null) {
            if (waterCell == beachCell.w.n) {
                return beachCell.w.isBeach && beachCell.n.isBeach;
            } else if (waterCell == beachCell.e.n) {
                return beachCell.e.isBeach && beachCell.n.isBeach;
            }
        }

        return false;
    }

    private bool IsBeach(MapCell cell)
    {
        return cell.isBeach;
    }

    

    /// <summary>
    /// Succeeds when the 5 by 5 block running east and north from the cell contains no cell with
    /// water type None. For cells in the first five columns, it fails if the west neighbour already
    /// matches; that check recurses westward.
    /// </summary>
    private bool Match(MapCell cell)
    {
        MapCell head = cell;
        situationCell = cell.w;

        // Are we near the left part?
        if (cell.xIndex < SeaMatchWidth && Match(cell.w))
        {
            return false;
        }

        // Match
        for (int y = 0; y < SeaMatchHeight; y++)
        {
            // Running past the top edge means no full block fits here.
            if(cell == null)
            {
                return false;
            }

            for (int x = 0; x < SeaMatchWidth; x++) {

                if (cell.waterType == MapCell.WaterType.None)
                {
                    return false;
                }
                
                cell = cell.e;
            }
            head = head.n;
            cell = head;
        }
        return true;
    }

    private void Fill(MapCell cell, OnDetermineMapSingleIDUpdate singleCallback)
    {
        MapCell currentCell = cell;
        stackArray[0] = cell;
        stackCount = 1;

        // The seed cell's surroundings are beached first. Its line test result is ignored, so the
        // seed always becomes sea.
        ProcessNeighbours(currentCell);

        while(stackCount > 0)
        {

            // Popping from the top makes the fill run depth first.
            currentCell = stackArray[stackCount-1];
            stackCount--;

            // Process me
            currentCell.waterType = MapCell.WaterType.Sea;
            if (currentCell.buildingID == BuildingType.Water) // -_- only actual water can be sea
            {
                currentCell.buildingSubID = (int)MapCell.WaterType.Sea;
            }

            // Process sides
            if(currentCell.e != null && currentCell.e.waterType == MapCell.WaterType.River)
            {
                // Process, check against false positives
                if(ProcessNeighbours(currentCell.e))
                {
                    // Neighbours stay river until they are popped. Only cells that are not a
                    // one-cell-wide channel get pushed, which keeps sea from spreading along
                    // narrow rivers.
                    stackArray[stackCount] = currentCell.e;
                    stackCount++;
                }
            }

            if(currentCell.s != null && currentCell.s.waterType == MapCell.WaterType.River)
            {
                // Process, check against false positives
                if(ProcessNeighbours(currentCell.s))
                {
                    stackArray[stackCount] = currentCell.s;
                    stackCount++;
                }
            }

            if(currentCell.w != null && currentCell.w.waterType == MapCell.WaterType.River)
            {
                // Process, check against false positives
                if(ProcessNeighbours(currentCell.w))
                {
                    stackArray[stackCount] = currentCell.w;
                    stackCount++;
                }            
            }

            if(currentCell.n != null && currentCell.n.waterType == MapCell.WaterType.River)
            {
                // Process, check against false positives
                if(ProcessNeighbours(currentCell.n))
                {
                    stackArray[stackCount] = currentCell.n;
                    stackCount++;
                }
            }
        }
    }

    /// <summary>
    /// Returns false for a straight channel, where water lies only east and west or only north and
    /// south. Example: water at east and west only sets h and returns false, while water at east,
    /// west and north returns true. In the true case, every surrounding cell gets beach treatment
    /// first.
    /// </summary>
    private bool ProcessNeighbours(MapCell cell)
    {   
        n = cell.n != null && cell.n.waterType != MapCell.WaterType.None;
        s = cell.s != null && cell.s.waterType != MapCell.WaterType.None;
        e = cell.e != null && cell.e.waterType != MapCell.WaterType.None;
        w = cell.w != null && cell.w.waterType != MapCell.WaterType.None;

        h = e && w && !(n || s);
        v = n && s && !(e || w);

        isLine = h || v;

        if(!isLine) // Exit condition for queues
        {
            // Process neighbours, replace grass into beach if any is found
            for (int i = 0; i < cell.allNeighbours.Count; i++)
            {
                neighbour = cell.allNeighbours[i];

                // Add cells to be processed if they are grass
                // If a cell is already a sea cell, that cannot be modified by then.
                if(neighbour.buildingID == BuildingType.None)
                {
                    if(!neighbour.isBeach)
                    {
                        // Only grass that is not yet beach gets a new random look, so later fills
                        // keep existing beach tiles.
                        neighbour.buildingSubID = RandomBeach();
                        neighbour.isBeach = true;
                    }
                }
                // Prevents some weird lookalike defaults, if a neighbour is not water, let the wave pattern be more continuous
                else if(!neighbour.isWater)
                {
                    // Non-water buildings are only flagged as beach; their subID is kept.
                    neighbour.isBeach = true;
                }
            }
        }

        return !isLine;
    }

    public int RandomBeach()
    {
        // Random.Range with int arguments excludes the upper bound, so the index covers every slot
        // of beaches.
        beachIndex = Random.Range(0, beaches.Length);
        return beaches[beachIndex];
    }
}
