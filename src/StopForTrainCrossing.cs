/*
 * Holds its vehicle before a closed train crossing and lets it go again once the crossing opens.
 * On each cell arrival, the next target cell is checked, so the vehicle halts one cell short. If
 * it is turning back, the stop is put off until the steer ends. Update polls the stored crossing
 * every frame, and a disappearance clears all state.
 */
using UnityEngine;

[RequireComponent(typeof(Vehicle))]
public class StopForTrainCrossing: MonoBehaviour
{
    Vehicle vehicle;

    TrainCrossingLogic crossing;

    bool stopOnSteerEnd;

    private void Start()
    {
        vehicle = GetComponent<Vehicle>();
        vehicle.onArrivedAtCell += OnArrivedAtCell;
        vehicle.onDissappear += OnDissappear;
        vehicle.onSteerEnd += OnSteerEnd;
    }

    private void OnArrivedAtCell( MapCell cell ) {
        MapCell target = vehicle.GetTargetCell();

        if (target.buildingID == BuildingType.TrainCrossing && target.building != null) {
            crossing = target.building.GetLogic() as TrainCrossingLogic;

            // An open crossing is dropped so that Update does not poll it or resume a vehicle that
            // never stopped.
            if ( crossing.IsOpen()) {
                crossing = null;
            }

            else if ( On180() ) {
                stopOnSteerEnd = true;
            }
            else {
                vehicle.Stop();
            }

        }

    }

    private bool On180() {
        MapCell cell = vehicle.GetCurrentCell();
        MapCell target = vehicle.GetTargetCell();


        Vector3 targ = target.center - cell.center;

        // With the target directly behind, the angle is 180° and the result is true. With the
        // target at a right angle it is 90° and false.
        return Vector3.Angle(targ, vehicle.GetTransform().forward) > 140;
    }



    private void OnSteerEnd() {

        if (stopOnSteerEnd) {
            stopOnSteerEnd = false;

            vehicle.Stop();
        }
    }

    private void OnDissappear() {
        crossing = null;
        stopOnSteerEnd = false;
    }

    private void Update() {
        
        if (crossing != null && crossing.IsOpen()) {
            crossing = null;
            // Opened during the turn back: the stop at its end is not made at all.
            if (stopOnSteerEnd) {
                stopOnSteerEnd = false;
            }
            else {
                vehicle.Resume();
            }
        }
    }

    
}
