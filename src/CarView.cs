/*
 * Road-traffic version of GenericVehicleView, kept as a static instance registered in Awake before
 * base.Awake runs. Initialize configures the base for road traffic and subscribes to house
 * appearance events, and OnDestroy unsubscribes from them. A service vehicle may spawn only while
 * ServiceBuildingLogic reports its service type on screen, and any other vehicle is always
 * allowed. When no road vehicle is present and a newly built road finishes its transition beside a
 * connecting road, one PlainVehicle appears on it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarView : GenericVehicleView
{
    #region Constants
    #endregion

    #region Inspector
    #endregion

    #region Fields
    private static CarView instance;
    
    private MapCell baseCell;
    #endregion

    #region Methods
    public static CarView GetInstance()
    {
        return CarView.instance;
    }

    protected override void Awake()
    {
        CarView.instance = this;
        base.Awake();
    }

    public void Initialize()
    {
        this.Initialize(MapCell.TrafficType.Road);

        House.onAppearAny += this.OnAppearAny;
    }
    #endregion

    #region Generic vehicle view
    protected override bool CheckVehicleAllowedToSpawn(Vehicle vehicle)
    {
        ServiceVehicle serviceVehicle = vehicle as ServiceVehicle;
        if (serviceVehicle != null)
        {
            return ServiceBuildingLogic.TypePresentOnScreen(serviceVehicle.GetServiceType());
        }
        
        return true;
    }
    #endregion

    #region Events
    private void OnAppearAny(House house, House.AppearanceEvent e)
    {
        // Returns early when Vehicle.IsInstancePresent reports a road vehicle, so this path only
        // seeds the first car.
        if (Vehicle.IsInstancePresent(this.GetTrafficType()))
        {
            return;
        }

        if (house.buildingType == BuildingType.Road && e == House.AppearanceEvent.TransitionEnd)
        {
            // Skips cells that were already roads before this building was set.
            if (house.GetCurrentCell().prevBuildingID != BuildingType.Road)
            {
                // Stored in a field because IsRoad, passed as a callback, reads it, so it must be
                // set before FindValidCellAround runs.
                this.baseCell = house.GetCurrentCell();
                var connectedRoad = MapCellHelper.FindValidCellAround(this.baseCell, 
                                                                   this.IsRoad, 
                                                                   false);
                if (connectedRoad != null)
                {
                    List<Vehicle> vehicles = GetVehicles();
                    foreach (Vehicle ve in vehicles)
                    {
                        if(ve is PlainVehicle)
                        {
                            ve.AppearAt(this.baseCell);
                            // Stops after the first PlainVehicle, so at most one car appears per
                            // event.
                            break;
                        }
                    }
                }
            }
        }
    }

    private bool IsRoad(MapCell cell)
    {
        return MapCellHelper.CanTrafficConnect(cell, 
                                               this.baseCell, 
                                               MapCell.TrafficType.Road);
    }
    #endregion

    #region Utility
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The event is static, so without this removal a destroyed view would still receive house
        // events.
        House.onAppearAny -= this.OnAppearAny;
    }
    #endregion
}
