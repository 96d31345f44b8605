using System.Collections.Generic;
using NSObbeTorIAP;
using Xunit;

public class PurchaseStartTests : GameTest
{
    public PurchaseStartTests()
    {
        ResetStatic(typeof(PlatformChecker), "platformData");
        ResetStatic(typeof(ObbeTorIAP), "needsInitializing", true);
        ResetStatic(typeof(ObbeTorIAP), "initRetries", 3);
        ResetStatic(typeof(IAPPlatformHandler), "createdInstance", false);
        ResetStatic(typeof(IAPPlatformHandler), "instance");
        ResetStatic(typeof(IAPInventory), "instance");
        ResetStatic(typeof(GoogleIAB), "account", new List<string>());
        ResetStatic(typeof(GoogleIAB), "approvedPayments", new List<string>());
    }

    [Fact]
    public void StoreBuildStartsGoogleBillingAndOnlyAPaidPurchaseUnlocksAColour()
    {
        IAPCityConnector connector = IAPCityConnector.GetInstance();
        ObbeTorIAP.Initialize(connector);
        host.Frames(3);

        AIAPPlatformHandler handler = IAPPlatformHandler.GetIAPPlatformHandler();
        Assert.IsType<DRAVINORGoogle>(handler);
        Assert.True(handler.IsInitialized());
        Assert.True(connector.CheckColorIsIAP(PaintingColor.Yellow));
        Assert.False(connector.CheckColorUnlocked(PaintingColor.Yellow));

        // The store answers unpaid.
        List<IAPPurchaseResult> results = new List<IAPPurchaseResult>();
        handler.onPurchaseResult += (result, id) => results.Add(result);
        handler.PurchaseItem("element_yellow");
        host.Frames(2);
        Assert.Equal(IAPPurchaseResult.Failed, results[0]);
        Assert.False(connector.CheckColorUnlocked(PaintingColor.Yellow));

        List<PaintingColor> unlocked = new List<PaintingColor>();
        System.Action<PaintingColor> onUnlocked = color => unlocked.Add(color);
        connector.OnColorUnlocked += onUnlocked;
        GoogleIAB.TestApprovePayment("element_yellow");
        handler.PurchaseItem("element_yellow");
        host.Frames(2);
        connector.OnColorUnlocked -= onUnlocked;

        Assert.Equal(IAPPurchaseResult.Succesful, results[1]);
        Assert.True(connector.CheckColorUnlocked(PaintingColor.Yellow));
        Assert.False(connector.CheckColorUnlocked(PaintingColor.Blue));
        Assert.Equal(new[] { PaintingColor.Yellow }, unlocked);
    }
}
