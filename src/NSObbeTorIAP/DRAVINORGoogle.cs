using UnityEngine;
using System;
using System.Collections.Generic;

namespace NSObbeTorIAP
{
	/// <summary>
	/// Google Play billing handler
	/// </summary>
	public class DRAVINORGoogle : AIAPPlatformHandler
	{
		// How many log messages to keep
		private const int MaxLogHistory = 20;

		private enum State
		{
			// Ready for request
			Idle,

			// Currently invoking an operation
			Initializing,

			// Currently purchasing
			Purchasing
		}

		/// <summary>
		/// Public key, read from the connector
		/// </summary>
		public static string key;

		/// <summary>
		/// For easier testing
		/// </summary>
		private bool simulateFailing = false;

		/// <summary>
		/// True if initialization successfull
		/// </summary>
		private bool initialized = false;

		/// <summary>
		/// Current state
		/// </summary>
		private State state = State.Idle;

		/// <summary>
		/// List of item ids.
		/// </summary>
		private List<string> ids;

		/// <summary>
		/// Item requested when purchasing
		/// </summary>
		private string purchasingId;

		/// <summary>
		/// Item details received from Google Play
		/// </summary>
		private Dictionary<string, DRAVINORItem> items;

		private bool useTestConsumables;

		// True if in testing mode and a simulated fail should report the item as already owned
		private bool simulateAlreadyOwned = false;

		// Log history to find bugs faster
		List<string> logHistory = new List<string>();

		ITPIAPConnector connector;

		IAPInventory inventory;

		public DRAVINORGoogle() {}

		public override event OnPurchaseResult onPurchaseResult;

		public override event OnInitializeResult onInitializeResult;

		/// <summary>
		/// Initializes the Google play service, queries items and past purchases
		/// </summary>
		public override void Initialize(ITPIAPConnector _connector)
		{
			// Don't crash if we developer calls this more than once
			if(IsInitialized() || IsInitializing())
			{
				IAPLogger.LogError("DRAVINORGoogle: Already initialized or initializing", true);
				return;
			}

			if(CheckInvoking()) return;

			connector = _connector;
			// key is static, so all instances share it and each Initialize overwrites it.
			key = connector.GetGoogleAppKey();
			// This returns before the state changes, so no initialize result is raised and
			// Initialize can be called again.
			if(String.IsNullOrEmpty(key))
			{
				IAPLogger.LogError("DRAVINORGoogle: DRAVINORGoogle.key was not set!", true);
				return;
			}
			IAPLogger.Log("DRAVINORGoogle.Initialize: key: "+key, true);

			inventory = IAPInventory.GetInstance();
			state = State.Initializing;
			ids = connector.GetIAPIds();

			IAPLogger.Log("DRAVINORGoogle.Initialize: simulateFailing: "+simulateFailing, true);

			if(simulateFailing)
			{
				// The simulated path registers no billing listeners and reports failure through
				// OnBillingNotSupported.
				Invoke("SimulateInitFail", UnityEngine.Random.Range(1f, 3f));
			} else {
				// Every outcome calls ClearEventListeners, so calling Initialize again after a
				// failure does not double-subscribe these handlers.
				GoogleIABManager.billingSupportedEvent += OnBillingSupported;
				GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
				
				try { 
					// Any exception from init is discarded; the outcome arrives only through the
					// billing events.
					GoogleIAB.init(key); 
				} catch(Exception) {}
			} 
		}

		public override ITPIAPConnector GetConnector()
		{
			return connector;
		}

		private void SimulateInitFail()
		{
			OnBillingNotSupported("Simulated init fail");
		}

		/// <summary>
		/// Don't want previous handlers to be invoked
		/// </summary>
		private void ClearEventListeners()
		{
			GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
			GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySuccess;
			GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
			GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucces;
			GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		}

		/// <summary>
		/// Failed to init google play billing
		/// </summary>
		/// <param name="error">Error.</param>
		private void OnBillingNotSupported(string error)
		{
			ClearEventListeners();

			IAPLogger.LogError("DRAVINORGoogle: Init step 1 failed: Old Google Play version, billing not supported in country, or no internet: "+error, true);
			// initialized stays false here, so Initialize can be retried once the state is Idle.
			state = State.Idle;
			if(onInitializeResult != null) onInitializeResult.Invoke(false);
		}

