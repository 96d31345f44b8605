using System;
using System.Collections.Generic;
using NSObbeTorIAP;
using UnityEngine;

/// <summary>The recipe book in the game scene, as the scene held it: the hanging ring on the HUD, and
/// the panel (off screen to the right until its clip slides it in) with its back button, the paged card
/// container with its first page and first card (the code clones the rest), and the readout.</summary>
public static partial class Scenes
{
    /// <summary>The layer of the book's scrolling content, which only the view's camera draws.</summary>
    private const int BookContentLayer = 9;

    [ScenePart("game")]
    private static void RecipeBook()
    {
        Transform hud = GameObject.Find("HUD").transform;
        Camera hudCamera = GameObject.Find("HudCamera").GetComponent<Camera>();
        Material icons = new Material(Shader.Find("Unlit/Transparent")) { name = "buildingicons" };
        Material dimmed = new Material(Shader.Find("Unlit/Transparent")) { name = "buildingicons_dimmed" };
        tk2dSpriteCollectionData buildings = Collection("buildingicons", icons, Enum.GetNames(typeof(BuildingType)));
        List<string> elements = new List<string> { "panel", "ring", "back", "lock", "frame_built", "frame_locked", "plus", "unknown", "questionmark" };
        foreach (string color in Enum.GetNames(typeof(PaintingColor))) elements.Add("color_" + color.ToLower());
        tk2dSpriteCollectionData ui = Collection("combination", new Material(Shader.Find("Unlit/Transparent")) { name = "combination" }, elements.ToArray());

        // The ring hangs from the top edge of the screen, between the palette and the delete button.
        GameObject ring = Child("CombinationPanelRing", hud, new Vector3(3.3f, 5f, 0f));
        ring.AddComponent<BoxCollider>().center = new Vector3(0f, -1f, 0f);
        ring.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1.6f, 0.2f);
        ring.AddComponent<Rigidbody>().angularDrag = 1.5f;
        ring.AddComponent<HingeJoint>();
        ring.AddComponent<ButtonWindForce>().Set("hangSide", ButtonWindForce.HangSide.Right);
        ring.AddComponent<UnityInputDetectorBehaviour>();
        Sprite("Sprite", ring.transform, new Vector3(0f, -1f, 0f), new Vector3(1.2f, 1.6f, 1f), ui, "ring");

        // The panel's one clip: slide in from the right, hold (the event freezes it there), slide
        // out again.
        GameObject panel = Child("CombinationPanel", hud, new Vector3(14f, 0f, -1f));
        Transform p = panel.transform;
        Animated(panel, Clip("combinationpanel", 2.25f, WrapMode.Once,
            (go, t) => p.localPosition = new Vector3(t < 1f ? 14f * (1f - Mathf.SmoothStep(0f, 1f, t)) : t < 1.25f ? 0f : 14f * Mathf.SmoothStep(0f, 1f, t - 1.25f), 0f, -1f),
            Event(1f, "OnAnimationComplete"), Event(2.25f, "OnAnimationComplete")));
        Sprite("Background", p, new Vector3(0f, 0f, 1f), new Vector3(13.4f, 10f, 1f), ui, "panel");

        GameObject back = Child("CombinationBackButton", p, new Vector3(-5.9f, 4.3f, 0f));
        back.AddComponent<BoxCollider>().size = new Vector3(1.2f, 1.2f, 0.2f);
        back.AddComponent<UnityInputDetectorBehaviour>();
        Sprite("Sprite", back.transform, Vector3.zero, new Vector3(1.2f, 1.2f, 1f), ui, "back");

