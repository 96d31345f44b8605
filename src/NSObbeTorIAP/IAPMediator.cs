/*
 * Wires the in-app purchase layer together. The first Initialize call made while IAP is enabled
 * stores the connector, hooks the animation interface and the screen-cover check into
 * CsIAPMediator, forwards new inventory items to the connector and starts the platform handler;
 * failed initialization is retried from a shared budget. IAPInventory keeps ownership flags in
 * encrypted player prefs and saves them again on every change. IAPPlatformHandler lazily creates
 * one persistent handler component, chooses its type by deployment platform, and applies test
 * settings read from player prefs. When IAP is disabled, ownership checks and dialog opening fall
 * back to non-IAP behaviour.
 */
using UnityEngine;
using System.Collections.Generic;
using NSObbeTorIAP;
using LorleMex;


public class ObbeTorIAP 
{
  private static AIAPPlatformHandler platformHandler;
  private static ITPIAPConnector connector;
    
  /// <summary>
  /// Cleared on the first enabled call so the setup runs once; later calls only retry
  /// initialization and initialize the UI.
  /// </summary>
  private static bool needsInitializing = true;
  /// <summary>
  /// Retry budget shared by Initialize calls and failed-init callbacks; once three attempts are
  /// used, TryReinitHandler does nothing.
  /// </summary>
  private static int initRetries = 3;

  public static void Initialize(ITPIAPConnector _connector)
  {
    if (PlatformChecker.GetData().iapEnabled == false) return;

    if (needsInitializing)
    {
      needsInitializing = false;
      connector = _connector;
      CsIAPMediator.SetIAPAnimationInterface(new CsInterface());
      CsIAPMediator.SetCheckIAPCoveringScreenFunction(IsScreenCovered);
    
      IAPInventory.GetInstance().OnNewItem += OnNewInventoryItem;

      platformHandler = IAPPlatformHandler.GetIAPPlatformHandler();
    
      // Removing the handler before adding it keeps OnInitializeResult from being subscribed
      // twice.
      platformHandler.onInitializeResult -= OnInitializeResult;
      platformHandler.onInitializeResult += OnInitializeResult;

      platformHandler.Initialize(connector);
    }

    // Runs on every enabled call and uses up one retry even when the handler is already
    // initialized or initializing.
    TryReinitHandler();

    IAPUI.Initialize();
  }

  private static void OnInitializeResult(bool success)
  {
    if (!success)
    {
      TryReinitHandler();
    }
  }

  private static void TryReinitHandler()
  {
    if (initRetries <= 0) return;
    initRetries--;

    AIAPPlatformHandler handler = IAPPlatformHandler.GetIAPPlatformHandler();
    // A new attempt starts only when none is running and none has finished, so overlapping calls
    // don't restart initialization.
    if (!handler.IsInitialized() && !handler.IsInitializing())
    {
      handler.Initialize(GetConnector());
    }
  }

  public static ITPIAPConnector GetConnector()
  {
    return connector;
  }

  static void OnNewInventoryItem(string id)
  {
    // Newly owned items are forwarded only after a connector has been set.
    if (connector != null)
    {
      connector.NotifyItemAdded(id);
    }
  }

  public static bool CheckHasItem(string id)
  {
    // Non-IAP builds treat every item as owned.
    if (!IsIAPVersion()) return true;
    return IAPInventory.GetInstance().GetOwned(id);
  }

  public static bool IsScreenCovered()
  {
    if (IsIAPVersion())
      return IAPUI.IsOpen();
    else
      return false;
  }

  public static void OpenDialog(string centerId, bool animate, string trackingSource)
  {
    if (!IsIAPVersion())
    {
      Debug.LogError("You are trying to call OpenDialog() while this is a non-IAP version!");
      Application.Quit();
      return;
    }

    IAPDialog.trackingSource = trackingSource;
    IAPDialog.SetItemToCenterOnOpen(centerId);
    
    IAPUI.State state = IAPUI.State.Open;
    // Connectors that want a separate scene get the fullscreen state instead of the regular open
    // state.
    if (connector.WantsSeperateSceneLoad())
    {
        state = IAPUI.State.OpenFullscreen;
    }
    
    IAPUI.SwitchStateStatic(state, animate);
  }

  public static bool IsIAPVersion()
  {
    return PlatformChecker.GetData().iapEnabled;
  }