		/// <summary>
		/// Succesfully initialized Google Play billing. Now query items and past purchases.
		/// Step 2.
		/// </summary>
		private void OnBillingSupported()
		{
			IAPLogger.Log("DRAVINORGoogle: OnBillingSupported", true);
			// The step 1 listeners are removed before the step 2 ones are added, so only the query
			// handlers stay subscribed.
			ClearEventListeners();
			GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySuccess;
			GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
			
			GoogleIAB.queryInventory(ids.ToArray());
		}
		
		// GoogleIAB response callbacks:
		/// <summary>
		/// Successfully queried items and past purchases
		/// </summary>
		/// <param name="purchases">Past purchases list</param>
		/// <param name="skus">Items list</param>
		private void OnQueryInventorySuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			// This can crash the app if the formats would mismatch
			try
			{
				IAPLogger.Log("DRAVINORGoogle: OnQueryInventorySuccess, num purchases:"+purchases.Count+" num products:" + skus.Count, true);

				// Create local item list from response
				items = new Dictionary<string, DRAVINORItem>();
				for(int i=0; i<skus.Count; ++i)
				{
					GoogleSkuInfo sku = skus[i];
					DRAVINORItem item = new DRAVINORItem();
					item.id = sku.productId;
					item.price = sku.price;
					item.name = sku.title;
					item.description = sku.description;
					// Add throws on a repeated productId. The catch below reports that as a query
					// failure.
					items.Add(item.id, item);
				}

				// Read past purchases

				// Owned item ids; test_consumable_ purchases are converted to the real ids
				List<string> purchaseIds = new List<string>();

				IAPLogger.Log("DRAVINORGoogle: OnQueryInventorySuccess, restore?:"+!inventory.WasRestored(), true);
				IAPLogger.Log("Inspecting purchases "+purchases.Count, true);
				for(int i=0; i<purchases.Count; ++i)
				{
					IAPLogger.Log("Inspecting purchase "+purchases[i].productId+" "+purchases[i].purchaseState+" "+GooglePurchase.GooglePurchaseState.Purchased, true);
					if(purchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
					{
						string id = purchases[i].productId;
						// Test consumables still owned from earlier runs are consumed and counted
						// under their real id.
						if(id.StartsWith("test_consumable_"))
						{
							IAPLogger.Log("DRAVINORGoogle: OnQueryInventorySuccess, stuck consumable found, trying to clear", true);
							GoogleIAB.consumeProduct(id);
							id = PreProcessIfConsumable(id);
						}
						// Duplicates are dropped, so a test purchase and a real purchase of the
						// same item give one id.
						if(!purchaseIds.Contains(id)) purchaseIds.Add(id);
					}
				}

				// The inventory is restored before CompleteInitialization, so it is filled when
				// onInitializeResult fires.
				inventory.Restore(purchaseIds);
				CompleteInitialization(true);
			}
			catch(Exception e)
			{
				// See OnQueryInventoryFailed
				OnQueryInventoryFailed("Error processing inventory response: "+e.Message);
			}
		}

		/// <summary>
		/// Failed to query items or past purchases
		/// </summary>
		/// <param name="error">Error.</param>
		private void OnQueryInventoryFailed(string error)
		{
			IAPLogger.LogError("DRAVINORGoogle: Init step 2 failed: No internet, user cancelled or response error: "+error, true);
			CompleteInitialization(false);
		}

		/// <summary>
		/// Dispatch events.
		/// </summary>
		private void CompleteInitialization(bool success)
		{
			IAPLogger.Log("DRAVINORGoogle: CompleteInitialization, success?:"+success, true);

			ClearEventListeners();
			state = State.Idle;
			// A failure leaves initialized false, so Initialize may be retried.
			initialized = success;
			if(onInitializeResult != null) onInitializeResult.Invoke(success);
		}

		// Is initialized?
		public override bool IsInitialized()
		{
			return initialized;
		}

		/// <summary>
		/// Purchase item with id
		/// </summary>
		public override void PurchaseItem(string id)
		{
			// Only a pending request blocks a purchase. A Failed result is still raised so every
			// call gets a result.
			if(CheckInvoking())
			{
				if(onPurchaseResult != null) onPurchaseResult.Invoke(IAPPurchaseResult.Failed, id);
				return;
			}

			// This keeps the caller's id without the test prefix, so failure results report the id
			// the caller passed.
			purchasingId = id;

			// For example, "gold" becomes "test_consumable_gold".
			if(useTestConsumables) id = "test_consumable_"+id;

			IAPLogger.Log("DRAVINORGoogle: PurchaseItem, id:"+id+" simulateFailing?:" + simulateFailing+" useTestConsumables?:" + useTestConsumables, true);

			state = State.Purchasing;
			
			if(simulateFailing)
			{
				// No listeners are registered here. Removing unsubscribed handlers in
				// ClearEventListeners has no effect.
				Invoke("SimulatePurchaseFail", UnityEngine.Random.Range(1f, 3f));
			} else {
				GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucces;
				GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
			
				GoogleIAB.purchaseProduct(id);
			}
		}

