/*
 * Two lazily created singletons back the purchase sample. IAPTestConnector builds a fixed
 * catalogue of four test items and one bundle that groups the three hats. It picks which sample
 * scene to return to when the purchase scene closes, and passes item-added notifications on to
 * subscribers. IAPTestCrossPromoConnector serves the overlay and settings screens. Its sound,
 * music, promotion and purchase toggles persist in PlayerPrefs as 1 or 0, while test mode and the
 * custom toggle live only in static fields for the session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using NSObbeTorIAP;

public class IAPTestConnector : ITPIAPConnector
{
	/// <summary>
	/// The constructor builds these once, and the getters hand out these same list objects, so
	/// callers share them and can change them.
	/// </summary>
	private List<DRAVINORItem> items;
	private List<string> ids;
	private List<IAPBundleInfo> bundleInfo;
	public event Action<string> OnNewItemAdded;
	
	private static IAPTestConnector instance = null;

	private IAPTestConnector()
	{
		items = new List<DRAVINORItem>();
		
		// Each enum value becomes one item whose id is its lowercased name, so the ids run hat1,
		// hat2, hat3, bundle in declaration order.
		IAPTestID[] enums = (IAPTestID[])Enum.GetValues(typeof(IAPTestID));
		// After each hat a 9 is prefixed, so hat1 costs $9,99, hat2 $99,99 and hat3 $999,99.
		string price = "9,99";
		
		bundleInfo = new List<IAPBundleInfo>();
		// Only non-bundle items are added to this bundle, so it holds hat1, hat2 and hat3.
		IAPBundleInfo bi1 = new IAPBundleInfo("bundle");
		
		foreach (IAPTestID e in enums)
		{
			DRAVINORItem item = new DRAVINORItem();
			if (e == IAPTestID.Bundle)
			{
				item.id = e.ToString().ToLower();
				item.name = "(Editor)Bundle with everything";
				item.description = "(Editor)So wow much things" + e;
				item.price = "$250";
			}
			else
			{
				item.id = e.ToString().ToLower();
				item.name = "(Editor)Super Hat " + e;
				item.description = "(Editor)Not for the faint of heart" + e;
				item.price = "$" + price;
				price = "9" + price;
				bi1.AddItem(item.id);
			}
			items.Add(item);
		}
		
		bundleInfo.Add(bi1);
		
		// Keeps the same order as items.
		ids = new List<string>();
		foreach (DRAVINORItem item in items)
		{
			ids.Add(item.id);
		}
	}
	
	/// <summary>
	/// Creates the connector on the first call and returns that same instance afterwards, so the
	/// catalogue is built once per session.
	/// </summary>
	public static IAPTestConnector GetInstance()
	{
		if (instance == null)
		{
			instance = new IAPTestConnector();
		}
		
		return instance;
	}
	
	/// <summary>
	/// Raises OnNewItemAdded with the given id. With no subscribers nothing happens.
	/// IAPTestOwnedIndicator listens here.
	/// </summary>
	public void NotifyItemAdded(string item)
	{
		if(OnNewItemAdded != null)
		{
			OnNewItemAdded(item);
		}
	}

	public string GetGoogleAppKey()
	{
		return "YOUR_GOOGLE_APP_KEY";
	}

	public List<string> GetIAPIds()
	{
		return ids;
	}

	public List<DRAVINORItem> GetEditorTestItems()
	{
		return items;
	}
	
	public Dictionary<string, Texture> GetImages()
	{
		return null;
	}

	public bool WantsSeperateSceneLoad()
	{
		return false;
	}
	
	/// <summary>
	/// Records where the purchase scene was opened from, so that CloseIAP can return there. It
	/// stays false until LoadIAPScene first runs.
	/// </summary>
	private bool wasInGame;
	public void LoadIAPScene(string name)
	{
		// An IAPTest object in the scene means the first sample scene is open, so wasInGame is
		// false. Any other scene counts as in-game.
		if(GameObject.FindObjectOfType<IAPTest>() != null)
		{
			wasInGame = false;
		}
		else
		{
			wasInGame = true;
		}
		
		Application.LoadLevelAsync(name);
	}

	public void CloseIAP()
	{
		// Returns to iaptest2 when the purchase scene was opened from outside the first scene, and
		// to iaptest otherwise.
		Application.LoadLevelAsync(wasInGame ? "iaptest2" : "iaptest");
	}

	public List<IAPBundleInfo> GetBundles()
	{
		return bundleInfo;
	}
}

public class IAPTestCrossPromoConnector : ICsConnector
{
	/// <summary>
	/// EnableTestMode invokes this after it sets the static flag. If it is null, only the flag
	/// changes.
	/// </summary>
	public Action OnEnableTestMode;
	
	/// <summary>
	/// The member names are used verbatim as PlayerPrefs keys, so renaming a member orphans its
	/// stored value.
	/// </summary>
	private enum PrefKey
	{
		ExampleIAPEnabled,
		ExampleSoundEnabled,
		ExampleMusicEnabled,
		ExamplePromotionEnabled
	}
	
	/// <summary>
	/// Set only by EnableTestMode and never cleared or saved, so it lasts until the app restarts.
	/// </summary>
	private static bool testEnabled;
	/// <summary>
	/// Unlike the other toggles, this one is not saved to PlayerPrefs.
	/// </summary>
	private static bool customToggleEnabled = false;

	private static IAPTestCrossPromoConnector instance = null;

	private IAPTestCrossPromoConnector()
	{
	}
	
	public static IAPTestCrossPromoConnector GetInstance()
	{
		if (instance == null)
		{
			instance = new IAPTestCrossPromoConnector();
		}
		
		return instance;
	}

	public bool GetTestEnabled()
	{
		return testEnabled;
	}
	
	public int GetGameId()
	{
		return 26;
	}

	public bool GetShowPromotion()
	{
		// A stored 1 means on. The default of 1 makes every saved toggle start enabled until it is
		// turned off.
		return LoadOption(PrefKey.ExamplePromotionEnabled, 1) == 1;
	}

	public void SetShowPromotion(bool on)
	{
		SaveOption(PrefKey.ExamplePromotionEnabled, on ? 1 : 0);
	}
	
	public bool GetSoundEnabled()
	{
		return LoadOption(PrefKey.ExampleSoundEnabled, 1) == 1;
	}

	public void SetSoundEnabled(bool on)
	{
		SaveOption(PrefKey.ExampleSoundEnabled, on ? 1 : 0);
	}

	public bool GetMusicEnabled()
	{
		return LoadOption(PrefKey.ExampleMusicEnabled, 1) == 1;
	}

	public void SetMusicEnabled(bool on)
	{
		SaveOption(PrefKey.ExampleMusicEnabled, on ? 1 : 0);
	}
	
	/// <summary>
	/// Page navigation loads scenes synchronously. Both close calls return to iaptest, wherever the
	/// page was opened from.
	/// </summary>
	public void CloseParentsPage()
	{
		Application.LoadLevel("iaptest");
	}
	
	public void OpenParentsPage()
	{
		Application.LoadLevel("ParentsPage");
	}
	
	public void ClosePromoPage()
	{
		Application.LoadLevel("iaptest");
	}
	
	public void OpenPromoPage()
	{
		Application.LoadLevel("PromoPage");
	}

	public bool IsOnScreenPromoPage()
	{
		return true;
	}
		
	public string GetGooglePlayFlurryKey()
	{
		return "YOUR_GOOGLE_PLAY_FLURRY_KEY";
	}
	
	public string GetIOSFlurryKey()
	{
		return "YOUR_IOS_FLURRY_KEY";
	}
	
	public string GetSamsungFlurryKey()
	{
		return string.Empty;
	}
	
	public string GetAmazonFlurryKey()
	{
		// This is the amazon key
		return "YOUR_AMAZON_FLURRY_KEY";
	}

	public string GetOfficeFlurryKey()
	{
		return "YOUR_OFFICE_FLURRY_KEY";
	}

	public string GetToysRUsFlurryKey()
	{
		return string.Empty;
	}
	
	/// <summary>
	/// The flag is set first, so a handler of OnEnableTestMode already sees GetTestEnabled return
	/// true.
	/// </summary>
	public void EnableTestMode()
	{
		testEnabled = true;
		
		if(OnEnableTestMode != null)
		{
			OnEnableTestMode();	
		}
	}
	
	public bool GetInAppPurchaseEnabled()
	{
		return LoadOption(PrefKey.ExampleIAPEnabled, 1) == 1;
	}
	
	public void SetInAppPurchaseEnabled(bool on)
	{
		SaveOption(PrefKey.ExampleIAPEnabled, on ? 1 : 0);
	}

	public bool HasCustomToggle()
	{
		return false;
	}
	
	public bool GetCustomToggleEnabled()
	{
		return customToggleEnabled;
	}

	public void SetCustomToggleEnabled(bool on)
	{
		customToggleEnabled = on;
	}
	
	public bool HasSoundSettings()
	{
		return true;
	}
	
	
	// INTERNAL:
	private void SaveOption(PrefKey key, int i)
	{
		PlayerPrefs.SetInt(key.ToString(), i);
	}
	
	private int LoadOption(PrefKey key, int @default)
	{
		return PlayerPrefs.GetInt(key.ToString(), @default);
	}
}
