using UnityEngine;
using System;
using System.Collections.Generic;

namespace NSObbeTorIAP
{
	public class DRAVINOREditor : AIAPPlatformHandler
	{
		private const string prefix = "testiap_";

		/// <summary>
		/// The bounds are in seconds for the simulated request delay.
		/// </summary>
		public const float MinRequestDuration = 1;

		public const float MaxRequestDuration = 3;

		private State state = State.Idle;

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
		/// Editor item detail source data, read from the connector's editor test items
		/// </summary>
		private Dictionary<string, DRAVINORItem> detailItems;

		private string purchasingItem;

		private bool failNextRequest = false;

		private bool simulateAlreadyOwned = false;

		private bool initialized = false;

		ITPIAPConnector connector;

		IAPInventory inventory;

		public DRAVINOREditor() {}

		public override event OnPurchaseResult onPurchaseResult;

		public override event OnInitializeResult onInitializeResult;

		/// <summary>
		/// Simulated initialization; item details are read from the connector's editor test items
		/// </summary>
		public override void Initialize(ITPIAPConnector _connector)
		{
			if(IsInitialized() || IsInitializing())
			{
				IAPLogger.LogError("DRAVINOREditor: Already initialized", true);
				return;
			}

			if(CheckInvoking()) return;

			connector = _connector;

			// Build local lookup table for item details
			List<DRAVINORItem> itemdetails = connector.GetEditorTestItems();
			// The table is rebuilt on every Initialize, so a retry after a simulated failure reads
			// the test items again.
			detailItems = new Dictionary<string, DRAVINORItem>();
			foreach(DRAVINORItem item in itemdetails)
			{
				// The indexer is used rather than Add, so a repeated id replaces the earlier item
				// instead of throwing.
				detailItems[item.id] = item;
			}

			inventory = IAPInventory.GetInstance();
			state = State.Initializing;

			// The simulated latency is a random delay of 1 to 3 seconds before DispatchInitialize
			// runs.
			Invoke("DispatchInitialize", UnityEngine.Random.Range(MinRequestDuration, MaxRequestDuration));
		}

		/// <summary>
		/// Dispatch the initialize result event
		/// </summary>
		private void DispatchInitialize()
		{
			// CancelInvoke with no arguments cancels every pending Invoke on this component; the
			// state check allows only one pending request, so only this call can be pending.
			CancelInvoke();

			state = State.Idle;

			// failNextRequest is never cleared here, so once set every later request also fails
			// until SetSimulateFailing changes it.
			bool result = !failNextRequest;
			if(result)
			{
				initialized = true;
			} else {
				IAPLogger.LogError("DRAVINOREditor: Init failed: simulated fail", true);
			}
			// State is back to Idle before the event fires, so a handler may start the next
			// request right away.
			if(onInitializeResult != null) onInitializeResult.Invoke(result);
		}

		/// <summary>
		/// Are we initialized yet?
		/// </summary>
		public override bool IsInitialized()
		{
			return initialized;
		}

		/// <summary>
		/// Make an iAP purchase
		/// </summary>
		public override void PurchaseItem(string id)
		{
			// This returns true when not initialized or when a request is pending, and it logs the
			// reason.
			if(CheckProblems("purchase item"))
			{
				// API specs require a result event always:
				if(onPurchaseResult != null) onPurchaseResult.Invoke(IAPPurchaseResult.Failed, id);
				return;
			}

			// The id is kept until DispatchPurchaseResult reports it, and it is not cleared
			// afterwards.
			purchasingItem = id;
			state = State.Purchasing;

			Invoke("DispatchPurchaseResult", UnityEngine.Random.Range(MinRequestDuration, MaxRequestDuration));
		}

		/// <summary>
		/// Get item details for UI graphs like item price
		/// </summary>
		public override DRAVINORItem GetItemDetails(string id)
		{
			if(CheckProblems("check item details")) return null;
			if(!detailItems.ContainsKey(id)) return null;
			return detailItems[id];
		}

		/// <summary>
		/// Check that we are able to make a request:
		/// - Handler must be initialized
		/// - IAP controller can't be invoking another operation
		/// </summary>
		public bool CheckProblems(string operationName)
		{
			if(!IsInitialized())
			{
				IAPLogger.LogError("DRAVINOREditor: Cannot "+operationName+" before initializing", true);
				return true;
			}
			return CheckInvoking();
		}

		/// <summary>
		/// Check that we are not waiting for another operation to finish
		/// </summary>
		private bool CheckInvoking()
		{
			if(state != State.Idle)
			{
				IAPLogger.LogError("DRAVINOREditor: There is already a pending request", true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Is an initializing() operation pending?
		/// </summary>
		public override bool IsInitializing()
		{
			return state == State.Initializing;
		}

		/// <summary>
		/// Is a purchase operation pending?
		/// </summary>
		public override bool IsPurchasing()
		{
			return state == State.Purchasing;
		}

		private void DispatchPurchaseResult()
		{
			CancelInvoke();
			state = State.Idle;
			bool result = !failNextRequest;

			IAPPurchaseResult purchaseResult;

			if(result)
			{
				purchaseResult = IAPPurchaseResult.Succesful;

				// The item is marked owned before onPurchaseResult fires, so handlers already see
				// it in the inventory.
				inventory.SetOwned(purchasingItem);

				IAPLogger.Log("DRAVINOREditor.DispatchPurchaseResult: succesful, purchasingItem:"+purchasingItem, true);
			} else {
				if(!simulateAlreadyOwned)
				{
					purchaseResult = IAPPurchaseResult.Failed;
				}
				else
				{
					// You could have been sent an identifier by other means than being offered via iAP
					inventory.SetOwned(purchasingItem);

					purchaseResult = IAPPurchaseResult.AlreadyOwned;
				}
				IAPLogger.LogError("DRAVINOREditor: Purchase failed: simulated fail, simulateAlreadyOwned: "+simulateAlreadyOwned+" purchasingItem: "+purchasingItem, true);
			}
			if(onPurchaseResult != null) onPurchaseResult.Invoke(purchaseResult, purchasingItem);
		}

		/// <summary>
		/// Simulate failing requests, optionally reporting the item as already owned
		/// </summary>
		/// <param name="doFail">Fail</param>
		/// <param name="_simulateAlreadyOwned">Simulate already owned</param>
		public override void SetSimulateFailing(bool doFail, bool _simulateAlreadyOwned)
		{
			simulateAlreadyOwned = _simulateAlreadyOwned;
			failNextRequest = doFail;
		}

		/// <summary>
		/// Is failing being simulated
		/// </summary>
		public override bool GetSimulateFailing()
		{
			return failNextRequest;
		}

		/// <summary>
		/// Is user described as having already purchased the item being purchased
		/// </summary>
		public override bool GetSimulateAlreadyOwned()
		{
			return simulateAlreadyOwned;
		}

		/// <summary>
		/// Use test consumables? Only logs a message because not applicable in Editor mode
		/// </summary>
		public override void SetUseTestConsumables(bool use)
		{
			// The value is ignored and GetUseTestConsumables always returns false.
			if(use)
			{
				IAPLogger.Log("DRAVINOREditor.SetUseTestConsumables: Cannot use test consumables in the editor, setting back to false", true);
			}
		}

		public override bool GetUseTestConsumables()
		{
			return false;
		}

		public override ITPIAPConnector GetConnector()
		{
			return connector;
		}

		public override void ClearAllData()
		{
			// Does nothing at the moment
		}
	}
}
