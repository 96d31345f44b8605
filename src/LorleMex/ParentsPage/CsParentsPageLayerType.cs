/*
 * Names the parents page layers; None is explicitly zero, so a default value means no layer, and
 * the others run 1 to 4.
 */
namespace LorleMex.ParentsPage
{
	public enum CsParentsPageLayerType
	{
		None = 0,
		Default,
		InAppPurchase,
		CustomToggle,
		SoundSettings
	}
}
