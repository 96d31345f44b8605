/*
 * Tests of in-app purchases, played through the running game. A colour bought on the store account
 * is restored at start and kept in the saved data. A locked colour opens the shop, and a purchase
 * goes through only behind the parents' gate. Malformed saved purchase data is reset, and the
 * shop's gate and swiping respond only to whole presses and level swipes. Most tests tap screen
 * points, wait frames or seconds, and then check what the cameras show and what the log printed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LorleMex;
using NSObbeTorIAP;
using UnityEngine;
using Xunit;

public class PurchaseTests : GameTest
{
    [Fact]
    public void AColourBoughtBeforeIsRestoredAtStartAndStaysOwnedAfterARestart()
    {
        // Bought on this store account before this install: the account lists it, the data folder is new.
        GoogleIAB.TestApprovePayment("element_blue");
        // The purchase is approved before the game starts, so the store account already lists the
        // colour when the fresh launch asks to restore.
        GoogleIAB.purchaseProduct("element_blue");

        List<PaintingColor> unlocked = new List<PaintingColor>();
        // The handler is attached before the scene starts, so it sees every unlock made by the
        // restore.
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
        // Yellow was never bought, so its staying locked shows that the saved data holds only what
        // was restored.
        Assert.False(IAPCityConnector.GetInstance().CheckColorUnlocked(PaintingColor.Yellow));
    }

    [Fact]
    public void ALockedColourOpensTheShopAndOnlyAPaidPurchaseBehindTheGateUnlocksItForPainting()
    {
        host.Start("intro");
        TapPlay();
        host.Wait(2);
        Assert.Contains(host.Look(), l => l.Contains("ColorButtonYellow/Lock"));

        // A tap on the locked yellow button; the shop opening in answer is what the next assertion
        // checks.
        host.Tap(512, 707);
        host.Wait(1);
        Assert.Equal(IAPUI.State.Open, IAPUI.GetStateStatic());
        // Swiping 400 pixels to the left turns the shop to yellow's page, which the Id and Price
        // lines then confirm.
        host.Drag(700, 400, 300, 400, 0.3f);
        host.Wait(1);
        Assert.Contains(host.Look(), l => l.Contains("/Id at (512, 553) text \"element_yellow\""));
        Assert.Contains(host.Look(), l => l.Contains("/Price at (512, 315) text \"0,99 €\""));

        // A wrong answer and the way out cancel; the right answer reaches the store, which refuses.
        foreach (string answer in new[] { "wrong", "close", "right" }) Buy(answer);
        // Of the three answers, only the right one reaches the store, so the store log shows
        // exactly one purchase attempt.
        Assert.Single(log, l => l.Contains("PurchaseItem, id:element_yellow"));
        Assert.Contains("Error: DRAVINORGoogle: Purchase failed: Unable to buy item (response: 6:Error)", log);
        Assert.Contains(host.Look(), l => l.Contains("ColorButtonYellow/Lock"));

        // Until now the store refuses every purchase; from here it approves yellow, so this right
        // answer unlocks the colour.
        GoogleIAB.TestApprovePayment("element_yellow");
        Buy("right");
        Assert.DoesNotContain(host.Look(), l => l.Contains("ColorButtonYellow/Lock"));
        // Later refused purchases: the store is asked only behind the gate.
        for (int i = 0; i < 6; i++) Buy("right");
        // Eight right answers in all: the refused one, the approved one and the six that follow.
        // Every one of them passes the gate.
        Assert.Equal(8, log.FindAll(l => l.Contains("CsTracking: Event: LockSuccess")).Count);
        // Each of the eight right answers reached the store, while the wrong and close answers
        // never did.
        Assert.Equal(8, log.FindAll(l => l.Contains("DRAVINORGoogle: PurchaseItem")).Count);

        // A tap at the top of the screen closes the shop.
        host.Tap(512, 46);
        host.Wait(1);
        Assert.False(IAPUI.IsOpen());
        host.Tap(512, 707);
        // With yellow picked and now unlocked, painting the cell at column 0, row 2 grows flowers
        // there.
        host.Tap(547, 279);
        host.Wait(1);
        Assert.Equal(BuildingType.Flowers, Cell(0, 2).buildingID);
    }

    [Fact]
    public void SavedPurchaseDataWithARepeatedKeyIsResetAndTheStoreRestoresIt()
    {
        GoogleIAB.TestApprovePayment("element_blue");
        GoogleIAB.purchaseProduct("element_blue");
        // The saved data lists the same key twice, so it cannot be parsed as URL-encoded data.
        CryptoPlayerPrefs.SetString("IAPData", "WasRestored=1&Ownedelement_blue=1&Ownedelement_blue=1");
        Relaunch();
        host.Start("intro");
        host.Wait(1);
        Assert.Contains("Error: Url encoded data malformed @ Ownedelement_blue=1", log);
        // Blue stays unlocked because the data was reset and then restored from the approved store
        // purchase.
        Assert.True(IAPCityConnector.GetInstance().CheckColorUnlocked(PaintingColor.Blue));
    }

    [Fact]
    public void TheGateTakesAButtonOnlyFromAPressThatBeganOnIt()
    {
        host.Start("iaptest");
        host.Wait(0.5f);
        host.Tap(282, 115);
        host.Wait(1);
        host.Tap(512, 169);
        host.Frames(2);
        // The close button pressed and left; then a press beside it slides onto it.
        host.Drag(934, 691, 512, 600, 0.1f);
        // This drag starts beside the button and ends on it, so it must not close the gate either.
        host.Drag(512, 600, 934, 691, 0.1f);
        Assert.True(CsParentsLockScreen.IsShowing());
        host.Tap(934, 691);
        Assert.False(CsParentsLockScreen.IsShowing());
    }

    [Fact]
    public void ASwipeTooSlantedToCountTurnsNoPageEvenIfReleasedQuickly()
    {
        host.Start("iaptest");
        host.Wait(1);
        host.Tap(282, 115);
        host.Wait(1);
        // Swipes to the next page of items.
        host.Drag(700, 400, 300, 400, 0.3f);
        // While the page still rolls in, a slanted gesture is given up and the page settles.
        host.Wait(0.1f);
        // The drag moves 150 pixels left and 150 up. That is too slanted to count as a swipe,
        // although it is released within 0.1 seconds.
        host.Drag(600, 400, 450, 250, 0.1f);
        host.Wait(1);
        // The shop settles on the page the first swipe led to.
        Assert.Contains(host.Look(), l => l.Contains("/Id at (512, 553) text \"hat1\""));
    }

    [Fact]
    public void TheShopsItemsLeaveTheTouchEventsWithTheirScene()
    {
        host.Start("iaptest");
        host.Wait(1);
        host.Tap(742, 115);
        host.Wait(1);
        // The private static release event is read by reflection so its subscribers can be
        // checked.
        Delegate handlers = (Delegate)typeof(IAPUnityInputDetectorBehaviour)
            .GetField("OnTouchReleaseAnywhere", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        // Unity's overloaded equality makes a destroyed item compare equal to null. Any such
        // handler left behind would be an item that outlived its scene.
        Assert.DoesNotContain(handlers.GetInvocationList(), h => h.Target is IAPPagedSwipeContainerItem item && item == null);
    }

    /// <summary>
    /// Taps the buy button and waits two frames for the gate to appear. It then answers the gate
    /// and waits three frames for the purchase to settle.
    /// </summary>
    private void Buy(string answer)
    {
        host.Tap(512, 169);
        host.Frames(2);
        TapGate(answer);
        host.Frames(3);
    }
}
