/*
 * Puts an image from a URL onto this object's MeshRenderer material. When CsDataCacheManager holds
 * the URL, the image is read from the cache; otherwise it is downloaded. A download runs as a
 * coroutine that watches request progress. A failed or stalled request starts another download, up
 * to a fixed count, and each retry gets a longer stall allowance. A successful download sets the
 * texture, raises OnImageLoaded and writes the bytes to the cache. The retry count lives on the
 * component, and LoadImage does not reset it.
 */
using UnityEngine;
using System.Collections;
using LorleMex.Data;

namespace LorleMex
{
	[RequireComponent(typeof(MeshRenderer))]
	public class CsLoadableImage : MonoBehaviour
	{
		public delegate void CsLoadableImageHandler(CsLoadableImage loadableImage);
		
		private MeshRenderer imageRenderer;
		[SerializeField] private FilterMode textureFilterMode = FilterMode.Bilinear;
		/// <summary>
		/// Base stall allowance in seconds. DoImageRequest multiplies it by one plus the retry
		/// count.
		/// </summary>
		private float imageRequestTimeout = 5f;
		private int imageRedownloadsLimit = 5;
		
		private string imageUrl;
		/// <summary>
		/// Retries used so far. DoImageRequest reads it to set the timeout, and
		/// imageRedownloadsLimit caps it.
		/// </summary>
		private int imageRedownloads = 0;
		
		public event CsLoadableImageHandler OnImageLoaded;

		private void Awake()
		{
			imageRenderer = GetComponent<MeshRenderer>();
		}

		public void LoadImage(string imageUrl)
		{
			this.imageUrl = imageUrl;

			bool isFromCache = TryToLoadCachedImage(this.imageUrl);
			if (!isFromCache)
			{
				TryToDownloadImage(this.imageUrl);
			}
		}
		
		private bool TryToLoadCachedImage(string imageUrl)
		{
			bool isCached = false;

			CsDataCacheManager cacheManager = CsDataCacheManager.GetManager();
			isCached = cacheManager.IsCached(imageUrl);
			if (isCached)
			{
				CsLogger.Log("CrossPromotion -> Trying to load a cached image.");
				// The bytes go to OnCachedImageLoaded. The return value only reports that the URL
				// was cached, not that the image decoded.
				cacheManager.ReadFromCache(imageUrl, OnCachedImageLoaded);
			}
			
			return isCached;
		}
		
		private void OnCachedImageLoaded(byte[] imageFileBytes)
		{
			// LoadImage resizes the texture to the decoded image, so the initial 1×1 size does not
			// limit the result.
			Texture2D imageTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			imageTexture.filterMode = textureFilterMode;
			imageTexture.LoadImage(imageFileBytes);
						
			SetImageTexture(imageTexture);		
		}
		
		private void TryToDownloadImage(string imageUrl)
		{
			CsLogger.Log("CrossPromotion -> Trying to download a new image (url: " + imageUrl + ").");
			new CsTask(DoImageRequest(imageUrl), true);
		}

		private void TryToRedownloadImage()
		{
			// With a limit of 5, the counter runs 1 to 5, so at most five retries follow the first
			// attempt. After that the failure is only logged.
			bool isImageRedownloadsUnderLimit = imageRedownloads < imageRedownloadsLimit;
			if (isImageRedownloadsUnderLimit)
			{
				imageRedownloads++;
				CsLogger.Log("CrossPromotion -> Trying to redownload an image for the " + imageRedownloads + ". time. An image url: "
					+ imageUrl + ".");
				TryToDownloadImage(imageUrl);
			}
			else
			{
				CsLogger.Log("CrossPromotion -> Redownload limit of " + imageRedownloadsLimit + " reached for an image url "
					+ imageUrl + ".");
			}
		}

