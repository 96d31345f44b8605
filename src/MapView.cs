/*
 * Shows the houses of a cylindrical city map. MapData cells form gridWidth columns around a ring
 * about the z axis and gridLength rows along z. Initialize, called once MapData exists, fixes each
 * cell's transform and subscribes to MapData's building and color events. Every Update turns the
 * camera rig's z angle into a window of VisibleColumns columns, takes houses from HousePool for
 * cells in it and releases those of buildings bordering it. It then tells onUpdate listeners which
 * columns became newly visible. Column numbers wrap at gridWidth, but a window's end is left
 * unwrapped and may exceed it.
 */
using UnityEngine;
using System;

/// <summary>
/// This class updates the visibility of the cells
/// around the given position. 
/// Visible cells are recycled into a big pool of game objects,
/// which is cached while the game is loaded.
/// 
/// This way the GC doesn't give any flickers during running time.
/// </summary>
public class MapView : MonoBehaviour 
{
    public const float BuildingWidth = 1;
    public enum MapViewEventType {
        ViewNotUpdatedYet,
        ViewNotMoved,
        ViewMoved
    }

    /// <summary>
    /// columns from x to x+10
    /// </summary> 
    static public int VisibleColumns = 10;
    

    private static MapView instance;

    public delegate void OnMapViewUpdateHandler(int newStartColumn,int newEndColumn,int changedStart,int changedEnd, MapViewEventType eventType);  
    public event OnMapViewUpdateHandler onUpdate;
    
    
    /// <summary>
    /// -9999 means no window has been computed yet; GetColumnsInView reports false until the first
    /// Update replaces it.
    /// </summary>
    int prevStartColumn = -9999;
    int prevEndColumn = -9999;

    int halfVisibleColumns;    


    int gridWidth;
    int gridLength;
    HousePool pool;

    /// <summary>
    /// Per-cell arrays are indexed by cell.index and sized gridWidth times gridLength.
    /// </summary>
    GameObject[] instances;
    int[] appearanceCounts;
    /// <summary>
    /// A house still animating out of a cell, stored with its appearance count at that moment;
    /// OnBuildingSet compares the counts to tell whether the pool has reused the house since.
    /// </summary>
    House[] animatingOut;
    House[] houses;
    House[] prefabHouses;
    int[] types;
    bool initialized = false;
    
    
    /// <summary>
    /// From here down are scratch fields shared by Update, CheckToggles, ToggleAt and
    /// OnBuildingSet, which overwrite cell, startCell and house in turn.
    /// </summary>
    MapData mapData;
    float radius;
    House house;
    int type;
    bool on;
    GameCameraRig cameraRig;
    float twoPi;
    float unitRotationRad;
    float unitRotationDeg;
    int screenStartColumn;
    int screenEndColumn;
    MapCell cell;
    MapCell startCell;
    bool inDoubleUpdate = false;
    bool didDoubleUpdate = false;
    int appearanceCount;
    bool bottomRightInScreen;
    int index;
    Color debugColor;
    bool firstUpdate = true;
    bool onLeftPart;
    bool onRightPart;
        
    public static MapView GetInstance() {
        return instance;
    }
    
    private void Awake() {        
        // Widens the view on wider screens: aspect 4:3 gives 10 columns, aspect about 1.97 gives
        // 16, values in between round up, and narrower screens get fewer.
        float resolutionRatio = ((float)Screen.width / (float)Screen.height) - 1.333333f;
        float percent = resolutionRatio / (0.63333297f);
        VisibleColumns = Mathf.CeilToInt(percent * 6 + 10);
        
        instance = this;       
        
    }