		/// <summary>
		/// Purchase successful
		/// </summary>
		private void OnPurchaseSucces(GooglePurchase purchase)
		{
			IAPLogger.Log("DRAVINORGoogle: OnPurchaseSucces, from API:"+purchase.productId+" own:"+purchasingId, true);

			ClearEventListeners();

			string purchasedId = purchase.productId;

			// The success result and the inventory use the id without the test prefix, and the
			// test item is consumed so it can be bought again.
			purchasedId = PreProcessIfConsumable(purchasedId);

			inventory.SetOwned(purchasedId);
			state = State.Idle;
			if(onPurchaseResult != null) onPurchaseResult.Invoke(IAPPurchaseResult.Succesful, purchasedId);
		}

		private string PreProcessIfConsumable(string id)
		{
			// Consume if test item
			if(id.StartsWith("test_consumable_"))
			{
				GoogleIAB.consumeProduct(id);
				// Replace removes every occurrence of the prefix, not only the leading one;
				// "test_consumable_gold" becomes "gold".
				id = id.Replace("test_consumable_", "");
			}
			return id;
		}

		/// <summary>
		/// Simulated purchase failure for testing
		/// </summary>
		private void SimulatePurchaseFail()
		{
			string error = "Simulated fail";
			// This text contains "response: 7:", so OnPurchaseFailed maps it to AlreadyOwned and
			// marks the item owned.
			if(simulateAlreadyOwned) error = "Unable to buy item (response: 7:Item Already Owned)";
			OnPurchaseFailed(error);
		}

		/// <summary>
		/// Purchase failed:
		/// - Common errors are:
		///   - Purchase attempt was cancelled by the user (-1005)
		///   - User already owns the item (7)
		/// </summary>
		private void OnPurchaseFailed(string error)
		{
			ClearEventListeners();

			IAPLogger.LogError("DRAVINORGoogle: Purchase failed: "+error, true);
			state = State.Idle;

			IAPPurchaseResult purchaseResult = IAPPurchaseResult.Failed;
			// The match is on a substring of the error text. AlreadyOwned also marks the item
			// owned, because the user may hold it without having bought it here.
			if(error.ToLower().Contains("response: 7:"))
			{
				purchaseResult = IAPPurchaseResult.AlreadyOwned;

				// You might not have been offered this item
				inventory.SetOwned(purchasingId);
			}
			else if(error.Contains("-1005"))
			{
				purchaseResult = IAPPurchaseResult.Cancelled;
			}

			if(onPurchaseResult != null) onPurchaseResult.Invoke(purchaseResult, purchasingId);
		}

		/// <summary>
		/// Get item details received from Google Play
		/// </summary>
		public override DRAVINORItem GetItemDetails(string id)
		{
			// Not initialized yet
			if(items == null) return null;

			if(!items.ContainsKey(id)) return null;

			return items[id];
		}

		/// <summary>
		/// Check various problems and write logs
		/// </summary>
		/// <returns>Failed? True -> don't invoke</returns>
		private bool CheckInvoking()
		{
			if(state != State.Idle)
			{
				IAPLogger.LogError("DRAVINORGoogle: There is already a pending request", true);
				return true;
			}
			return false;
		}

		// currently initializing?
		public override bool IsInitializing()
		{
			return state == State.Initializing;
		}

		// currently purchasing?
		public override bool IsPurchasing()
		{
			return state == State.Purchasing;
		}

		// Simulate failing requests, optionally reporting the item as already owned
		public override void SetSimulateFailing(bool doFail, bool _simulateAlreadyOwned)
		{
			simulateAlreadyOwned = _simulateAlreadyOwned;
			simulateFailing = doFail;
		}

		// is failing being simulated?
		public override bool GetSimulateFailing()
		{
			return simulateFailing;
		}

		// Is user described as having already purchased the item being purchased
		public override bool GetSimulateAlreadyOwned()
		{
			return simulateAlreadyOwned;
		}

		public override void SetUseTestConsumables(bool use)
		{
			useTestConsumables = use;
		}

		public override bool GetUseTestConsumables()
		{
			return useTestConsumables;
		}

		public override void ClearAllData()
		{
			// Does nothing at the moment
		}
	}
}
