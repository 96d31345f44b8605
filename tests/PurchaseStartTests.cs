/*
 * Checks purchase start-up, the parents' lock and the shop dialog. The first two tests start no
 * scene and call the modules directly; the third opens iaptest and taps. Outcomes are collected
 * from handler events into lists and compared in order.
 */
using System;
using System.Collections.Generic;
using LorleMex;
using NSObbeTorIAP;
using Xunit;

public class PurchaseStartTests : GameTest
{
    [Fact]
    public void StoreBuildStartsGoogleBillingAndOnlyAPaidPurchaseUnlocksAColour()
    {
        IAPCityConnector connector = IAPCityConnector.GetInstance();
        ObbeTorIAP.Initialize(connector);
        // A few frames let the handler finish initialising.
        host.Frames(3);

        AIAPPlatformHandler handler = IAPPlatformHandler.GetIAPPlatformHandler();
        Assert.IsType<DRAVINORGoogle>(handler);
        Assert.True(handler.IsInitialized());
        // Yellow is a paid colour and starts locked.
        Assert.True(connector.CheckColorIsIAP(PaintingColor.Yellow));
        Assert.False(connector.CheckColorUnlocked(PaintingColor.Yellow));

        // The store answers unpaid.
        List<IAPPurchaseResult> results = new List<IAPPurchaseResult>();
        handler.onPurchaseResult += (result, id) => results.Add(result);
        handler.PurchaseItem("element_yellow");
        host.Frames(2);
        // Without an approved payment the result is Failed and Yellow stays locked.
        Assert.Equal(IAPPurchaseResult.Failed, results[0]);
        Assert.False(connector.CheckColorUnlocked(PaintingColor.Yellow));

        List<PaintingColor> unlocked = new List<PaintingColor>();
        System.Action<PaintingColor> onUnlocked = color => unlocked.Add(color);
        connector.OnColorUnlocked += onUnlocked;
        // A payment for element_yellow is approved before the second attempt, which then succeeds.
        GoogleIAB.TestApprovePayment("element_yellow");
        handler.PurchaseItem("element_yellow");
        host.Frames(2);
        // Removed after the frames, the handler records only this purchase.
        connector.OnColorUnlocked -= onUnlocked;

        Assert.Equal(IAPPurchaseResult.Succesful, results[1]);
        Assert.True(connector.CheckColorUnlocked(PaintingColor.Yellow));
        Assert.False(connector.CheckColorUnlocked(PaintingColor.Blue));
        // Exactly one unlock event, for Yellow, while Blue stays locked.
        Assert.Equal(new[] { PaintingColor.Yellow }, unlocked);
    }

    [Fact]
    public void ParentsLockOpensOnlyForTheRightAnswerAndCloses()
    {
        CsMainScreenOverlay.Initialize(IAPTestCrossPromoConnector.GetInstance());
        List<string> outcomes = new List<string>();
        Action onUnlock = () => outcomes.Add("unlock"), onFail = () => outcomes.Add("fail");
        CsIAPMediator.OnParentLockUnlock += onUnlock;
        CsIAPMediator.OnParentLockUnlockFailed += onFail;
        try
        {
            // Closing the lock counts as a failure like a wrong answer, so the outcomes read fail,
            // fail, unlock.
            foreach (string choice in new[] { "wrong", "close", "right" })
            {
                Assert.True(CsIAPMediator.ShowParentsLock());
                host.Frames(1);
                Assert.True(CsMainScreenOverlay.IsScreenCovering());
                TapGate(choice);
                Assert.False(CsParentsLockScreen.IsShowing());
            }
        }
        finally
        {
            // The static events are unsubscribed in finally, so a failing assert leaves no handler
            // behind.
            CsIAPMediator.OnParentLockUnlock -= onUnlock;
            CsIAPMediator.OnParentLockUnlockFailed -= onFail;
        }
        Assert.Equal(new[] { "fail", "fail", "unlock" }, outcomes);
        Assert.False(CsMainScreenOverlay.IsScreenCovering());
    }

    [Fact]
    public void ShopDialogCoversTheSceneUntilItsButtonClosesIt()
    {
        host.Start("iaptest");
        host.Wait(0.5f);
        // Before any tap the shop shows only its button and nothing covers the scene.
        Assert.Equal(IAPUI.State.Button, IAPUI.GetStateStatic());
        Assert.False(CsMainScreenOverlay.IsScreenCovering());

        // Tapping the button opens the dialog, which covers the scene and shows its buy button.
        host.Tap(282, 115);
        host.Wait(1);
        Assert.Equal(IAPUI.State.Open, IAPUI.GetStateStatic());
        Assert.True(CsMainScreenOverlay.IsScreenCovering());
        Assert.Contains(host.Look(), l => l.Contains("IAPDialog/BuyButton"));

        // The tap at (512, 46) closes it, back to the button state with no dialog objects left in
        // view.
        host.Tap(512, 46);
        host.Wait(1);
        Assert.Equal(IAPUI.State.Button, IAPUI.GetStateStatic());
        Assert.False(CsMainScreenOverlay.IsScreenCovering());
        Assert.DoesNotContain(host.Look(), l => l.Contains("IAPDialog/"));
    }
}