		private IEnumerator DoImageRequest(string imageUrl)
		{
			WWW imageRequest = new WWW(imageUrl);
			
			// Starts at -1 so the first frame's progress (0 or more) counts as a change and resets
			// the stall timer.
			float requestProgress = -1;
			float requestStuckTime = 0;			
			
			// The allowance grows with each retry. With a 5 s base, the first try waits 5 s, the
			// second 10 s and the sixth 30 s.
			float requestTimeout = (1 + imageRedownloads) * imageRequestTimeout;
			
			while (!imageRequest.isDone)
			{
				// Time accumulates only while progress is unchanged, and any change resets it. The
				// timeout therefore measures a stall, not the total duration.
				bool requestNotProgressing = Mathf.Approximately(requestProgress, imageRequest.progress);				
				if (requestNotProgressing)
				{
					requestStuckTime += Time.deltaTime;
					
					bool isRequestStuckLimitReached = requestStuckTime >= requestTimeout;
					if (isRequestStuckLimitReached)
					{
						CsLogger.Log("CrossPromotion -> An image request timedout after " + requestTimeout + " seconds. An image url: "
							+ imageRequest.url + ".");
						// The stalled request is handed to CsThreadManager.RunAsync for disposal
						// before the retry starts.
						CsThreadManager.RunAsync(() =>
							{
								imageRequest.Dispose();
							});
						TryToRedownloadImage();
						yield break;
					}
				}
				else
				{
					requestStuckTime = 0;
					requestProgress = imageRequest.progress;
				}
				
				yield return null;
			}

			// OnImageRequestDone reads the request's bytes for the cache, so disposal has to come
			// after it.
			OnImageRequestDone(imageRequest);	
			imageRequest.Dispose();
		}

		private void OnImageRequestDone(WWW imageRequest)
		{			
			string requestError = imageRequest.error;
			
			string imageRequestUrl = imageRequest.url;


			bool doesRequestHaveErrors = !string.IsNullOrEmpty(requestError);
			if (doesRequestHaveErrors)
			{
				CsLogger.Log("CrossPromotion -> An image request failed: " + requestError + ". An image url: "
					+ imageRequestUrl + ".");
				TryToRedownloadImage();
			}
			else
			{
				CsLogger.Log("CrossPromotion -> An image, size " + imageRequest.size + ", downloaded successfully. An image url: "
					+ imageRequestUrl + ".");
				
				Texture2D imageTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				imageTexture.filterMode = textureFilterMode;				
				imageRequest.LoadImageIntoTexture(imageTexture);
				
				SetImageTexture(imageTexture);
				
				// Stored under imageRequest.url, the key that TryToLoadCachedImage checks on later
				// loads.
				CacheDownloadedImage(imageRequest);
			}			
		}
		
		private void CacheDownloadedImage(WWW imageRequest)
		{
			CsDataCacheManager cacheManager = CsDataCacheManager.GetManager();
			cacheManager.WriteToCache(imageRequest.bytes, imageRequest.url);
		}
		
		private void SetImageTexture(Texture2D imageTexture)
		{
			// OnImageLoaded is raised only when a texture was actually assigned, and subscribers
			// receive this component.
			bool isImageTextureNotNull = imageTexture != null;
			if (isImageTextureNotNull)
			{
				MeshRenderer imageRenderer = GetImageRenderer();
				imageRenderer.material.mainTexture = imageTexture;		
				
				if (OnImageLoaded != null)
				{
					OnImageLoaded(this);	
				}
			}
		}
		
		/// <summary>
		/// Fetches the renderer lazily in case this runs before Awake has cached it.
		/// </summary>
		private MeshRenderer GetImageRenderer()
		{
			bool isImageRendererNull = imageRenderer == null;
			if (isImageRendererNull)
			{
				imageRenderer = GetComponent<MeshRenderer>();
			}
			
			return imageRenderer;
		}
		
		public bool IsImageLoaded()
		{
			return imageRenderer.material.mainTexture != null;
		}
	}
}
