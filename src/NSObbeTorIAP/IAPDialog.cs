using System;
using UnityEngine;
using System.Collections.Generic;

namespace NSObbeTorIAP {
	/// <summary>
	/// Shop dialog. Only one is expected at a time: each Awake overwrites the static instance, and
	/// OnDestroy clears it.
	/// </summary>
	public class IAPDialog : MonoBehaviour {

		/// <summary>
		/// Appended to the dialog-open tracking event, so it has to be set before the dialog opens.
		/// </summary>
		public static string trackingSource = string.Empty;

		private const string ItemLanguagePrefix = "item_";

		[SerializeField]
		private IAPUnityInputDetectorBehaviour buyButton;

		[SerializeField]
		private IAPUnityInputDetectorBehaviour openButton;

		[SerializeField]
		private GameObject itemPrefab;

		private AIAPPlatformHandler handler;

		/// <summary>
		/// Static, so decoded textures outlive a single dialog. OnDestroy drops them only when the
		/// connector wants a separate scene load.
		/// </summary>
		private static Dictionary<string, Texture> id2Texture;

		private List<IAPDialogItem> items;
		/// <summary>
		/// Items that belong to a bundle, referenced by item id
		/// </summary>
		private Dictionary<string, IAPBundleInfo> item2Bundle;
		/// <summary>
		/// Bundles, referenced by id
		/// </summary>
		private Dictionary<string, IAPBundleInfo> bundleId2Bundle;

		private IAPDialogItem itemWaitingForParentsLock;

		private bool started;

		[SerializeField]
		private GameObject contentContainer;

		[SerializeField]
		private IAPPagedSwipeContainer swipeContainer;

		[SerializeField]
		private TextMesh itemTextMesh;

		/// <summary>
		/// Static, so it can be set before any dialog exists. CenterItem and the open tracking
		/// event both read it.
		/// </summary>
		private static string centerItemOnCreate;

		private static IAPDialog instance;

		[SerializeField]
		private Collider[] collidersToToggle;

		/// <summary>
		/// Static, so the scroll event is logged at most once while this class stays loaded, not
		/// once per dialog.
		/// </summary>
		private static bool pageChangeTracked;

		private bool isOpen;

		private string lastUpdatedPageItem;
		private int numberOfOwnedItems = 0;

		private bool test = true;
		private bool isPurchasingInProgress;
		private bool doCheckNumberOfOwnedItems = true;
		private bool isRePositionOnProgress=true;
		public bool IsPurchasingInProgress
		{
			get { return isPurchasingInProgress; }
		}
		/// <summary>
		/// Initializes the dialog structure (platform handler, button touch event listeners etc.)
		/// </summary>
		void Awake() {
			// Start relies on the handler, so it is fetched here first.
			instance = this;
			handler = IAPPlatformHandler.GetIAPPlatformHandler();
		}

		/// <summary>
		/// Loads the dialog item textures from IAPConnectorUnityResources
		/// </summary>
		public static void PreloadTextures() {
			if (id2Texture == null) {
				ITPIAPConnector connector = ObbeTorIAP.GetConnector();
				List<string> ids = connector.GetIAPIds();
				id2Texture = new Dictionary<string, Texture>();
				foreach (string id in ids) {
					// Images are stored as raw bytes in TextAssets under Resources/IAPImages/<id>
					// and decoded at runtime. An id with no asset gets no texture, and so no
					// dialog item.
					TextAsset  textAsset = Resources.Load("IAPImages/" + id) as TextAsset;
					
					if (textAsset == null) {
						Debug.LogError("Image missing for IAP " + id);
						continue;
					}
					Texture2D texture = new Texture2D (1, 1, TextureFormat.ARGB32, false);
					texture.LoadImage (textAsset.bytes);
					// The second argument makes the texture non-readable, which frees its CPU-side
					// copy after upload.
					texture.Apply(false, true);
					id2Texture[id] = texture;
				}
			}
		}

