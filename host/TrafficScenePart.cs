using UnityEngine;

public static partial class Scenes
{
    /// <summary>Where vehicles wait off the map, as Vehicle.Hide parks them.</summary>
    private static readonly Vector3 Parked = new Vector3(0f, 10000f, 0f);

    /// <summary>The traffic of the city: the car and train views, the vehicles they keep (plain
    /// cars, service vehicles, buses, a train with two carriages), the planes, and the logic on
    /// the house prefabs of the traffic and service buildings. Bodies are blank boxes.</summary>
    [ScenePart("game")]
    private static void Traffic()
    {
        new GameObject("CarView").AddComponent<CarView>();
        new GameObject("TrainView").AddComponent<TrainView>();

        GameObject traffic = new GameObject("Traffic");
        for (int i = 1; i <= 3; i++)
        {
            RoadVehicle(MakeVehicle<PlainVehicle>("PlainCar" + i, traffic.transform, MapCell.TrafficType.Road, new Vector3(0.2f, 0.15f, 0.35f)));
        }
        // The two arrays are parallel. The service type at index i goes with the name at the same
        // index, so a change to one needs the same change to the other.
        ServiceBuildingLogic.ServiceBuildingType[] services = { ServiceBuildingLogic.ServiceBuildingType.PoliceStation, ServiceBuildingLogic.ServiceBuildingType.FireDepartment, ServiceBuildingLogic.ServiceBuildingType.Hospital };
        string[] serviceNames = { "PoliceCar", "FireTruck", "Ambulance" };
        for (int i = 0; i < services.Length; i++)
        {
            // RoadVehicle hands back the ServiceVehicle itself, so the type is set on the vehicle.
            RoadVehicle(MakeVehicle<ServiceVehicle>(serviceNames[i], traffic.transform, MapCell.TrafficType.Road, new Vector3(0.22f, 0.2f, 0.4f))).Set("type", services[i]);
        }
        for (int i = 1; i <= 2; i++)
        {
            // A bus is a plain Vehicle with a Bus component beside it. Its body art is "bus".
            Vehicle bus = MakeVehicle<Vehicle>("Bus" + i, traffic.transform, MapCell.TrafficType.Road, new Vector3(0.22f, 0.25f, 0.5f));
            RoadVehicle(bus).gameObject.AddComponent<Bus>();
        }

        // The train skips RoadVehicle, so it never gets StopForTrainCrossing.
        Vehicle train = MakeVehicle<Vehicle>("Train", traffic.transform, MapCell.TrafficType.Rail, new Vector3(0.25f, 0.25f, 0.45f));
        train.speed = 0.9f;
        train.gameObject.AddComponent<Train>().Set("arrivalPoint", Child("PlatformPoint", train.transform, new Vector3(-0.25f, 0f, 0f)).transform);
        // The body reaches 0.225 behind the train's middle. This hook sits at -0.3, just past its
        // back end.
        Transform hook = Child("Hook", train.transform, new Vector3(0f, 0f, -0.3f)).transform;
        for (int i = 1; i <= 2; i++)
        {
            // A carriage faces away from the hook it trails; its own hook is at its back end.
            GameObject carriage = Child("Carriage" + i, train.transform, new Vector3(0f, 0f, -0.65f * i));
            // Carriage 1 sits at z -0.65 and carriage 2 at -1.3. Turned half round, a hook at
            // local +0.3 ends up 0.3 behind each carriage, at -0.95 and -1.6.
            carriage.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            // Carriages get their body directly, with no VehicleGraphic.
            Box("Body", carriage.transform, new Vector3(0.25f, 0.22f, 0.5f), "carriage");
            // carriageHook takes the hook of whatever is ahead: the train's hook for the first
            // carriage. It must be set before the next line moves hook on.
            carriage.AddComponent<TrainCarriage>().Set("vehicle", train).Set("carriageHook", hook);
            hook = Child("Hook", carriage.transform, new Vector3(0f, 0f, 0.3f)).transform;
        }

        for (int i = 1; i <= 2; i++)
        {
            // Planes do not go through MakeVehicle, so they get no pivots, graphic or traffic
            // type. They get only a body and the Airplane component.
            GameObject plane = Child("Airplane" + i, traffic.transform, Parked);
            Box("Body", plane.transform, new Vector3(0.8f, 0.2f, 0.7f), "airplane");
            plane.AddComponent<Airplane>();
        }

        TrafficHouseLogic();
    }