  /// <summary>
  /// Maps CsIAPMediator animation requests to IAPUI states, each gated by IsAllowedByParent:
  /// animating in goes to Button with animation, animating out goes to Hidden with animation, and
  /// showing immediately goes to Button without animation.
  /// </summary>
  private class CsInterface : ICsIAPAnimation
  {
    public void AnimateIn()
    {
      if (CsIAPMediator.IsAllowedByParent())
      {
        IAPUI.SwitchStateStatic(IAPUI.State.Button, true);
      }
    }

    public void AnimateOut()
    {
      if (CsIAPMediator.IsAllowedByParent())
      {
        IAPUI.SwitchStateStatic(IAPUI.State.Hidden, true);
      }
    }

    public void ShowImmediately()
    {
      if (CsIAPMediator.IsAllowedByParent())
      {
        IAPUI.SwitchStateStatic(IAPUI.State.Button, false);
      }
    }
  }

}
namespace NSObbeTorIAP
{
  using System;
  using System.Collections.Generic;
  using UnityEngine;

  /// <summary>
  /// Lazy singleton holding ownership and restore flags as string pairs; it loads from encrypted
  /// player prefs once and writes the whole set back on every change.
  /// </summary>
  public class IAPInventory
  {
    private enum DataKey
    {
      None,
      WasRestored,
      Owned,
    }

    private const string PrefKey = "IAPData";
    private IAPURLEncodedData data;
    private static IAPInventory instance;
    public event Action<string> OnNewItem;

    /// <summary>
    /// Configures CryptoPlayerPrefs before TryLoad performs the first read.
    /// </summary>
    private IAPInventory()
    {
      CryptoPlayerPrefs.setSalt(1201);
      CryptoPlayerPrefs.useRijndael(true);
      CryptoPlayerPrefs.useXor(true);
      data = new IAPURLEncodedData();
      TryLoad();
    }

    public static IAPInventory GetInstance()
    {
      if (instance == null)
      {
        instance = new IAPInventory();
      }

      return instance;
    }

    private void TryLoad()
    {
      // A missing or empty entry leaves data empty; a stored string that fails to parse is
      // discarded and the empty state is written back.
      string urlEncoded = CryptoPlayerPrefs.GetString(PrefKey.ToString(), string.Empty);
      if (!string.IsNullOrEmpty(urlEncoded))
      {
        bool success = data.Load(urlEncoded);
        if (!success)
        {
          data = new IAPURLEncodedData();
          Clear();
        }
      }
    }

    public void SetOwned(string item)
    {
      // Duplicate calls are ignored, so OnNewItem fires only the first time an item becomes owned.
      if (!GetOwned(item))
      {
        // Adding a string to an enum concatenates the enum name, so item gem gives the key
        // Ownedgem, which matches the key GetOwned builds.
        WriteBool(DataKey.Owned + item, true);
        if (OnNewItem != null)
          OnNewItem(item);
      }
    }

    public bool GetOwned(string item)
    {
      return GetBool(DataKey.Owned.ToString() + item);
    }

    public void Restore(List<string> ownedItems)
    {
      foreach (string item in ownedItems)
      {
        SetOwned(item);
      }

      // Set after the list is processed, even when the list is empty.
      WriteBool(DataKey.WasRestored.ToString(), true);
    }

    public bool WasRestored()
    {
      return GetBool(DataKey.WasRestored.ToString());
    }

    private bool GetBool(string key)
    {
      string value;
      if (data.TryGetValue(key, out value))
      {
        // Only the stored value 1 reads as true; 0 or any other text reads as false.
        return value == "1";
      }
      else
      {
        return false;
      }
    }

    private void WriteBool(string key, bool b)
    {
      data.Set(key, b ? "1" : "0");
      // Every single flag change serializes and saves the whole data set.
      WriteAllData();
    }

    public void Clear()
    {
      data.SetFromDictionary(new Dictionary<string, string>());
      WriteAllData();
    }

    private void WriteAllData()
    {
      CryptoPlayerPrefs.SetString(PrefKey.ToString(), data.ToString());
    }
  }
}

/// <summary>
/// Plain data for one item's details as returned by GetItemDetails; the price is kept as text.
/// </summary>
public class DRAVINORItem
{
	public string id;
	public string price;
	public string name;
	public string description;
}
namespace NSObbeTorIAP
{
  using System.Collections.Generic;
  using System.Text;
  using UnityEngine;