    /// <summary>
    /// Creates a pool, which recycles all visible cells.
    /// </summary>
    public void Initialize()
    {
        cameraRig = GameCameraRig.GetInstance();
        mapData = MapData.GetInstance();
        twoPi = 2 * Mathf.PI;

        pool = HousePool.GetInstance();
        halfVisibleColumns = VisibleColumns / 2;
        gridWidth = MapData.GetInstance().GetWidth();
        gridLength = MapData.GetInstance().GetHeight();
        instances = new GameObject[gridWidth * gridLength];
        appearanceCounts = new int[instances.Length];
        houses = new House[instances.Length];
        types = new int[instances.Length];
        animatingOut = new House[instances.Length];
        SetTransforms();        
        mapData.onBuildingSet += OnBuildingSet;
        mapData.OnColorApply += OnColorApply;
        mapData.OnButOneFailedToSolve += OnButOneFailedToSolve;
        initialized = true;
    }
    
    public float GetRadius()
    {
        return radius;
    }

    

    /// <summary>
    /// Get verts for all the cells in a columns, then gets all the verts under/above each other.
    /// Not perfect but hey.. :-)
    /// </summary>    
    void SetTransforms()
    {
       
        startCell = mapData.data[0];
        cell = startCell;

        twoPi = 2 * Mathf.PI;
        // Chosen so the chord between neighbouring columns is one BuildingWidth:
        // 2·r·sin(π/gridWidth) = 1, e.g. gridWidth 6 gives radius 1.
        radius = 0.5f / Mathf.Sin(Mathf.PI / gridWidth);        
        float offsetFromCos = (Mathf.PI * 0.5f); // yes, we get the verts backwards.. to keep the tiles back facing when they are out of screen
        unitRotationRad = twoPi / gridWidth;
        unitRotationDeg = 360f / gridWidth;
        float offsetHalfUnit = unitRotationDeg / 2f;

        for (int i = 0; i < gridLength; i++) {
            for (int j = 0; j < gridWidth; j++) {
                // With the π/2 offset and negated cosine, column j sits at (r·sin a, r·cos a) for
                // a = j·unitRotationRad: column 0 at the top, later columns turning toward +x, and
                // rows stepping along z.
                cell.position = new Vector3(Mathf.Cos(unitRotationRad * j + offsetFromCos) * -radius, Mathf.Sin(unitRotationRad * j + offsetFromCos) * radius, i);
                // Rolling by an extra half column lays the tile's local x axis along the chord to
                // the next column, so local (0.5, 0, 0.5) is the chord midpoint and local up
                // points outward.
                cell.rotation = Quaternion.Euler(0, 0, -unitRotationDeg * j - offsetHalfUnit);
                cell.transformMatrix = new Matrix4x4();
                cell.transformMatrix.SetTRS(cell.position, cell.rotation, Vector3.one);                
                cell.up = cell.transformMatrix * Vector3.up;
                cell.center = cell.transformMatrix.MultiplyPoint3x4(new Vector3(0.5f, 0, 0.5f));
                // Walks each row east through the e links, then starts the next row through n from
                // the row's first cell.
                cell = cell.e;
            }
            startCell = startCell.n;
            cell = startCell;
        }
    }
    
    /// <summary>
    /// Returns the last fully calculated columns in view.
    /// </summary>    
    public bool GetColumnsInView(out int start,out int end) {
        start = this.prevStartColumn;
        end = this.prevEndColumn;
        return prevStartColumn != -9999;
    }
    

