/*
 * Drives the game scene through the shared host and checks animal behaviour from the log lines the
 * game writes: which cells animals walk on, which buildings they enter and leave, and which
 * vehicles carry them away. The constructor starts the scene and turns spawning off, so each test
 * works only with the animals that already exist. Most tests paint a small layout with Paint,
 * wait, then isolate one animal with OnlyAnimalAt or ImmediateAppearAtBuilding and read its lines
 * from a cleared log. The map wraps at 36 columns, so column 35 is the western neighbour of column
 * 0.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AnimalTests : GameTest
{
    public AnimalTests()
    {
        host.Start("game");
        host.Wait(1);
        // With spawning off, no new animal joins mid-test, so the animals a test collects or hides
        // stay the whole set.
        AnimalsView.GetInstance().ToggleAllowSpawn(false);
    }

    /// <summary>
    /// Paints through MapData directly, by cell coordinates, with no screen taps.
    /// </summary>
    private static void Paint(PaintingColor color, int x, int y) { MapData.GetInstance().ApplyColorAt(color, Cell(x, y)); }

    /// <summary>Hides every animal but one, which sets off from the cell.</summary>
    private static GameAnimal OnlyAnimalAt(int x, int y)
    {
        // Every animal is hidden first, the returned one included, so it reappears alone and no
        // other animal's lines mix into the log.
        foreach (GameAnimal other in GameAnimal.GetAllAnimals()) other.Hide();
        GameAnimal animal = GameAnimal.GetAllAnimals()[0];
        animal.AppearAt(Cell(x, y), true);
        return animal;
    }

    [Fact]
    public void AnAnimalDoesNotWalkOntoAHouse()
    {
        // A wall of houses round the whole map on row 4.
        for (int x = 0; x < MapData.GetInstance().GetWidth(); x++) Paint(PaintingColor.Red, x, 4);
        // The start cells below are read only after this wait, so they are taken with the wall
        // already standing.
        host.Wait(0.5f);

        Dictionary<GameAnimal, MapCell> start = new Dictionary<GameAnimal, MapCell>();
        foreach (GameAnimal animal in GameAnimal.GetAllAnimals())
        {
            // Only animals present now are tracked, and the next assert needs at least one.
            if (animal.IsPresent()) start[animal] = animal.GetCurrentCell();
        }
        Assert.NotEmpty(start);
        bool walked = false;
        // Thirty checks half a second apart watch the animals for about fifteen seconds.
        for (int i = 0; i < 30; i++)
        {
            host.Wait(0.5f);
            foreach (KeyValuePair<GameAnimal, MapCell> s in start)
            {
                // One that walked off the view's edge has been hidden.
                if (!s.Key.IsPresent()) continue;
                MapCell cell = s.Key.GetCurrentCell();
                Assert.NotEqual(4, cell.yIndex);
                // An animal that started below row 4, say on row 2, must still be below it, and
                // one above must stay above, so none crossed the wall.
                Assert.Equal(s.Value.yIndex < 4, cell.yIndex < 4);
                // walked guards against a run where no animal moved at all, which would pass the
                // row checks trivially.
                walked |= cell != s.Value;
            }
        }
        Assert.True(walked);
    }

    [Fact]
    public void AnAnimalGoesIntoAShopAndComesOutButNotIntoAHouse()
    {
        // A shop south of (0, 3), houses on its other sides.
        Paint(PaintingColor.Red, 0, 2);
        // Yellow over the fresh house at (0, 2) makes it a shop; the Red cells that follow close
        // the north, east and west sides of (0, 3), west being column 35 across the wrap.
        Paint(PaintingColor.Yellow, 0, 2);
        Paint(PaintingColor.Red, 0, 4);
        Paint(PaintingColor.Red, 1, 3);
        Paint(PaintingColor.Red, 35, 3);
        // The new shop's own animal shows itself for two seconds.
        host.Wait(3);
        // The shop's own animal must have gone in and be gone again, leaving no attached animal,
        // before the test's animal is placed.
        Assert.Contains(log, l => l.Contains(" goes into Shop at (0, 2)"));
        Assert.Equal(0, Cell(0, 2).building.GetLogic().GetNumAttachedAnimals());

        // Clearing the log means the checks below see only what happens after the animal is
        // placed.
        log.Clear();
        GameAnimal animal = OnlyAnimalAt(0, 3);
        host.Wait(7);

        Assert.Contains("Log: Animal: " + animal.name + " goes into Shop at (0, 2)", log);
        Assert.Contains("Log: Animal: " + animal.name + " leaves Shop on foot", log);
        Assert.DoesNotContain(log, l => l.Contains("goes into House"));
    }

    [Fact]
    public void AShopDeletedWhileItsAnimalIsSeatedPlaysNoAnimalEvent()
    {
        Paint(PaintingColor.Red, 0, 2);
        Paint(PaintingColor.Yellow, 0, 2);
        // Waits until the shop's own animal is seated, so the delete below hits it mid-stay.
        WaitFor(() => Cell(0, 2).building.GetLogic().GetNumAttachedAnimals() == 1);

        // The seat's wave event is half a second into its clip.
        log.Clear();
        MapData.GetInstance().DeleteAt(0, 2);
        host.Wait(3);
        // The seated animal must be sent away and the pending event must raise no exception once
        // its shop is gone.
        Assert.Contains(log, l => l.Contains(" leaves Shop and goes away"));
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void AnAnimalWaitingAtTheAirportLeavesWithAPlane()
    {
        // A 3 by 2 road block over columns 0 to 2, rows 2 and 3; Blue on one of its cells turns
        // the whole block into an airport, and the houses at (0, 4), (2, 4) and (1, 5) fence in
        // (1, 4) so its only way is south into it.
        for (int x = 0; x < 3; x++) for (int y = 2; y < 4; y++) Paint(PaintingColor.Grey, x, y);
        Paint(PaintingColor.Blue, 0, 2);
        Paint(PaintingColor.Red, 0, 4);
        Paint(PaintingColor.Red, 2, 4);
        Paint(PaintingColor.Red, 1, 5);
        host.Wait(1);
        Assert.Equal(BuildingType.AirportHorizontal, Cell(1, 3).buildingID);

        GameAnimal animal = OnlyAnimalAt(1, 4);
        // Twenty seconds gives time for a plane to come, take the animal and take off.
        host.Wait(20);
        Assert.Contains("Log: Animal: " + animal.name + " goes into AirportHorizontal at (1, 3)", log);
        Assert.Contains("Log: Animal: " + animal.name + " leaves AirportHorizontal and goes away", log);
        Assert.Contains(log, l => l.Contains("takes off"));
    }

    /// <summary>A straight road on row 3 with a bus stop at column 0, and no animal but the one
    /// put into it.</summary>
    private void WaitingAtABusStop()
    {
        // x % 36 turns 34..38 into columns 34, 35, 0, 1 and 2, a road across the wrap with column
        // 0 in the middle; Red on that middle road cell then gives the bus stop.
        for (int x = 34; x < 39; x++) Paint(PaintingColor.Grey, x % 36, 3);
        Paint(PaintingColor.Red, 0, 3);
        host.Wait(1);
        Assert.Equal(BuildingType.BusStop, Cell(0, 3).buildingID);
        // All animals are hidden and the log cleared before one is put straight into the stop, so
        // the bus lines that follow come from its call.
        foreach (GameAnimal other in GameAnimal.GetAllAnimals()) other.Hide();
        log.Clear();
        GameAnimal.GetAllAnimals()[0].ImmediateAppearAtBuilding(Cell(0, 3).building);
    }

    [Fact]
    public void AnAnimalComingWhileTheBusIsOnItsWayCallsNoOtherBus()
    {
        WaitingAtABusStop();
        BusStopLogic stop = (BusStopLogic)Cell(0, 3).building.GetLogic();
        // The called bus comes from the west.
        WaitFor(() => log.Exists(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"Bus\d appears at \(35, 3\)")));
        // A second animal arrives while the called bus is already on the map; the stop must
        // schedule no further CallBus for it.
        GameAnimal.GetAllAnimals()[1].ImmediateAppearAtBuilding(Cell(0, 3).building);
        Assert.False(stop.IsInvoking("CallBus"));
        // Within five seconds the second animal has left the stop.
        host.Wait(5);
        Assert.Contains("Log: Animal: " + GameAnimal.GetAllAnimals()[1].name + " leaves BusStop and goes away", log);
    }

    [Fact]
    public void ASecondBusAtAStopWhereOneWaitsDrivesOnAndBothLeave()
    {
        WaitingAtABusStop();
        WaitFor(() => log.Exists(l => l.Contains(" stops at (0, 3)")));
        // Takes the name of the bus that stopped, for example Bus1, from its log line; the other
        // of the two buses is then found by name.
        string waiting = System.Text.RegularExpressions.Regex.Match(log.Find(l => l.Contains(" stops at (0, 3)")), @"Bus\d").Value;
        Bus other = GameObject.Find(waiting == "Bus1" ? "Bus2" : "Bus1").GetComponent<Bus>();
        // The other bus is hidden and put straight at the stop, so two buses meet where one
        // already waits.
        other.GetComponent<Vehicle>().Hide();
        other.AppearAt((BusStopLogic)Cell(0, 3).building.GetLogic());
        host.Wait(3);
        Assert.Contains("Log: Vehicle: " + waiting + " drives on", log);
        Assert.Contains("Log: Vehicle: " + other.name + " drives on", log);
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void AStationDeletedWhileItsAnimalWaitsCallsNoTrain()
    {
        for (int x = 34; x < 39; x++) Paint(PaintingColor.Grey, x % 36, 4);
        // The second pass of Grey over the same cells turns the fresh road into rail, so Red on
        // column 0 gives a train station.
        for (int x = 34; x < 39; x++) Paint(PaintingColor.Grey, x % 36, 4);
        Paint(PaintingColor.Red, 0, 4);
        host.Wait(1);
        Assert.Equal(BuildingType.TrainStation, Cell(0, 4).buildingID);
        HouseLogic station = Cell(0, 4).building.GetLogic();
        GameAnimal.GetAllAnimals()[0].ImmediateAppearAtBuilding(Cell(0, 4).building);
        // The arriving animal leaves a CallBus invoke pending on the station.
        Assert.True(station.IsInvoking("CallBus"));

        // No wait follows the delete, so the pending call must be cancelled by DeleteAt itself.
        MapData.GetInstance().DeleteAt(0, 4);
        Assert.False(station.IsInvoking("CallBus"));
    }

    [Fact]
    public void TwoCustomersInAShopBothComeOut()
    {
        Paint(PaintingColor.Red, 0, 2);
        Paint(PaintingColor.Yellow, 0, 2);
        WaitFor(() => Cell(0, 2).building.GetLogic().GetNumAttachedAnimals() == 1);
        // Three more seconds let the shop's own animal end its stay, as in the shop test above,
        // before every animal is hidden.
        host.Wait(3);
        foreach (GameAnimal other in GameAnimal.GetAllAnimals()) other.Hide();
        log.Clear();

        GameAnimal first = GameAnimal.GetAllAnimals()[0], second = GameAnimal.GetAllAnimals()[1];
        first.ImmediateAppearAtBuilding(Cell(0, 2).building);
        host.Wait(1);
        // The second customer arrives while the first is still inside, so their stays overlap.
        second.ImmediateAppearAtBuilding(Cell(0, 2).building);
        host.Wait(4);
        Assert.Contains("Log: Animal: " + first.name + " leaves Shop on foot", log);
        Assert.Contains("Log: Animal: " + second.name + " leaves Shop on foot", log);
        // After the overlapping visits the first animal's scale must be back to its normal size.
        Assert.Equal(Vector3.one * first.normalScale, first.GetTransform().localScale);
    }

    [Fact]
    public void AnAnimalCrossesWaterOnABoat()
    {
        // Blue on columns 0 to 5 of row 5 lays water north of row 4; the houses at (1, 4), (3, 4)
        // and (2, 3) leave (2, 4) no open neighbour but the water.
        for (int x = 0; x < 6; x++) Paint(PaintingColor.Blue, x, 5);
        Paint(PaintingColor.Red, 1, 4);
        Paint(PaintingColor.Red, 3, 4);
        Paint(PaintingColor.Red, 2, 3);
        host.Wait(1);

        GameAnimal animal = OnlyAnimalAt(2, 4);
        host.Wait(15);
        // StartsWith is used because the line goes on after the boat's name.
        Assert.Contains(log, l => l.StartsWith("Log: Animal: " + animal.name + " rides AnimalBoat"));
        Assert.Contains(log, l => l.StartsWith("Log: Animal: " + animal.name + " gets off AnimalBoat"));
    }
}