  /// <summary>
  /// Base component for platform purchase handlers; IAPPlatformHandler adds one concrete subclass
  /// to a persistent GameObject.
  /// </summary>
  public abstract class AIAPPlatformHandler : MonoBehaviour
  {
    public abstract event OnInitializeResult onInitializeResult;
    public abstract event OnPurchaseResult onPurchaseResult;

    public abstract void Initialize(ITPIAPConnector connector);
    public abstract bool IsInitializing();
    public abstract bool IsInitialized();
    public abstract ITPIAPConnector GetConnector();

    public abstract void PurchaseItem(string id);
    public abstract bool IsPurchasing();

    public abstract DRAVINORItem GetItemDetails(string id);

    // TESTING
    public abstract void SetSimulateFailing(bool doFail, bool simulateAlreadyOwned);
    public abstract bool GetSimulateFailing();
    public abstract bool GetSimulateAlreadyOwned();

    public abstract void SetUseTestConsumables(bool use);
    public abstract bool GetUseTestConsumables();

    public abstract void ClearAllData();
  }

  public class IAPPlatformHandler
  {
    private static AIAPPlatformHandler instance = null;
    public const string TestConsumablePrefix = "test_consumable_";

    /// <summary>
    /// Set before the handler is built, so creation runs at most once per run.
    /// </summary>
    private static bool createdInstance = false;

    private const string FailSettingKey = "iap_simulate_fail";
    private const string ConsumableSettingKey = "iap_consumable_testing";

    public static AIAPPlatformHandler GetIAPPlatformHandler()
    {
      if (!createdInstance)
      {
        createdInstance = true;
        GameObject iapHandler = new GameObject();
        // Kept across scene loads so that one handler serves the whole session.
        GameObject.DontDestroyOnLoad(iapHandler);

        var platform = PlatformChecker.GetPlatform();

        // Android uses DRAVINORGoogle; Other uses DRAVINOREditor in the editor and otherwise
        // checks Application.platform for Android.
        switch (PlatformChecker.GetData().deploymentPlatform)
        {
          case DeploymentPlatform.Android:
            instance = iapHandler.AddComponent<DRAVINORGoogle>();
            break;
          case DeploymentPlatform.Other:
            if (!Application.isEditor)
            {
              Debug.Log("No deployment platform data, defaulting to Unity platform: " + Application.platform);
              if (Application.platform == RuntimePlatform.Android)
              {
                instance = iapHandler.AddComponent<DRAVINORGoogle>();
              }
            }
            else
            {
              instance = iapHandler.AddComponent<DRAVINOREditor>();
            }
            break;
        }

        iapHandler.name = instance.GetType().Name;

        // The fail flag is read once and then deleted, so it affects only the first handler
        // creation after RestartAndFailInitialization; the consumable flag persists.
        bool doFail = CheckSimulateSetting();
        instance.SetSimulateFailing(doFail, false);

        bool consumableTesting = CheckConsumableTesting();
        instance.SetUseTestConsumables(consumableTesting);
      }

      return instance;
    }

    private static bool CheckSimulateSetting()
    {
      bool doFail = PlayerPrefs.GetInt(FailSettingKey, 0) == 1;
      PlayerPrefs.DeleteKey(FailSettingKey);
      return doFail;
    }

    private static bool CheckConsumableTesting()
    {
      bool doTesting = PlayerPrefs.GetInt(ConsumableSettingKey, 0) == 1;
      return doTesting;
    }

    /// <summary>
    /// Stores the fail flag and quits; the flag takes effect when the handler is next created in a
    /// new run.
    /// </summary>
    public static void RestartAndFailInitialization()
    {
      PlayerPrefs.SetInt(FailSettingKey, 1);
      Quit();
    }

    public static void RestartAndSwitchConsumableTesting(bool val)
    {
      PlayerPrefs.SetInt(ConsumableSettingKey, val ? 1 : 0);
      // Switching consumable testing also wipes handler and inventory data before quitting.
      RestartAndClearAllData();
    }

    public static void RestartAndClearAllData()
    {
      instance.ClearAllData();
      IAPInventory.GetInstance().Clear();

      Quit();
    }

    private static void Quit()
    {
      Application.Quit();
    }
  }
}
