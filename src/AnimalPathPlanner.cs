using UnityEngine;

/*
 *	The generic path planner as an animal walks it: ground the rules make walkable, buildings
 *	that take animals while a seat is free, and water only where a boat can take it.
 */
public class AnimalPathPlanner : GenericPathPlanner
{
    private GameAnimal animal;

    public AnimalPathPlanner(Transform _transform, GameAnimal _animal)
        : base(_transform)
    {
        animal = _animal;
    }

    /// <summary>
    /// After a building changed: the cell the animal stands on and the one it walks to are still
    /// open to it.
    /// </summary>
    public override bool CheckPathValid()
    {
        bool ret = IsOpen(GetCurrentCell());
        if (ret && GetTargetCell() != null)
        {
            ret = IsOpen(GetTargetCell());
        }
        return ret;
    }

    /// <summary>
    /// An occupied cell is only a backup, and a building is entered only while it has fewer animals
    /// on its cell than seats.
    /// </summary>
    protected override bool ValidateCellFunction(MapCell fromCell, MapCell newTargetCell, out bool useAsBackup)
    {
        useAsBackup = false;
        bool valid = IsOpen(newTargetCell);
        bool isOccupied = newTargetCell.occupants.Count > 0;

        if (valid && TakesAnimals(newTargetCell))
        {
            valid = newTargetCell.occupants.Count < newTargetCell.buildingMainCell.building.GetLogic().GetAttachPoints().Length;
        }
        else if (valid && isOccupied)
        {
            useAsBackup = true;
        }

        return valid;
    }

    /// <summary>
    /// Open: grass and beach, a building the rules make walkable, a building that takes animals,
    /// or water with a free boat and room to sail.
    /// </summary>
    public bool IsOpen(MapCell cell)
    {
        if (TakesAnimals(cell) || cell.buildingID == BuildingType.None)
        {
            return true;
        }

        BuildingData data = MatchSolver.GetInstance().GetDataForType(cell.buildingID);
        if (data.isWalkable)
        {
            return true;
        }

        return data.isWater && cell.trafficType == MapCell.TrafficType.Boat && AnimalBoat.IsAvailable() && HasWayOn(cell, MapCell.TrafficType.Boat);
    }

    /// <summary>
    /// The cell's building is one that animals go into.
    /// </summary>
    public static bool TakesAnimals(MapCell cell)
    {
        House house = cell.buildingMainCell.building;
        return house != null && house.CanAttachAnimal() && house.GetLogic() != null;
    }

    /// <summary>
    /// A ride of that traffic type can go on from the cell to a neighbour.
    /// </summary>
    public static bool HasWayOn(MapCell cell, MapCell.TrafficType trafficType)
    {
        return MapCellHelper.FindValidCellAround(cell, c => MapCellHelper.CanTrafficConnect(cell, c, trafficType), false) != null;
    }

    /// <summary>
    /// The animal is listed on both its current and target cell, as a vehicle is.
    /// </summary>
    protected override void SetCurrentCell(MapCell cell)
    {
        if (GetCurrentCell() != null)
        {
            GetCurrentCell().occupants.Remove(animal);
        }
        if (cell != null)
        {
            cell.occupants.Add(animal);
        }
        base.SetCurrentCell(cell);
    }

    protected override void SetTargetCell(MapCell cell)
    {
        if (GetTargetCell() != null)
        {
            GetTargetCell().occupants.Remove(animal);
        }
        if (cell != null)
        {
            cell.occupants.Add(animal);
        }
        base.SetTargetCell(cell);
    }

    public void SetNextTarget(MapCell cell)
    {
        SetTargetCell(cell);
    }
}
