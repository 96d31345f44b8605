/// <summary>
/// The rules of the game, registered once into the MatchSolver. Colours mean what they look like:
/// grey builds roads and rails, green trees and green things, red houses, blue water, yellow
/// flowers and shops, orange fields, pink play. A colour on a building gives the next building.
/// Blue, yellow, orange and pink are sold in the store; the buttons keep them locked until bought.
/// </summary>
public static class BuildingRules
{
    /// <summary>
    /// Short aliases keep the traffic column of the table narrow; NoTraffic marks a built cell that
    /// carries no road, rail or boat traffic.
    /// </summary>
    const MapCell.TrafficType NoTraffic = MapCell.TrafficType.None;
    const MapCell.TrafficType Road = MapCell.TrafficType.Road;
    const MapCell.TrafficType Rail = MapCell.TrafficType.Rail;
    const MapCell.TrafficType Boat = MapCell.TrafficType.Boat;

    /// <summary>
    /// The solver that last got the rules. Only one solver is remembered, so Register with the same
    /// solver twice in a row adds nothing the second time, while switching to another solver and
    /// back registers again.
    /// </summary>
    static MatchSolver registeredIn;

    /// <summary>
    /// Three tables are registered in turn: a colour on a cell, a block of equal buildings, and a
    /// block plus a colour. Their results feed BuildingData, which AnimalPathPlanner and the
    /// painter read.
    /// </summary>
    public static void Register(MatchSolver solver)
    {
        // A repeat call for the solver already filled returns at once, before any pattern is added
        // twice.
        if (solver == registeredIn)
        {
            return;
        }
        // The solver is recorded before the patterns go in, so if a registration call throws, a
        // later Register with this solver still returns early.
        registeredIn = solver;

        // Colour on a building:        source                   colour               result                           traffic    straight water  amount walkable
        solver.RegisterColorMatchPattern(BuildingType.None,       PaintingColor.Grey,   BuildingType.Road,               Road,      false,   false, 1,     true);
        // The last column becomes BuildingData.isWalkable: AnimalPathPlanner.IsOpen lets animals
        // onto trees, flowers, fields and play ground, but not onto a plain house.
        solver.RegisterColorMatchPattern(BuildingType.None,       PaintingColor.Green,  BuildingType.Trees,              NoTraffic, false,   false, 1,     true);
        solver.RegisterColorMatchPattern(BuildingType.None,       PaintingColor.Red,    BuildingType.House,              NoTraffic, false,   false, 1,     false);
        // Water has no walkable flag, so IsOpen lets an animal onto it only through its water
        // flag, a cell with boat traffic, a free AnimalBoat and a boat way on to a neighbour.
        solver.RegisterColorMatchPattern(BuildingType.None,       PaintingColor.Blue,   BuildingType.Water,              Boat,      false,   true,  1,     false);
        solver.RegisterColorMatchPattern(BuildingType.None,       PaintingColor.Yellow, BuildingType.Flowers,            NoTraffic, false,   false, 1,     true);
        solver.RegisterColorMatchPattern(BuildingType.None,       PaintingColor.Orange, BuildingType.FarmLand,           NoTraffic, false,   false, 1,     true);
        solver.RegisterColorMatchPattern(BuildingType.None,       PaintingColor.Pink,   BuildingType.PlayGround,         NoTraffic, false,   false, 1,     true);

        // Painting the same colour again climbs a chain: grey on empty ground gives Road, grey
        // again gives Rail, and a third grey gives TrainCrossing.
        solver.RegisterColorMatchPattern(BuildingType.Road,       PaintingColor.Grey,   BuildingType.Rail,               Rail,      false,   false, 1,     true);
        // The straight column is true only for buildings set into a road, rail or water line:
        // tunnels, bus stop, station, crossing and both bridges.
        solver.RegisterColorMatchPattern(BuildingType.Road,       PaintingColor.Green,  BuildingType.RoadTunnel,         Road,      true,    false, 1,     true);
        solver.RegisterColorMatchPattern(BuildingType.Road,       PaintingColor.Red,    BuildingType.BusStop,            Road,      true,    false, 1,     true);
        // Each rail rule keeps Rail traffic, so trains still connect through a crossing, tunnel or
        // station built on the line.
        solver.RegisterColorMatchPattern(BuildingType.Rail,       PaintingColor.Grey,   BuildingType.TrainCrossing,      Rail,      true,    false, 1,     true);
        solver.RegisterColorMatchPattern(BuildingType.Rail,       PaintingColor.Green,  BuildingType.RailTunnel,         Rail,      true,    false, 1,     true);
        solver.RegisterColorMatchPattern(BuildingType.Rail,       PaintingColor.Red,    BuildingType.TrainStation,       Rail,      true,    false, 1,     true);
        // Grey on trees gives a road through the forest, with Road traffic but still walkable.
        solver.RegisterColorMatchPattern(BuildingType.Trees,      PaintingColor.Grey,   BuildingType.ForestRoad,         Road,      false,   false, 1,     true);

        // Bridges keep the water flag yet are walkable; IsOpen checks walkable first, so animals
        // cross a bridge on foot with no boat.
        solver.RegisterColorMatchPattern(BuildingType.Water,      PaintingColor.Grey,   BuildingType.RoadBridge,         Road,      true,    true,  1,     true);
        // Grey on a road bridge gives a rail bridge, the same road-then-rail step as on land.
        solver.RegisterColorMatchPattern(BuildingType.RoadBridge, PaintingColor.Grey,   BuildingType.RailBridge,         Rail,      true,    true,  1,     true);
        // Red on water gives a harbour that keeps Boat traffic; the other water buildings below
        // carry no traffic.
        solver.RegisterColorMatchPattern(BuildingType.Water,      PaintingColor.Red,    BuildingType.Harbour,            Boat,      false,   true,  1,     false);
        solver.RegisterColorMatchPattern(BuildingType.Water,      PaintingColor.Green,  BuildingType.WaterLotus,         NoTraffic, false,   true,  1,     false);
        solver.RegisterColorMatchPattern(BuildingType.Water,      PaintingColor.Yellow, BuildingType.FloatingRestaurant, NoTraffic, false,   true,  1,     false);
        solver.RegisterColorMatchPattern(BuildingType.Water,      PaintingColor.Orange, BuildingType.WaterMill,          NoTraffic, false,   true,  1,     false);

        // No house upgrade is walkable; an animal gets into one only when its building takes
        // animals (AnimalPathPlanner.TakesAnimals), and only while seats are free.
        solver.RegisterColorMatchPattern(BuildingType.House,      PaintingColor.Red,    BuildingType.FireDepartment,     NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.House,      PaintingColor.Blue,   BuildingType.PoliceStation,      NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.House,      PaintingColor.Pink,   BuildingType.Hospital,           NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.House,      PaintingColor.Grey,   BuildingType.Factory,            NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.House,      PaintingColor.Orange, BuildingType.School,             NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.House,      PaintingColor.Yellow, BuildingType.Shop,               NoTraffic, false,   false, 1,     false);
        // Shop is itself an upgrade of House, so a shop type takes yellow on a house and then a
        // second colour.
        solver.RegisterColorMatchPattern(BuildingType.Shop,       PaintingColor.Pink,   BuildingType.IceCreamShop,       NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.Shop,       PaintingColor.Grey,   BuildingType.CarShop,            NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.Shop,       PaintingColor.Green,  BuildingType.BicyleShop,         NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.Shop,       PaintingColor.Blue,   BuildingType.UmbrellaShop,       NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.Shop,       PaintingColor.Red,    BuildingType.NewsPaper,          NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.Shop,       PaintingColor.Orange, BuildingType.Market,             NoTraffic, false,   false, 1,     false);

        // Flower upgrades stay walkable, like the flowers; the farm buildings below are not,
        // though farmland is.
        solver.RegisterColorMatchPattern(BuildingType.Flowers,    PaintingColor.Grey,   BuildingType.Statue,             NoTraffic, false,   false, 1,     true);
        solver.RegisterColorMatchPattern(BuildingType.Flowers,    PaintingColor.Blue,   BuildingType.Fountain,           NoTraffic, false,   false, 1,     true);
        solver.RegisterColorMatchPattern(BuildingType.FarmLand,   PaintingColor.Grey,   BuildingType.WindMill,           NoTraffic, false,   false, 1,     false);
        solver.RegisterColorMatchPattern(BuildingType.FarmLand,   PaintingColor.Green,  BuildingType.GreenHouse,         NoTraffic, false,   false, 1,     false);
        // Play ground upgrades stay walkable, like the play ground.
        solver.RegisterColorMatchPattern(BuildingType.PlayGround, PaintingColor.Grey,   BuildingType.SkatePark,          NoTraffic, false,   false, 1,     true);
        solver.RegisterColorMatchPattern(BuildingType.PlayGround, PaintingColor.Green,  BuildingType.SoccerField,        NoTraffic, false,   false, 1,     true);

        // A block of the same building:        source                   result                  width height amount
        solver.RegisterAreaMatchPatternSingleReplace(BuildingType.Trees,      BuildingType.Park,      2,    2,     1);
        // Four houses in a 2 by 2 block become one apartment, as four tree cells become a park.
        solver.RegisterAreaMatchPatternSingleReplace(BuildingType.House,      BuildingType.Appartment, 2,   2,     1);
        solver.RegisterAreaMatchPatternSingleReplace(BuildingType.Shop,       BuildingType.Mall,      2,    2,     1);
        solver.RegisterAreaMatchPatternSingleReplace(BuildingType.PlayGround, BuildingType.ThemePark, 2,    2,     1);

        // A block plus one colour on one of its cells. The wide airport goes first: it becomes the
        // road's primary block rule, which the combination book leaves out for its width, and the
        // tall one takes the book's place.
        //                                source                   result                          width height colour              amount
        solver.RegisterAreaMatchPlusColor(BuildingType.Road,       BuildingType.AirportHorizontal, 3,    2,     PaintingColor.Blue,  1);
        // The tall airport is the wide one turned: 2 columns by 3 rows instead of 3 by 2, from the
        // same road block plus blue.
        solver.RegisterAreaMatchPlusColor(BuildingType.Road,       BuildingType.AirportVertical,   2,    3,     PaintingColor.Blue,  1);
        // Pairs the two airport types, tall first; it runs after both airport rules are
        // registered.
        solver.SetEquivalents(BuildingType.AirportVertical, BuildingType.AirportHorizontal);
    }
}
