/*
 * Builds the plug-in's sample title: a camera, a back-button component, and two labelled buttons
 * at x -2 and x 2 on the row y -3. The buttons' input detectors go to CsSampleIntro by field name.
 */
using LorleMex;
using UnityEngine;

/// <summary>The plug-in's sample title: the overlay with a show and a hide button; back quits.</summary>
public static partial class Scenes
{
    [Scene("SampleIntro")]
    private static void SampleIntro()
    {
        CsCamera("SampleCamera", null, new Vector3(0f, 0f, -10f), 4f);
        GameObject intro = new GameObject("SampleIntro");
        intro.AddComponent<CsSampleBackButton>();
        GameObject show = CsButton("ShowOverlayButton", intro.transform, new Vector3(-2f, -3f, 0f), new Vector3(3f, 0.8f, 1f), "ShowButton");
        Text("Label", show.transform, new Vector3(0f, 0f, -0.1f), "Show overlay");
        GameObject hide = CsButton("HideOverlayButton", intro.transform, new Vector3(2f, -3f, 0f), new Vector3(3f, 0.8f, 1f), "HideButton");
        Text("Label", hide.transform, new Vector3(0f, 0f, -0.1f), "Hide overlay");
        // CsButton added the detectors, so GetComponent returns those.
        intro.AddComponent<CsSampleIntro>().Set("showButton", show.GetComponent<CsUnityInputDetectorBehaviour>())
            .Set("hideButton", hide.GetComponent<CsUnityInputDetectorBehaviour>());
    }
}
