using UnityEngine;

public static partial class Scenes
{
    /// <summary>The loader the game keeps across scenes: its loading-screen clips fade the
    /// background in (before a load) and out (after it) through their events.</summary>
    private static void Loader()
    {
        GameObject loader = new GameObject("Loader");
        Material background = new Material(Shader.Find("Transparent/Alpha"));
        background.name = "LoaderBackground";
        AnimationClip loadIn = Clip("loadin", 0.6f, WrapMode.Once, null, Event(0f, "FadeInBG", null, 0.5f));
        AnimationClip loadOut = Clip("loadout", 0.6f, WrapMode.Once, null, Event(0f, "FadeOutBG", null, 0.5f));
        Animated(loader, loadIn, loadOut);
        loader.AddComponent<CityBuilderLoader>().Set("backgroundMaterial", background).Set("loadInClip", loadIn).Set("loadOutClip", loadOut);
    }
}