    /// <summary>A vehicle at the parking place: turn pivots and arrival points for a lane a quarter
    /// cell right of the road's middle, and a graphic with a blank body.</summary>
    private static T MakeVehicle<T>(string name, Transform parent, MapCell.TrafficType type, Vector3 size) where T : Vehicle
    {
        GameObject go = Child(name, parent, Parked);
        T vehicle = go.AddComponent<T>();
        vehicle.Set("trafficType", type)
            .Set("leftTurnPivot", Child("LeftTurnPivot", go.transform, new Vector3(-0.25f, 0f, 0f)).transform)
            .Set("rightTurnPivot", Child("RightTurnPivot", go.transform, new Vector3(0.25f, 0f, 0f)).transform)
            .Set("leftTurnArrivalPoint", Child("LeftTurnArrivalPoint", go.transform, new Vector3(-0.25f, 0f, 0f)).transform)
            .Set("rightTurnArrivalPoint", Child("RightTurnArrivalPoint", go.transform, new Vector3(-0.25f, 0f, 0.5f)).transform)
            .Set("edgeArrivalPoint", Child("EdgeArrivalPoint", go.transform, new Vector3(-0.25f, 0f, 0f)).transform);
        GameObject graphic = Child(name + "Graphic", go.transform, Vector3.zero);
        // A trailing 1, 2 or 3 is cut for the art name: "PlainCar2" gives "plaincar", "Bus1" gives
        // "bus", and "Train" stays "train". A digit 4 or higher would stay in the name.
        Box("Body", graphic.transform, size, name.TrimEnd('1', '2', '3').ToLower());
        // Graphic and vehicle refer to each other.
        vehicle.Set("graphic", graphic.AddComponent<VehicleGraphic>().Set("vehicle", vehicle));
        return vehicle;
    }

    /// <summary>Road vehicles stop before a closed level crossing.</summary>
    private static T RoadVehicle<T>(T vehicle) where T : Vehicle
    {
        vehicle.gameObject.AddComponent<StopForTrainCrossing>();
        return vehicle;
    }

    private static GameObject Box(string name, Transform parent, Vector3 size, string art)
    {
        // The box is lifted by half its height so its bottom rests on the parent's origin: a 0.15
        // high car body centres at 0.075. A caller that sets localPosition afterwards loses this
        // lift.
        GameObject box = Child(name, parent, new Vector3(0f, size.y / 2f, 0f));
        box.transform.localScale = size;
        Material material = Art(art);
        // sharedMaterial assigns the material as it is, with no copy made per renderer.
        box.AddComponent<MeshRenderer>().sharedMaterial = material;
        return box;
    }

    /// <summary>The logic components of the house prefabs of the traffic and service buildings.</summary>
    private static void TrafficHouseLogic()
    {
        House[] houses = HousePoolPrefabs();
        // Needs at least one house prefab. The crossing sprites go under the first prefab's
        // parent.
        Transform prefabs = houses[0].transform.parent;
        // One sprite collection serves every crossing prefab.
        tk2dSpriteCollectionData poleSprites = Child("CrossingSprites", prefabs, Vector3.zero).AddComponent<tk2dSpriteCollectionData>();
        poleSprites.spriteCollectionName = "crossing";
        // The poles' frame indices refer to these names by position: 0 is pole_off and 1 is
        // pole_on.
        poleSprites.spriteNames = new[] { "pole_off", "pole_on" };
        poleSprites.materials = new[] { new Material(Shader.Find("Unlit/Transparent")) { mainTexture = new Texture2D(2, 2) { name = "crossingatlas" } } };

        foreach (House house in houses)
        {
            Transform prefab = house.transform;
            // Building types not listed here get no logic.
            switch (house.buildingType)
            {
                case BuildingType.BusStop:
                    prefab.gameObject.AddComponent<BusStopLogic>();
                    break;
                case BuildingType.TrainStation:
                    prefab.gameObject.AddComponent<TrainStationLogic>();
                    break;
                case BuildingType.TrainCrossing:
                    CrossingLogic(prefab, house.buildingSubID, poleSprites);
                    break;
                case BuildingType.RoadTunnel:
                case BuildingType.RailTunnel:
                    TunnelPieces(prefab, house.buildingSubID);
                    break;
                case BuildingType.AirportHorizontal:
                case BuildingType.AirportVertical:
                    AirportAttachPoint(prefab, house.buildingType == BuildingType.AirportHorizontal);
                    break;
                case BuildingType.PoliceStation:
                    prefab.gameObject.AddComponent<ServiceBuildingLogic>().Set("type", ServiceBuildingLogic.ServiceBuildingType.PoliceStation);
                    break;
                case BuildingType.FireDepartment:
                    prefab.gameObject.AddComponent<ServiceBuildingLogic>().Set("type", ServiceBuildingLogic.ServiceBuildingType.FireDepartment);
                    break;
                case BuildingType.Hospital:
                    prefab.gameObject.AddComponent<ServiceBuildingLogic>().Set("type", ServiceBuildingLogic.ServiceBuildingType.Hospital);
                    break;
            }
        }
    }

