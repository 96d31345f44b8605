using System.Collections.Generic;
using NSObbeTorIAP;
using UnityEngine;

/// <summary>The shop (IAPUI with its button and dialog) in the scenes that show it: the title, whose
/// main screen overlay shows and hides the shop button, the city, whose locked colours open the
/// dialog, and the purchase samples.</summary>
public static partial class Scenes
{
    // Far from the scenes' own cameras, so only the shop's camera sees the shop.
    private static readonly Vector3 ShopPosition = new Vector3(-10000f, 10000f, 0f);

    [ScenePart("intro")]
    private static void IntroShop()
    {
        Shop();
    }

    [ScenePart("game")]
    private static void GameShop()
    {
        Shop();
    }

    /// <summary>The shop as its prefab held it: the open/close button, and the dialog with its
    /// paged item list, description and buy button, seen by a camera of its own over the scene.</summary>
    private static void Shop()
    {
        GameObject ui = Child("IAPUI", null, ShopPosition);
        Camera camera = Child("Camera", ui.transform, new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        camera.depth = 10f;
        GameObject openClose = Child("IAPDialogButton", ui.transform, new Vector3(0f, -4.4f, -1f));
        openClose.AddComponent<BoxCollider>();
        openClose.AddComponent<IAPUnityInputDetectorBehaviour>();
        IAPDialogButton dialogButton = openClose.AddComponent<IAPDialogButton>();
        dialogButton.Set("openGraphic", Text("Open", openClose.transform, Vector3.zero, "Shop").GetComponent<Renderer>());
        dialogButton.Set("closeGraphic", Text("Close", openClose.transform, Vector3.zero, "X").GetComponent<Renderer>());

        GameObject d = Child("IAPDialog", ui.transform, new Vector3(0f, 0f, -1f));
        GameObject swipe = Child("SwipeContainer", d.transform, new Vector3(0f, 0.5f, 0f));
        swipe.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.1f);
        IAPPagedSwipeContainer container = swipe.AddComponent<IAPPagedSwipeContainer>();
        container.isVertical = false;
        container.blockers = new List<Collider>();
        container.Set("cameraForUserInput", camera);
        GameObject content = Child("contentcontainer", swipe.transform, Vector3.zero);
        content.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.1f);
        GameObject buy = Text("BuyButton", d.transform, new Vector3(0f, -2.8f, 0f), "Buy");
        BoxCollider buyCollider = buy.AddComponent<BoxCollider>();
        buyCollider.size = new Vector3(2.5f, 0.8f, 1f);
        IAPDialog dialog = d.AddComponent<IAPDialog>();
        dialog.Set("buyButton", buy.AddComponent<IAPUnityInputDetectorBehaviour>())
            .Set("itemPrefab", ShopItemPrefab())
            .Set("contentContainer", content)
            .Set("swipeContainer", container)
            .Set("itemTextMesh", Text("Description", d.transform, new Vector3(0f, -1.9f, 0f), "").GetComponent<TextMesh>())
            .Set("collidersToToggle", new Collider[] { buyCollider });

        ui.AddComponent<IAPUI>().Set("dialog", dialog).Set("button", dialogButton);
    }

    /// <summary>One product card, kept out of the scene (under an inactive holder) as a prefab.</summary>
    private static GameObject ShopItemPrefab()
    {
        GameObject item = Child("IAPDialogItem", PrefabHolder(), Vector3.zero);
        BoxCollider box = item.AddComponent<BoxCollider>();
        box.size = new Vector3(4f, 4f, 0.1f);
        box.center = new Vector3(0f, 0f, -0.05f);
        item.AddComponent<IAPUnityInputDetectorBehaviour>();
        item.AddComponent<IAPPagedSwipeContainerItem>();
        IAPDialogItem card = item.AddComponent<IAPDialogItem>();
        GameObject image = Child("Image", item.transform, new Vector3(0f, 0.3f, 0f));
        GameObject picture = Child("Picture", image.transform, Vector3.zero);
        picture.transform.localScale = new Vector3(2f, 2f, 1f);
        MeshRenderer pictureRenderer = picture.AddComponent<MeshRenderer>();
        pictureRenderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
        card.Set("idField", Text("Id", item.transform, new Vector3(0f, 1.7f, 0f), "").GetComponent<TextMesh>())
            .Set("priceField", Text("Price", item.transform, new Vector3(0f, -1.4f, 0f), "").GetComponent<TextMesh>())
            .Set("textureRenderer", pictureRenderer)
            .Set("imageContainer", image.transform)
            .Set("ownedIndicator", Text("Owned", item.transform, new Vector3(1.5f, 1.7f, 0f), "owned").GetComponent<Renderer>());
        return item;
    }
}
