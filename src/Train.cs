/*
 * Adds station stops and crossing warnings to a rail vehicle. Two static lists are shared by all
 * trains: available holds idle ones and presentList holds those on the map. AppearAt places a
 * train on a rail cell next to a station. On appearing, and at each cell edge, the crossings on
 * its current or target cell are warned. On a station cell, Update watches the arrival point close
 * in on the station centre and stops when the distance grows. It then notifies the station, and
 * Leave resumes the vehicle 1 to 3 s later.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Vehicle))]
public class Train : MonoBehaviour
{
    /// <summary>
    /// Shared by all trains and created on the first Start. GetAvailable hands out the entry at its
    /// front.
    /// </summary>
    private static List<Train> available;

    TrainStationLogic station;

    Vehicle vehicle;

    [SerializeField]
    Transform arrivalPoint;
    Vector3 stationCenter;

    bool waitingToArriveAtPlatform;
    float lastDistance;

    static List<Train> presentList;

    void Awake() {
        if (presentList == null) {
            presentList = new List<Train>();
        }
    }

    private void Start()
    {
        if (available == null) {
            available = new List<Train>();
        }
        
        vehicle = GetComponent<Vehicle>();
        vehicle.onAppear += OnAppear;
        vehicle.onArrivedAtCell += OnArrivedAtCell;
        vehicle.onDissappear += OnDissappear;

        vehicle.onArrivedAtEdge += OnArrivedAtEdge;

        // Removing first stops a duplicate and puts this train at the end of the list.
        available.Remove(this);
        available.Add(this);

        TrainView.GetInstance().AddVehicle(vehicle);
    }


    private void Update(){
        if (waitingToArriveAtPlatform)
        {
            MapCell onCell = vehicle.GetCurrentCell();

            float curDist = GetDistanceToArrivalPoint();

            //It got bigger!
            if (curDist > lastDistance)
            {
                
                waitingToArriveAtPlatform = false;
                vehicle.Stop();
                station.NotifyArrived(this);
                // Calls Leave by name after a random delay. OnDissappear and AppearAt cancel a
                // pending call, so a hidden or reused train does not notify a station.
                Invoke("Leave", UnityEngine.Random.Range(1f, 3f));
            }

            lastDistance = curDist;

            
        }
    }

    private float GetDistanceToArrivalPoint() {
        return Vector3.Distance(arrivalPoint.position, stationCenter);
    }

    
    private void OnArrivedAtCell(MapCell cell)
    {
        if (cell != null && cell.buildingID == BuildingType.TrainStation && cell.building != null)
        {
            waitingToArriveAtPlatform = true;
            station = cell.building.GetLogic() as TrainStationLogic;
            // Maps (0.5, 0.5, 0.5) through the cell's matrix, which is the centre of a unit cell
            // in the cell's local space.
            stationCenter = cell.transformMatrix.MultiplyPoint3x4(Vector3.one * 1 * 0.5f);


            // Seeds the comparison, so the first Update measures against the distance at arrival.
            lastDistance = GetDistanceToArrivalPoint();
        }
    }

    private void OnArrivedAtEdge() {
        // Warns the crossing on the next target cell.
        EnterCrossing( vehicle.GetTargetCell() );
    }

    private void Leave() {
        station.NotifyLeave();
        station = null;
        vehicle.Resume();

        
    } 

    private void OnAppear()
    {
        presentList.Add(this);
        available.Remove(this);

        EnterCrossing( vehicle.GetCurrentCell() );

        EnterCrossing( vehicle.GetTargetCell() );
    }

    private void OnDissappear()
    {
        CancelInvoke();
        waitingToArriveAtPlatform = false;
        station = null;

        // Returning trains go to the end of available, so the longest-idle train is handed out
        // first.
        presentList.Remove(this);
        available.Remove(this);
        available.Add(this);
    }

    public bool AppearAt(TrainStationLogic _station)
    {

        MapCell onCell = _station.GetCurrentCell();

        MapCell appearAt = GetAppearanceCell(onCell);

        if (appearAt == null)
        {
            Debug.Log("Could not appear at busstop!");
            return false;
        }

        CancelInvoke();
        waitingToArriveAtPlatform = false;
        station = null;

        vehicle.AppearAt(appearAt, onCell);

        return true;

    }

    private void EnterCrossing( MapCell cell ) {
        if (cell.buildingID == BuildingType.TrainCrossing) {
            if (cell.building == null) {
                return;
            }
            TrainCrossingLogic crossing = cell.building.GetLogic() as TrainCrossingLogic;

            crossing.NotifyIncoming();

        }
    }

    /// <summary>
    /// Does not remove the train. OnAppear takes it out of available, and this returns null when
    /// none are idle.
    /// </summary>
    public static Train GetAvailable()
    {
        if (available.Count > 0)
        {
            return available[0];
        }

        return null;
    }

    public static bool IsInstancePresent()
    {
        return presentList.Count > 0;
    }

    /// <summary>
    /// The station's buildingSubID is read as its connection type. Horizontal stations prefer a
    /// west rail neighbour over an east one, and vertical ones prefer north over south. Any other
    /// type, or no rail neighbour, gives null.
    /// </summary>
    private MapCell GetAppearanceCell(MapCell stopCell)
    {
        TrafficConnectionType type = (TrafficConnectionType)stopCell.buildingSubID;

        switch (type)
        {
            case TrafficConnectionType.Horizontal:

                if (stopCell.w != null && stopCell.w.trafficType == MapCell.TrafficType.Rail)
                {
                    return stopCell.w;
                }

                if (stopCell.e != null && stopCell.e.trafficType == MapCell.TrafficType.Rail)
                {
                    return stopCell.e;
                }

                break;

            case TrafficConnectionType.Vertical:
                if (stopCell.n != null && stopCell.n.trafficType == MapCell.TrafficType.Rail)
                {
                    return stopCell.n;
                }

                if (stopCell.s != null && stopCell.s.trafficType == MapCell.TrafficType.Rail)
                {
                    return stopCell.s;
                }
                break;
        }

        return null;
    }

    void OnDestroy()
    {
        // Destroyed trains are taken out of both static lists.
        presentList.Remove(this);
        available.Remove(this);
    }
}