    /// <summary>A barrier across the road that the "open" clip raises (it holds its last pose), and
    /// two blinking poles. Sub ID 0 carries the rail east-west, so the road runs north-south.</summary>
    private static void CrossingLogic(Transform prefab, int subID, tk2dSpriteCollectionData poleSprites)
    {
        Transform barrier = Box("Barrier", prefab, new Vector3(0.05f, 0.05f, 0.8f), "barrier").transform;
        // This replaces Box's half-height lift, so the barrier hangs 0.3 up.
        barrier.localPosition = new Vector3(0.1f, 0.3f, 0.5f);
        // The box runs along z. Sub ID 0 turns it a quarter round so it lies along x, across a
        // north-south road.
        Quaternion across = Quaternion.Euler(0f, subID == 0 ? 90f : 0f, 0f);
        // Find must match the "Barrier" name given above. The clip composes the heading with the
        // tilt; a tilt alone would swing a sub-ID-0 barrier back along z. At t = 1 the barrier
        // stands 80° up.
        AnimationClip open = Clip("open", 1f, WrapMode.ClampForever, (go, t) =>
            go.transform.Find("Barrier").localRotation = across * Quaternion.Euler(-80f * t, 0f, 0f));
        Animated(prefab.gameObject, open);
        tk2dAnimatedSprite[] poles = new tk2dAnimatedSprite[2];
        for (int i = 0; i < poles.Length; i++)
        {
            // The two poles sit at opposite corners, (0.1, 0.4, 0.1) and (0.9, 0.4, 0.9).
            GameObject pole = Child("Pole" + i, prefab, new Vector3(0.1f + 0.8f * i, 0.4f, 0.1f + 0.8f * i));
            pole.transform.localScale = Vector3.one * 0.1f;
            pole.AddComponent<MeshRenderer>();
            poles[i] = pole.AddComponent<tk2dAnimatedSprite>();
            poles[i].collection = poleSprites;
            poles[i].frames = new[] { 0, 1 };
            // With two frames at 4 fps, each frame shows for 0.25 s, so one off-on blink takes 0.5
            // s.
            poles[i].fps = 4f;
        }
        prefab.gameObject.AddComponent<TrainCrossingLogic>().Set("poles", poles);
    }

    /// <summary>The two half road pieces a tunnel bends into the ground.</summary>
    private static void TunnelPieces(Transform prefab, int subID)
    {
        // Only sub IDs 0 and 1 get road pieces.
        if (subID > 1) return;
        Transform roadA = Child("RoadA", prefab, Vector3.zero).transform;
        Transform roadB = Child("RoadB", prefab, Vector3.zero).transform;
        foreach (Transform piece in new[] { roadA, roadB })
        {
            GameObject surface = Box("Surface", piece, new Vector3(1f, 0.02f, 1f), "tunnelroad");
            // The surface's corner, not its centre, sits on the piece's pivot. Its y of 0 replaces
            // Box's lift, so the surface centres on the ground plane.
            surface.transform.localPosition = new Vector3(0.5f, 0f, 0.5f);
        }
        prefab.gameObject.AddComponent<TunnelLogic>().Set("roadA", roadA).Set("roadB", roadB);
    }

    /// <summary>The point a landing plane hangs on: "land" brings it down the runway, "takeoff"
    /// up and away; each ends with an OnEvent naming its clip.</summary>
    private static void AirportAttachPoint(Transform prefab, bool horizontal)
    {
        Vector3 along = horizontal ? Vector3.right : Vector3.forward;
        // The runway point is the middle of the airport block: 3 by 2 cells when horizontal, 2 by
        // 3 when vertical.
        Vector3 runway = horizontal ? new Vector3(1.5f, 0.1f, 1f) : new Vector3(1f, 0.1f, 1.5f);
        Vector3 sky = Vector3.up * 4f;
        // The point starts where "land" starts, 4 back and 4 up: (-2.5, 4.1, 1) when horizontal.
        GameObject point = Child("PlaneAttachPoint", prefab, runway + sky - along * 4f);
        Box("Preview", point.transform, new Vector3(0.8f, 0.2f, 0.7f), "airplane");
        AnimationClip land = Clip("land", 3f, WrapMode.Once, (go, t) =>
            go.transform.localPosition = Vector3.Lerp(runway + sky - along * 4f, runway, t / 3f));
        // "takeoff" ends 4 ahead and 4 up: (5.5, 4.1, 1) when horizontal.
        AnimationClip takeoff = Clip("takeoff", 3f, WrapMode.Once, (go, t) =>
            go.transform.localPosition = Vector3.Lerp(runway, runway + sky + along * 4f, t / 3f));
        // Each event fires at 3 s, the end of its clip. Passing the clip itself lets the receiver
        // tell which one finished.
        land.AddEvent(new AnimationEvent { time = 3f, functionName = "OnEvent", objectReferenceParameter = land });
        takeoff.AddEvent(new AnimationEvent { time = 3f, functionName = "OnEvent", objectReferenceParameter = takeoff });
        Animated(point, land, takeoff);
        // The dispatcher sits on the same object as the clips, so their OnEvent calls reach it.
        point.AddComponent<AnimationEventDispatcher>();
        prefab.gameObject.AddComponent<AirportLogic>().Set("planeAttachPoint", point.GetComponent<AnimationEventDispatcher>());
    }
}
