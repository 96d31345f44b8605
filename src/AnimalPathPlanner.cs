using UnityEngine;

/*
 *	The generic path planner as an animal walks it: ground the rules make walkable, buildings
 *	that take animals while a seat is free, and water only where a boat can take it.
 */
public class AnimalPathPlanner : GenericPathPlanner
{
    private GameAnimal animal;

    private bool goingIntoBuilding;
    private bool crossingWater;
    private bool valid;
    private bool isCrossingWater;
    private bool isOccupied;
    private bool ret;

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
        ret = IsOpen(GetCurrentCell());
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
        valid = IsOpen(newTargetCell);
        isOccupied = newTargetCell.occupants.Count > 0;

        if (valid && goingIntoBuilding)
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
        House house = cell.buildingMainCell.building;
        goingIntoBuilding = house != null && house.CanAttachAnimal() && house.GetLogic() != null;
        if (goingIntoBuilding || cell.buildingID == BuildingType.None)
        {
            return true;
        }

        BuildingData data = MatchSolver.GetInstance().GetDataForType(cell.buildingID);
        if (data.isWalkable)
        {
            return true;
        }

        isCrossingWater = data.isWater && cell.trafficType == MapCell.TrafficType.Boat;
        crossingWater = isCrossingWater && AnimalBoat.IsAvailable() && HasWayOn(cell, MapCell.TrafficType.Boat);
        return crossingWater;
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
