using System.Collections.Generic;
using NSObbeTorIAP;
using UnityEngine;
using Xunit;

public class PurchaseTests : GameTest
{
    public PurchaseTests()
    {
        ResetStatic(typeof(GoogleIAB), "account", new List<string>());
        ResetStatic(typeof(GoogleIAB), "approvedPayments", new List<string>());
        Relaunch();
    }

    /// <summary>A new launch of the program: its statics fresh, the saved data read again from the
    /// same data folder. The store's account is kept, as it lives on the store's side.</summary>
    private void Relaunch()
    {
        ResetStatic(typeof(PlatformChecker), "platformData");
        ResetStatic(typeof(SplashScreen), "firstTime", true);
        ResetStatic(typeof(PlayerPrefs), "values");
        ResetStatic(typeof(ObbeTorIAP), "needsInitializing", true);
        ResetStatic(typeof(ObbeTorIAP), "initRetries", 3);
        ResetStatic(typeof(IAPPlatformHandler), "createdInstance", false);
        ResetStatic(typeof(IAPPlatformHandler), "instance");
        ResetStatic(typeof(IAPInventory), "instance");
        ResetStatic(typeof(IAPCityConnector), "instance");
        ResetStatic(typeof(IAPUI), "state", IAPUI.State.Hidden);
        ResetStatic(typeof(IAPDialog), "id2Texture");
        Engine.Reset();
        log.Clear();
    }

    [Fact]
    public void AColourBoughtBeforeIsRestoredAtStartAndStaysOwnedAfterARestart()
    {
        // Bought on this store account before this install: the account lists it, the data folder is new.
        GoogleIAB.TestApprovePayment("element_blue");
        GoogleIAB.purchaseProduct("element_blue");

        List<PaintingColor> unlocked = new List<PaintingColor>();
        IAPCityConnector.GetInstance().OnColorUnlocked += unlocked.Add;
        host.Start("intro");
        host.Wait(1);
        Assert.Equal(new[] { PaintingColor.Blue }, unlocked);
        Assert.True(IAPInventory.GetInstance().WasRestored());

        // The store's account is emptied: only the saved data can keep the colour.
        ResetStatic(typeof(GoogleIAB), "account", new List<string>());
        Relaunch();
        host.Start("intro");
        host.Wait(1);
        Assert.True(IAPCityConnector.GetInstance().CheckColorUnlocked(PaintingColor.Blue));
        Assert.False(IAPCityConnector.GetInstance().CheckColorUnlocked(PaintingColor.Yellow));
    }
}
