using UnityEngine;
using LorleMex.Data;

namespace LorleMex
{
	/// <summary>
	/// The promo splash of the main screen overlay: the picture named by the promotion data, shown
	/// as a button that opens the promo page. It builds its own objects in the current scene, seen
	/// by its own camera, and shows while the overlay is on screen and the parents allow promotion.
	/// </summary>
	public class CsMainScreenSplash : MonoBehaviour
	{
		private const int Layer = 29;
		// Far from the scenes' own cameras, so only the splash camera sees the splash.
		private static readonly Vector3 Position = new Vector3(-10000f, 10000f, 0f);

		private static CsMainScreenSplash current;

		private CsLoadableImage splashImage;
		private bool isSeenLogged = false;

		/// <summary>
		/// One splash per scene; a repeated call while it exists does nothing.
		/// </summary>
		public static void Create()
		{
			if (current == null)
			{
				current = new GameObject("CsMainScreenSplash").AddComponent<CsMainScreenSplash>();
			}
		}

		private void Awake()
		{
			transform.position = Position;
			gameObject.layer = Layer;

			Camera splashCamera = CreateChild("SplashCamera", new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
			splashCamera.orthographic = true;
			splashCamera.orthographicSize = 5f;
			splashCamera.depth = 50f;
			splashCamera.cullingMask = 1 << Layer;

			GameObject imageObject = CreateChild("Splash", new Vector3(-4.8f, 3.9f, 0f));
			imageObject.transform.localScale = new Vector3(3.2f, 1.6f, 1f);
			MeshRenderer imageRenderer = imageObject.AddComponent<MeshRenderer>();
			imageRenderer.material = new Material(Shader.Find("Unlit/Transparent"));
			imageRenderer.enabled = false;
			imageObject.AddComponent<BoxCollider>().enabled = false;
			splashImage = imageObject.AddComponent<CsLoadableImage>();
			imageObject.AddComponent<CsUnityInputDetectorBehaviour>().OnTouchAndRelease += OnSplashTouched;
		}

		private void Start()
		{
			// The promotion data may still be on its way.
			if (CsDataManager.GetDataManager().GetSplashData() != null)
			{
				LoadSplash();
			}
			else
			{
				CsDataXmlParser.OnXmlParsed += LoadSplash;
			}
		}

		private void OnDestroy()
		{
			CsDataXmlParser.OnXmlParsed -= LoadSplash;
			if (current == this)
			{
				current = null;
			}
		}

		private GameObject CreateChild(string childName, Vector3 localPosition)
		{
			GameObject child = new GameObject(childName);
			child.layer = Layer;
			child.transform.parent = transform;
			child.transform.localPosition = localPosition;
			return child;
		}

		private void LoadSplash()
		{
			CsDataXmlParser.OnXmlParsed -= LoadSplash;

			CsDataSplash splashData = CsDataManager.GetDataManager().GetSplashData();
			if (splashData != null)
			{
				splashImage.LoadImage(splashData.image);
			}
		}

		private void Update()
		{
			ICsConnector connector = CsMainScreenOverlay.GetConnector();
			bool isSplashShown = CsMainScreenOverlay.IsOverlayOnScreen() && connector != null && connector.GetShowPromotion()
				&& splashImage.IsImageLoaded();

			splashImage.renderer.enabled = isSplashShown;
			splashImage.collider.enabled = isSplashShown;

			if (isSplashShown && !isSeenLogged)
			{
				isSeenLogged = true;
				CsTracking.LogEvent(CsTrackingEvents.CrossPromoSeenSplash.ToString());
			}
		}

		private void OnSplashTouched(CsUnityInputDetectorTouch touch)
		{
			if (CsMainScreenOverlay.IsScreenCovering())
			{
				return;
			}

			CsTracking.LogEvent(CsTrackingEvents.CrossPromoClickSplash.ToString());
			CsMainScreenOverlay.GetConnector().OpenPromoPage();
		}
	}
}
