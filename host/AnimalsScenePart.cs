using System;
using System.Reflection;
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
    /// buildings that take animals.</summary>
    [ScenePart("game")]
    private static void Animals()
    {
        new GameObject("AnimalsView").AddComponent<AnimalsView>();
        GameObject animals = new GameObject("Animals");
        foreach (string kind in new[] { "Cat", "Dog", "Pig", "Sheep", "Cow", "Duck", "Rabbit", "Horse" })
        {
            GameObject animal = Child(kind, animals.transform, new Vector3(0f, 10000f, 0f));
            animal.AddComponent<GameAnimal>();
            animal.AddComponent<InHouseAnimalBehaviour>();
            GameObject model = AnimalModel("Model", animal.transform, new Vector3(0.25f, 0.3f, 0.35f), "animal/" + kind);
            AnimationClip[] clips = new AnimationClip[Enum.GetValues(typeof(GameAnimalAnimator.AnimationType)).Length];
            foreach (GameAnimalAnimator.AnimationType type in Enum.GetValues(typeof(GameAnimalAnimator.AnimationType)))
            {
                clips[(int)type] = Clip(type.ToString(), 1f, WrapMode.Loop, null);
            }
            Animated(model, clips);
            model.AddComponent<GameAnimalAnimator>();
        }

        GameObject rides = new GameObject("AnimalRides");
        for (int i = 0; i < 2; i++)
        {
            AnimalBoat boat = AnimalRide<AnimalBoat>("AnimalBoat" + i, rides.transform, MapCell.TrafficType.Boat, "animalboat");
            Animation rocking = Animated(Child("Rocking", boat.transform, Vector3.zero),
                Clip("rock", 2f, WrapMode.Loop, (go, t) => go.transform.localRotation = Quaternion.Euler(0f, 0f, 5f * Mathf.Sin(t * Mathf.PI))));
            boat.Set("attachPoint", Child("Seat", rocking.transform, new Vector3(0f, 0.1f, 0f)).transform)
                .Set("animalAnimationType", GameAnimalAnimator.AnimationType.Sit).Set("boatAnimation", rocking);
        }
        foreach (BuildingType required in new[] { BuildingType.BicyleShop, BuildingType.FireDepartment })
        {
            AnimalVehicle vehicle = AnimalRide<AnimalVehicle>(required == BuildingType.BicyleShop ? "Bicycle" : "ToyFireTruck", rides.transform, MapCell.TrafficType.Road, "animalvehicle");
            vehicle.Set("attachPoint", Child("Seat", vehicle.transform, new Vector3(0f, 0.1f, 0f)).transform)
                .Set("animalAnimationType", GameAnimalAnimator.AnimationType.Ride).Set("requiredBuildingType", required);
        }

        HousePool pool = UnityEngine.Object.FindObjectOfType<HousePool>();
        foreach (House house in (House[])typeof(HousePool).GetField("prefabs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pool))
        {
            if (Array.IndexOf(AnimalShops, house.buildingType) < 0) continue;
            house.Set("canAttachAnimal", true);
            house.gameObject.AddComponent<UnlockShopLogic>();
            // The shop's animal waves at its door for two seconds.
            Seat(house.transform, new Vector3(0.5f, 0f, 0.1f), Clip("seat", 2f, WrapMode.Once, null, Event(0.5f, "PlayAnimalAnimation", "wave")));
        }
    }

    /// <summary>A seat for an animal in a building: an attach point with its clip.</summary>
    private static AnimalAttachPoint Seat(Transform building, Vector3 localPosition, AnimationClip clip)
    {
        GameObject seat = Child("AnimalAttachPoint", building, localPosition);
        AnimalAttachPoint point = seat.AddComponent<AnimalAttachPoint>();
        point.animation = Animated(seat, clip);
        point.animalAnimation = GameAnimalAnimator.AnimationType.IdleSit;
        return point;
    }

    /// <summary>A vehicle body that drives in the right-hand lane: its lane is 0.25 right of the
    /// centre line, which its arrival points (0.25 left of it) follow; it turns about pivots 0.25
    /// either side.</summary>
    private static T AnimalRide<T>(string name, Transform parent, MapCell.TrafficType trafficType, string art) where T : Vehicle
    {
        GameObject ride = Child(name, parent, new Vector3(0f, 10000f, 0f));
        AnimalModel("Model", ride.transform, new Vector3(0.3f, 0.2f, 0.5f), art);
        return ride.AddComponent<T>().Set("trafficType", trafficType)
            .Set("leftTurnPivot", Child("LeftTurnPivot", ride.transform, new Vector3(-0.25f, 0f, 0f)).transform)
            .Set("rightTurnPivot", Child("RightTurnPivot", ride.transform, new Vector3(0.25f, 0f, 0f)).transform)
            .Set("edgeArrivalPoint", Child("EdgeArrivalPoint", ride.transform, new Vector3(-0.25f, 0f, 0f)).transform)
            .Set("leftTurnArrivalPoint", Child("LeftTurnArrivalPoint", ride.transform, new Vector3(-0.25f, 0f, 0f)).transform)
            .Set("rightTurnArrivalPoint", Child("RightTurnArrivalPoint", ride.transform, new Vector3(-0.25f, 0f, 0.5f)).transform);
    }

    private static GameObject AnimalModel(string name, Transform parent, Vector3 size, string art)
    {
        GameObject model = Child(name, parent, new Vector3(0f, size.y / 2f, 0f));
        model.transform.localScale = size;
        Material material = new Material(Shader.Find("Diffuse"));
        material.mainTexture = new Texture2D(2, 2) { name = art };
        model.AddComponent<MeshRenderer>().sharedMaterial = material;
        return model;
    }
}
