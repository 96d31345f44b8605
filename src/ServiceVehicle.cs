/*
 * A vehicle that registers itself with the car view on Start and exposes its serialized service
 * building type.
 */
using UnityEngine;

public class ServiceVehicle : Vehicle
{
    [SerializeField]
    private ServiceBuildingLogic.ServiceBuildingType type;

    private void Start()
    {
        CarView.GetInstance().AddVehicle(this);
        base.Start();
    }

    public ServiceBuildingLogic.ServiceBuildingType GetServiceType()
    {
        return type;
    }
}
