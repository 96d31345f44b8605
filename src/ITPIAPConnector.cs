/*
 * Calls the purchase system makes to get store keys, item ids, editor test items and bundles, and
 * to open or close its scene.
 */
using System.Collections.Generic;
using NSObbeTorIAP;

public interface ITPIAPConnector
{
	void NotifyItemAdded(string id);
	string GetGoogleAppKey();
	List<string> GetIAPIds();
	List<DRAVINORItem> GetEditorTestItems();
	bool WantsSeperateSceneLoad();
	List<IAPBundleInfo> GetBundles();
	void LoadIAPScene(string name);
	void CloseIAP();
}
