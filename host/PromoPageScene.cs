/*
 * Builds the cross-promotion page in code. It sets up a camera rig with an inside and an outside
 * point, the page's headline, close and subscribe buttons, and a horizontal swipe area. Inside the
 * swipe area, the content object holds a border bar, a trailer and a container for the small title
 * tiles. The parts are created first and wired to each other by field name. CsPromoPage receives
 * all of them last, once each one exists.
 */
using System.Collections.Generic;
using LorleMex;
using LorleMex.PromoPage;
using UnityEngine;

/// <summary>The cross-promotion page: headline, trailer and title tiles in a sideways swipe, the
/// subscribe button and the close button, seen by a camera that moves in from below.</summary>
public static partial class Scenes
{
    [Scene("PromoPage")]
    private static void PromoPage()
    {
        Camera cam = CsCamera("PromoCamera", null, new Vector3(0f, 0f, -10f), 4f);
        GameObject rig = new GameObject("PromoCameraRig");
        CsPromoPageCamera pageCamera = rig.AddComponent<CsPromoPageCamera>();
        // PointOut lies 9 units below PointIn. The camera's view is 8 units tall (half-height 4),
        // so at PointOut the whole 8-unit-high page is out of view.
        pageCamera.Set("pageCamera", cam).Set("pointCameraIn", Child("PointIn", rig.transform, new Vector3(0f, 0f, -10f)).transform)
            .Set("pointCameraOut", Child("PointOut", rig.transform, new Vector3(0f, -9f, -10f)).transform);

        GameObject page = new GameObject("PromoPage");
        CsPromoPage promoPage = page.AddComponent<CsPromoPage>();

        // The background sits behind the page at z 5 and matches the camera's 8-unit height. Its
        // texture scrolls sideways at 0.02 per unit of time.
        CsQuad("Background", page.transform, new Vector3(0f, 0f, 5f), new Vector3(11f, 8f, 1f), "PromoBackground")
            .AddComponent<CsLiquidTexture>().Set("speed", new Vector2(0.02f, 0f));
        // The AudioSource comes with the object through its component type list, and the volume
        // control is added next to it.
        new GameObject("PromoMusic", typeof(AudioSource)).AddComponent<CsAudioVolumeControl>();

        GameObject headline = Text("Headline", page.transform, new Vector3(0f, 3.5f, 0f), "");
        CsPromoPageHeadline pageHeadline = headline.AddComponent<CsPromoPageHeadline>();
        pageHeadline.Set("headlineTextMesh", new List<TextMesh> { headline.GetComponent<TextMesh>() });

        // The close button sits at the top right. It carries both the back-button listener and the
        // close-button component on one object.
        GameObject close = CsButton("CloseButton", page.transform, new Vector3(4.8f, 3.5f, 0f), new Vector3(0.7f, 0.7f, 1f), "CloseButton");
        close.AddComponent<CsBackButtonListener>();
        CsPromoPageCloseButton closeButton = close.AddComponent<CsPromoPageCloseButton>();

        GameObject subscribe = CsButton("SubscribeButton", page.transform, new Vector3(0f, -3.55f, 0f), new Vector3(3f, 0.7f, 1f), "SubscribeButton");
        GameObject subscribeLabel = Text("Label", subscribe.transform, new Vector3(0f, 0f, -0.1f), "Subscribe");
        CsPromoPageSubscribeButton subscribeButton = subscribe.AddComponent<CsPromoPageSubscribeButton>();
        subscribeButton.Set("subscribeTexts", new List<TextMesh> { subscribeLabel.GetComponent<TextMesh>() });

        // The swipe area is at z 2, and its box collider keeps the default size.
        GameObject swipe = Child("SwipeArea", null, new Vector3(0f, 0f, 2f));
        swipe.AddComponent<BoxCollider>();
        CsSwipeContainer swipeContainer = swipe.AddComponent<CsSwipeContainer>();

        GameObject content = new GameObject("Content");
        BoxCollider contentCollider = content.AddComponent<BoxCollider>();
        contentCollider.center = new Vector3(0f, 0f, 1f);
        // The content's collider is a 1 x 6 slab, pushed 1 unit back along z.
        contentCollider.size = new Vector3(1f, 6f, 0.1f);
        CsPromoPageContent pageContent = content.AddComponent<CsPromoPageContent>();
        // isVertical false makes the content swipe sideways. The page camera is the one the
        // container uses for input.
        swipeContainer.Set("isVertical", false).Set("contentContainer", content.transform).Set("cameraToUse", cam);

        // The border bar stands at x -5.2, near the page's left edge, and is as tall as the
        // content's collider.
        GameObject border = Child("BorderBar", content.transform, new Vector3(-5.2f, 0f, 0f));
        border.AddComponent<BoxCollider>().size = new Vector3(0.2f, 6f, 0.1f);
        CsPromoPageBorderBar borderBar = border.AddComponent<CsPromoPageBorderBar>();

        GameObject trailerObject = CsButton("Trailer", content.transform, new Vector3(-3.5f, 0.2f, 0f), new Vector3(3.2f, 2.6f, 1f), "TrailerPlaceholder");
        CsLoadableImage trailerImage = trailerObject.AddComponent<CsLoadableImage>();
        CsPromoPageTrailer trailer = trailerObject.AddComponent<CsPromoPageTrailer>();
        trailer.Set("loadableImage", trailerImage);

        Transform titles = Child("SmallTitles", content.transform, new Vector3(0f, 2.2f, 0f)).transform;
        // The tile prefab is created once, and the content component receives it along with the
        // container the tiles go into.
        pageContent.Set("promoPage", promoPage).Set("smallTitlePrefab", CsSmallTitlePrefab()).Set("smallTitlesContainer", titles).Set("borderBar", borderBar);

        promoPage.Set("pageCamera", pageCamera).Set("closeButton", closeButton).Set("headline", pageHeadline).Set("content", pageContent)
            .Set("trailer", trailer).Set("subscribeButton", subscribeButton).Set("swipeContainer", swipeContainer);
    }

