/*
 * Tests of traffic on maps painted by the test. Vehicle routes are rebuilt from the log and
 * checked to follow connected road or rail. Other tests follow a train through a level crossing, a
 * plane's visit to an airport, vehicle stops and steering events, and which service vehicles
 * appear. Each test starts in a game scene that has run for four seconds.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Traffic in the game scene: cars, trains, crossings and planes on painted maps.</summary>
public class TrafficTests : GameTest
{
    public TrafficTests()
    {
        host.Start("game");
        host.Wait(4);
    }

    /// <summary>Paints the cells (column, row pairs) with the colour, as the painter applies it.</summary>
    private void Paint(PaintingColor color, params int[] cells)
    {
        // Reads the cells as pairs, so an odd count makes cells[i + 1] go out of range. It waits a
        // second afterwards so the painting takes effect.
        for (int i = 0; i < cells.Length; i += 2) MapData.GetInstance().ApplyColorAt(color, Cell(cells[i], cells[i + 1]));
        host.Wait(1);
    }

    /// <summary>The cells each vehicle entered, in order, from the log.</summary>
    private Dictionary<string, List<MapCell>> Routes()
    {
        Dictionary<string, List<MapCell>> routes = new Dictionary<string, List<MapCell>>();
        foreach (string line in log)
        {
            Match m = Regex.Match(line, @"Vehicle: (\w+) (appears at|enters) \((\d+), (\d+)\)");
            if (!m.Success) continue;
            string name = m.Groups[1].Value;
            // Appearing again starts a fresh list. A vehicle that reappears elsewhere therefore
            // never has its old and new paths joined into one route.
            if (!routes.ContainsKey(name) || m.Groups[2].Value == "appears at") routes[name] = new List<MapCell>();
            routes[name].Add(Cell(int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value)));
        }
        return routes;
    }

    [Fact]
    public void ACarDrivesRoundAPaintedRoadLoop()
    {
        // Picks grey, which paints roads.
        host.Tap(51f, 707f);
        // Eight cells forming a closed square ring.
        foreach (Vector2 p in new[] { new Vector2(477, 349), new Vector2(547, 349), new Vector2(617, 349), new Vector2(617, 419),
            new Vector2(617, 489), new Vector2(547, 489), new Vector2(477, 489), new Vector2(477, 419) }) host.Tap(p.x, p.y);
        host.Wait(8);

        List<MapCell> route = Routes()["PlainCar1"];
        // At least five cells, so the car has really driven some way along the ring.
        Assert.True(route.Count >= 5);
        for (int i = 1; i < route.Count; i++) Assert.True(MapCellHelper.CanTrafficConnect(route[i - 1], route[i], MapCell.TrafficType.Road));
        Assert.Contains("Log: Vehicle: PlainCar2 appears at", string.Join("\n", log));
    }

    [Fact]
    public void VehiclesKeepToConnectedRoadOrRail()
    {
        // A rail on row 4 and beside it a road on row 3 with a branch down; all ends are dead ends.
        Paint(PaintingColor.Grey, 34, 4, 35, 4, 0, 4, 1, 4, 2, 4);
        // Row 4 gets a second grey coat and row 3 gets only one. The routes are checked below
        // against row 4 as rail and row 3 as road.
        Paint(PaintingColor.Grey, 34, 4, 35, 4, 0, 4, 1, 4, 2, 4);
        Paint(PaintingColor.Grey, 34, 3, 35, 3, 0, 3, 1, 3, 2, 3, 0, 2);
        // Clearing the log keeps only the routes driven on the finished map.
        log.Clear();
        host.Wait(20);

        Dictionary<string, List<MapCell>> routes = Routes();
        Assert.True(routes["Train"].Count >= 5);
        Assert.Contains(routes, r => r.Key.StartsWith("PlainCar") && r.Value.Count >= 5);
        foreach (KeyValuePair<string, List<MapCell>> route in routes)
        {
            // Only the train is checked against rail; every car is checked against road.
            MapCell.TrafficType type = route.Key == "Train" ? MapCell.TrafficType.Rail : MapCell.TrafficType.Road;
            for (int i = 1; i < route.Value.Count; i++)
            {
                Assert.True(MapCellHelper.CanTrafficConnect(route.Value[i - 1], route.Value[i], type), route.Key + " left its " + type);
            }
        }
    }

    [Fact]
    public void TheCrossingClosesForATrainAndOpensAfterItWhileACarWaits()
    {
        // A rail on row 4 with a crossing at column 35 and a station at column 1; a road crosses it.
        Paint(PaintingColor.Grey, 34, 4, 35, 4, 0, 4, 1, 4, 2, 4);
        Paint(PaintingColor.Grey, 34, 4, 35, 4, 0, 4, 1, 4, 2, 4);
        // A third coat on the cell where the road crosses the rail, which the comment above places
        // at column 35.
        Paint(PaintingColor.Grey, 35, 4);
        Paint(PaintingColor.Red, 1, 4);
        Paint(PaintingColor.Grey, 35, 2, 35, 3, 35, 5, 35, 6);
        int start = log.Count;
        host.Wait(40);

        Assert.Contains("Log: Vehicle: Train stops at (1, 4)", log);
        // Searching from the closing onwards orders the three events: the crossing closes, the
        // train enters and then it opens.
        int closes = log.IndexOf("Log: TrainCrossing at (35, 4) closes", start);
        int opens = log.IndexOf("Log: TrainCrossing at (35, 4) opens", closes);
        Assert.InRange(log.IndexOf("Log: Vehicle: Train enters (35, 4)", closes), closes, opens);

        // A car waiting on either side of the crossing, at row 3 or row 5.
        int stop = log.FindIndex(start, l => Regex.IsMatch(l, @"Vehicle: \w+ stops at \(35, [35]\)"));
        Assert.True(stop > 0);
        // Searching back from the car's stop, the last crossing event must be a closing: the car
        // stopped because the crossing was closed.
        Assert.EndsWith("closes", log[log.FindLastIndex(stop, l => l.Contains("TrainCrossing"))]);
        opens = log.IndexOf("Log: TrainCrossing at (35, 4) opens", stop);
        string car = Regex.Match(log[stop], @"Vehicle: \w+").Value;
        // The car drives on only at or after the next opening.
        Assert.InRange(log.IndexOf("Log: " + car + " drives on", stop), opens, log.Count);
        Assert.DoesNotContain("Warning: Vehicle.Resume: Currently not in stopped state!", log);
    }

    [Fact]
    public void AnAirportCallsAPlaneThatLandsAndTakesOff()
    {
        Paint(PaintingColor.Grey, 35, 3, 0, 3, 1, 3, 35, 4, 0, 4, 1, 4);
        Paint(PaintingColor.Blue, 0, 3);
        Assert.Equal(BuildingType.AirportHorizontal, Cell(35, 3).buildingID);
        host.Wait(8);

        string landed = log.Find(l => l.EndsWith(" has landed"));
        Assert.NotNull(landed);
        string plane = Regex.Match(landed, @"Airplane\d").Value;
        Assert.Contains("Log: Airplane: " + plane + " lands at the airport at (35, 3)", log);
        // The take-off is logged after the landing.
        Assert.True(log.IndexOf("Log: Airplane: " + plane + " has taken off") > log.IndexOf(landed));
        // After take-off the plane is placed at a height of 10000.
        Assert.Equal(10000f, GameObject.Find(plane).transform.position.y);
    }

    [Fact]
    public void AnAirportClaimedByAPlaneIsFreeAgainAfterTheVisit()
    {
        Paint(PaintingColor.Grey, 35, 3, 0, 3, 1, 3, 35, 4, 0, 4, 1, 4);
        Paint(PaintingColor.Blue, 0, 3);
        host.Wait(8);
        // Once the first visit is over, the airport is free again.
        Assert.Equal(1, AirportLogic.GetAvailableAmount());

        log.Clear();
        Airplane plane = Airplane.TryClaim();
        // A plane and the airport are claimed directly, without waiting for the game to send one.
        plane.LandAt(AirportLogic.TryClaim(plane));
        // While the plane holds the claim, no airport is available.
        Assert.Equal(0, AirportLogic.GetAvailableAmount());
        WaitFor(() => log.Contains("Log: Airplane: " + plane.name + " has taken off"));
        Assert.Equal(1, AirportLogic.GetAvailableAmount());
    }

    /// <summary>The loop of the README round column 0, row 4, and its first car.</summary>
    private Vehicle CarOnALoop()
    {
        // Eight road cells round column 0, row 4, with column 35 next to column 0.
        Paint(PaintingColor.Grey, 35, 3, 0, 3, 1, 3, 1, 4, 1, 5, 0, 5, 35, 5, 35, 4);
        host.Wait(3);
        return GameObject.Find("PlainCar1").GetComponent<Vehicle>();
    }

    [Fact]
    public void ACarStoppedTwiceDrivesOnWhenResumed()
    {
        Vehicle car = CarOnALoop();
        car.Stop();
        car.Stop();
        // A single resume has to undo both stops.
        car.Resume();
        log.Clear();
        host.Wait(3);
        Assert.Contains(log, l => l.StartsWith("Log: Vehicle: PlainCar1 enters"));
    }

    [Fact]
    public void EachSteerEndFollowsItsSteerStart()
    {
        Vehicle car = CarOnALoop();
        List<string> steps = new List<string>();
        car.onSteerStart += is180 => steps.Add("start");
        car.onSteerEnd += () => steps.Add("end");
        host.Wait(10);
        Assert.Contains("end", steps);
        // Starts fall on even places and ends on odd ones, so every end comes after its own start.
        for (int i = 0; i < steps.Count; i++) Assert.Equal(i % 2 == 0 ? "start" : "end", steps[i]);
    }

    [Fact]
    public void AServiceVehicleComesOnlyForAStationInView()
    {
        Paint(PaintingColor.Red, 0, 4);
        // Two red coats turn the cell into a fire department.
        Paint(PaintingColor.Red, 0, 4);
        Assert.Equal(BuildingType.FireDepartment, Cell(0, 4).buildingID);
        Paint(PaintingColor.Grey, 35, 3, 0, 3, 1, 3, 1, 4, 1, 5, 0, 5, 35, 5, 35, 4);
        host.Wait(10);

        // The police car comes before the fire truck in the view's pool, but has no station.
        Assert.Contains(log, l => l.Contains("FireTruck appears"));
        // Although the police car comes first in the pool, it never appears, because it has no
        // station.
        Assert.DoesNotContain(log, l => l.Contains("PoliceCar appears"));
    }
}
