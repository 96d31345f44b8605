// Stand-in for the Prime31 Google Play billing plug-in (GoogleIAB, GoogleIABManager and their data
// types), as DRAVINORGoogle calls it. The store answers a frame later through the manager's static
// events, and it answers unpaid: billing is supported, the account holds no purchase, and a
// purchase fails. Only a test's own call (GoogleIAB.TestApprovePayment) lets one purchase of a
// product through; the product is then on the account and later inventory queries list it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
    public enum GooglePurchaseState { Purchased, Canceled, Refunded }

    public string productId;
    public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
    public string title;
    public string description;
}

public static class GoogleIAB
{
    /// <summary>The store's listing price of every product.</summary>
    private const string ListingPrice = "0,99 €";

    // The Google account: products bought on it, and payments a test has approved.
    private static List<string> account = new List<string>();
    private static List<string> approvedPayments = new List<string>();

    /// <summary>Test hook, for tests only: the next purchase of this product is paid.</summary>
    public static void TestApprovePayment(string productId)
    {
        approvedPayments.Add(productId);
    }

    public static void init(string publicKey)
    {
        GoogleIABManager.Answer(delegate
        {
            if (GoogleIABManager.billingSupportedEvent != null) GoogleIABManager.billingSupportedEvent();
        });
    }

    public static void queryInventory(string[] skus)
    {
        List<GooglePurchase> purchases = new List<GooglePurchase>();
        foreach (string id in account)
        {
            purchases.Add(new GooglePurchase { productId = id, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
        }
        List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            infos.Add(new GoogleSkuInfo { productId = sku, price = ListingPrice, title = sku, description = sku });
        }
        GoogleIABManager.Answer(delegate
        {
            if (GoogleIABManager.queryInventorySucceededEvent != null) GoogleIABManager.queryInventorySucceededEvent(purchases, infos);
        });
    }

    public static void purchaseProduct(string sku)
    {
        string error = null;
        if (account.Contains(sku)) error = "Unable to buy item (response: 7:Item Already Owned)";
        else if (!approvedPayments.Remove(sku)) error = "Unable to buy item (response: 6:Error)";
        else account.Add(sku);
        GoogleIABManager.Answer(delegate
        {
            if (error != null)
            {
                if (GoogleIABManager.purchaseFailedEvent != null) GoogleIABManager.purchaseFailedEvent(error);
            }
            else if (GoogleIABManager.purchaseSucceededEvent != null)
            {
                GoogleIABManager.purchaseSucceededEvent(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
            }
        });
    }

    public static void consumeProduct(string sku)
    {
        account.Remove(sku);
    }
}

/// <summary>Receives the store's answers and raises them as events in its Update.</summary>
public class GoogleIABManager : MonoBehaviour
{
    public static Action billingSupportedEvent;
    public static Action<string> billingNotSupportedEvent;
    public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static Action<string> queryInventoryFailedEvent;
    public static Action<GooglePurchase> purchaseSucceededEvent;
    public static Action<string> purchaseFailedEvent;

    private static GoogleIABManager instance;
    private readonly Queue<Action> answers = new Queue<Action>();

    internal static void Answer(Action answer)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("GoogleIABManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<GoogleIABManager>();
        }
        instance.answers.Enqueue(answer);
    }

    private void Update()
    {
        while (answers.Count > 0) answers.Dequeue()();
    }
}
