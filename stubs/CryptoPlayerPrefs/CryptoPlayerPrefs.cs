// Stand-in for the CryptoPlayerPrefs plug-in: keeps the values in PlayerPrefs under their keys.
// The salt and cipher switches are accepted; the values are stored as given.
using UnityEngine;

public static class CryptoPlayerPrefs
{
    public static void setSalt(int salt) { }
    public static void useRijndael(bool on) { }
    public static void useXor(bool on) { }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
