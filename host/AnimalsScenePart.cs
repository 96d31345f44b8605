using System;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The shops: an animal goes in, and one shows itself in a new shop.</summary>
    private static readonly BuildingType[] AnimalShops =
    {
        BuildingType.Shop, BuildingType.IceCreamShop, BuildingType.CarShop, BuildingType.BicyleShop,
        BuildingType.UmbrellaShop, BuildingType.NewsPaper, BuildingType.Market,
    };

    /// <summary>The animals of the city, waiting above the map until AnimalsView lets them appear;
    /// two boats and two ride-on vehicles (a bicycle that needs a bicycle shop on the map, a toy fire
    /// truck that needs a fire department), all with placeholder bodies; and the seats of the
    /// buildings that take animals: shops, bus stops, train stations and airports.</summary>
    [ScenePart("game")]
    private static void Animals()
    {
        new GameObject("AnimalsView").AddComponent<AnimalsView>();
        GameObject animals = new GameObject("Animals");
        foreach (string kind in new[] { "Cat", "Dog", "Pig", "Sheep", "Cow", "Duck", "Rabbit", "Horse" })
        {
            GameObject animal = Child(kind, animals.transform, Parked);
            animal.AddComponent<GameAnimal>();
            animal.AddComponent<InHouseAnimalBehaviour>();
            GameObject model = Box("Model", animal.transform, new Vector3(0.25f, 0.3f, 0.35f), "animal/" + kind);
            string[] types = Enum.GetNames(typeof(GameAnimalAnimator.AnimationType));
            Animated(model, Array.ConvertAll(types, type => Clip(type, 1f, WrapMode.Loop, null)));
            model.AddComponent<GameAnimalAnimator>();
        }

        GameObject rides = new GameObject("AnimalRides");
        for (int i = 1; i <= 2; i++)
        {
            AnimalBoat boat = MakeVehicle<AnimalBoat>("AnimalBoat" + i, rides.transform, MapCell.TrafficType.Boat, new Vector3(0.3f, 0.15f, 0.5f));
            Animation rocking = Animated(Child("Rocking", boat.transform, Vector3.zero),
                Clip("rock", 2f, WrapMode.Loop, (go, t) => go.transform.localRotation = Quaternion.Euler(0f, 0f, 5f * Mathf.Sin(t * Mathf.PI))));
            boat.Set("attachPoint", Child("Seat", rocking.transform, new Vector3(0f, 0.1f, 0f)).transform)
                .Set("animalAnimationType", GameAnimalAnimator.AnimationType.Sit).Set("boatAnimation", rocking);
        }
        foreach (BuildingType required in new[] { BuildingType.BicyleShop, BuildingType.FireDepartment })
        {
            AnimalVehicle vehicle = MakeVehicle<AnimalVehicle>(required == BuildingType.BicyleShop ? "Bicycle" : "ToyFireTruck", rides.transform, MapCell.TrafficType.Road, new Vector3(0.2f, 0.15f, 0.4f));
            vehicle.Set("attachPoint", Child("Seat", vehicle.transform, new Vector3(0f, 0.15f, 0f)).transform)
                .Set("animalAnimationType", GameAnimalAnimator.AnimationType.Ride).Set("requiredBuildingType", required);
        }

        foreach (House house in HousePoolPrefabs())
        {
            Transform prefab = house.transform;
            if (Array.IndexOf(AnimalShops, house.buildingType) >= 0)
            {
                prefab.gameObject.AddComponent<UnlockShopLogic>();
                // The shop's animal waves at its door.
                Seat(prefab, new Vector3(0.5f, 0f, 0.1f), Vector3.zero, 2f, Event(0.5f, "PlayAnimalAnimation", "wave"));
            }
            else if (house.buildingType == BuildingType.BusStop || house.buildingType == BuildingType.TrainStation)
            {
                // Three seats along the south (sub ID 0) or west (1) side; they hop on the bus or
                // train that stops there.
                for (int i = 1; i <= 3; i++)
                {
                    Vector3 side = house.buildingSubID == 1 ? new Vector3(0.05f, 0f, 0.25f * i) : new Vector3(0.25f * i, 0f, 0.05f);
                    Seat(prefab, side, house.buildingSubID == 1 ? new Vector3(0.2f, 0f, 0f) : new Vector3(0f, 0f, 0.2f), 1.5f);
                }
            }
            else if (house.buildingType == BuildingType.AirportHorizontal || house.buildingType == BuildingType.AirportVertical)
            {
                // Four seats beside the runway; they walk up to the plane.
                for (int i = 0; i < 4; i++)
                {
                    Seat(prefab, new Vector3(0.3f + 0.3f * i, 0f, 0.3f), new Vector3(0f, 0f, 0.5f), 2f);
                }
            }
            else
            {
                continue;
            }
            house.Set("canAttachAnimal", true);
        }
    }

    /// <summary>A seat for an animal in a building: an attach point whose clip hops it a step
    /// along.</summary>
    private static void Seat(Transform building, Vector3 localPosition, Vector3 step, float length, params AnimationEvent[] events)
    {
        GameObject seat = Child("AnimalAttachPoint", building, localPosition);
        AnimalAttachPoint point = seat.AddComponent<AnimalAttachPoint>();
        point.animation = Animated(seat, Clip("seat", length, WrapMode.Once, (go, t) =>
            go.transform.localPosition = localPosition + step * t / length + Vector3.up * 0.1f * Mathf.Abs(Mathf.Sin(t * 2f * Mathf.PI)), events));
        point.animalAnimation = GameAnimalAnimator.AnimationType.IdleSit;
    }
}