        // The container's box is the view the pages scroll through, three card rows high: the book's
        // 43 recipes fill 15 rows, and the container turns pages in whole views counted from the
        // content's bottom edge, so with three rows every view lines up with the rows, the first
        // included. A camera draws the content inside the view only, as a mask would. A page lays
        // its 3 x 4 cards out over the card area's box.
        GameObject swipe = Child("SwipeContainer", p, new Vector3(-2f, 0f, 0f));
        swipe.AddComponent<BoxCollider>().size = new Vector3(6f, 6f, 0.2f);
        IAPPagedSwipeContainer paged = swipe.AddComponent<IAPPagedSwipeContainer>();
        paged.blockers = new List<Collider>();
        GameObject cardArea = Child("CardArea", swipe.transform, Vector3.zero);
        BoxCollider cardAreaBox = cardArea.AddComponent<BoxCollider>();
        cardAreaBox.size = new Vector3(6f, 8f, 0.2f);
        cardAreaBox.enabled = false;
        GameObject content = Child("contentcontainer", swipe.transform, Vector3.zero);
        content.AddComponent<BoxCollider>().size = new Vector3(6f, 8f, 0.1f);
        GameObject page = Child("Page", content.transform, Vector3.zero);
        Camera view = Child("CombinationViewCamera", hud, new Vector3(-2f, 0f, -10f)).AddComponent<Camera>();
        view.orthographic = true;
        view.orthographicSize = 3f;
        view.depth = hudCamera.depth + 1f;
        view.cullingMask = 1 << BookContentLayer;
        Vector3 low = hudCamera.WorldToScreenPoint(hud.TransformPoint(new Vector3(-5f, -3f, 0f)));
        Vector3 high = hudCamera.WorldToScreenPoint(hud.TransformPoint(new Vector3(1f, 3f, 0f)));
        view.rect = new Rect(low.x / Screen.width, low.y / Screen.height, (high.x - low.x) / Screen.width, (high.y - low.y) / Screen.height);
        foreach (Camera other in Camera.allCameras) if (other != view) other.cullingMask &= ~(1 << BookContentLayer);

        GameObject card = Child("Card", page.transform, new Vector3(0f, 0f, -0.1f));
        card.AddComponent<BoxCollider>().size = new Vector3(1.9f, 1.9f, 0.2f);
        card.AddComponent<IAPUnityInputDetectorBehaviour>();
        card.AddComponent<IAPPagedSwipeContainerItem>();
        tk2dSprite icon = Sprite("Building", card.transform, new Vector3(0f, 0.1f, -0.05f), new Vector3(1.4f, 1.4f, 1f), buildings, "None");
        CombinationCardBuilding cardBuilding = icon.gameObject.AddComponent<CombinationCardBuilding>().Set("buildingSprite", icon).Set("dimmedMaterial", dimmed);
        tk2dSprite lockSprite = Sprite("Lock", card.transform, new Vector3(0.6f, -0.6f, -0.1f), new Vector3(0.6f, 0.6f, 1f), ui, "lock");
        GameObject frame = Child("Frame", card.transform, Vector3.zero);
        frame.transform.localScale = new Vector3(1.9f, 1.9f, 1f);
        frame.AddComponent<MeshRenderer>();
        tk2dAnimatedSprite frameSprite = frame.AddComponent<tk2dAnimatedSprite>();
        frameSprite.collection = ui;
        frameSprite.frames = new[] { elements.IndexOf("frame_built"), elements.IndexOf("frame_locked") };
        frameSprite.spriteId = frameSprite.frames[0];
        CombinationCard firstCard = card.AddComponent<CombinationCard>().Set("building", cardBuilding).Set("lockSprite", lockSprite).Set("selectionFrame", frameSprite);
        CombinationPage firstPage = page.AddComponent<CombinationPage>().Set("firstCard", firstCard).Set("height", 8f).Set("swipeContainer", cardArea)
            .Set("cards", new List<CombinationCard>());
        CombinationSwipeContainer container = swipe.AddComponent<CombinationSwipeContainer>()
            .Set("swipeContainer", paged).Set("contentContainer", content).Set("firstPage", firstPage);

