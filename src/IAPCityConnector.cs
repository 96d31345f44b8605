/*
 * Connects painting colors to a store layer reached through ObbeTorIAP. The private constructor
 * turns every IAPID value into a lowercase product id and a placeholder editor test item. Every id
 * except Bundle_All's own also goes into a single bundle. A color maps to its product id by
 * prefixing its lowercase name with "element_", and a color counts as unlocked when either the
 * bundle or that id is owned. NotifyItemAdded maps a purchased id back to colors and raises
 * OnColorUnlocked for each.
 */
using UnityEngine;
using System.Collections.Generic;


public class IAPCityConnector : ITPIAPConnector {

    public event System.Action<PaintingColor> OnColorUnlocked;

    /// <summary>
    /// Created on the first GetInstance call, since the constructor is private.
    /// </summary>
    private static IAPCityConnector instance;
    private const string ElementPrefix = "element_";

    List<string> ids;
    List<DRAVINORItem> testItems;
    List<IAPBundleInfo> bundleInfos;




    private IAPCityConnector() {
        ids = new List<string>();
        testItems = new List<DRAVINORItem>();
        
        IAPID[] ar = (IAPID[])IAPID.GetValues(typeof(IAPID));


        bundleInfos = new List<IAPBundleInfo>();
        // The bundle's id is the lowercase enum name "bundle_all", the same string GetIdForBundle
        // returns.
        IAPBundleInfo bundle = new IAPBundleInfo(IAPID.Bundle_All.ToString().ToLower());

        foreach (IAPID v in ar) {
            string virtualId = v.ToString().ToLower();
            DRAVINORItem item = new DRAVINORItem();
            item.id = virtualId;
            
            if (v == IAPID.Bundle_All) {
                item.description = "Description for bundle " + virtualId;
                item.price = "TP250,00";
                item.name = virtualId + " name";                
            }
            else {
                item.description = "Description for item " + virtualId;
                item.price = "TP9999,99";
                item.name = virtualId + " name";                
                // The bundle gets every id except its own, so CheckColorIsIAP treats each of them
                // as a purchasable color.
                bundle.AddItem(virtualId);
            }

            testItems.Add(item);

            ids.Add(virtualId);
        }
        this.bundleInfos.Add(bundle);



    }



    /// <summary>
    /// Singleton instancing
    /// </summary>
    public static IAPCityConnector GetInstance() {
        if (instance == null)
            instance = new IAPCityConnector();

        return instance;
    }

    public void ShowDialogForColor(PaintingColor color) {
        string id = GetIdForColor(color);
        ObbeTorIAP.OpenDialog(id, true, "ColorButton" + color);

    }
    public bool IsScreenCovered() {
        return ObbeTorIAP.IsScreenCovered();
    }






    /// <summary>
    /// If you offer multiple colors in one item
    /// you must add mapping on id -> color
    /// 
    /// And check unlock status by it in this function.
    /// Painting.cs Color don't have this offering model on it's radar.
    /// See also how objects are loaded..ie
    /// (MonoBehaviour) InteractMenuBuildingPaintBuyable.cs -> GetSpawnedList
    /// </summary>    
    public bool CheckColorUnlocked(PaintingColor color) {
        string id = GetIdForColor(color);
        // Owning the bundle unlocks every color, so the single item is checked only when the
        // bundle is not owned.
        if(ObbeTorIAP.CheckHasItem(GetIdForBundle())) {
            return true;
        }
        return ObbeTorIAP.CheckHasItem(id);
       

    }
    /// <summary>
    /// Create a bundle to send whole bunddle to "CheckUnlock"
    /// So you could unlock a bunch of colors with one click :D
    /// </summary>   
    private string GetIdForBundle() {
        return IAPID.Bundle_All.ToString().ToLower();
    }
    /// <summary>
    /// Mapping paintingcolor to IAP / productid.
    /// </summary>    
    private string GetIdForColor(PaintingColor color) {
        // Example: a color whose enum name is Blue maps to "element_blue", which only matches a
        // product if an IAPID value has the same name.
        return ElementPrefix + color.ToString().ToLower();
    }



    public bool CheckColorIsIAP(PaintingColor color) {
        string id = GetIdForColor(color);
        // bundleInfos holds the one bundle built in the constructor; this local list shadows the
        // ids field.
        List<string> ids = this.bundleInfos[0].getItems();
        

        if (ids.Contains(id)) {
            return true;
        }

        return false;
    }

    public void NotifyItemAdded(string id) {
        //singleitem
        
            if (id.StartsWith(ElementPrefix)) {
                id = id.Replace(ElementPrefix, string.Empty);
                // Parsing ignores case, so the lowercase id matches the enum name; an id with no
                // matching PaintingColor makes Enum.Parse throw.
                PaintingColor color = (PaintingColor)System.Enum.Parse(typeof(PaintingColor), id, true);
                if (OnColorUnlocked != null)
                    OnColorUnlocked(color);
            }
            else if (id == GetIdForBundle()) {
                List<string> ids = this.bundleInfos[0].getItems();
                foreach (string idFromBundle in ids) {
                    // Colors already owned on their own are skipped, so buying the bundle raises
                    // OnColorUnlocked only for colors that were still locked.
                    if (!ObbeTorIAP.CheckHasItem(idFromBundle)) {
                        PaintingColor color = Id2Color(idFromBundle);
                        if (OnColorUnlocked != null)
                            OnColorUnlocked(color);
                    }                    
                }
            }      



    }


    private PaintingColor Id2Color(string id) {
        id = id.Replace(ElementPrefix, string.Empty);
        PaintingColor color = (PaintingColor)System.Enum.Parse(typeof(PaintingColor), id, true);
        return color;
    }

    public string GetGoogleAppKey() {
        return "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    }

    public List<string> GetIAPIds() {
        // Returns the field list itself, so callers share it with this instance.
        return ids;
    }

    public List<DRAVINORItem> GetEditorTestItems() {
        return testItems;
    }
    public bool WantsSeperateSceneLoad() {
        return false;
    }
    public void LoadIAPScene(string name) {
        
    }

    public void CloseIAP() {      
    }

    public List<IAPBundleInfo> GetBundles() {
        return this.bundleInfos;
    }
}
