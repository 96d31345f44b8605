/*
 * Each test gets its own MapData on a new GameObject, paints cells by coordinates and asserts the
 * resulting building types, sub IDs, shapes and events. Row numbers grow to the north and column
 * numbers to the east, as the shape asserts bear out, and a road cell's buildingSubID holds its
 * TrafficConnectionType. Cells of a multi-cell building such as a park or an airport all point to
 * one main cell.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Painting and deleting through MapData, as BuildingPainter and TestSequence call it.</summary>
public class MapRulesTests : GameTest
{
    /// <summary>
    /// Replaced in the discovery test, which destroys one map and makes another.
    /// </summary>
    MapData map;
    /// <summary>
    /// Cells reported by onBuildingSet, filled only in tests that subscribe.
    /// </summary>
    List<MapCell> setCells = new List<MapCell>();

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts on a fresh map.
    /// </summary>
    public MapRulesTests() { map = new GameObject("map").AddComponent<MapData>(); }

    MapCell At(int x, int y) { return map.GetCellAt(x, y); }
    TrafficConnectionType Shape(int x, int y) { return (TrafficConnectionType)At(x, y).buildingSubID; }
    bool Paint(PaintingColor color, int x, int y) { return map.ApplyColorAt(color, At(x, y)); }

    [Fact]
    public void ColourOnGrassGivesItsBuildingAndAColourNoRuleTakesFails()
    {
        List<bool> applied = new List<bool>();
        map.onBuildingSet += (cell, prev) => setCells.Add(cell);
        map.OnColorApply += (cell, success, prev) => applied.Add(success);

        // WillCombine predicts what ApplyColorAt then returns: true for Red on grass, false for
        // Green on a house.
        Assert.True(map.WillCombine(PaintingColor.Red, At(3, 3)));
        Assert.True(Paint(PaintingColor.Red, 3, 3));
        Assert.Equal(BuildingType.House, At(3, 3).buildingID);
        // onBuildingSet fires once, for the painted cell.
        Assert.Equal(new[] { At(3, 3) }, setCells);

        Assert.False(map.WillCombine(PaintingColor.Green, At(3, 3)));
        Assert.False(Paint(PaintingColor.Green, 3, 3));
        Assert.Equal(BuildingType.House, At(3, 3).buildingID);
        // OnColorApply fires for a failed paint too, with success false.
        Assert.Equal(new[] { true, false }, applied);
    }

    [Fact]
    public void RoadsBendSplitAndCrossWithTheirNeighbours()
    {
        Paint(PaintingColor.Grey, 5, 2);
        Paint(PaintingColor.Grey, 6, 2);
        Paint(PaintingColor.Grey, 5, 3);
        // (5, 2) has road to its east and north, so BendNE; (6, 2) and (5, 3) each have one road
        // neighbour and take the straight shape toward it.
        Assert.Equal(TrafficConnectionType.BendNE, Shape(5, 2));
        Assert.Equal(TrafficConnectionType.Horizontal, Shape(6, 2));
        Assert.Equal(TrafficConnectionType.Vertical, Shape(5, 3));

        Paint(PaintingColor.Grey, 4, 2);
        // Adding a west arm gives three arms, and the T is named for its stem, here north.
        Assert.Equal(TrafficConnectionType.TNorth, Shape(5, 2));

        Paint(PaintingColor.Grey, 5, 1);
        Assert.Equal(TrafficConnectionType.CrossRoad, Shape(5, 2));
        Assert.Equal(TrafficConnectionType.Vertical, Shape(5, 1));
    }

    [Fact]
    public void RailPaintedAcrossARoadGivesALevelCrossing()
    {
        for (int x = 4; x <= 6; x++) Paint(PaintingColor.Grey, x, 2);
        // Each of (5, 1), (5, 3) and (5, 2) is painted grey twice: the first coat gives road, the
        // second turns it into rail, and (5, 2), with road arms east and west, becomes a level
        // crossing.
        foreach (int y in new[] { 1, 1, 3, 3, 2, 2 }) Paint(PaintingColor.Grey, 5, y);

        Assert.Equal(BuildingType.TrainCrossing, At(5, 2).buildingID);
        // The crossing carries rail to the north and still links road to (4, 2).
        Assert.Equal(MapCell.TrafficType.Rail, MapCellHelper.GetTrafficTypeForCrossing(At(5, 2), MapCellHelper.Direction.N));
        Assert.Equal(BuildingType.Rail, At(5, 3).buildingID);
        Assert.True(MapCellHelper.CanTrafficConnect(At(5, 2), At(5, 3), MapCell.TrafficType.Rail));
        Assert.True(MapCellHelper.CanTrafficConnect(At(4, 2), At(5, 2), MapCell.TrafficType.Road));
    }

    [Fact]
    public void RoadOntoWaterGivesABridgeThatRoadsDriveOnto()
    {
        Paint(PaintingColor.Grey, 9, 3);
        Paint(PaintingColor.Blue, 10, 3);
        // Grey over the new water gives a bridge that stays water and joins the road at (9, 3)
        // horizontally.
        Paint(PaintingColor.Grey, 10, 3);

        MapCell bridge = At(10, 3);
        Assert.Equal(BuildingType.RoadBridge, bridge.buildingID);
        Assert.True(bridge.isWater);
        Assert.Equal(TrafficConnectionType.Horizontal, Shape(10, 3));
        Assert.True(MapCellHelper.CanTrafficConnect(At(9, 3), bridge));
    }

    [Fact]
    public void FiveByFiveWaterBecomesSeaWithBeachesRound()
    {
        // A 5 by 5 block of blue from (10, 1) to (14, 5).
        for (int y = 1; y <= 5; y++)
            for (int x = 10; x <= 14; x++)
                Paint(PaintingColor.Blue, x, y);

        for (int y = 1; y <= 5; y++)
            for (int x = 10; x <= 14; x++)
            {
                Assert.Equal(MapCell.WaterType.Sea, At(x, y).waterType);
                Assert.Equal(1, At(x, y).buildingSubID);
            }
        // Cells west, east, south and north of the block, and the diagonal corner (9, 6), become
        // beach with sub IDs 2 to 5; (8, 3), two cells off, does not.
        foreach (MapCell shore in new[] { At(9, 1), At(15, 5), At(12, 0), At(12, 6), At(9, 6) })
        {
            Assert.True(shore.isBeach);
            Assert.InRange(shore.buildingSubID, 2, 5);
        }
        Assert.False(At(8, 3).isBeach);
    }

    [Fact]
    public void TwoByTwoTreesCombineIntoAPark()
    {
        map.onBuildingSet += (cell, prev) => setCells.Add(cell);
        Paint(PaintingColor.Green, 20, 2);
        Paint(PaintingColor.Green, 21, 2);
        Paint(PaintingColor.Green, 20, 3);
        // Clearing before the fourth paint leaves only the combine's events in setCells.
        setCells.Clear();
        Paint(PaintingColor.Green, 21, 3);

        MapCell main = At(20, 2);
        foreach (MapCell cell in new[] { main, At(21, 2), At(20, 3), At(21, 3) })
        {
            Assert.Equal(BuildingType.Park, cell.buildingID);
            // All four cells point to (20, 2), the south-west cell, as main.
            Assert.Same(main, cell.buildingMainCell);
        }
        Assert.Same(At(21, 3), main.topRightCell);
        Assert.Equal(2, main.buildingWidth);
        // The combine reports the main cell as its second set event.
        Assert.Same(main, setCells[1]);
        // The park counts once, not once per cell.
        Assert.Equal(1, map.GetAmountOfBuildingType(BuildingType.Park));
    }

    [Fact]
    public void BlueOnABlockOfRoadsGivesAnAirportAndOnALoneRoadShakes()
    {
        List<MapCell> failed = new List<MapCell>();
        // OnButOneFailedToSolve reports a cell where a paint could not be solved; it stays empty
        // for the airport and holds (26, 5) for the lone road.
        map.OnButOneFailedToSolve += cell => failed.Add(cell);
        for (int y = 2; y <= 3; y++)
            for (int x = 26; x <= 28; x++)
                Paint(PaintingColor.Grey, x, y);
        Paint(PaintingColor.Grey, 26, 5);

        // Blue on a road of the 3 by 2 block turns the whole block into one airport with main cell
        // (26, 2), and its cells lose their traffic type.
        Assert.True(Paint(PaintingColor.Blue, 27, 2));
        Assert.Equal(BuildingType.AirportHorizontal, At(28, 3).buildingID);
        Assert.Same(At(26, 2), At(28, 3).buildingMainCell);
        Assert.Equal(MapCell.TrafficType.None, At(27, 3).trafficType);
        Assert.Empty(failed);

        // Blue on the lone road at (26, 5) fails, reports that cell and leaves it a road.
        Paint(PaintingColor.Blue, 26, 5);
        Assert.Equal(new[] { At(26, 5) }, failed);
        Assert.Equal(BuildingType.Road, At(26, 5).buildingID);
    }

    [Fact]
    public void DeleteGivesGrassBackToTheWholeBuildingAndReshapesNeighbours()
    {
        // A plus of roads centred on (5, 2).
        foreach (int[] p in new[] { new[] { 5, 2 }, new[] { 4, 2 }, new[] { 6, 2 }, new[] { 5, 1 }, new[] { 5, 3 } })
            Paint(PaintingColor.Grey, p[0], p[1]);
        map.DeleteAt(5, 3);
        Assert.Equal(BuildingType.None, At(5, 3).buildingID);
        Assert.Equal(MapCell.TrafficType.None, At(5, 3).trafficType);
        // With the north arm gone, (5, 2) keeps arms west, east and south and becomes TSouth.
        Assert.Equal(TrafficConnectionType.TSouth, Shape(5, 2));

        for (int y = 5; y <= 6; y++)
            for (int x = 30; x <= 31; x++)
                Paint(PaintingColor.Green, x, y);
        // Deleting one cell, the north-east (31, 6), clears all four cells of the park; each
        // becomes its own main cell with the grass sub ID of its position.
        map.DeleteAt(31, 6);
        for (int y = 5; y <= 6; y++)
            for (int x = 30; x <= 31; x++)
            {
                Assert.Equal(BuildingType.None, At(x, y).buildingID);
                Assert.Same(At(x, y), At(x, y).buildingMainCell);
                Assert.Equal(map.GrassIdAt(x, y), At(x, y).buildingSubID);
            }
    }

    [Fact]
    public void ATypeBuiltOnceStaysDiscoveredInANewMap()
    {
        Paint(PaintingColor.Red, 0, 0);
        // Object here is UnityEngine.Object; the old map is destroyed before a new one is made.
        Object.Destroy(map.gameObject);
        map = new GameObject("map").AddComponent<MapData>();

        Assert.Equal(BuildingType.None, At(0, 0).buildingID);
        // The new map is empty, yet House counts as built before while Park, not built in this
        // test, does not.
        Assert.True(map.CheckBuildingBuiltBefore(BuildingType.House));
        Assert.False(map.CheckBuildingBuiltBefore(BuildingType.Park));
    }
}
