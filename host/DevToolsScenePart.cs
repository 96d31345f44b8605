using System;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The developers' tools in the city, clear of the game's buttons: the soak test's switch
    /// at the left edge (screen (36, 384)), the trailer buttons along the bottom (GUI, x 0 to 600),
    /// the frame statistics, a drag camera on the game camera whose box lies beyond the map (drags
    /// beside the map pan it) and a test logic on the red house's prefab.</summary>
    [ScenePart("game")]
    private static void DevToolsPart()
    {
        GameObject test = Text("TestSequence", GameObject.Find("HUD").transform, new Vector3(-6.2f, 0f, 0f), "soak test");
        test.layer = HudLayer;
        test.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        test.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
        test.AddComponent<UnityInputDetectorBehaviour>();
        test.AddComponent<TestSequence>();

        new GameObject("TrailerRecordingUI").AddComponent<TrailerRecordingUI>().Set("overlayCamera", GameObject.Find("HudCamera").GetComponent<Camera>());
        new GameObject("FrameStatisticsLogger").AddComponent<FrameStatisticsLogger>();

        GameObject gameCamera = GameObject.Find("GameCamera");
        BoxCollider dragBox = gameCamera.AddComponent<BoxCollider>();
        dragBox.center = new Vector3(0f, 0f, 30f);
        dragBox.size = new Vector3(40f, 40f, 1f);
        gameCamera.AddComponent<UnityInputDetectorBehaviour>().detectMove = true;
        gameCamera.AddComponent<DragCamera>();

        GameObject house = Array.Find(HousePoolPrefabs(), h => h.buildingType == BuildingType.House).gameObject;
        house.AddComponent<TestAnimationLogic>();
        Animated(house, Clip("test", 1f, WrapMode.Once, null, Event(0.5f, "TestEvent", "test")));
        house.GetComponent<Animation>().playAutomatically = true;
    }
}
