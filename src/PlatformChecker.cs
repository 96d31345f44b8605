/*
 * Reads deployment details from a URL-encoded text resource named "version" and caches them in
 * static fields shared by GetData and GetPlatform, which both run Determine first; Determine
 * returns at once when data is already held. With no version file it installs fake data, unless an
 * old per-platform file exists, which is treated as an error. An empty, unparsable, incomplete or
 * wrongly versioned file logs an error and requests Application.Quit, and a successful load logs
 * each field.
 */
using UnityEngine;
using System;

public class PlatformChecker
{
    public class PlatformData
    {
        public string svnVersion;
        public string unityVersion;
        public string bundleVersion;
        public string versionFileVersion;
        
        public DeploymentPlatform deploymentPlatform;       
        public bool iapEnabled;
    }

    public const string EditorEnableIAPPrefKey = "EditorEnableIAPPrefKey";

    
    /// <summary>
    /// Starts as Other and is overwritten from platformData only inside GetPlatform.
    /// </summary>
    private static DeploymentPlatform platform = DeploymentPlatform.Other;
    public const int Version = 2;
    /// <summary>
    /// Null until a read gets far enough to create it; once non-null, Determine never reads the
    /// resource again.
    /// </summary>
    private static PlatformData platformData = null;
    
    
    public static PlatformData GetData()
    {
        Determine();
        
        return platformData;
    }
    
    public static DeploymentPlatform GetPlatform()
    {
        Determine();
		// The cached platform field is refreshed from the loaded data on every call; without data
		// (after a quit request) it keeps its last value.
		if (platformData != null)
			platform = platformData.deploymentPlatform;
        return platform;
    }
    
