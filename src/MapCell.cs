using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the map. MapData creates and links the cells; MapView writes the geometry once.
/// The fields are public fields because callers pass transformMatrix and up by ref.
/// </summary>
public partial class MapCell
{
    /// <summary>
    /// None must stay 0: RoadSolver compares with the literal 0, and Vehicle serializes the value.
    /// </summary>
    public enum TrafficType
    {
        None = 0,
        Road,
        Rail,
        Boat
    }

    /// <summary>
    /// None is dry land. WaterSolver writes a water cell's type as its sub ID.
    /// </summary>
    public enum WaterType
    {
        None,
        Sea,
        River
    }

    /// <summary>
    /// Sub IDs of an empty cell: 0 and 1 are grass, the rest are beaches (WaterSolver counts them).
    /// </summary>
    public enum EmptyType
    {
        Grass,
        GrassAlternate,
        BeachA,
        BeachB,
        BeachC,
        BeachD
    }

    // Geometry: cell-local space (0..1 on x and z) to world space
    public Vector3 position;
    public Vector3 up;
    public Vector3 center;
    public Quaternion rotation;
    public Matrix4x4 transformMatrix;

    // Links: e and w wrap round the cylinder, n and s are null on the top and bottom rows
    public MapCell n, e, s, w;
    public List<MapCell> allNeighbours = new List<MapCell>();

    /// <summary>
    /// index = yIndex * width + xIndex, the place of the cell in MapData.data.
    /// </summary>
    public int xIndex, yIndex, index;

    // Content
    public BuildingType buildingID;
    public BuildingType prevBuildingID;
    public int buildingSubID;

    /// <summary>
    /// The south-west cell of the building; the cell itself for an empty or 1x1 cell.
    /// </summary>
    public MapCell buildingMainCell;
    /// <summary>
    /// Set on the main cell of a building wider or taller than one cell, else null.
    /// </summary>
    public MapCell topRightCell;
    public int buildingWidth = 1;
    /// <summary>
    /// The actor of the building; set only on the main cell, and null while off screen.
    /// </summary>
    public House building;

    // Traffic and water
    public TrafficType trafficType;
    public bool straightTrafficConnectionOnly;
    public bool isWater;
    public bool isBeach;
    public WaterType waterType;

    // Solver flags
    public bool processed;
    public bool useForButOneMatch;

    /// <summary>
    /// "(x, y)", as the logs name a cell.
    /// </summary>
    public override string ToString()
    {
        return "(" + xIndex + ", " + yIndex + ")";
    }
}
