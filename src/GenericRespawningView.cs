/*
 * A generic spawner that knows the map only through the caller's delegates: checkPresent says
 * whether an object is on the map and where, checkCell and checkAllowed filter cells and objects,
 * and appear and hide make the changes. UpdateView is the per-update entry point; it hides first,
 * then chooses a spawn case from firstUpdate, the event type and two counters, and passes column
 * ranges to SpawnInColumns. An object counts as standby exactly when checkPresent returns false
 * for it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a pool of reusable objects appearing on valid visible cells as the map view updates: the
/// first update scatters them over the view, newly shown columns get at most maxSpawnOnNewColumn
/// each once columnsScrolledSpawnInterval columns have scrolled, and a standing view gets one every
/// viewStationarySpawnInterval seconds. Objects whose cell leaves the view are hidden.
/// </summary>
public class GenericRespawningView<T> where T : class
{
    public delegate bool CheckPresentFunction(T obj, out MapCell cell);
    public delegate void AppearFunction(T obj, MapCell cell, bool isScatter, bool isScrolling);
    public delegate void HideFunction(T obj);
    public delegate bool CheckCellFunction(MapCell cell, int startX, int endX);
    public delegate bool CheckAllowedFunction(T obj);

    /// <summary>
    /// Every object, present or not; this class only adds to it.
    /// </summary>
    private List<T> objects;
    /// <summary>
    /// Buffer refilled by each GetReusableObjects call and returned as is, so a caller's earlier
    /// result changes on the next call.
    /// </summary>
    private List<T> reusableObjects = new List<T>();
    private List<MapCell> cells = new List<MapCell>();

    private int maxSpawnOnNewColumn;
    private int columnsScrolledSpawnInterval;
    private float viewStationarySpawnInterval;

    private CheckPresentFunction checkPresent;
    private AppearFunction appear;
    private HideFunction hide;
    private CheckCellFunction checkCell;
    private CheckAllowedFunction checkAllowed;

    // Logs each spawn and hide.
    private bool debug;

    /// <summary>
    /// The next three fields hold spawn state across UpdateView calls.
    /// </summary>
    private bool firstUpdate = true;
    private int columnsScrolled;
    private float stationaryTime;

    public GenericRespawningView(List<T> initialPool, int maxSpawnOnNewColumn, int columnsScrolledSpawnInterval, float viewStationarySpawnInterval,
        CheckPresentFunction checkPresent, AppearFunction appear, HideFunction hide, CheckCellFunction checkCell, CheckAllowedFunction checkAllowed, bool debug)
    {
        // Copied so later changes to the caller's list do not reach the pool.
        objects = new List<T>(initialPool);
        this.maxSpawnOnNewColumn = maxSpawnOnNewColumn;
        this.columnsScrolledSpawnInterval = columnsScrolledSpawnInterval;
        this.viewStationarySpawnInterval = viewStationarySpawnInterval;
        this.checkPresent = checkPresent;
        this.appear = appear;
        this.hide = hide;
        this.checkCell = checkCell;
        this.checkAllowed = checkAllowed;
        this.debug = debug;
    }

    public void AddReusableObject(T obj)
    {
        // Prevents duplicates, which would let one object be picked twice in a spawn pass.
        if (!objects.Contains(obj))
        {
            objects.Add(obj);
        }
    }

    /// <summary>
    /// The objects on standby: those not present on the map.
    /// </summary>
    public List<T> GetReusableObjects()
    {
        reusableObjects.Clear();
        MapCell cell;
        for (int i = 0; i < objects.Count; i++)
        {
            if (!checkPresent(objects[i], out cell))
            {
                reusableObjects.Add(objects[i]);
            }
        }
        return reusableObjects;
    }

    public void UpdateView(int visStart, int visEnd, int changedStart, int changedEnd, MapView.MapViewEventType eventType)
    {
        int width = MapData.GetInstance().GetWidth();
        MapCell cell;

        // Hide what has left the view.
        for (int i = 0; i < objects.Count; i++)
        {
            // A present object with a null cell is left alone. Wrapped views: with width 100 and a
            // view of 95..104, a cell at x 3 is tested as 103 and stays.
            if (checkPresent(objects[i], out cell) && cell != null && !InRange(cell.xIndex, visStart, visEnd, width))
            {
                if (debug)
                {
                    Debug.Log("GenericRespawningView: hide at " + cell.xIndex + "," + cell.yIndex);
                }
                hide(objects[i]);
            }
        }

        if (firstUpdate)
        {
            firstUpdate = false;
            // Each column is a separate call with its own limit, so 10 visible columns with
            // maxSpawnOnNewColumn 2 give up to 20 objects.
            for (int column = visStart; column <= visEnd; column++)
            {
                SpawnInColumns(column, column, visStart, visEnd, maxSpawnOnNewColumn, true, false);
            }
            return;
        }

        if (eventType == MapView.MapViewEventType.ViewMoved)
        {
            stationaryTime = 0;
            // Scrolled columns add up across events. With an interval of 3, scrolls of 2 then 2
            // columns reach 4, spawn in the second event's 2 columns only, and reset to 0,
            // dropping the extra column.
            columnsScrolled += changedEnd - changedStart + 1;
            if (columnsScrolled >= columnsScrolledSpawnInterval)
            {
                columnsScrolled = 0;
                for (int column = changedStart; column <= changedEnd; column++)
                {
                    SpawnInColumns(column, column, visStart, visEnd, maxSpawnOnNewColumn, false, true);
                }
            }
        }
        else if (eventType == MapView.MapViewEventType.ViewNotMoved)
        {
            // Other event types neither spawn nor touch the counters.
            stationaryTime += Time.deltaTime;
            if (stationaryTime >= viewStationarySpawnInterval)
            {
                stationaryTime = 0;
                // One object per interval, placed anywhere in the view.
                SpawnInColumns(visStart, visEnd, visStart, visEnd, 1, false, false);
            }
        }
    }

    /// <summary>
    /// Appears up to count allowed standby objects on random valid cells of the columns from start
    /// to end (unwrapped; they may run past the map width).
    /// </summary>
    private void SpawnInColumns(int start, int end, int visStart, int visEnd, int count, bool isScatter, bool isScrolling)
    {
        MapData mapData = MapData.GetInstance();
        int width = mapData.GetWidth();
        int height = mapData.GetHeight();

        cells.Clear();
        for (int column = start; column <= end; column++)
        {
            for (int row = 0; row < height; row++)
            {
                // Maps unwrapped columns onto the map, negatives included: with width 100, column
                // -1 gives 99 and column 104 gives 4.
                MapCell cell = mapData.GetCellAt(((column % width) + width) % width, row);
                if (checkCell(cell, visStart, visEnd))
                {
                    cells.Add(cell);
                }
            }
        }

        List<T> standby = GetReusableObjects();
        // Stops when the limit is reached, cells run out or standby objects run out; a disallowed
        // object does not use up the limit.
        for (int i = 0; i < standby.Count && count > 0 && cells.Count > 0; i++)
        {
            if (!checkAllowed(standby[i]))
            {
                continue;
            }

            int index = Mathf2.BetterRandomInt(0, cells.Count - 1);
            MapCell cell = cells[index];
            // Removing the picked cell keeps two objects off one cell in the same pass.
            cells.RemoveAt(index);

            if (debug)
            {
                Debug.Log("GenericRespawningView: appear at " + cell.xIndex + "," + cell.yIndex);
            }
            appear(standby[i], cell, isScatter, isScrolling);
            count--;
        }
    }

    private static bool InRange(int column, int start, int end, int width)
    {
        // The shifted test covers views whose end runs past the map width.
        return Mathf2.Between(column, start, end) || Mathf2.Between(column + width, start, end);
    }
}
