/*
 * Builds the title scene entirely in code from one tk2d sprite collection. Each moving part gets
 * clips from Clip, which takes a pose callback of object and time plus optional events. Animated
 * attaches those clips with automatic play off, so nothing moves until a script plays a clip.
 * References to the parts are passed by field name into CityLightpattern, HippoForSplash,
 * splashSoundSupplier and finally SplashAnimation. The SplashScreen object is created after all of
 * these.
 */
using System;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The title, as the Unity scene held it: the camera (a child of the splash, whose pan
    /// clips move it up to the saves and back), the background, four hanging letters on hinges,
    /// the CITY sign with its lights, the hippo with its star, the play button and the sounds. The
    /// intro clip's events run the splash to the play button.</summary>
    [Scene("intro")]
    private static void Intro()
    {
        Material atlas = new Material(Shader.Find("Unlit/Transparent"));
        atlas.name = "splash";
        atlas.mainTexture = new Texture2D(2, 2) { name = "splashatlas" };
        tk2dSpriteCollectionData collection = Collection("splash", atlas, new[] { "letter1", "letter2", "letter3", "letter4", "city", "hippo", "star", "playbutton" },
            "SplashSpriteCollection");

        GameObject splash = new GameObject("Splash");
        // The camera is a child of Splash, so the pan clips can move it by writing its local
        // position.
        GameObject camera = Child("Camera", splash.transform, new Vector3(0f, 0f, -10f));
        camera.tag = "MainCamera";
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographic = true;
        // A half-height of 5 gives a view 10 units tall, which is exactly the 10-unit rise of the
        // pan clips, one screen up.
        cam.orthographicSize = 5f;

        // y 5 is halfway along the camera's pan from 0 to 10.
        GameObject background = Child("Background", null, new Vector3(0f, 5f, 5f));
        background.AddComponent<MeshRenderer>();
        background.AddComponent<SplashBackground>().Set("shader", Shader.Find("Unlit/Texture"));

        for (int i = 0; i < 4; i++)
        {
            // With x = -2.4 + 1.6i, the letters land at -2.4, -0.8, 0.8 and 2.4, symmetric about
            // the centre.
            GameObject letter = Child("Letter" + (i + 1), null, new Vector3(-2.4f + 1.6f * i, 4.4f, 0f));
            // The collider and the sprite both sit 0.8 below the object's origin, so each letter
            // hangs below the point it swings from.
            letter.AddComponent<BoxCollider>().center = new Vector3(0f, -0.8f, 0f);
            letter.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1.4f, 0.2f);
            letter.AddComponent<Rigidbody>().angularDrag = 1.5f;
            letter.AddComponent<HingeJoint>();
            // Even indices (0, 2) hang from the left and odd ones (1, 3) from the right.
            letter.AddComponent<ButtonWindForce>().Set("hangSide", i % 2 == 0 ? ButtonWindForce.HangSide.Left : ButtonWindForce.HangSide.Right);
            letter.AddComponent<SplashLetter>();
            Sprite("Sprite", letter.transform, new Vector3(0f, -0.8f, 0f), new Vector3(1.2f, 1.4f, 1f), collection, "letter" + (i + 1));
        }

        GameObject city = Child("CITY", null, new Vector3(0f, 1.2f, 0f));
        tk2dSprite sign = Sprite("Sign", city.transform, Vector3.zero, new Vector3(6f, 1.8f, 1f), collection, "city");
        Renderer[] lights = new Renderer[4];
        for (int i = 0; i < 4; i++)
        {
            // "CITY"[i] is a char, so the names come out as LightC, LightI, LightT and LightY.
            // Their x positions are -2.25, -0.75, 0.75 and 2.25.
            GameObject light = Child("Light" + "CITY"[i], city.transform, new Vector3(-2.25f + 1.5f * i, 0f, -0.1f));
            light.transform.localScale = new Vector3(1.4f, 1.6f, 1f);
            lights[i] = light.AddComponent<MeshRenderer>();
        }
        // The lights come on one after another, then a dark light runs along them.
        AnimationClip turnOn = Clip("cityturnon", 1f, WrapMode.Once, (go, t) => { for (int i = 0; i < 4; i++) lights[i].enabled = t >= i * 0.25f; });
        // Every 0.5 s, one light in turn is switched off. For example, at t = 1.2 the step is
        // (int)2.4 = 2, so light 2 is dark and the rest are lit.
        AnimationClip pattern = Clip("citypattern", 2f, WrapMode.Loop, (go, t) => { for (int i = 0; i < 4; i++) lights[i].enabled = (int)(t / 0.5f) % 4 != i; });
        Animation cityAnimation = Animated(city, turnOn, pattern);
        // The same two clips go both to the Animation and to the light-pattern component, along
        // with the renderers the clips switch.
        city.AddComponent<CITYLightpattern>().Set("normalSprite", sign).Set("shader", Shader.Find("Neon")).Set("renderers", lights)
            .Set("turnOnClip", turnOn).Set("patternClip", pattern);

        GameObject hippo = Child("Hippo", null, new Vector3(-4f, -2.4f, 0f));
        Transform body = Sprite("Body", hippo.transform, Vector3.zero, new Vector3(2.4f, 2.8f, 1f), collection, "hippo").transform;
        // For the first 1.5 s, the body climbs from y -3 to 0. After that, y = 4(t-1.5)(2-t), a
        // hop that is 0 at 1.5 and 2 and peaks at 0.25 when t is 1.75.
        AnimationClip climb = Clip("climbAndJump", 2f, WrapMode.Once, (go, t) => body.localPosition = new Vector3(0f, t < 1.5f ? -3f + 2f * t : 4f * (t - 1.5f) * (2f - t), 0f));
        // sin(4πt) makes two swings per second between +10 and -10 degrees, so three swings over
        // the 1.5 s clip.
        AnimationClip wave = Clip("wave", 1.5f, WrapMode.Once, (go, t) => body.localRotation = Quaternion.Euler(0f, 0f, 10f * Mathf.Sin(t * 4f * Mathf.PI)));
        // One full bob over the 2 s clip: up 0.05 at t = 1, down 0.05 at t = 1.5, and back to 0 at
        // t = 2.
        AnimationClip idle = Clip("idle", 2f, WrapMode.Once, (go, t) => body.localPosition = new Vector3(0f, 0.05f * Mathf.Sin(t * Mathf.PI), 0f));
        Animation hippoAnimation = Animated(hippo, climb, wave, idle);
        GameObject star = Child("Star", hippo.transform, new Vector3(1.2f, 1.6f, -0.1f));
        Transform starSprite = Sprite("Sprite", star.transform, Vector3.zero, new Vector3(0.6f, 0.6f, 1f), collection, "star").transform;
        // The star turns a full 360 degrees over its one-second clip.
        Animation starAnimation = Animated(star, Clip("starshine", 1f, WrapMode.Once, (go, t) => starSprite.localRotation = Quaternion.Euler(0f, 0f, 360f * t)));
        HippoForSplash hippoForSplash = hippo.AddComponent<HippoForSplash>();
        hippoForSplash.hippoAnimation = hippoAnimation;
        hippoForSplash.Set("StarAnimation", starAnimation);

        GameObject button = Child("PlayButton", null, new Vector3(3.5f, -2.5f, 0f));
        button.AddComponent<BoxCollider>().size = new Vector3(2.4f, 1.2f, 0.2f);
        button.AddComponent<UnityInputDetectorBehaviour>();
        Transform buttonSprite = Sprite("Sprite", button.transform, Vector3.zero, new Vector3(2.4f, 1.2f, 1f), collection, "playbutton").transform;
        // The pose sets the whole scale every frame, so the base size 2.4 x 1.2 is repeated here.
        // It then pulses by plus or minus 5% once every 1.2 s.
        Animated(button, Clip("playbuttonidle", 1.2f, WrapMode.Loop, (go, t) => buttonSprite.localScale = new Vector3(2.4f, 1.2f, 1f) * (1f + 0.05f * Mathf.Sin(t / 1.2f * 2f * Mathf.PI))));
        PlayButton playButton = button.AddComponent<PlayButton>();

        GameObject sounds = new GameObject("Sounds");
        sounds.AddComponent<AudioSource>().playOnAwake = false;
        sounds.AddComponent<AudioVolumeControl>();
        splashSoundSupplier soundSupplier = sounds.AddComponent<splashSoundSupplier>();
        // The sounds go in this order: show button, hippo hi, click.
        soundSupplier.Set("sounds", new[] { Sound("ShowPlayButton"), Sound("hippoHi"), Sound("ClickPlayButton") });

        // The intro: the hippo climbs in, the letters drop, the sign lights up, the button shows and
        // the hippo waves. The pans move the camera one screen up to the saves, and back.
        Transform camTransform = camera.transform;
        // This clip has no pose, so it only fires events. At 0.2 s, the climbAndJump clip name is
        // passed as the event's string parameter.
        AnimationClip intro = Clip("splashscreen", 7f, WrapMode.Once, null,
            Event(0.2f, "HippoAnimation", "climbAndJump"), Event(2.2f, "DropLetters"), Event(3.8f, "TurnOnCITY"),
            Event(5f, "ShowPlayButton"), Event(5.4f, "PlayHippoHiOrIdle"));
        // SmoothStep eases the camera from y 0 to 10 over 1.5 s. z stays at -10 because the pose
        // rewrites the whole local position.
        AnimationClip panUp = Clip("panup", 1.5f, WrapMode.Once, (go, t) => camTransform.localPosition = new Vector3(0f, 10f * Mathf.SmoothStep(0f, 1f, t / 1.5f), -10f),
            Event(1.5f, "OnPanUpComplete"));
        // This is the reverse of the pan up. AnimateInOverlay fires at 1.2 s, 0.3 s before the pan
        // ends.
        AnimationClip panDown = Clip("pandown", 1.5f, WrapMode.Once, (go, t) => camTransform.localPosition = new Vector3(0f, 10f * Mathf.SmoothStep(1f, 0f, t / 1.5f), -10f),
            Event(1.2f, "AnimateInOverlay"), Event(1.5f, "OnPanDownComplete"));
        // As the first clip, intro becomes the default clip.
        Animated(splash, intro, panUp, panDown);
        splash.AddComponent<SplashAnimation>().Set("playButton", playButton).Set("pattern", city.GetComponent<CITYLightpattern>())
            .Set("soundSupplier", soundSupplier).Set("hippo", hippoForSplash)
            .Set("introClip", intro).Set("panupClip", panUp).Set("pandownClip", panDown);

        // Last, so that the play button has started when SplashScreen starts.
        new GameObject("SplashScreen").AddComponent<SplashScreen>().Set("splashAnimation", splash.GetComponent<SplashAnimation>());
    }

    /// <summary>
    /// The size goes into the local scale, and the sprite id is looked up by name in the given
    /// collection.
    /// </summary>
    private static tk2dSprite Sprite(string name, Transform parent, Vector3 localPosition, Vector3 size, tk2dSpriteCollectionData collection, string sprite)
    {
        GameObject go = Child(name, parent, localPosition);
        go.transform.localScale = size;
        go.AddComponent<MeshRenderer>();
        tk2dSprite s = go.AddComponent<tk2dSprite>();
        s.collection = collection;
        s.spriteId = s.GetSpriteIdByName(sprite);
        return s;
    }

    /// <summary>An Animation that doesn't play by itself; its default clip is the first.</summary>
    private static Animation Animated(GameObject go, params AnimationClip[] clips)
    {
        Animation animation = go.AddComponent<Animation>();
        animation.playAutomatically = false;
        // Reading clips[0] means at least one clip must be passed, or the indexer throws.
        animation.clip = clips[0];
        animation.clips.AddRange(clips);
        return animation;
    }

    private static AnimationClip Clip(string name, float length, WrapMode wrapMode, Action<GameObject, float> pose, params AnimationEvent[] events)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length, wrapMode = wrapMode, pose = pose };
        // Events are added in the order they are given.
        foreach (AnimationEvent e in events) clip.AddEvent(e);
        return clip;
    }

    private static AnimationEvent Event(float time, string functionName, string stringParameter = null, float floatParameter = 0f)
    {
        // Events without a string or float parameter get null and 0.
        return new AnimationEvent { time = time, functionName = functionName, stringParameter = stringParameter, floatParameter = floatParameter };
    }

    private static AudioClip Sound(string name)
    {
        return new AudioClip { name = name, length = 0.5f };
    }
}
