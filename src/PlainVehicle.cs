/*
 * Registers the vehicle with the car view, then runs the base Start.
 */
using UnityEngine;

public class PlainVehicle : Vehicle
{
    private void Start()
    {
        CarView.GetInstance().AddVehicle(this);
        base.Start();
    }
}
