/*
 * Registers the vehicle in the vehicles collection of both its current cell and its target cell,
 * and moves the entry each time either cell changes. A candidate cell must let the vehicle's
 * traffic type connect from the previous cell; an occupied candidate is kept but flagged as a
 * backup. CheckPathValid lets Vehicle leave the map once the last cell and the target no longer
 * connect.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 *	This class extends the generic path planner with useful things for vehicles.
 */
public class VehiclePathPlanner : GenericPathPlanner
{
    private Vehicle vehicle;
    private MapCell.TrafficType trafficType;

    private bool goingOutOfBuilding;
    private bool goingIntoBuilding;
    private bool crossingWater;
    private bool valid;
    private bool isCrossingWater;
    private bool isOccupied;
    private bool ret;

    public VehiclePathPlanner(Transform _transform, Vehicle _vehicle, MapCell.TrafficType _trafficType)
        : base(_transform)
    {
        allowOffscreen = true;
        vehicle = _vehicle;
        trafficType = _trafficType;
    }
    
    public override bool CheckPathValid()
    {
        return MapCellHelper.CanTrafficConnect(GetLastCell(), GetTargetCell(), trafficType);
    }

    protected override bool ValidateCellFunction(MapCell fromCell, MapCell newTargetCell, out bool useAsBackup)
    {
        useAsBackup = false;
        if (!MapCellHelper.CanTrafficConnect(fromCell, newTargetCell, vehicle.GetTrafficType()))
        {
            return false;
        }

        // Any registered vehicle marks the cell occupied, including one that is only heading
        // there.
        if (newTargetCell.vehicles.Count > 0)
        {
            useAsBackup = true;
        }

        return true;
    }

    protected override void SetCurrentCell(MapCell cell)
    {
        MapCell previousCell = GetCurrentCell();
        // The old entry is removed before the new one is added, so passing the same cell keeps the
        // vehicle registered there.
        if (previousCell != null)
        {
            previousCell.vehicles.Remove(vehicle);
        }

        if (cell != null)
        {
            cell.vehicles.Add(vehicle);
        }

        base.SetCurrentCell(cell);
    }

    public override void ResetAt(MapCell cell)
    {
        base.ResetAt(cell);
    }

    protected override void SetTargetCell(MapCell cell)
    {
        MapCell previousCell = GetTargetCell();
        if (previousCell != null)
        {
            previousCell.vehicles.Remove(vehicle);
        }

        if (cell != null)
        {
            cell.vehicles.Add(vehicle);
        }

        base.SetTargetCell(cell);
    }

    /// <summary>
    /// Public route for a caller-chosen target; it goes through the override so cell registration
    /// stays in step.
    /// </summary>
    public void SetNextTarget(MapCell cell)
    {
        SetTargetCell(cell);
    }
}