    /// <summary>
    /// Get the current columns inside the screen ( + 1 to make sure all are included)
    /// Process all the toggles and instantiate necessary 
    /// game objects / housemeshes.
    /// </summary>
    private void Update() {

        if (!initialized)
            return;
        
        // Turns the camera angle into a fractional column, then backs off half a window plus one
        // column of margin. Example: gridWidth 60 gives 6 degrees per column; angle -60 with
        // VisibleColumns 10 gives 10 - 5 - 1 = 4.
        float value = -cameraRig.GetZAngle() / unitRotationDeg - halfVisibleColumns - 1f;        
        float decimals = value % 1;
        // Casting truncates toward zero, so -0.5 becomes column 0.
        screenStartColumn = (int)value;
        
        // Wraps into 0..gridWidth-1: with gridWidth 60, -3 becomes 57, while -60 becomes 0 then
        // 60, which the next check resets to 0.
        if (screenStartColumn < 0) {
            screenStartColumn %= gridWidth;
            screenStartColumn = gridWidth + screenStartColumn;
        }
        else if (screenStartColumn >= gridWidth) {
            screenStartColumn %= gridWidth;
        }
        
        if (screenStartColumn == gridWidth)
            screenStartColumn = 0;
        
        screenEndColumn = screenStartColumn + VisibleColumns;

        // On the first frame the previous window equals the new one, so no double update runs and
        // listeners get ViewNotMoved.
        if (firstUpdate) {
            prevStartColumn = screenStartColumn;
            prevEndColumn = screenEndColumn;
        }
        

        didDoubleUpdate = false;
        // Neither previous edge lies in the new window, but across the wrap they may still
        // overlap, so one window is shifted back by gridWidth and tested again.
        if (!Mathf2.Between(prevStartColumn, screenStartColumn, screenEndColumn) && !Mathf2.Between(prevEndColumn, screenStartColumn, screenEndColumn)) {
            //next is handling the case when the prev are completely outside the new, we need to set two active segments

            int prevStart = prevStartColumn;
            int prevEnd = prevEndColumn;
            int screenStart = screenStartColumn;
            int screenEnd = screenEndColumn;

            //this revolves around the 0/<0 which map data is normalized to
            if (screenEndColumn >= gridWidth) {
                //next screen to the "left"
                prevStart = prevStartColumn;
                prevEnd = prevEndColumn;
                screenEnd = screenEndColumn - gridWidth;
                screenStart = screenStartColumn - gridWidth;
            }
            else if (prevEndColumn >= gridWidth) {
                //prev is to the "left"
                prevEnd = prevEndColumn - gridWidth;
                prevStart = prevStartColumn - gridWidth;
                screenStart = screenStartColumn;
                screenEnd = screenEndColumn;
            }

            // The windows are disjoint, so CheckToggles runs from the previous start before the
            // regular pass over the new window below.
            if (!Mathf2.Between(prevStart, screenStart, screenEnd) && !Mathf2.Between(prevEnd, screenStart, screenEnd)) {
                Debug.Log("double");
                didDoubleUpdate = true;
                inDoubleUpdate = true;
                CheckToggles(prevStartColumn, prevEndColumn);
                inDoubleUpdate = false;
            }
        }
                                                    
        CheckToggles(screenStartColumn, screenEndColumn);
        // The old start is kept for GetChangedRange before the previous window is overwritten.
        int lastStartColumn = prevStartColumn;
        this.prevStartColumn = screenStartColumn;
        this.prevEndColumn = screenEndColumn;
        firstUpdate = false;
        
        if (inDoubleUpdate || onUpdate == null) {
            return;
        } 
        
        int changedStart, changedEnd;
        MapViewEventType eventType=GetChangedRange(lastStartColumn,screenStartColumn,didDoubleUpdate,out changedStart,out changedEnd,this.prevStartColumn,this.prevEndColumn);                
        if(eventType == MapViewEventType.ViewMoved) {
            // Debug markers at both ends of the changed range, in the color GetChangedRange chose
            // for its case; the modulo wraps ends past gridWidth.
            Vector3 startPos = mapData.GetCellAt(changedStart % mapData.GetWidth(), 0).position;
            Debug.DrawLine(startPos, startPos + Vector3.up * 10f, debugColor, 2f);
            Vector3 endPos = mapData.GetCellAt(changedEnd % mapData.GetWidth(), 0).position;
            Debug.DrawLine(endPos, endPos + Vector3.up * 10f, debugColor, 2f);
        }
                        
       
        
        // Each handler is called on its own and its exception swallowed, so one throwing listener
        // neither stops the others nor aborts Update.
        Delegate[] handlers = onUpdate.GetInvocationList();
        foreach (Delegate del in handlers) {
            try {
                object[] args = new object[5];
                args[0] = screenStartColumn;
                args[1] = screenEndColumn;
                args[2] = changedStart;
                args[3] = changedEnd;
                args[4] = eventType;                 
                del.DynamicInvoke(args);                
            }
            catch { 
            }
        }
    }