		void Start() {
			// With separate scene loading, items are built only if the UI is already fullscreen.
			// Otherwise items stays null.
			if (!ObbeTorIAP.GetConnector().WantsSeperateSceneLoad() || IAPUI.GetStateStatic() == IAPUI.State.OpenFullscreen) {
				itemTextMesh.text = string.Empty;
				// The lookups have to exist before CreateItems, because FilterItems and ReArrange
				// read them.
				CreateBundleLookups();
				PreloadTextures();
				CreateItems();
				buyButton.OnTouch += OnBuyButtonTouch;
				swipeContainer.OnPageChanged += OnPageChanged;
			}
			// Applies the current state once, then follows changes. started is still false here,
			// so an already fullscreen state counts as open.
			OnUIStateChange(IAPUI.GetStateStatic());
			IAPUI.OnStateChangeStatic += OnUIStateChange;
			started = true;
		}

		/// <summary>
		/// Parses bundle information from Connector:GetBundles and creates item and bundle lookups
		/// </summary>
		private void CreateBundleLookups() {
			List<IAPBundleInfo> bundles = ObbeTorIAP.GetConnector().GetBundles();
			if (bundles == null) {
				bundles = new List<IAPBundleInfo>();
			}
			bundleId2Bundle = new Dictionary<string, IAPBundleInfo>();
			item2Bundle = new Dictionary<string, IAPBundleInfo>();

			foreach (IAPBundleInfo bundle in bundles) {
				List<string> ids = bundle.getItems();
				foreach (string id in ids) {
					// An item listed in several bundles maps to the last bundle read.
					item2Bundle[id] = bundle;
				}
				bundleId2Bundle[bundle.GetId()] = bundle;
			}
		}

		void ToggleColliders(bool on) {
			foreach (Collider c in collidersToToggle) {
				c.enabled = on;
			}
		}

		void OnUIStateChange(IAPUI.State state) {
			// Fullscreen opens the dialog only on the first call from Start. Later fullscreen
			// changes, and a dialog whose Start built no items, take the close branch.
			if (items != null && (state == IAPUI.State.Open || (state == IAPUI.State.OpenFullscreen && !started))) {
				ToggleColliders(true);
				swipeContainer.AllowInteraction(true);
				foreach (IAPDialogItem item in items) {
					item.AllowInteraction(true);
				}
				isOpen = true;
				CenterItem();
				// Logged as "<open event>_<trackingSource>_<centerItemOnCreate>".
				LorleMex.CsIAPMediator.GetTrackingInterface().LogEvent(IAPTrackingEvent.IAPDialogOpen + "_" + trackingSource + "_" + centerItemOnCreate);
			} else {
				ToggleColliders(false);
				swipeContainer.AllowInteraction(false);
				if (items != null) {
					foreach (IAPDialogItem item in items) {
						item.AllowInteraction(false);
					}
				}
				isOpen = false;
			}
		}

		/// <summary>
		/// Priority order: the first unowned bundle, then the preset center item (index 0 if it is
		/// not listed), then the second item if unowned, otherwise the last unowned item.
		/// </summary>
		private void CenterItem() {
			//Center on the first not owned bundle.
			int index = -1;
			for (int i = 0; i < instance.items.Count; i++) {
				IAPDialogItem item = instance.items[i];
				string itemId = item.GetIAPId();
				if (!item.IsOwned() && bundleId2Bundle.ContainsKey(itemId)) {
					index = i;
					break;
				}
			}

			if (index == -1) {
				if (centerItemOnCreate != null) { //Item id has been set with SetItemToCenterOnOpen, seek the item id from the enabled items list and use that index
					for (int i = 0; i < instance.items.Count; i++) {
						if (instance.items[i].GetIAPId() == centerItemOnCreate) {
							index = i;
							break;
						}
					}
					if (index == -1) {
						index = 0;
						IAPLogger.Log("IAPDialog: SetItemToCenterOnOpen: Item id to center not found: " + centerItemOnCreate + " defaulting to index 0", true);
					}
				} else { //Try to center to the second item in the list, if its already owned, use the last non owned item in the list
					index = 1;
					if (items.Count >= 2 && !items[1].IsOwned()) {
						index = 1;
					} else {
						for (int i = 0; i < items.Count; i++) {
							if (!items[i].IsOwned()) {
								index = i;
							}
						}
					}
				}
			}
			// Pulls the default index 1 back to 0 when only one item exists.
			index = Mathf.Clamp(index, 0, items.Count - 1);

			instance.swipeContainer.RollToPage(index, false);
		}

