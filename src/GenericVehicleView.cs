using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps vehicles of one traffic type appearing on matching visible cells as the map view scrolls,
/// through a GenericRespawningView. It also forwards building changes to the vehicles standing on
/// the changed cell.
/// </summary>
public class GenericVehicleView : MonoBehaviour
{
    // The amount of cars allowed to spawn on a new, appearing column.
    [SerializeField]
    private int maxVehicleSpawnOnNewColumn = 1;

    // The amount of seconds before a new object is spawned when the view is stationary.
    [SerializeField]
    private float viewStationarySpawnInterval = 2.0f;

    // The number of columns you need to scroll before new respawns are considered.
    [SerializeField]
    private int columnsScrolledSpawnInterval = 4;

    // The traffic type that this vehicle view handles.
    private MapCell.TrafficType trafficType;

    // Represents a read-only reference to the MapView instance.
    private MapView mapView;

    // Represents a reference to our MapData instance.
    private MapData mapData;

    // The GenericRespawningView instance for vehicles.
    private GenericRespawningView<Vehicle> respawnView;

    // A list of standby vehicles in use by this view.
    private List<Vehicle> vehicles;

    // The currently visible section of the MapView (start column).
    private int visibleStart;

    // The currently visible section of the MapView (end column).
    private int visibleEnd;

    private MapCell target;

    private int index;
    private bool doAppear;

    private Vehicle vehicle;

    /// <summary>
    /// The list exists before Initialize, so vehicles registered earlier can be collected.
    /// </summary>
    protected virtual void Awake()
    {
        vehicles = new List<Vehicle>();
    }

    /// <summary>
    /// Initializes the vehicle display manager.
    /// </summary>
    /// <param name="trafficType">The required traffic type of the road to filter on.</param>
    public virtual void Initialize(MapCell.TrafficType _trafficType)
    {
        trafficType = _trafficType;

        mapData = MapData.GetInstance();
        mapView = MapView.GetInstance();

        mapView.onUpdate += OnMapViewUpdate;
        mapData.onBuildingSet += OnBuildingSet;

        // The vehicles list passed here is the initial pool, holding everything added before
        // Initialize. The callbacks decide presence, appearing, hiding, cell suitability and
        // per-vehicle permission.
        respawnView = new GenericRespawningView<Vehicle>(vehicles, 
                        maxVehicleSpawnOnNewColumn, columnsScrolledSpawnInterval, viewStationarySpawnInterval,
                CheckVehiclePresent, AppearVehicle, HideVehicle, CheckCell, CheckVehicleAllowedToSpawn, false);
    }

    /// <summary>
    /// Before Initialize the vehicle is only queued in the local list. Afterwards it goes straight
    /// to the respawn view.
    /// </summary>
    public void AddVehicle(Vehicle vehicle)
    {
        if (respawnView == null)
        {
            vehicles.Add(vehicle);
        }
        else
        {
            respawnView.AddReusableObject(vehicle);
        }
    }

    /// <summary>
    /// respawnView is null until Initialize, so calling this earlier throws a
    /// NullReferenceException.
    /// </summary>
    public List<Vehicle> GetVehicles()
    {
        // These represent the "standby" reusable objects.
        return respawnView.GetReusableObjects();
    }

    /// <summary>
    /// Subclasses can override this to veto spawning a given vehicle; the default allows every
    /// vehicle.
    /// </summary>
    protected virtual bool CheckVehicleAllowedToSpawn(Vehicle vehicle)
    {
        return true;
    }

    /// <summary>
    /// Returns the type of traffic road that this vehicle view handles.
    /// </summary>
    /// <returns>The traffic type.</returns>
    public MapCell.TrafficType GetTrafficType()
    {
        return trafficType;
    }

    /// <summary>
    /// Checks to see if the vehicle is present and returns the cell it is on.
    /// </summary>
    /// <param name="vehicle">The vehicle to check.</param>
    /// <param name="cell">The cell the vehicle is currently on (out)</param>
    /// <returns>True if the vehicle is present.</returns>
    private bool CheckVehiclePresent(Vehicle vehicle, out MapCell cell)
    {
        cell = vehicle.GetCurrentCell();
        return vehicle.IsPresent();
    }

    /// <summary>
    /// Appears a car at a certain cell specified.
    /// </summary>
    /// <param name="cell">The cell to appear on.</param>
    private void AppearVehicle(Vehicle vehicle, MapCell cell, bool isScatter, bool isScrolling)
    {
        mapView.GetColumnsInView(out visibleStart, out visibleEnd);

        // Adjust the visible end in case the visible end is out of the bound of the map, this will
        // not be correct index, so we need to adjust it accordingly.
        visibleEnd = visibleEnd % mapData.GetWidth();

        vehicle.AppearAt(cell);
    }

    /// <summary>
    /// Hides a specific vehicle.
    /// </summary>
    /// <param name="vehicle">The vehicle to hide.</param>
    private void HideVehicle(Vehicle vehicle)
    {
        vehicle.Hide();
    }

    /// <summary>
    /// A cell qualifies only if it has this traffic type, holds no vehicle, and has a neighbouring
    /// cell of the same type.
    /// </summary>
    private bool CheckCell(MapCell cell, int startX, int endX)
    {
        if (cell.trafficType != trafficType)
        {
            return false;
        }

        if (cell.vehicles.Count > 0)
        {
            return false;
        }

        if (MapCellHelper.FindValidCellAround(cell, IsSameTrafficType, false) == null)
        {
            return false;
        }

        return true;
    }

    private bool IsSameTrafficType ( MapCell cell ) {

        if ( cell.trafficType != trafficType ) {
            return false;
        }
        return true;
    }


    /// <summary>
    /// Called when the MapView is being updated.
    /// </summary>
    /// <param name="visibleStart">The visible start column.</param>
    /// <param name="visibleEnd">The visible end column.</param>
    /// <param name="changedStart">The changed start column.</param>
    /// <param name="changedEnd">The changed end column.</param>
    /// <param name="eventType">The type of event that this update is for.</param>
    private void OnMapViewUpdate(int _visibleStart, int _visibleEnd, int changedStart, int changedEnd, MapView.MapViewEventType eventType)
    {
        respawnView.UpdateView(_visibleStart, _visibleEnd, changedStart, changedEnd, eventType);
    }



    public void OnBuildingSet(MapCell cell, BuildingType prevBuilding)
    {
        NotifyOnCell(cell);
    }

    private void NotifyOnCell(MapCell cell)
    {
        if (cell == null)
        {
            return;
        }
        // A copy: a notified vehicle that hides leaves the cell's list.
        List<Vehicle> onCell = new List<Vehicle>(cell.vehicles);

        for (int i = 0; i < onCell.Count; i++)
        {
            
            vehicle = onCell[i];

            // A cell's list can hold vehicles of any traffic type; only those of this view's type
            // that are still on the cell are notified.
            if (vehicle.GetTrafficType() == trafficType && cell.vehicles.Contains(vehicle))
            {
                
                vehicle.NotifyBuildingChanged(cell);
            }
        }
    }

    protected virtual void OnDestroy()
    {
        MapData.GetInstance().onBuildingSet -= OnBuildingSet;
        MapView.GetInstance().onUpdate -= OnMapViewUpdate;
    }

}