        // The readout: a column of grid, plus, colour, plus, colour and result, kept centred.
        GameObject readout = Child("CombinationReadout", p, new Vector3(4.2f, 0f, 0f));
        GameObject align = Child("Align", readout.transform, Vector3.zero);
        GameObject gridObject = Child("Grid", align.transform, new Vector3(0f, 3f, 0f));
        AlignToNeighbour gridAlign = Aligned(gridObject, 2f, 3f, null);
        CombinationColorSprite[] cells = new CombinationColorSprite[6];
        for (int i = 0; i < 6; i++)
        {
            cells[i] = ColorSprite("Color" + i / 2 + "-" + i % 2, gridObject.transform, new Vector3(i % 2 == 0 ? -0.5f : 0.5f, -(i / 2), 0f), ui, buildings);
        }
        gridObject.AddComponent<CombinationColorGrid>().Set("sprites", cells);
        CombinationPlusSign plus = PlusSign("Plus", align.transform, ui, gridAlign);
        CombinationColorSprite colorB = ColorSprite("ColorB", align.transform, Vector3.zero, ui, buildings);
        Neighbour(colorB.gameObject, plus.gameObject);
        CombinationPlusSign extraPlus = PlusSign("ExtraPlus", align.transform, ui, colorB.GetComponent<AlignToNeighbour>());
        CombinationColorSprite colorC = ColorSprite("ColorC", align.transform, Vector3.zero, ui, buildings);
        Neighbour(colorC.gameObject, extraPlus.gameObject);
        GameObject resultObject = Child("Result", align.transform, Vector3.zero);
        AlignToNeighbour resultAlign = Aligned(resultObject, 1.6f, 1.6f, colorC.GetComponent<AlignToNeighbour>());
        tk2dSprite question = Sprite("QuestionMark", resultObject.transform, Vector3.zero, new Vector3(1.4f, 1.4f, 1f), ui, "questionmark");
        tk2dSprite result = Sprite("Building", resultObject.transform, Vector3.zero, Vector3.one, buildings, "None");
        CombinationResult resultSprite = resultObject.AddComponent<CombinationResult>().Set("questionMarkSprite", question).Set("sprite", result).Set("dimmedMaterial", dimmed);
        align.AddComponent<CombinationReadoutAlign>().Set("lastAlign", resultAlign);
        CombinationReadout combinationReadout = readout.AddComponent<CombinationReadout>().Set("grid", gridObject.GetComponent<CombinationColorGrid>())
            .Set("colorBSprite", colorB).Set("colorCSprite", colorC).Set("plusSprite", plus).Set("extraPlusSprite", extraPlus).Set("resultSprite", resultSprite);

        // On the HUD's layer, but for the content that the view's camera draws.
        foreach (Transform t in ring.GetComponentsInChildren<Transform>()) t.gameObject.layer = hud.gameObject.layer;
        foreach (Transform t in panel.GetComponentsInChildren<Transform>()) t.gameObject.layer = hud.gameObject.layer;
        foreach (Transform t in content.GetComponentsInChildren<Transform>()) t.gameObject.layer = BookContentLayer;

        panel.AddComponent<CombinationPanel>().Set("readout", combinationReadout).Set("backButton", back.AddComponent<CombinationBackButton>())
            .Set("ring", ring.AddComponent<CombinationPanelRing>()).Set("container", container);
    }

    private static AlignToNeighbour Aligned(GameObject go, float width, float height, AlignToNeighbour neighbour)
    {
        return go.AddComponent<AlignToNeighbour>().Set("bounds", new Bounds(Vector3.zero, new Vector3(width, height, 0f))).Set("neighbour", neighbour);
    }

    private static void Neighbour(GameObject go, GameObject neighbour)
    {
        go.GetComponent<AlignToNeighbour>().Set("neighbour", neighbour.GetComponent<AlignToNeighbour>());
    }

    /// <summary>A swatch slot: its own sprite shows a colour or "unknown" (the scene's sprite), its
    /// child a building.</summary>
    private static CombinationColorSprite ColorSprite(string name, Transform parent, Vector3 localPosition, tk2dSpriteCollectionData ui, tk2dSpriteCollectionData buildings)
    {
        tk2dSprite swatch = Sprite(name, parent, localPosition, Vector3.one, ui, "unknown");
        Aligned(swatch.gameObject, 1f, 1f, null);
        tk2dSprite building = Sprite("Building", swatch.transform, new Vector3(0f, 0f, -0.05f), Vector3.one, buildings, "None");
        return swatch.gameObject.AddComponent<CombinationColorSprite>().Set("buildingSprite", building);
    }

    private static CombinationPlusSign PlusSign(string name, Transform parent, tk2dSpriteCollectionData ui, AlignToNeighbour neighbour)
    {
        tk2dSprite sign = Sprite(name, parent, Vector3.zero, new Vector3(0.6f, 0.6f, 1f), ui, "plus");
        Aligned(sign.gameObject, 1f, 0.8f, neighbour);
        return sign.gameObject.AddComponent<CombinationPlusSign>();
    }
}