    /// <summary>One promoted title: its picture and name; the whole tile is the button.</summary>
    private static CsPromoPageSmallTitle CsSmallTitlePrefab()
    {
        // The prefab hangs under PrefabHolder() rather than in the page.
        GameObject prefab = Child("SmallTitle", PrefabHolder(), Vector3.zero);
        prefab.AddComponent<BoxCollider>().size = new Vector3(3.4f, 1.4f, 0.1f);
        prefab.AddComponent<CsUnityInputDetectorBehaviour>();
        CsLoadableImage image = CsQuad("Image", prefab.transform, new Vector3(-1f, 0f, 0f), new Vector3(1.2f, 1.2f, 1f), "TitlePlaceholder").AddComponent<CsLoadableImage>();
        TextMesh name = Text("Name", prefab.transform, new Vector3(0.7f, 0f, 0f), "").GetComponent<TextMesh>();
        // The Set calls are chained and the last one's result is returned as the tile component.
        return prefab.AddComponent<CsPromoPageSmallTitle>().Set("loadableImage", image).Set("titleText", name);
    }

    private static Camera CsCamera(string name, Transform parent, Vector3 position, float size)
    {
        Camera cam = Child(name, parent, position).AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = size;
        cam.tag = "MainCamera";
        return cam;
    }

    private static GameObject CsQuad(string name, Transform parent, Vector3 position, Vector3 scale, string material)
    {
        GameObject go = Child(name, parent, position);
        go.transform.localScale = scale;
        // Each quad gets its own new material, named after the requested texture.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = material };
        return go;
    }

    /// <summary>A quad with a thin box collider and an input detector.</summary>
    private static GameObject CsButton(string name, Transform parent, Vector3 position, Vector3 scale, string material)
    {
        GameObject go = CsQuad(name, parent, position, scale, material);
        // The collider is 1 x 1 in local space, so the object's scale stretches it to the quad's
        // size, for example 3 x 0.7 for the subscribe button.
        go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
        go.AddComponent<CsUnityInputDetectorBehaviour>();
        return go;
    }
}
