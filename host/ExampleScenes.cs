using System.Collections.Generic;
using NSObbeTorIAP;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The step sequencer demo: a manager with three steps and a button that ends the
    /// current step (at screen (512, 230)).</summary>
    [Scene("stepexample")]
    private static void StepExample()
    {
        OrthoCamera();
        GameStepInfo[] steps = new GameStepInfo[3];
        for (int i = 0; i < steps.Length; i++)
        {
            GameObject step = Text("Step" + i, null, new Vector3(-3f + 3f * i, 1f, 0f), "step " + i);
            steps[i] = step.AddComponent<GameStepInfo>();
            steps[i].id = i;
            step.AddComponent<StepExampleStep>();
        }
        GameObject manager = new GameObject("StepManager");
        manager.AddComponent<GameStepManager>().Set("steps", steps);
        manager.AddComponent<GameStepManagerExample>();
        GameObject button = Text("NextButton", null, new Vector3(0f, -2f, 0f), "next step");
        button.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 0.2f);
        button.AddComponent<UnityInputDetectorBehaviour>();
        button.AddComponent<StepExampleButton>();
    }

    /// <summary>Two items in a paged container above a table with a target sphere. A tap takes an
    /// item out onto the table; after that it can be dragged: dropped on the sphere it stays, dropped
    /// elsewhere it goes back into the container.</summary>
    [Scene("pagedswipeexample")]
    private static void PagedSwipeExample()
    {
        GameObject camera = Child("Camera", null, new Vector3(0f, 2f, 6f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);

        Box("Table", null, new Vector3(0f, -7.25f, 14f), new Vector3(20f, 0.5f, 16f));
        Transform dragArea = Child("DragArea", null, new Vector3(0f, -7f, 14f)).transform;
        // The ground under the whole view, its top on the drag plane: a drag finds a collider wherever it goes.
        BoxCollider ground = dragArea.gameObject.AddComponent<BoxCollider>();
        ground.center = new Vector3(0f, -0.25f, 0f);
        ground.size = new Vector3(200f, 0.5f, 200f);
        GameObject sphere = Child("TargetSphere", null, new Vector3(3f, -6f, 13f));
        sphere.transform.localScale = new Vector3(2f, 2f, 2f);
        sphere.AddComponent<MeshRenderer>();
        sphere.AddComponent<SphereCollider>();
        sphere.AddComponent<TargetSphere>();

        GameObject container = Child("SwipeContainer", null, new Vector3(0f, -5.5f, 11f));
        container.AddComponent<BoxCollider>().size = new Vector3(8f, 2f, 0.2f);
        container.AddComponent<IAPPagedSwipeContainer>().Set("isVertical", false).Set("blockers", new List<Collider>());
        GameObject content = Child("contentcontainer", container.transform, new Vector3(4f, 0f, 0f));
        content.AddComponent<BoxCollider>().size = new Vector3(16f, 2f, 0.2f);
        for (int i = 0; i < 2; i++)
        {
            GameObject item = Box("Item" + (i + 1), content.transform, new Vector3(-6f + 4f * i, 0f, -0.3f), new Vector3(1f, 1f, 0.2f));
            item.AddComponent<Rigidbody>().isKinematic = true;
            item.AddComponent<IAPUnityInputDetectorBehaviour>();
            item.AddComponent<IAPPagedSwipeContainerItem>();
            item.AddComponent<UnityInputDetectorBehaviour>();
            item.AddComponent<Drag>().Set("dragArea", dragArea).autoStartAndStop = false;
            item.AddComponent<PickupWithOffset>().Set("dragArea", dragArea);
            KeepInSquareArea area = item.AddComponent<KeepInSquareArea>();
            area.worldCenter = new Vector3(0f, -4f, 14f);
            area.size = new Vector3(20f, 6f, 16f);
            item.AddComponent<PagedSwipeContainerItemExample>();
        }
    }

    /// <summary>A tap moves the object there along the example's curve, which overshoots.</summary>
    [Scene("customease")]
    private static void CustomEase()
    {
        OrthoCamera();
        GameObject eased = Child("EasedObject", null, Vector3.zero);
        eased.AddComponent<MeshRenderer>();
        eased.AddComponent<CustomEaseExample>().curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.6f, 1.2f), new Keyframe(1f, 1f));
    }

    /// <summary>The UV stress test with the frame statistics, and a quad showing one of its meshes.</summary>
    [Scene("animatedspritetest")]
    private static void AnimatedSpriteTestScene()
    {
        OrthoCamera();
        Mesh quad = new Mesh { name = "quad" };
        quad.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
        quad.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
        quad.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        GameObject test = new GameObject("AnimatedSpriteTest");
        test.AddComponent<AnimatedSpriteTest>().baseMesh = quad;
        test.AddComponent<FrameStatisticsLogger>();
        GameObject sprite = Child("TestSprite", null, Vector3.zero);
        sprite.AddComponent<MeshFilter>().sharedMesh = quad;
        sprite.AddComponent<MeshRenderer>();
        sprite.AddComponent<TestMeshView>();
    }

    /// <summary>Three animals and a car circling, seen from above; the car's sound gets a random pitch.</summary>
    [Scene("testanimal")]
    private static void TestAnimalScene()
    {
        GameObject camera = Child("Camera", null, new Vector3(0f, 10f, 0f));
        camera.tag = "MainCamera";
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        camera.AddComponent<Camera>().orthographic = true;
        for (int i = 0; i < 3; i++)
        {
            GameObject animal = Child("TestAnimal" + (i + 1), null, new Vector3(-3f + 3f * i, 0f, i - 1f));
            animal.AddComponent<TestAnimal>();
            Child("Body", animal.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "animal" };
        }
        GameObject car = Child("Car", null, new Vector3(0f, 0f, -3f));
        car.AddComponent<Car>();
        Child("Body", car.transform, Vector3.zero).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "car" };
        car.AddComponent<AudioSource>();
        car.AddComponent<AudioRandomPitch>();
    }

    /// <summary>A sprite collection named for HD whose texture loads through the HD/SD atlas loader
    /// (SD on this screen), and a quad drawn with it.</summary>
    [Scene("atlasloader")]
    private static void AtlasLoader()
    {
        OrthoCamera();
        new GameObject("TextureLoader").AddComponent<HDSDBinaryAtlasLoader>();
        Material atlas = new Material(Shader.Find("Unlit/Transparent")) { name = "examples" };
        tk2dSpriteCollectionData collection = new GameObject("ExampleSprites").AddComponent<tk2dSpriteCollectionData>();
        collection.spriteCollectionName = "examples_hd";
        collection.materials = new[] { atlas };
        collection.spriteNames = new[] { "quad" };
        Child("Quad", null, Vector3.zero).AddComponent<MeshRenderer>().sharedMaterial = atlas;
    }

    private static void OrthoCamera()
    {
        CsCamera("Camera", null, new Vector3(0f, 0f, -10f), 5f);
    }

    private static GameObject Box(string name, Transform parent, Vector3 localPosition, Vector3 size)
    {
        GameObject go = Child(name, parent, localPosition);
        go.transform.localScale = size;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>Shows one of the stress test's meshes (its first UV) in "look".</summary>
    private class TestMeshView : MonoBehaviour, ILookContent
    {
        private Mesh mesh;

        private void Start()
        {
            Mesh buffer;
            mesh = AnimatedSpriteTest.GetRandomMesh(out buffer);
        }

        public string LookContent { get { return mesh == null ? "" : "mesh " + mesh.name + " uv " + mesh.uv[0]; } }
    }
}
