using UnityEngine;

namespace LorleMex.PromoPage
{
	/// <summary>
	/// Marks where the page's content starts; its collider gives the content length when there
	/// are no tiles.
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	public class CsPromoPageBorderBar : MonoBehaviour
	{
	}
}
