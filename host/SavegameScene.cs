using System.Collections.Generic;
using NSObbeTorIAP;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The savegame list of the title, one screen up, where the pan-up takes the camera:
    /// a swipe container with one page of three cards (the screen clones more), a dot, the arrows,
    /// the way back down and the delete-mode button.</summary>
    [ScenePart("intro")]
    private static void Savegames()
    {
        Material atlas = new Material(Shader.Find("Unlit/Transparent"));
        atlas.name = "savegames";
        atlas.mainTexture = new Texture2D(2, 2) { name = "savegamesatlas" };
        tk2dSpriteCollectionData collection = Collection("savegames", atlas,
            new[] { "frame", "framenew", "loading", "delete", "deletearmed", "dot", "dotselected", "arrowleft", "arrowright", "arrowdown", "trash" }, "SavegameSpriteCollection");
        Material screenshot = new Material(Shader.Find("Unlit/Transparent"));
        screenshot.name = "SavegameScreenshot";
        screenshot.mainTexture = new Texture2D(2, 2) { name = "noscreenshot" };
        // Part of the intro scene: it needs the splash built by Intro first. Without it
        // FindObjectOfType gives null and the next line throws.
        SplashAnimation splash = Object.FindObjectOfType<SplashAnimation>();
        // The splash's child "Camera" is the one the pan clips move.
        Camera camera = splash.transform.Find("Camera").GetComponent<Camera>();

        // The page is as wide as the camera's view, so one page fills the screen.
        float width = 10f * Screen.width / Screen.height;
        // y = 10 is one view height up, where the pan-up stops.
        GameObject root = Child("Savegames", null, new Vector3(0f, 10f, 0f));
        GameObject swipe = Child("SwipeContainer", root.transform, new Vector3(0f, 0.6f, 0f));
        swipe.AddComponent<BoxCollider>().size = new Vector3(width, 4f, 0.1f);
        IAPPagedSwipeContainer container = swipe.AddComponent<IAPPagedSwipeContainer>();
        container.isVertical = false;
        GameObject content = Child("contentcontainer", swipe.transform, Vector3.zero);
        BoxCollider contentCollider = content.AddComponent<BoxCollider>();
        contentCollider.size = new Vector3(width, 4f, 0.1f);

        GameObject particles = Child("DeleteParticles", root.transform, Vector3.zero);
        particles.AddComponent<ParticleSystem>().playOnAwake = false;
        particles.AddComponent<SavegameDeleteParticles>();

        GameObject page = Child("Page", content.transform, Vector3.zero);
        GameObject cards = Child("Content", page.transform, Vector3.zero);
        SavegamePage savegamePage = page.AddComponent<SavegamePage>();
        List<SavegameCard> pageCards = new List<SavegameCard>();
        for (int i = 0; i < 3; i++)
        {
            // Three cards at x -4.1, 0 and 4.1, at z -0.5 so they lie nearer the camera than the
            // page.
            GameObject card = Child("Card" + i, cards.transform, new Vector3(-4.1f + 4.1f * i, 0f, -0.5f));
            card.AddComponent<BoxCollider>().size = new Vector3(3.6f, 2.7f, 0.1f);
            card.AddComponent<IAPUnityInputDetectorBehaviour>();
            card.AddComponent<IAPPagedSwipeContainerItem>();
            card.AddComponent<WiggleEffect>();
            GameObject shot = Child("Screenshot", card.transform, new Vector3(0f, 0f, -0.05f));
            shot.transform.localScale = new Vector3(3.2f, 2.4f, 1f);
            shot.AddComponent<MeshRenderer>().sharedMaterial = screenshot;
            GameObject delete = Child("DeleteButton", card.transform, new Vector3(1.6f, 1.2f, -0.3f));
            delete.AddComponent<BoxCollider>().size = new Vector3(0.7f, 0.7f, 0.1f);
            delete.AddComponent<UnityInputDetectorBehaviour>();
            // The delete button's two frames: resting, then armed.
            delete.AddComponent<SavegameCardDeleteButton>().Set("sprite", AnimatedSprite("Sprite", delete.transform, new Vector3(0.6f, 0.6f, 1f), collection, "delete", "deletearmed"));
            SavegameCard savegameCard = card.AddComponent<SavegameCard>();
            // Screenshots are tinted red while the list is in delete mode.
            savegameCard.deleteModeScreenshotTint = new Color(1f, 0.6f, 0.6f);
            savegameCard.Set("page", savegamePage).Set("screenshotRenderer", shot.GetComponent<Renderer>())
                .Set("frame", AnimatedSprite("Frame", card.transform, new Vector3(3.6f, 2.7f, 1f), collection, "frame", "framenew"))
                .Set("loadingIndicator", Sprite("Loading", card.transform, Vector3.zero, new Vector3(0.8f, 0.8f, 1f), collection, "loading"))
                .Set("deleteButton", delete.GetComponent<SavegameCardDeleteButton>());
            pageCards.Add(savegameCard);
        }
        savegamePage.Set("width", width).Set("cards", pageCards).Set("particles", particles.GetComponent<SavegameDeleteParticles>())
            .Set("content", cards.transform).Set("camera", camera);

        GameObject dots = Child("Dots", root.transform, new Vector3(0f, -2.2f, -0.5f));
        GameObject dot = Child("Dot", dots.transform, Vector3.zero);
        dot.AddComponent<SavegameDot>().Set("sprite", AnimatedSprite("Sprite", dot.transform, new Vector3(0.4f, 0.4f, 1f), collection, "dot", "dotselected"));

        SavegameNavButton prev = NavButton("Prev", root.transform, new Vector3(-6.3f, 0.6f, -0.5f), collection, "arrowleft");
        SavegameNavButton next = NavButton("Next", root.transform, new Vector3(6.3f, 0.6f, -0.5f), collection, "arrowright");
        // The arrows' colliders are handed to the swipe container as blockers.
        container.blockers = new List<Collider> { prev.collider, next.collider };
        SavegameNavButton back = NavButton("Back", root.transform, new Vector3(-5.6f, -3.9f, -0.5f), collection, "arrowdown");
        GameObject deleteMode = Child("DeleteButton", root.transform, new Vector3(5.6f, -3.9f, -0.5f));
        deleteMode.AddComponent<BoxCollider>().size = new Vector3(1.2f, 1.2f, 0.1f);
        deleteMode.AddComponent<UnityInputDetectorBehaviour>();
        deleteMode.AddComponent<SavegameDeleteButton>().Set("renderer", Sprite("Sprite", deleteMode.transform, Vector3.zero, new Vector3(1.2f, 1.2f, 1f), collection, "trash").renderer);

        root.AddComponent<SavegameScreen>().Set("splashAnimation", splash).Set("swipeContainer", container).Set("contentCollider", contentCollider)
            .Set("firstPage", savegamePage).Set("firstDot", dot.GetComponent<SavegameDot>())
            .Set("prevButton", prev).Set("nextButton", next).Set("backButton", back).Set("deleteButton", deleteMode.GetComponent<SavegameDeleteButton>());
    }

    /// <summary>The game camera tells when it has drawn, which is when the city's screenshot is
    /// taken as the game quits.</summary>
    [ScenePart("game")]
    private static void GameCameraEvents()
    {
        // Needs the camera built by Game(): GameObject.Find gives null if no object named
        // "GameCamera" exists, and this line then throws.
        CameraEventDispatcher events = GameObject.Find("GameCamera").AddComponent<CameraEventDispatcher>();
        Object.FindObjectOfType<CityBuilderGame>().Set("gameCameraEvents", events);
    }

    private static tk2dAnimatedSprite AnimatedSprite(string name, Transform parent, Vector3 size, tk2dSpriteCollectionData collection, params string[] frames)
    {
        GameObject go = Child(name, parent, new Vector3(0f, 0f, -0.1f));
        go.transform.localScale = size;
        go.AddComponent<MeshRenderer>();
        tk2dAnimatedSprite s = go.AddComponent<tk2dAnimatedSprite>();
        s.collection = collection;
        // Frame IDs keep the order given; the collection must be set first for the name lookup.
        s.frames = System.Array.ConvertAll(frames, s.GetSpriteIdByName);
        // Frames do not loop.
        s.loop = false;
        // Starts on the first frame.
        s.spriteId = s.frames[0];
        return s;
    }

    private static SavegameNavButton NavButton(string name, Transform parent, Vector3 localPosition, tk2dSpriteCollectionData collection, string sprite)
    {
        GameObject go = Child(name, parent, localPosition);
        go.AddComponent<BoxCollider>().size = new Vector3(0.7f, 1.2f, 0.1f);
        go.AddComponent<UnityInputDetectorBehaviour>();
        // The arrow collider is 0.7 by 1.2, wider than the 0.6-wide sprite.
        return go.AddComponent<SavegameNavButton>().Set("renderer", Sprite("Sprite", go.transform, Vector3.zero, new Vector3(0.6f, 1.2f, 1f), collection, sprite).renderer);
    }
}
