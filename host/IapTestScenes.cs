using System;
using System.Collections.Generic;
using NSObbeTorIAP;
using UnityEngine;

/// <summary>The purchase module's sample scenes "iaptest" and "iaptest2": two buttons each (open the
/// shop, switch scene), the owned hats, and the shop (IAPUI with its button and dialog).</summary>
public static partial class Scenes
{
    [Scene("iaptest")]
    private static void IapTest()
    {
        GameObject test = SampleScene();
        IAPTest script = test.AddComponent<IAPTest>();
        script.Set("testButton", SampleButton("TestButton", test.transform, -3f, "Open shop", SampleDetector(typeof(IAPTest))));
        script.Set("nextButton", SampleButton("NextButton", test.transform, 3f, "Next scene", SampleDetector(typeof(IAPTest))));
        Shop();
    }

    [Scene("iaptest2")]
    private static void IapTest2()
    {
        GameObject test = SampleScene();
        IAPTest2 script = test.AddComponent<IAPTest2>();
        script.Set("testButton", SampleButton("TestButton", test.transform, -3f, "Open shop", SampleDetector(typeof(IAPTest2))));
        script.Set("backButton", SampleButton("BackButton", test.transform, 3f, "Back", SampleDetector(typeof(IAPTest2))));
        Shop();
    }

    // The samples' own detector type, as their button fields name it.
    private static Type SampleDetector(Type sample)
    {
        return sample.GetField("testButton").FieldType;
    }

    private static GameObject SampleScene()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
        cam.AddComponent<Camera>().orthographic = true;
        GameObject test = new GameObject("Sample");
        foreach (IAPTestID id in new[] { IAPTestID.Hat1, IAPTestID.Hat2, IAPTestID.Hat3 })
        {
            GameObject hat = Text(id.ToString(), test.transform, new Vector3(-3f + 3f * (int)id, 3.5f, 0f), id + " owned");
            hat.AddComponent<IAPTestOwnedIndicator>().Set("id", id);
        }
        return test;
    }

    private static Component SampleButton(string name, Transform parent, float x, string text, Type detector)
    {
        GameObject button = Text(name, parent, new Vector3(x, -3.5f, 0f), text);
        button.AddComponent<BoxCollider>().size = new Vector3(2.5f, 1f, 1f);
        return button.AddComponent(detector);
    }

    private static GameObject Text(string name, Transform parent, Vector3 localPosition, string text)
    {
        GameObject go = Child(name, parent, localPosition);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<TextMesh>().text = text;
        return go;
    }

    /// <summary>The shop as its prefab held it: the open/close button, and the dialog with its
    /// paged item list, description and buy button, in front of the scene.</summary>
    private static void Shop()
    {
        GameObject ui = new GameObject("IAPUI");
        GameObject openClose = Child("IAPDialogButton", ui.transform, new Vector3(5.5f, 4f, -1f));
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
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        GameObject item = Child("IAPDialogItem", holder.transform, Vector3.zero);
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
