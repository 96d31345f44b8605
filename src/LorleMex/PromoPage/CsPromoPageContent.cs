/*
 * Builds the grid of small title tiles from the data manager and sizes this object's BoxCollider
 * to cover it. ShowSmallTitles instantiates one tile per data entry, lays them out four to a
 * column, routes each tile's touch to the promo page, then stretches the collider from the border
 * bar to past the last tile. Awake must run first, since it fetches the collider. GetSmallTitles
 * returns a copy of the list, which is empty before ShowSmallTitles has run.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LorleMex.PromoPage
{
	public class CsPromoPageContent : MonoBehaviour
	{
		[SerializeField]
		private CsPromoPage promoPage;
		[SerializeField]
		private CsPromoPageSmallTitle smallTitlePrefab;
		[SerializeField]
		private Transform smallTitlesContainer;
		/// <summary>
		/// Set only at the end of ShowSmallTitles; a second call creates a fresh set of tiles and
		/// replaces this list.
		/// </summary>
		List<CsPromoPageSmallTitle> smallTitles;
		
		[SerializeField]
		private CsPromoPageBorderBar borderBar;
		
		BoxCollider contentCollider;
		
		/// <summary>
		/// Gaps between columns and between rows; horizontalDistance also pads the collider after
		/// the last tile.
		/// </summary>
		float horizontalDistance = 0.03f;
		float verticalDistance = 0.13f;
		
		void Awake()
		{
			contentCollider = GetComponent<BoxCollider>();
		}
		
		void Start()
		{
		}
		
		public void ShowSmallTitles()
		{
			List<CsDataSmallTitle> smallTitlesData = CsDataManager.GetDataManager().GetSmallTitlesData();
			
			List<CsPromoPageSmallTitle> smallTitles = CreateSmallTitles(smallTitlesData);
			AdjustContentContainerSize(smallTitles);
			
			this.smallTitles = smallTitles;
		}
		
		public List<CsPromoPageSmallTitle> GetSmallTitles()
		{
			List<CsPromoPageSmallTitle> smallTitlesList = new List<CsPromoPageSmallTitle>();
			
			if (smallTitles != null) {
				smallTitlesList.AddRange(smallTitles);
			}
			
			return smallTitlesList;
		}
		
		List<CsPromoPageSmallTitle> CreateSmallTitles(List<CsDataSmallTitle> smallTitlesData)
		{
			List<CsPromoPageSmallTitle> list = new List<CsPromoPageSmallTitle>();
			
			Vector3 currentPosition = Vector3.zero;
			
			for (int i = 0; i < smallTitlesData.Count; i++) {
				CsDataSmallTitle smallTitleData = smallTitlesData[i];
				
				CsPromoPageSmallTitle smallTitle = CreateSmallTitleFromData(smallTitleData, tileId: i);
				
				// Example: tiles 0 to 3 fill the first column downward, tile 4 starts a new column
				// at y 0, shifted right by one tile width plus 0.03, tiles 5 to 7 stack under it,
				// and so on.
				if (i != 0 && i % 4 == 0) { // 4 per column
					float newPositionX = currentPosition.x + smallTitle.collider.bounds.size.x + horizontalDistance;
					currentPosition = currentPosition.ModifyXY(newPositionX, 0f);
				}
				else if (i != 0) {
					// Each row drops by the tile height plus 0.13, so within a column y runs 0,
					// -(h+0.13), -2(h+0.13), -3(h+0.13).
					float newPositionY = currentPosition.y - smallTitle.collider.bounds.size.y - verticalDistance;
					currentPosition = currentPosition.ModifyY(newPositionY);
				}
				
				Transform smallTitleTransform = smallTitle.transform;
				// Parented before the position is set, so the localPosition is taken relative to
				// smallTitlesContainer.
				smallTitleTransform.parent = smallTitlesContainer;
				smallTitleTransform.localPosition = currentPosition;
				
				list.Add(smallTitle);
			}
			
			return list;
		}
		
		CsPromoPageSmallTitle CreateSmallTitleFromData(CsDataSmallTitle smallTitleData, int tileId)
		{
			CsPromoPageSmallTitle smallTitle = (CsPromoPageSmallTitle)CsPromoPageSmallTitle.Instantiate(smallTitlePrefab);
			smallTitle.ShowTitle(smallTitleData, tileId);
			
			// The tile passes itself as sender, so the promo page receives the touched tile
			// directly.
			smallTitle.OnSmallTitleTouched += promoPage.OnOpenUnlockable;
			
			return smallTitle;
		}
		
		// Adjust the position of the colliders so that the entire content container can be scrolled too
		void AdjustContentContainerSize(List<CsPromoPageSmallTitle> smallTitles)
		{
			// With no tiles, both ends are the border bar, so the length is the bar's width plus
			// horizontalDistance.
			Transform startTransform = borderBar.transform;
			Transform endTransform = borderBar.transform;
			
			if (smallTitles.Count > 0) {
				CsPromoPageSmallTitle lastSmallTitle = smallTitles[smallTitles.Count - 1];
				
				endTransform = lastSmallTitle.transform;
			}
			
			float startPositionX = startTransform.position.x;
			
			float endPositionX = endTransform.position.x;
			// Example: bar at x 0 and last tile at x 2 with width 0.5 give an end of 2.53 and a
			// length of 2.53.
			endPositionX = endPositionX + endTransform.collider.bounds.size.x + horizontalDistance;
			
			float contentLength = Mathf.Abs(endPositionX - startPositionX);
			// Continuing the example with the bar at local x 0, the collider center x becomes
			// 1.265.
			float contentMidPoint = contentLength / 2 + startTransform.localPosition.x;
			
			AdjustContentColliderSize(contentLength, contentMidPoint);
		}
		
		void AdjustContentColliderSize(float contentLength, float contentMidPoint)
		{
			Vector3 newSize = contentCollider.size.ModifyX(contentLength);
			Vector3 newCenter = contentCollider.center.ModifyX(contentMidPoint);
			
			contentCollider.size = newSize;
			contentCollider.center = newCenter;
		}
	}
}
