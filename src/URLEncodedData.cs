/*
 * Holds string key/value pairs and converts them to and from text of the form key=value&key=value,
 * unescaping values on Load and escaping them in ToString while writing keys raw. ToString
 * rebuilds its text in the fileText and first fields on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class URLEncodedData
{
    Dictionary<string, string> dictionary;

    bool first = true;

    string fileText = string.Empty;

    public URLEncodedData()
    {
        dictionary = new Dictionary<string, string>();
    }

    public void Set(string key, string val)
    {
        dictionary[key] = val;
    }

    public bool TryGetValue(string key, out string val)
    {
        return dictionary.TryGetValue(key, out val);
    }

    public bool Load(string data)
    {
        // Empty text, as ToString writes for no pairs, holds no pairs.
        if (data.Length == 0)
        {
            return true;
        }

        string[] valuePairs = data.Split(KeyValueSeparator);

        foreach (string valuePair in valuePairs)
        {
            // Splitting on '=' happens before unescaping, so a raw '=' in a value fails while an
            // escaped one survives; a trailing '&' leaves an empty pair, which also fails.
            string[] values = valuePair.Split('=');

            if (values.Length != 2)
            {
                Debug.LogError("Url encoded data malformed @ " + valuePair);

                // Failure clears every pair, including ones held before this Load.
                dictionary.Clear();

                return false;
            }

            // A repeated key, in the text or from pairs already held, fails as well.
            if (values[0].Length == 0 || dictionary.ContainsKey(values[0]))
            {
                Debug.LogError("Url encoded data malformed @ " + valuePair);

                dictionary.Clear();
                
                return false;
            }

            values[1] = WWW.UnEscapeURL(values[1]);

            dictionary.Add(values[0], values[1]);
        }

        return true;
    }

    public void SetFromDictionary(Dictionary<string, string> _dictionary)
    {
        // Copying means later changes to the caller's dictionary do not reach this object.
        dictionary = new Dictionary<string,string>(_dictionary);
    }

    public Dictionary<string, string> ToDictionary()
    {
        return new Dictionary<string, string>(dictionary);
    }

    public override string ToString()
    {
        fileText = string.Empty;
        first = true;

        foreach(KeyValuePair<string, string> keyValue in dictionary)
        {
            AddToFileText(keyValue.Key, keyValue.Value);
        }

        return fileText;
    }

    private void AddToFileText(string key, string val)
    {
        fileText += first? string.Empty : KeyValueSeparator.ToString();

        fileText = fileText + key + '=' + WWW.EscapeURL(val);

        first = false;
    }

    static readonly char KeyValueSeparator = '&';
}
