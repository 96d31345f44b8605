/*
 * Builds two sample scenes on one shared layout: an orthographic camera, three labels that each
 * show whether a hat is owned, and two buttons. Each button is a text object with a box collider
 * and a detector component. The detector's type is read from the sample script's own testButton
 * field. Each button is stored on the script by field name, and each scene ends by adding the shop
 * through Shop().
 */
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
        // The two buttons sit at x -3 and x 3, both on the row y -3.5 that SampleButton uses.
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
        // Taking the field's declared type means the added button component is the type the sample
        // script expects in that field.
        return sample.GetField("testButton").FieldType;
    }

    private static GameObject SampleScene()
    {
        GameObject cam = Child("Main Camera", null, new Vector3(0f, 0f, -10f));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().orthographic = true;
        GameObject test = new GameObject("Sample");
        foreach (IAPTestID id in new[] { IAPTestID.Hat1, IAPTestID.Hat2, IAPTestID.Hat3 })
        {
            // The label's x follows the enum's numeric value: values 0, 1 and 2 land at x -3, 0
            // and 3 on the row y 3.5.
            GameObject hat = Text(id.ToString(), test.transform, new Vector3(-3f + 3f * (int)id, 3.5f, 0f), id + " owned");
            hat.AddComponent<IAPTestOwnedIndicator>().Set("id", id);
        }
        return test;
    }

    private static Component SampleButton(string name, Transform parent, float x, string text, Type detector)
    {
        GameObject button = Text(name, parent, new Vector3(x, -3.5f, 0f), text);
        button.AddComponent<BoxCollider>().size = new Vector3(2.5f, 1f, 1f);
        // The component added here is the one returned, and the caller stores it in the sample
        // script's field.
        return button.AddComponent(detector);
    }
}