    /// <summary>
    /// For each row: clears building cells just west of the window, shows every cell in it, then
    /// clears building cells to the east, so multi-column buildings at both edges are handled. The
    /// range ends at the field screenEndColumn set in Update.
    /// </summary>
    void CheckToggles(int screenStartColumn,int endColumn)
    {
        startCell = mapData.data[screenStartColumn];
        int columnNo = screenStartColumn;
        cell = startCell;
        
        //going "up" from the middle to edges left of screen, to find large general buildings e.g Park
        for (int i = 0; i < gridLength; i++) {
            // Steps one column west of the window and keeps going west while cells hold a house or
            // belong to another cell's building; the first empty main cell ends the walk.
            cell = cell.w;
            while (cell.building!=null || cell.buildingMainCell!=cell) {
                ToggleAt(cell, false, screenStartColumn, screenEndColumn);
                cell = cell.w;                
            }
            
            cell = startCell;
            // Inclusive bounds, so VisibleColumns + 1 cells per row are shown when the start is
            // the current window's.
            for (int j = screenStartColumn; j <= screenEndColumn; j++) {
                ToggleAt(cell, true, screenStartColumn, screenEndColumn);
                cell = cell.e;
            }

            //going "down", we need to have cells outside the screen on all directions.
            while (cell.building!=null || cell.buildingMainCell!=cell) {
                ToggleAt(cell, false, screenStartColumn, screenEndColumn);
                cell = cell.e;
            }
            startCell = startCell.n;
            cell = startCell;
        }
    }    
    
    /// <summary>
    /// Only failed applications react, by shaking the shown house of the building's main cell.
    /// </summary>
    void OnColorApply(MapCell cell, bool success, BuildingType prevBuildingType) {

        if (success)            
            return;

        if (cell.buildingMainCell.building != null) {
            cell.buildingMainCell.building.Shake();
        }
        
    }

    private void OnButOneFailedToSolve(MapCell cell) {
        if (cell.buildingMainCell.building != null) {
            cell.buildingMainCell.building.Shake();
        }
    }
   

    /// <summary>
    /// If the cell is in view, replace the building actor.
    /// </summary>    
    void OnBuildingSet(MapCell cell,BuildingType prevBuilding)
    {
        // Ignores cells outside the last window; the column is also tested plus gridWidth because
        // the window's end may run past gridWidth.
        if (!Mathf2.Between(cell.xIndex, prevStartColumn, prevEndColumn) && !Mathf2.Between(cell.xIndex + gridWidth, prevStartColumn, prevEndColumn)) {
            return;
        }

        House animOut=null;
        if (cell.building!=null) {
            //if previous is not yet all the way out, force dissapear (better to be safe)
            house = animatingOut[cell.index];
            appearanceCount = appearanceCounts[cell.index];
            // A matching count means the earlier outgoing house has not been reused, so it is
            // removed at once before this cell's current house takes its slot.
            if (house!=null && house.GetScreenAppearanceCount() == appearanceCount) {
                house.DissappearNow(appearanceCount);
            }

            appearanceCounts[cell.index] = cell.building.GetScreenAppearanceCount();
            animOut = cell.building;
            animatingOut[cell.index] = cell.building;
            cell.building = null;
        }
        

        // Only a building's main cell gets a new house from the pool; other cells hand the main
        // cell's house to the outgoing animation.
        if (cell.buildingMainCell == cell) {
            HousePool.GetInstance().GetHouse(out house, cell.buildingID,cell.buildingSubID);
            house.AppearAt(cell);
            cell.building = house;
            if (cell.buildingID == BuildingType.Trees) {
                BuildingPoofAwayParticles.GetInstance().ShowAt(cell.position, cell.up);
            }
        }
        else {
            house = cell.buildingMainCell.building;
        }


        if (animOut!=null) {            
            // The old house animates out at this cell's transform, given the house now on the
            // spot.
            animOut.Dissappear(ref cell.transformMatrix, house);
        }
        
    }

