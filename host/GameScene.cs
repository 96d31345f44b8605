/*
 * Builds the city scene. Game sets up a downward-looking camera on a turning rig, the game and map
 * objects and a collider for painting. It then builds three more groups in order: house prefabs,
 * effects and the HUD. HousePrefabs makes one inactive prefab for each building type and sub ID,
 * with blank art, and hands them to a HousePool; HousePoolPrefabs reads them back for other scene
 * builders. Other builders in this document find "HUD", "HudCamera" and "GameCamera" by name, so
 * renaming those objects here breaks them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The HUD's layer: only the HUD camera draws and hits it.</summary>
    private const int HudLayer = 8;

    /// <summary>The map's rows (MapData's height), which the painter's collider covers.</summary>
    private const int MapRows = 8;

    /// <summary>Buildings that cover more than one cell: width (east) and height (north).</summary>
    private static readonly Dictionary<BuildingType, Vector2> BlockSizes = new Dictionary<BuildingType, Vector2>
    {
        { BuildingType.Park, new Vector2(2, 2) }, { BuildingType.Appartment, new Vector2(2, 2) }, { BuildingType.Mall, new Vector2(2, 2) },
        { BuildingType.ThemePark, new Vector2(2, 2) }, { BuildingType.AirportHorizontal, new Vector2(3, 2) }, { BuildingType.AirportVertical, new Vector2(2, 3) },
    };

    /// <summary>Buildings on roads and rails: their sub ID is a TrafficConnectionType.</summary>
    private static readonly BuildingType[] TrafficBuildings =
    {
        BuildingType.Road, BuildingType.Rail, BuildingType.ForestRoad, BuildingType.RoadTunnel, BuildingType.RailTunnel, BuildingType.BusStop,
        BuildingType.TrainCrossing, BuildingType.TrainStation, BuildingType.RoadBridge, BuildingType.RailBridge,
    };

    /// <summary>The city, as the Unity scene held it. The game camera looks down on the map's
    /// cylinder (axis along world Z, rows along Z, column 0 on top) from a rig that turns about the
    /// axis. The HUD has its own camera on layer 8: the colour buttons hang from the top edge, the
    /// delete button at the top right, the back button at the bottom left and the sun dial at the
    /// bottom right. Houses come from prefabs with blank art named "Type/subID".</summary>
    [Scene("game")]
    private static void Game()
    {
        GameObject rig = new GameObject("GameCameraRig");
        // The camera sits 20 above the rig and 4 along Z, which is the middle of the 8 map rows,
        // so an orthographic size of 5.5 shows about 11 units from edge to edge across the map.
        GameObject cameraObject = Child("GameCamera", rig.transform, new Vector3(0f, 20f, 4f));
        cameraObject.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        cameraObject.tag = "MainCamera";
        Camera gameCamera = cameraObject.AddComponent<Camera>();
        gameCamera.orthographic = true;
        gameCamera.orthographicSize = 5.5f;
        // Every layer but the HUD's, so HUD objects never show up in the city view even if the two
        // views overlap.
        gameCamera.cullingMask = ~(1 << HudLayer);
        rig.AddComponent<GameCameraRig>().Set("gameCamera", gameCamera);

        new GameObject("CityBuilderGame").AddComponent<CityBuilderGame>();
        new GameObject("MapData").AddComponent<MapData>();
        new GameObject("MapView").AddComponent<MapView>();

        // The painter's collider covers the cylinder; the raycaster finds the cell.
        GameObject painter = new GameObject("BuildingPainter");
        BoxCollider painterCollider = painter.AddComponent<BoxCollider>();
        // Centre Z of 8 / 2 = 4 with depth 8 spans rows 0 to 8, and 12 by 12 across X and Y
        // encloses the cylinder, so a tap anywhere on the map hits this collider.
        painterCollider.center = new Vector3(0f, 0f, MapRows / 2f);
        painterCollider.size = new Vector3(12f, 12f, MapRows);
        painter.AddComponent<UnityInputDetectorBehaviour>();
        painter.AddComponent<BuildingPainter>();

        HousePrefabs();
        Effects();
        Hud();
    }

    private static void HousePrefabs()
    {
        GameObject prefabs = new GameObject("HousePrefabs");
        // The holder is made inactive before its children are added, so the prefabs never draw,
        // collide or run.
        prefabs.SetActive(false);
        List<House> houses = new List<House>();
        foreach (BuildingType type in Enum.GetValues(typeof(BuildingType)))
        {
            // Empty ground and water get one prefab for each value of their cell enums. Traffic
            // buildings get one for each TrafficConnectionType below None. Every other type gets a
            // single prefab with sub ID 0.
            int subIDs = type == BuildingType.None ? Enum.GetValues(typeof(MapCell.EmptyType)).Length
                : type == BuildingType.Water ? Enum.GetValues(typeof(MapCell.WaterType)).Length
                : Array.IndexOf(TrafficBuildings, type) >= 0 ? (int)TrafficConnectionType.None
                : 1;
            Vector2 size;
            if (!BlockSizes.TryGetValue(type, out size)) size = Vector2.one;
            // Ground and water are thin slabs at 0.05 high; buildings stand 0.6 high.
            float height = type == BuildingType.None || type == BuildingType.Water ? 0.05f : 0.6f;
            for (int subID = 0; subID < subIDs; subID++)
            {
                GameObject prefab = Child(type + "_" + subID, prefabs.transform, Vector3.zero);
                House house = prefab.AddComponent<House>();
                house.buildingType = type;
                house.buildingSubID = subID;
                // The model is centred half a block from the prefab's origin, so a building fills
                // its cells east and north of its corner cell. Scaling by 0.9 leaves a gap between
                // neighbours. For example, AirportHorizontal (3, 2) sits at (1.5, 0.3, 1) with
                // scale (2.7, 0.6, 1.8).
                GameObject model = Child("Model", prefab.transform, new Vector3(size.x / 2f, height / 2f, size.y / 2f));
                model.transform.localScale = new Vector3(size.x * 0.9f, height, size.y * 0.9f);
                // The art is named "Type/subID" with a slash, while the object name uses an
                // underscore.
                Material art = Art(type + "/" + subID);
                model.AddComponent<MeshRenderer>().sharedMaterial = art;
                houses.Add(house);
            }
        }
        new GameObject("HousePool").AddComponent<HousePool>().Set("prefabs", houses.ToArray());
    }

    /// <summary>The house prefabs, found through the pool that holds them (their holder is inactive).</summary>
    private static House[] HousePoolPrefabs()
    {
        // Reads back the array HousePrefabs gave the pool through its non-public "prefabs" field,
        // so a HousePool must already be in the scene.
        return (House[])typeof(HousePool).GetField("prefabs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UnityEngine.Object.FindObjectOfType<HousePool>());
    }

    private static void Effects()
    {
        GameObject audioPool = new GameObject("AudioPool");
        AudioSource[] sources = new AudioSource[4];
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i] = Child("Source" + i, audioPool.transform, Vector3.zero).AddComponent<AudioSource>();
            // The pooled sources are silent until the AudioPool plays them.
            sources[i].playOnAwake = false;
            sources[i].gameObject.AddComponent<AudioVolumeControl>();
        }
        AudioPool pool = audioPool.AddComponent<AudioPool>().Set("sources", sources);

        GameObject particles = new GameObject("Particles");
        foreach (PaintingColor color in Enum.GetValues(typeof(PaintingColor)))
        {
            // None has no placement effect, but every other colour gets its own particle system
            // and a clip named "placement" plus the colour. All of them share the one audio pool.
            if (color == PaintingColor.None) continue;
            GameObject placement = Child("PlacementParticles" + color, particles.transform, Vector3.zero);
            ParticleSystem system = placement.AddComponent<ParticleSystem>();
            placement.AddComponent<PlacementParticles>().Set("paintingColor", color).Set("particleSystem", system)
                .Set("audioPool", pool).Set("particleSound", Sound("placement" + color));
        }

        GameObject buildingPoof = Child("BuildingPoofAwayParticles", particles.transform, Vector3.zero);
        buildingPoof.AddComponent<BuildingPoofAwayParticles>().Set("particles", buildingPoof.AddComponent<ParticleSystem>());
        // The building poof has its own "poofaway" source, while the plain poof below has none.
        SoundSource(buildingPoof.transform, "poofaway");

        GameObject poof = Child("PoofAwayParticles", particles.transform, Vector3.zero);
        poof.AddComponent<PoofAwayParticles>().Set("particles", poof.AddComponent<ParticleSystem>());
    }

    private static void Hud()
    {
        // The HUD sits 100 units along X from the map and is drawn only by its own camera, which
        // follows it as a child.
        GameObject hud = Child("HUD", null, new Vector3(100f, 0f, 0f));
        Camera hudCamera = Child("HudCamera", hud.transform, new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
        hudCamera.orthographic = true;
        hudCamera.orthographicSize = 5f;
        // Depth 1 draws after the game camera's default depth 0, so the HUD lies on top.
        hudCamera.depth = 1f;
        hudCamera.cullingMask = 1 << HudLayer;

        Material atlas = new Material(Shader.Find("Unlit/Transparent"));
        atlas.name = "hud";
        atlas.mainTexture = new Texture2D(2, 2) { name = "hudatlas" };
        GameObject sprites = Child("HudSpriteCollection", hud.transform, Vector3.zero);
        sprites.SetActive(false);
        tk2dSpriteCollectionData collection = sprites.AddComponent<tk2dSpriteCollectionData>();
        collection.spriteCollectionName = "hud";
        collection.materials = new[] { atlas };
        List<string> names = new List<string> { "lock", "backbutton", "sun", "button_delete", "button_delete_selected", "icon_delete" };
        // Sprite names are listed for every colour value, None included, as button_,
        // button__selected and icon_ plus the lowercased name; these match the names that
        // PaletteButton asks for.
        foreach (PaintingColor color in Enum.GetValues(typeof(PaintingColor)))
        {
            string c = color.ToString().ToLower();
            names.AddRange(new[] { "button_" + c, "button_" + c + "_selected", "icon_" + c });
        }
        collection.spriteNames = names.ToArray();

        // The palette hangs from the top edge: the colours from the left, delete at the right.
        int i = 0;
        // i counts only real colours, so the buttons step 1.2 along from x -6 (the third sits at
        // -3.6) and alternate their hang side, even ones hanging left. With an orthographic size
        // of 5, y 5 is the top edge.
        foreach (PaintingColor color in Enum.GetValues(typeof(PaintingColor)))
        {
            if (color == PaintingColor.None) continue;
            PaletteButton(hud.transform, new Vector3(-6f + 1.2f * i, 5f, 0f), color, false, i % 2 == 0, collection);
            i++;
        }
        PaletteButton(hud.transform, new Vector3(5.4f, 5f, 0f), PaintingColor.None, true, false, collection);

        GameObject back = Child("BackButton", hud.transform, new Vector3(-6f, -4.3f, 0f));
        back.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
        back.AddComponent<UnityInputDetectorBehaviour>();
        back.AddComponent<BackButton>().Set("sprite", Sprite("Sprite", back.transform, Vector3.zero, Vector3.one, collection, "backbutton"));

        // The sun dial comes up from below the screen when shown.
        Transform offscreen = Child("ScrollButtonOffscreen", hud.transform, new Vector3(4.8f, -7f, 0f)).transform;
        GameObject scroll = Child("ScrollButton", hud.transform, new Vector3(4.8f, -3.9f, 0f));
        GameObject sun = Child("Sun", scroll.transform, Vector3.zero);
        sun.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
        sun.AddComponent<UnityInputDetectorBehaviour>();
        DragRotate dragRotate = sun.AddComponent<DragRotate>();
        Sprite("Sprite", sun.transform, Vector3.zero, new Vector3(2f, 2f, 1f), collection, "sun");
        scroll.AddComponent<ScrollButton>().Set("dragRotate", dragRotate).Set("offscreenPoint", offscreen).Set("cogs", new Transform[0])
            .Set("sunRotate", SoundSource(scroll.transform, "sunRotate")).Set("sunAppear", SoundSource(scroll.transform, "sunAppear"));

        // Child objects start on the default layer, which the HUD camera skips. This runs last so
        // that every object made above, inactive ones included, moves onto layer 8.
        foreach (Transform t in hud.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = HudLayer;
    }

    /// <summary>A sign hung on a hinge at its pivot, its face 0.8 below: the graphic, the selected
    /// graphic, the icon and the lock.</summary>
    private static void PaletteButton(Transform hud, Vector3 pivot, PaintingColor color, bool isDelete, bool hangLeft, tk2dSpriteCollectionData collection)
    {
        string c = isDelete ? "delete" : color.ToString().ToLower();
        GameObject button = Child("ColorButton" + (isDelete ? "Delete" : color.ToString()), hud, pivot);
        // The hinge is at the pivot, and the collider and graphics are centred 0.8 below it, so
        // the sign swings from its top.
        Vector3 face = new Vector3(0f, -0.8f, 0f);
        BoxCollider box = button.AddComponent<BoxCollider>();
        box.center = face;
        box.size = new Vector3(1f, 1.1f, 0.2f);
        // Angular drag damps the swing.
        button.AddComponent<Rigidbody>().angularDrag = 4f;
        button.AddComponent<HingeJoint>();
        button.AddComponent<UnityInputDetectorBehaviour>();
        button.AddComponent<ButtonWindForce>().Set("hangSide", hangLeft ? ButtonWindForce.HangSide.Left : ButtonWindForce.HangSide.Right);
        Vector3 size = new Vector3(1f, 1.1f, 1f);
        button.AddComponent<ButtonSelectEffect>()
            .Set("graphic", Sprite("Graphic", button.transform, face, size, collection, "button_" + c))
            .Set("selectedGraphic", Sprite("Selected", button.transform, face, size, collection, "button_" + c + "_selected"))
            .Set("iconSprite", Sprite("Icon", button.transform, face + new Vector3(0f, 0f, -0.1f), size * 0.6f, collection, "icon_" + c))
            .Set("lockedGraphics", new[] { Sprite("Lock", button.transform, face + new Vector3(0f, 0f, -0.2f), size * 0.5f, collection, "lock") })
            .Set("selectedSound", SoundSource(button.transform, "select"))
            .Set("lockedIconColor", new Color(0.5f, 0.5f, 0.5f, 1f));
        ColorButton colorButton = button.AddComponent<ColorButton>().Set("isDelete", isDelete).Set("HangInSound", SoundSource(button.transform, "hangin"));
        // The delete button passes PaintingColor.None here.
        colorButton.paintingColor = color;
    }

    private static AudioSource SoundSource(Transform parent, string clip)
    {
        AudioSource source = Child("Sound_" + clip, parent, Vector3.zero).AddComponent<AudioSource>();
        // Sources made here stay silent until a component plays them.
        source.playOnAwake = false;
        source.clip = Sound(clip);
        source.gameObject.AddComponent<AudioVolumeControl>();
        return source;
    }
}
