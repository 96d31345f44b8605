/*
 * Displays one purchasable entry in the swipe dialog: its id text, its image, its price scaled to
 * fit, and an owned marker. Setup needs both Initialize and Start to have run, in either order,
 * because TryBuild only proceeds once both flags are set. If the platform handler is not
 * initialized yet, the price is filled in later from its initialize callback. Clicks from the
 * sibling IAPPagedSwipeContainerItem are raised again as OnTouch carrying this item. Each frame
 * the image turns around the Y axis in proportion to its horizontal offset from the container.
 */
using System;
using UnityEngine;

namespace NSObbeTorIAP {
	[RequireComponent(typeof(IAPPagedSwipeContainerItem))]
	public class IAPDialogItem : MonoBehaviour {

		public event Action<IAPDialogItem> OnTouch;

		[SerializeField]
		private TextMesh idField;

		[SerializeField]
		private TextMesh priceField;

		[SerializeField]
		private Renderer textureRenderer;

		[SerializeField]
		private Transform imageContainer;

		[SerializeField]
		private float distance2angle = 45f;

		[SerializeField]
		private Renderer ownedIndicator;

		private string id;
		private Texture texture;

		private bool initialized;
		private bool started;

		private IAPPagedSwipeContainerItem containerItem;

		private float maxTextWidth;
		private float maxTextHeight;
		private float baseTextScale;

		private MeshFilter priceTagMeshFilter;

		public void Initialize(string _id, Texture _texture) {
			id = _id;
			texture = _texture;
			// Text bounds are measured with the rotation reset so they are axis-aligned, and these
			// bounds become the box the price must fit into.
			Quaternion origRot = priceField.transform.rotation;
			priceField.transform.rotation = Quaternion.identity;
			maxTextWidth = priceField.renderer.bounds.size.x;
			maxTextHeight = priceField.renderer.bounds.size.y;
			priceField.transform.rotation = origRot;
			baseTextScale = priceField.transform.localScale.x;
			priceField.renderer.enabled = false;
			initialized = true;
			TryBuild();
		}

		void Start() {
			started = true;
			TryBuild();
			GetContainerItem();
		}

		private IAPPagedSwipeContainerItem GetContainerItem() {
			if (containerItem == null) {
				containerItem = GetComponent<IAPPagedSwipeContainerItem>();
			}
			return containerItem;
		}

		public void AllowInteraction(bool _on) {
			collider.enabled = _on;
		}

		public float GetWidth() {
			return (collider as BoxCollider).size.x;
		}

		private void TryBuild() {
			if (!initialized || !started) {
				return;
			}
			idField.text = id;
			textureRenderer.material.mainTexture = texture;
			GetContainerItem();
			// Removing before adding keeps exactly one click subscription across repeated builds.
			containerItem.OnClick -= OnItemClick;
			containerItem.OnClick += OnItemClick;
			TrySetPrice();
			CheckOwned();
		}

		public void Rebuild() {
			CheckOwned();
			Update();
		}

		private void TrySetPrice() {
				bool status = false;
				if (IAPPlatformHandler.GetIAPPlatformHandler ().IsInitialized ()) {
					if (IAPPlatformHandler.GetIAPPlatformHandler ().IsInitialized ()) {
						DRAVINORItem item = IAPPlatformHandler.GetIAPPlatformHandler ().GetItemDetails (id);
						if (item != null) {
							priceField.text = item.price;
							status = true;
						} else {
							Debug.LogError ("IAPDialogItem.TryBuild: IAP is ready but can't get details for " + id);
						}
					} else {
						priceField.text = string.Empty;
						status = false;
					}
				} else {
					// OnIAPInitialize detaches itself, then retries TrySetPrice and CheckOwned.
					IAPPlatformHandler.GetIAPPlatformHandler ().onInitializeResult += OnIAPInitialize;
				}
				if (status) {
					priceField.renderer.enabled = true;

					Quaternion origRot = priceField.transform.rotation;
					priceField.transform.rotation = Quaternion.identity;

					priceField.transform.localScale = Vector3.one * baseTextScale;


					float newWidth = priceField.renderer.bounds.size.x;
					float newHeight = priceField.renderer.bounds.size.y;

					// Scale is first reset to the base, then multiplied by the tighter of the
					// width and height ratios. Example: a box 2 wide and 1 high with text
					// measuring 4 by 0.5 gives ratios 0.5 and 2, so the new scale is half the
					// base.
					float wRatio = maxTextWidth / newWidth;
					float hRatio = maxTextHeight / newHeight;
					float ratio = Mathf.Min(wRatio, hRatio);
					float newScale = baseTextScale * ratio;

					priceField.transform.localScale = Vector3.one * newScale;
					priceField.transform.rotation = origRot;
				}
		}

		private void OnIAPInitialize(bool success) {
			IAPPlatformHandler.GetIAPPlatformHandler().onInitializeResult -= OnIAPInitialize;
			TrySetPrice();
			CheckOwned();
		}

		private void CheckOwned() {
			GetContainerItem();
			containerItem.OnClick -= OnItemClick;
			containerItem.OnClick += OnItemClick;
			if (ObbeTorIAP.CheckHasItem(id)) {
				// Owned items show the marker instead of a price. IsOwned reads this marker, so
				// owned state follows ObbeTorIAP.CheckHasItem.
				priceField.text = string.Empty;
				ownedIndicator.enabled = true;
			} else {
				ownedIndicator.enabled = false;
			}
		}

		private void Update() {
			GetContainerItem();
			IAPPagedSwipeContainer container = containerItem.GetContainer();
			if (container != null) {
				float distance = transform.position.x - containerItem.GetContainer().transform.position.x;
				// distance2angle is degrees per world unit. At the default 45, an item 2 units
				// right of the container turns 90 degrees.
				float angle = distance * distance2angle;
				imageContainer.rotation = Quaternion.Euler(0, angle, 0);
			}
		}

		public bool IsOwned() {
			return ownedIndicator.enabled;
		}

		private void OnItemClick(IAPPagedSwipeContainerItem item) {
			if (OnTouch != null) {
				OnTouch(this);
			}
		}

		public string GetIAPId() {
			return id;
		}

		void OnDestroy() {
			IAPPlatformHandler.GetIAPPlatformHandler().onInitializeResult -= OnIAPInitialize;
		}
	}
}
