/*
 * Scrolls the renderer's main texture offset each frame at a serialized speed, wrapping each axis
 * by the larger texture scale so the offset stays within a bounded range.
 */
using UnityEngine;

namespace LorleMex
{
	public class CsLiquidTexture : MonoBehaviour
	{		
		private Material material;		
		private float offsetRange;
		
		[SerializeField]
		private Vector2 speed = Vector2.zero;		
		private Vector2 offset = Vector2.zero;		


		private void Awake()
		{
			material = renderer.material;
			offsetRange = GetOffsetRange(material);
		}
		
		private float GetOffsetRange(Material material)
		{
			Vector2 mainTextureScale = material.mainTextureScale;
			return Mathf.Max(mainTextureScale.x, mainTextureScale.y);
		}		
			
		private void LateUpdate()
		{
			offset = LimitOffset(offset);
			material.mainTextureOffset = offset;
		}
		
		private Vector2 LimitOffset(Vector2 offset)
		{
			// Adds speed × smoothDeltaTime, then wraps each axis with %. For example, scale (2,1)
			// gives a range of 2, so x = 2.3 becomes 0.3.
			Vector2 limitedOffset = offset + speed * Time.smoothDeltaTime;
			float limitedOffsetX = limitedOffset.x % offsetRange;
			float limitedOffsetY = limitedOffset.y % offsetRange;
			limitedOffset = new Vector2(limitedOffsetX, limitedOffsetY);
			
			return limitedOffset;
		}		
	}
}
