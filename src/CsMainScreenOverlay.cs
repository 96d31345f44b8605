using LorleMex;
using LorleMex.Data;

/// <summary>
/// The cross-promotion overlay of the main screen: connector, tracking session, overlay show and
/// hide, and the screen covering that the game checks before it takes input. It shows and hides
/// the shop's button (the ICsIAPAnimation handed to CsIAPMediator) together with itself.
/// </summary>
public static class CsMainScreenOverlay
{
    private static ICsConnector connector;
    private static bool overlayOnScreen;

    /// <summary>
    /// Called on every load of a main screen; later calls take the new connector.
    /// </summary>
    public static void Initialize(ICsConnector _connector)
    {
        connector = _connector;
        CsTracking.StartSession(GetTrackingKey());

        CsDataXmlDownloader.DownloadOnce(connector.GetGameId());
        CsMainScreenSplash.Create();
    }

    public static ICsConnector GetConnector()
    {
        return connector;
    }

    public static void AnimateInOverlay()
    {
        overlayOnScreen = true;
        CsTracking.LogEvent(CsTrackingEvents.OverlayShow.ToString());
        ICsIAPAnimation iapAnimation = CsIAPMediator.GetIAPAnimationInterface();
        if (iapAnimation != null)
        {
            iapAnimation.AnimateIn();
        }
    }

    public static void AnimateOutOverlay()
    {
        overlayOnScreen = false;
        ICsIAPAnimation iapAnimation = CsIAPMediator.GetIAPAnimationInterface();
        if (iapAnimation != null)
        {
            iapAnimation.AnimateOut();
        }
    }

    public static void ImmediatelyShowOverlay()
    {
        overlayOnScreen = true;
        ICsIAPAnimation iapAnimation = CsIAPMediator.GetIAPAnimationInterface();
        if (iapAnimation != null)
        {
            iapAnimation.ShowImmediately();
        }
    }

    /// <summary>
    /// True while the parents lock shows or the shop covers the screen.
    /// </summary>
    public static bool IsScreenCovering()
    {
        return CsIAPMediator.IsCsCoveringScreen() || CsIAPMediator.IsIAPCoveringScreen();
    }

    public static bool IsOverlayOnScreen()
    {
        return overlayOnScreen;
    }

    /// <summary>
    /// The connector's tracking key for the store this build is for.
    /// </summary>
    private static string GetTrackingKey()
    {
        switch (PlatformChecker.GetPlatform())
        {
            case DeploymentPlatform.Android:
                return connector.GetGooglePlayFlurryKey();
            case DeploymentPlatform.iOS:
                return connector.GetIOSFlurryKey();
            case DeploymentPlatform.Amazon:
                return connector.GetAmazonFlurryKey();
            case DeploymentPlatform.Samsung:
                return connector.GetSamsungFlurryKey();
            case DeploymentPlatform.ToysRUs:
                return connector.GetToysRUsFlurryKey();
            default:
                return connector.GetOfficeFlurryKey();
        }
    }
}