		private void CreateItems() {
			items = new List<IAPDialogItem>();
			// One item per loaded texture, so an id whose image failed to load is never shown.
			// ReArrange sets the display order afterwards.
			foreach (KeyValuePair<string, Texture> kvp in id2Texture) {
				GameObject itemObject = (GameObject)Instantiate(itemPrefab);
				IAPDialogItem item = itemObject.GetComponent<IAPDialogItem>();
				string id = kvp.Key;
				Texture texture = kvp.Value;
				item.Initialize(id, texture);
				item.OnTouch += OnItemTouch;
				item.transform.parent = contentContainer.transform;
				// Items start non-interactive. OnUIStateChange enables them when the dialog opens.
				item.AllowInteraction(false);
				items.Add(item);
			}
			FilterItems();
			ReArrange();
			SetItemToCenterOnOpen(centerItemOnCreate);
		}

		private void FilterItemsOnHandlerInit(bool success) {
			if (success) {
				FilterItems();
				ReArrange();
			} 
		}
		private void  FilterItems() {
			// Deferred until the handler is initialized. FilterItemsOnHandlerInit reruns filtering
			// and layout only on success.
			if (!handler.IsInitialized()) { //Filter items once IAP has been initialized.
				handler.onInitializeResult += FilterItemsOnHandlerInit;
				return;
			}

			IAPInventory inventory = IAPInventory.GetInstance();
			IAPDialogItem item;
			IAPBundleInfo bundle;
			numberOfOwnedItems = 0;
			for (int i = items.Count - 1; i >= 0; i--) {
				item = items[i];
				string itemId = item.GetIAPId();
				item2Bundle.TryGetValue(itemId, out bundle);
				if (bundle != null) { //Item is part of bundle
					if (inventory.GetOwned(bundle.GetId()) && test == true) { //Bundle is owned, set the owned flag for the element items.
						inventory.SetOwned("element_blue");
						inventory.SetOwned("element_orange");
						inventory.SetOwned("element_yellow");
						inventory.SetOwned("element_pink");
						break;
					}
				} else if (bundleId2Bundle.ContainsKey(itemId)) { //Item is bundle
					bundle = bundleId2Bundle[itemId];
					List<string> bItems = bundle.getItems();
					foreach (string bItem in bItems) {
						if (inventory.GetOwned(bItem)) {
							numberOfOwnedItems =numberOfOwnedItems+ 1;
							Debug.LogWarning("NumberOfOwnedItems:" + numberOfOwnedItems);
						}
					}
				}
			}
			if (doCheckNumberOfOwnedItems) {
				if (numberOfOwnedItems == 7) 
				{
					test = false;
					isRePositionOnProgress = true;
					handler.onPurchaseResult += OnPurchaseResult;
					handler.PurchaseItem ("bundle_all");
				}
				if (numberOfOwnedItems >= 9)
				{
					isRePositionOnProgress = true;
					test = false;
					handler.onPurchaseResult += OnPurchaseResult;
					handler.PurchaseItem ("bundle_all");
					doCheckNumberOfOwnedItems = false;
				}
			
			}
		}

		/// <summary>
		/// Returns the item that is set to be centered on next open.
		/// </summary>
		public static string GetItemToCenterOnOpen() {
			return centerItemOnCreate;
		}

		/// <summary>
		/// Sets the dialog item to be shown in the center on next open. The centralized item should be given as an item ID matching to one of the items defined in your item sheet. You can set the one to be centered on opening the dialog. You should set the item to dialog so that the click tracking and GUI behaviour would match the context where its called from. If no item has been set to be centered on open, then the dialog will center on the next non owned item. If no such item can be found the next item in the list will be centered instead.
		/// </summary>
		/// <param name="centerItem">Center item.</param>
		public static void SetItemToCenterOnOpen(string centerItem) {
			centerItemOnCreate = centerItem;
		}

