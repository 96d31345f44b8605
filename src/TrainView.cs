/*
 * Rail-vehicle view kept as a static instance. After Initialize it listens to every house
 * appearance event, and while no Train is present it places its first vehicle on the cell of a
 * rail house that has a connectable rail neighbour.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainView : GenericVehicleView
{
    private static TrainView instance;

    MapCell baseCell;

    protected override void Awake() {
        instance = this;
        base.Awake();
    }

    public static TrainView GetInstance() {
        return instance;
    }

    public void Initialize() {
        base.Initialize(MapCell.TrafficType.Rail);
        House.onAppearAny += OnAppearAny;
    }


    private void OnAppearAny(House house, House.AppearanceEvent e) {

        if (Train.IsInstancePresent())
            return;

        if (house.buildingType == BuildingType.Rail) {
            baseCell = house.GetCurrentCell();
            // IsRail compares against the baseCell field, so the field is set before the search.
            MapCell nextCell = MapCellHelper.FindValidCellAround(baseCell,IsRail,false);
            if (nextCell != null) {                
                List<Vehicle> vehicles = GetVehicles();
                vehicles[0].AppearAt(baseCell);
            }
        }
    }

    private bool IsRail(MapCell cell) {
        return cell.trafficType == MapCell.TrafficType.Rail && MapCellHelper.CanTrafficConnect(cell, baseCell);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Removes the static handler so a destroyed view is no longer called.
        House.onAppearAny -= OnAppearAny;
    }    
}
