/*
 * Scales a textured object so its local x and y scale equal the world size that its texture's
 * pixel width and height, times the material's tiling, cover on screen. MakePixelPerfect measures
 * how many world units one screen pixel spans for the chosen camera. It multiplies that by texture
 * size and tiling, then writes x and y into localScale and keeps z.
 */
using UnityEngine;

namespace NSObbeTorIAP
{
	public class IAPQuadPixelPerfectHelper : MonoBehaviour
	{
		/// <summary>
		/// When unset, Camera.main is used.
		/// </summary>
		public Camera overrideCamera = null;

		public void MakePixelPerfect ()
		{
			Vector2 worldPixelSize = CalculatePixelWorldSize ();

			Material material = renderer.sharedMaterial;
			Texture texture = material.mainTexture;
			Vector2 mainTextureScale = material.mainTextureScale;
			
			// Example: at 0.01 world units per pixel, a 256-pixel-wide texture with tiling 1 gives
			// an x scale of 2.56.
			float xScale = worldPixelSize.x * texture.width * mainTextureScale.x;
			float yScale = worldPixelSize.y * texture.height * mainTextureScale.y;
			
			ModifyScale (xScale, yScale);
		}

		private Camera GetCamera ()
		{
			return overrideCamera != null ? overrideCamera : Camera.main;
		}

		private void ModifyScale (float xScale, float yScale)
		{
			Vector3 scale = new Vector3 (xScale, yScale, transform.localScale.z);
			transform.localScale = scale;
		}

		private Vector2 CalculatePixelWorldSize ()
		{
			Camera camera = GetCamera ();
			Vector2 returnValue = Vector2.zero;
			
			// In an orthographic view the viewport covers a fixed world area, so its size divided
			// by the pixel size gives units per pixel. For example, a view 10 units tall on 768
			// pixels gives about 0.013.
			if (camera.isOrthoGraphic) {
				Vector3 cornerOneWorld = camera.ViewportToWorldPoint (Vector3.zero);
				Vector3 cornerTwoWorld = camera.ViewportToWorldPoint (Vector3.one);
				
				float worldWidth = Mathf.Abs (cornerOneWorld.x - cornerTwoWorld.x);
				float worldHeight = Mathf.Abs (cornerOneWorld.y - cornerTwoWorld.y);
				
				float widthPerPixel = worldWidth / camera.pixelWidth;
				float heightPerPixel = worldHeight / camera.pixelHeight;
				
				returnValue = new Vector2 (widthPerPixel, heightPerPixel);
			} else {
				// In perspective, pixel size depends on depth. The camera position is moved to
				// this object's z, projected to screen, offset by 100 pixels and projected back.
				// The world offset divided by 100 is units per pixel at that depth.
				Vector3 position = camera.transform.position;
					position.z = transform.position.z;
				Vector3 screenPosition = camera.WorldToScreenPoint (position);
				Vector3 worldPoint = camera.ScreenToWorldPoint (screenPosition + new Vector3 (100, 100, 0));
				
				returnValue.x = worldPoint.x - position.x;
				returnValue.y = worldPoint.y - position.y;
				returnValue /= 100;
			}

			return returnValue;
		}
	}

}