    private static void Determine()
    {
        if (platformData != null)
        {
            return;
        }
        
        string data;
        
        if (!TryReadVersionFile(out data))
        {
            if (OldVersionFilePresent())
            {
                Debug.LogError("PlatformChecker.Determine: You have deployed using old deploy scripts!, update them to version " + Version + ", quiting now...");
                
                // Application.Quit does not stop this call, and platformData can stay null, so
                // GetData may return null and GetPlatform keeps the cached platform.
                Application.Quit();
                
                return;
            }
            
            Debug.Log("PlatformChecker.Determine: No version file at all, was probably not deployed using deploy scripts, setting fake data");
            
            SetFakePlatformData();
            
            return;
        }
        
        
        // TryReadVersionFile succeeds for any text resource it finds, so an empty file is rejected
        // here; in this case and on a parse failure platformData stays null, so the next call
        // reads the file and fails again.
        if (string.IsNullOrEmpty(data))
        {
            Debug.LogError("PlatformChecker.Determine: Data in version.txt is empty, Quiting now...");
            
            Application.Quit();
            
            return;
        }
        
        
        URLEncodedData urlData = new URLEncodedData();
        
        
        if (!urlData.Load(data))
        {
            Debug.LogError("PlatformChecker.Determine: Problem parsing URL encoded values, Quiting now...");
            
            Application.Quit();
            
            return;
        }
        
        
        string error;
        
        // FillPlatformData creates platformData before checking any field, so when it or the
        // version check below fails, platformData is left non-null and later calls return that
        // object without reading again.
        bool fillPlatformDataResult = FillPlatformData(urlData, out error);
        
        if (!fillPlatformDataResult)
        {
            Debug.LogError("PlatformChecker.Determine: There is a problem filling the platform data!(" + error + ") Quiting now...");
            
            Application.Quit();
            
            return;
        }
        
        
        // Compared as strings, so a file value of "2" passes and "02" fails.
        if (platformData.versionFileVersion != Version.ToString())
        {
            Debug.LogError("PlatformChecker.Determine: Version of the version file is different!(file: " + platformData.versionFileVersion + " expected: " + Version.ToString() + " Quiting now...");
            
            Application.Quit();
            
            return;
        }
        
        
        Debug.Log("platformData.bundleVersion=" + platformData.bundleVersion);
        Debug.Log("platformData.unityVersion=" + platformData.unityVersion);
        Debug.Log("platformData.svnVersion=" + platformData.svnVersion);
        Debug.Log("platformData.versionFileVersion=" + platformData.versionFileVersion);
        Debug.Log("platformData.deploymentPlatform=" + platformData.deploymentPlatform);
        Debug.Log("platformData.iapEnabled=" + platformData.iapEnabled);
    }
    
    
    private static bool TryReadVersionFile(out string data)
    {
        // The as cast yields null for a missing resource or one that is not a TextAsset.
        TextAsset textAsset = Resources.Load("version") as TextAsset;
        data = null;
        if (textAsset != null)
        {
            data = textAsset.text;
            return true;
        }
        
        return false;
    }
    
    
    /// <summary>
    /// Used only when neither the version file nor an old per-platform file exists; IAP is on and
    /// the platform is Other.
    /// </summary>
    private static void SetFakePlatformData()
    {
        platformData = new PlatformData();
        platformData.bundleVersion = "111";
        platformData.svnVersion = "222";
        platformData.unityVersion = Application.unityVersion;
        platformData.versionFileVersion = Version.ToString();        
        platformData.deploymentPlatform = DeploymentPlatform.Other;
        platformData.iapEnabled = true;
    }
        
    
    private static bool FillPlatformData(URLEncodedData data, out string error)
    {
        string deploymentPlatform = string.Empty;
        string iapEnabled = string.Empty;
               
        try
        {
            platformData = new PlatformData();
            
            bool allOK = true;
            // Because && short-circuits, each read runs only if all before it succeeded; a missing
            // key therefore leaves deploymentPlatform empty, or, when only IAPEnabled is missing,
            // leaves iapEnabled null, and the parse steps below reject both, so any missing key
            // ends in failure.
            allOK = allOK && data.TryGetValue(VersionFileParams.BundleVersion.ToString(), out platformData.bundleVersion);
            allOK = allOK && data.TryGetValue(VersionFileParams.UnityVersion.ToString(), out platformData.unityVersion);
            allOK = allOK && data.TryGetValue(VersionFileParams.SVNVersion.ToString(), out platformData.svnVersion);
            allOK = allOK && data.TryGetValue(VersionFileParams.VersionFileVersion.ToString(), out platformData.versionFileVersion);
            allOK = allOK && data.TryGetValue(VersionFileParams.Platform.ToString(), out deploymentPlatform);
            allOK = allOK && data.TryGetValue(VersionFileParams.IAPEnabled.ToString(), out iapEnabled);
        }
        catch (Exception)
        {
            error = "fields missing";
            return false;
        }
        
        try
        {
            // Enum.Parse matches names case-sensitively and throws on an empty or null string.
            platformData.deploymentPlatform = (DeploymentPlatform)Enum.Parse(typeof(DeploymentPlatform), deploymentPlatform);
        }
        catch (Exception)
        {
            error = "platform " + deploymentPlatform + " unknown";
            return false;    
        }
        
        try
        {
            // Accepts true or false in any letter case; anything else throws.
            platformData.iapEnabled = bool.Parse(iapEnabled);
        }
        catch (Exception)
        {
            error = "iapEnabled " + iapEnabled + " unknown";
            return false;    
        }
        
        error = null;
        return true;
    }
    
    
    private static bool OldVersionFilePresent()
    {
        DeploymentPlatform[] platforms = (DeploymentPlatform[])Enum.GetValues(typeof(DeploymentPlatform));
        
        foreach (DeploymentPlatform platform in platforms)
        {
            // Each enum name is lowercased into a resource name, so Other looks for a resource
            // named "other".
            TextAsset textAsset = Resources.Load(platform.ToString().ToLower()) as TextAsset;
            
            if (textAsset != null)
            {
                return true;   
            }
        }
        
        return false;
    }
}