    /// <summary>    
    /// Toggles the cell content.
    /// </summary>    
    void ToggleAt(MapCell cell, bool on,int screenStartColumn,int screenEndColumn) {
        
        // The main cell of a building wider than one column stays shown while its topRightCell
        // column is still in the window, e.g. a width-3 building starting just west of it.
        if (cell.buildingMainCell == cell) {            
            if (!on && cell.buildingWidth > 1) {
                //making sure that all cells with width on non-visible main cells are visible if the far last column is still visible                
                if (Mathf2.Between(cell.topRightCell.xIndex,screenStartColumn,screenEndColumn)) {
                    on = true;
                }
            }
        }
        else {
            if (cell.buildingMainCell!=cell) {
                if (on && cell.buildingMainCell.building == null) {
                    //building with width>1      
                    ToggleAt(cell.buildingMainCell, on,screenStartColumn,screenEndColumn);
                }
            }
            on = false;
        }

        house = cell.building;
        // Pool houses appear instantly here, unlike the animated AppearAt used in OnBuildingSet.
        if (on && house == null) {            
            HousePool.GetInstance().GetHouse(out house, cell.buildingID,cell.buildingSubID);           
            house.AppearAtNow(cell);
            cell.building = house;
        }
        else if (!on && house!=null) {
            house.DissappearNow();
            cell.building = null;
        }
    }

    /// <summary>
    /// Returns ViewNotMoved when the start column is unchanged; otherwise ViewMoved with the newly
    /// exposed columns, or the whole window when the old and new windows did not overlap.
    /// </summary>
    MapViewEventType GetChangedRange(int prevStartColumn,int newStartColumn,bool noOverlap,out int start,out int end,int visibleStart,int visibleEnd) {
        start = -1;
        end = -1;
        if(prevStartColumn == newStartColumn)            
            return MapViewEventType.ViewNotMoved;
        
        if (noOverlap) {
            //2 part changes, set all
            start=visibleStart;
            end = visibleEnd;            
        }
        else {
            //changed range is basically max+1 to next max, concatenate all diffs to the ends and check the lows            
            int prevEnd = prevStartColumn + MapView.VisibleColumns;
            int newEnd = newStartColumn + MapView.VisibleColumns;
            // A start within the last VisibleColumns columns means the window crosses the wrap at
            // gridWidth.
            bool prevRightSide = prevStartColumn >= mapData.GetWidth() - MapView.VisibleColumns;
            bool newRightSide = newStartColumn >= mapData.GetWidth() - MapView.VisibleColumns;

            // Examples with gridWidth 60 and 10 columns: 52 to 2 is green, giving 3 to 12; 3 to 55
            // is yellow, giving 55 to 62, where 62 is column 2 past the wrap.
            if (prevRightSide!=newRightSide) {
                if(prevRightSide) {                    
                    if(newStartColumn <= MapView.VisibleColumns) {
                        debugColor = Color.green;
                        //green
                        start = prevEnd + 1 - mapData.GetWidth();
                        end = newEnd;                        
                    }
                    else {
                        debugColor = Color.red;
                        //red
                        start = newStartColumn;
                        end = prevStartColumn-1;
                    }
                }
                else if(newRightSide) {
                    if (prevStartColumn <= MapView.VisibleColumns) {                        
                        //yellow
                        debugColor = Color.yellow;
                        start = newStartColumn;
                        end = prevStartColumn+mapData.GetWidth()-1;                        
                    }
                    else {
                        debugColor = Color.cyan;
                        //cyan
                        start = prevEnd + 1;
                        end = newEnd;
                    }
                }
            }
            else {
                debugColor = Color.magenta;
                // Examples: moving right from 20 to 22 gives 31 to 32; moving left from 22 to 20
                // gives 20 to 21.
                if (prevEnd < newEnd) {
                    //magenta
                    start = prevEnd + 1;
                    end = newEnd;
                }
                else {
                    start = newStartColumn;
                    end = prevStartColumn - 1;                    
                }
            }
        }
        return MapViewEventType.ViewMoved;
    }
       
    
}
