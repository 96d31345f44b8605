/*
 * Hides its renderer unless the configured hat or the bundle is owned, and shows it again when an
 * added-item notification names that hat.
 */
using UnityEngine;
using NSObbeTorIAP;

public class IAPTestOwnedIndicator : MonoBehaviour
{
	[SerializeField] private IAPTestID id;

	void Start()
	{
		string idStr = id.ToString().ToLower();
		if (!ObbeTorIAP.CheckHasItem(idStr))
		{
			idStr = IAPTestID.Bundle.ToString().ToLower();
			if (!ObbeTorIAP.CheckHasItem(idStr))
			{
				// Only the unowned case subscribes. A later notification for this exact id
				// re-enables the renderer, but the bundle id does not match.
				renderer.enabled = false;
				IAPTestConnector.GetInstance().OnNewItemAdded += OnNewItemAdded;
			}
		}
	}

	void OnNewItemAdded(string _id)
	{
		if (id.ToString().ToLower() == _id)
		{
			renderer.enabled = true;
		}
	}

	void OnDestroy()
	{
		// Removing a handler that was never added leaves the event unchanged, so owned items need
		// no check here.
		IAPTestConnector.GetInstance().OnNewItemAdded -= OnNewItemAdded;
	}
}