		/// <summary>
		/// Ignored while the cross-promotion screen covers the dialog. Taps on owned items do
		/// nothing.
		/// </summary>
		void OnBuyButtonTouch(IAPUnityInputDetectorTouch touch) {
			IAPLogger.Log("OnBuyButtonTouch: CsIAPMediator.IsCsCoveringScreen():" + LorleMex.CsIAPMediator.IsCsCoveringScreen(), true);
			if (!LorleMex.CsIAPMediator.IsCsCoveringScreen()) {
				int index = swipeContainer.GetCurrentPage();
				// The current page can lie outside the list, for example right after the list
				// changes.
				if (index < 0 || index >= items.Count) {
					IAPLogger.LogError("OnBuyButtonTouch: SwipeContainer page index out of range!", true);
					return;
				}
				IAPDialogItem item = items[index];
				IAPLogger.Log("OnBuyButtonTouch: item index: " + index + " item id: " + item.GetIAPId(), true);
				if (!item.IsOwned()) {
					// Remembered so OnParentUnlock knows which item to buy.
					itemWaitingForParentsLock = item;
					if (LorleMex.CsIAPMediator.ShowParentsLock()) {
						ToggleLockListeners(true);
						swipeContainer.AllowInteraction(false);
					} else if (Application.isEditor) {
						Debug.LogError("IAPDialog.OnBuyButtonTouch: IAP was not initialized during mainscreenoverlay, assuming you are testing: purchasing without parentslock");
						OnParentUnlock();
					} else { //Mediator failed to open parents lock.
						Debug.LogError("IAPDialog.OnBuyButtonTouch: No parentslock function, did you forget to initialize IAP during mainscreenoverlay?");
					}
					// The click is logged for every buy tap on an unowned item, whether or not the
					// lock opened.
					string trackingEvent = IAPTrackingEvent.IAPClickBuy.ToString () + "_" + item.GetIAPId ();
					LorleMex.CsIAPMediator.GetTrackingInterface ().LogEvent (trackingEvent);
				}
			}
		}

		void OnItemTouch(IAPDialogItem item) {
			if (!LorleMex.CsIAPMediator.IsCsCoveringScreen()) {
				int index = items.IndexOf(item);
				if (swipeContainer.GetCurrentPage() != index) {
					swipeContainer.RollToPage(index, false);
				}
			}
		}

		/// <summary>
		/// Subscribed only while a lock is showing. Both outcomes unsubscribe, so a later unlock
		/// elsewhere cannot start a purchase here.
		/// </summary>
		void ToggleLockListeners(bool on) {
			if (on) {
				LorleMex.CsIAPMediator.OnParentLockUnlock += OnParentUnlock;
				LorleMex.CsIAPMediator.OnParentLockUnlockFailed += OnParentUnlockFailed;
			} else {
				LorleMex.CsIAPMediator.OnParentLockUnlock -= OnParentUnlock;
				LorleMex.CsIAPMediator.OnParentLockUnlockFailed -= OnParentUnlockFailed;
			}
		}

		void OnParentUnlock() {
			// No second purchase starts while one is running. Either way, the lock listeners are
			// removed and swiping is re-enabled.
			if (!handler.IsPurchasing()) {
				handler.onPurchaseResult += OnPurchaseResult;
				handler.PurchaseItem(itemWaitingForParentsLock.GetIAPId());
				LorleMex.CsIAPMediator.GetTrackingInterface().LogEvent(IAPTrackingEvent.IAPEnteringPayment.ToString());
			}
			swipeContainer.AllowInteraction(true);
			ToggleLockListeners(false);
		}

		void OnParentUnlockFailed() {
			swipeContainer.AllowInteraction(true);
			ToggleLockListeners(false);
		}

		void OnPurchaseResult(IAPPurchaseResult result, string id) {
			// Unsubscribes first, so each purchase result is handled once.
			handler.onPurchaseResult -= OnPurchaseResult;
			// Refreshes owned state and order, then the description and buy button for the page
			// now shown.
			FilterItems();
			ReArrange();
			UpdatePage(swipeContainer.GetCurrentPage());
			TrackResult(result);
			isPurchasingInProgress = false;
		}

		private void TrackResult(IAPPurchaseResult result) {
			LorleMex.CsIAPMediator.GetTrackingInterface().LogEvent(IAPTrackingEvent.IAPPaymentResult.ToString() + "_" + result);
		}

