using UnityEngine;

public static partial class Scenes
{
    /// <summary>The sky's own layer (the HUD has 8, the recipe book's content 9): only the sky
    /// camera draws it.</summary>
    private const int SkyLayer = 10;

    /// <summary>Weather and ambience in the city: the weather, rain in front of the game camera with
    /// its sound, the rain icon on the sun dial, clouds on a sky camera behind the map, and the
    /// effects that the game calls (new building, highlight, black overlay).</summary>
    [ScenePart("game")]
    private static void WeatherPart()
    {
        new GameObject("Weather").AddComponent<Weather>();

        Transform gameCamera = GameObject.Find("GameCamera").transform;
        GameObject rain = Child("Rain", gameCamera, new Vector3(0f, 0f, 5f));
        WeatherParticleSystem(rain, "rain", true);
        rain.AddComponent<WeatherParticles>();
        SoundSource(rain.transform, "rain").loop = true;

        // The icon pops up on the dial, stops at OnAnimatedIn while it rains, then shrinks away.
        GameObject icon = Child("WeatherIcon", GameObject.Find("ScrollButton").transform, new Vector3(0f, 0f, -0.3f));
        icon.layer = HudLayer;
        icon.AddComponent<MeshRenderer>().sharedMaterial = Art("icon_rain");
        Animated(icon, Clip("weathericon", 1f, WrapMode.Once, (go, t) => go.transform.localScale = Vector3.one * Mathf.Sin(Mathf.PI * t), Event(0.5f, "OnAnimatedIn")));
        icon.AddComponent<ScrollButtonWeatherIcon>();

        // The clouds hang on a sky camera drawn under the game camera: taps on the map reach the
        // painter before the clouds' boxes.
        GameObject sky = Child("Sky", null, new Vector3(-100f, 0f, -10f));
        Camera skyCamera = Child("SkyCamera", sky.transform, Vector3.zero).AddComponent<Camera>();
        skyCamera.orthographic = true;
        skyCamera.orthographicSize = 5.5f;
        skyCamera.depth = -1f;
        skyCamera.cullingMask = 1 << SkyLayer;
        foreach (Camera other in Camera.allCameras) if (other != skyCamera) other.cullingMask &= ~(1 << SkyLayer);
        for (int i = 0; i < 3; i++)
        {
            GameObject cloud = Child("Cloud" + i, skyCamera.transform, new Vector3(0f, 3.8f - 3.6f * i, 10f));
            cloud.layer = SkyLayer;
            cloud.AddComponent<MeshRenderer>().sharedMaterial = Art("cloud");
            cloud.AddComponent<BoxCollider>().size = new Vector3(3f, 1.5f, 0.2f);
            MovingCloud moving = cloud.AddComponent<MovingCloud>().Set("cameraToUse", skyCamera);
            moving.speed = 0.4f + 0.2f * i;
        }

        Transform effects = GameObject.Find("Particles").transform;
        GameObject newBuilding = Child("NewBuildingEffect", effects, Vector3.zero);
        newBuilding.AddComponent<NewBuildingEffect>().Set("particleSystem", WeatherParticleSystem(newBuilding, "newbuilding", false))
            .Set("newBuildingParticleSound", SoundSource(newBuilding.transform, "newbuilding"));
        GameObject highlight = Child("HighlightParticles", effects, Vector3.one * 10000f);
        highlight.AddComponent<HighlightParticles>().Set("particles", WeatherParticleSystem(highlight, "highlight", true));

        // The overlay dims the game behind the HUD's buttons.
        GameObject overlay = Child("BlackOverlay", GameObject.Find("HUD").transform, new Vector3(0f, 0f, 1f));
        overlay.layer = HudLayer;
        overlay.transform.localScale = new Vector3(14f, 10f, 1f);
        overlay.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = "blackoverlay", color = Color.black };
        overlay.AddComponent<BoxCollider>();
        overlay.AddComponent<BlackOverlay>();
    }

    /// <summary>A particle system that waits to be played, drawn with blank art; 2 seconds a burst.</summary>
    private static ParticleSystem WeatherParticleSystem(GameObject go, string art, bool loop)
    {
        ParticleSystem system = go.AddComponent<ParticleSystem>();
        system.playOnAwake = false;
        system.loop = loop;
        system.duration = 2f;
        go.AddComponent<ParticleSystemRenderer>().sharedMaterial = Art(art);
        return system;
    }
}
