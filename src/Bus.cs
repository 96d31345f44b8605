/*
 * Turns a Vehicle on the same object into a pooled bus. AppearAt(BusStopLogic) puts the vehicle on
 * a road cell next to the stop and sends it toward the stop cell. On reaching a bus stop cell that
 * has a building, the vehicle stops and the stop's logic is notified. Leave resumes the trip. The
 * bus leaves the pool when the vehicle appears, and rejoins it when the vehicle disappears.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Vehicle))]
public class Bus : MonoBehaviour {
	
	private static List<Bus> available = null;
	
	private BusStopLogic busStop;
	private Vehicle vehicle;

	// Use this for initialization
	void Start () {
		if(available == null) {
			available = new List<Bus>();
		}

		vehicle = GetComponent<Vehicle>();
		vehicle.onAppear += OnAppear;
		vehicle.onArrivedAtCell += OnArrivedAtCell;
		vehicle.onDissappear += OnDissappear;

		available.Add (this);

		CarView.GetInstance().AddVehicle(vehicle);
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnArrivedAtCell(MapCell cell) {
		// Both the building ID and an existing building object are required before the stop logic
		// is fetched.
		if(cell.buildingID == BuildingType.BusStop && cell.building != null) {
			vehicle.Stop ();
			busStop = cell.building.GetLogic() as BusStopLogic;
			busStop.NotifyArrived(this);
		}
	}

	public void Leave() {
		// Leave does nothing unless the bus is waiting at a stop, so a second call won't resume
		// the vehicle again.
		if(busStop != null) {
			busStop = null;
			vehicle.Resume ();
		}
	}

	void OnAppear() {
		available.Remove(this);

		busStop = null;
	}

	void OnDissappear() {
		// CancelInvoke stops any pending Invoke calls on this component, so none of them fire
		// after the bus is hidden.
		CancelInvoke ();
		busStop = null;

		available.Remove(this);
		available.Add (this);
	}

	public bool AppearAt(BusStopLogic _busStop) {
		MapCell stopCell = _busStop.GetCurrentCell();
		MapCell appearanceCell = GetAppearanceCell(stopCell);
		if(appearanceCell==null) {
			Debug.Log ("Could not appear at busstop!");
			return false;
		}

		vehicle.AppearAt(appearanceCell, stopCell);
		return true;
	}

	/// <summary>
	/// Takes the front of the list; hidden buses are re-added at the end, so the bus that has been
	/// pooled longest goes first.
	/// </summary>
	public static Bus GetAvailable() {
		if(available.Count > 0) {
			Bus curr = available[0];
			available.RemoveAt(0);
			return curr;
		}
		return null;
	}
	
	private MapCell GetAppearanceCell(MapCell stopCell) {
		// A Horizontal stop prefers its west road neighbour, then its east one; a Vertical stop
		// prefers north, then south. Any other connection type, or no adjacent road, returns null,
		// and AppearAt then returns false.
		switch((TrafficConnectionType)stopCell.buildingSubID) {
			case TrafficConnectionType.Horizontal:
				if(stopCell.w!=null && stopCell.w.trafficType==MapCell.TrafficType.Road) {
					return stopCell.w;
				} else if(stopCell.e!=null && stopCell.e.trafficType==MapCell.TrafficType.Road) {
					return stopCell.e;
				}
				break;
			case TrafficConnectionType.Vertical:
				if(stopCell.n!=null && stopCell.n.trafficType==MapCell.TrafficType.Road) {
					return stopCell.n;
				} else if(stopCell.s!=null && stopCell.s.trafficType==MapCell.TrafficType.Road) {
					return stopCell.s;
				}
				break;
		}
		return null;
	}
	
	void OnDestroy() {
		available.Remove(this);
	}
}