		void OnPageChanged(int page) {
			UpdatePage(page);
			if (isOpen && !pageChangeTracked) {
				pageChangeTracked = true;
				LorleMex.CsIAPMediator.GetTrackingInterface().LogEvent(IAPTrackingEvent.IAPScrolled.ToString());
			}
		}


		/// <summary>
		/// Details are fetched once per item. If none are available, the cached id is cleared so a
		/// later frame tries again.
		/// </summary>
		void UpdatePage(int page) {
			if (items == null) {
				return;
			}
			if (page < 0 || page >= items.Count) {
				return;
			}
			IAPDialogItem item = items[page];
			string itemId = item.GetIAPId();
			if (itemId != lastUpdatedPageItem) {
				lastUpdatedPageItem = itemId;
				string description = string.Empty;
				DRAVINORItem iapItem = null;
				if (handler.IsInitialized()) {
					iapItem = handler.GetItemDetails(itemId);
				}
				if (iapItem == null) {
					lastUpdatedPageItem = string.Empty;
				} else {
					description = iapItem.description;
				}

				itemTextMesh.text = description;
			}

			// Owned items hide the buy button by scaling it to zero.
			buyButton.transform.localScale = item.IsOwned() ? Vector3.zero : Vector3.one;
		}

		/// <summary>
		/// Polled every frame, so the description appears once the handler finishes initializing.
		/// </summary>
		void Update() {
			int page = swipeContainer.GetCurrentPage();
			UpdatePage(page);
		}


		private void ReArrange() {
			 
			IAPInventory inventory = IAPInventory.GetInstance();
			IAPDialogItem item;
			//Move owned items to last and bundle items to the top, then re-position items
			int movedBundles = 0;
			for (int i = items.Count - 1; i >= movedBundles; i--) {
				item = items[i];
				if (inventory.GetOwned(item.GetIAPId())) {
					items.RemoveAt(i);
					items.Add(item);
					item.Rebuild();
				} else if (bundleId2Bundle.ContainsKey(item.GetIAPId())) {
					items.RemoveAt(i);
					items.Insert(0, item);
					// The items before it moved up one place, so this index is looked at again.
					movedBundles++;
					i++;
				}
			}

			float totalSwipeContainerWidth = 0f;
			float itemWidth = 0f; //All items have the same w, some gymnastics to keep the method valid also if this assumption does not hold true.
			for (int i = 0; i < items.Count; i++) {
				item = items[i];
				if (isRePositionOnProgress)
				{
					// Items sit side by side, each centered in its slot. With width 2, item 1 sits
					// at x = 3.
					item.transform.localPosition = new Vector3((i + 0.5f) * item.GetWidth(), 0, 0);
				}
				// Keeps only the last item's width, which is used below as one page width for the
				// swipe collider.
				itemWidth = item.GetWidth();
				totalSwipeContainerWidth += itemWidth;
			}

			BoxCollider collider = contentContainer.collider as BoxCollider;
			Vector3 size = collider.size;
			// The content collider spans every slot starting at x = 0. Four items of width 2 give
			// size 8.001, centered at 4.
			size.x = totalSwipeContainerWidth + 0.001f;
			collider.size = size; 
			Vector3 center = collider.center;
			center.x = totalSwipeContainerWidth / 2;
			collider.center = center;

			collider = swipeContainer.collider as BoxCollider;
			size = collider.size;
			size.x = itemWidth;
			collider.size = size;

			// Keeps the current page inside the list after the list shrinks.
			if (swipeContainer.GetCurrentPage() >= items.Count) {
				swipeContainer.RollToPage(items.Count - 1, false);
			}
		}

		void OnDestroy() {
			instance = null;
			IAPUI.OnStateChangeStatic -= OnUIStateChange;
			swipeContainer.OnPageChanged -= OnPageChanged;
			handler.onInitializeResult -= FilterItemsOnHandlerInit;
			handler.onPurchaseResult -= OnPurchaseResult;
			// Textures are dropped only when the dialog lives in its own scene. Otherwise the
			// static cache is kept for the next dialog.
			if (ObbeTorIAP.GetConnector().WantsSeperateSceneLoad() && id2Texture != null) {
				id2Texture.Clear();
				id2Texture = null;
			}
			ToggleLockListeners(false);
		}
	}
}
