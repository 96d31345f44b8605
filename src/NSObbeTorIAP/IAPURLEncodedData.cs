using UnityEngine;
using System.Collections.Generic;

namespace NSObbeTorIAP
{
	public class IAPURLEncodedData {

        private Dictionary<string, string> dictionary;
        /// <summary>
        /// Scratch state for ToString: true until the first pair is written, so no '&amp;' comes
        /// before it.
        /// </summary>
        private bool first = true;
        private string fileText = string.Empty;

        public IAPURLEncodedData()
        {
            dictionary = new Dictionary<string, string>();
        }

        public void Set(string key, string val)
        {
            dictionary[key] = val;
        }

        public bool TryGetValue(string key, out string val)
        {
            bool result = dictionary.TryGetValue(key, out val);
            return result;
        }

        public bool Load(string data)
        {
            // Empty text, as ToString writes for no pairs, holds no pairs.
            if (data.Length == 0)
            {
                return true;
            }
            string[] keysValuePairs = data.Split(new char[] { '&' });
            string[] keyValuePair;
            foreach (string keysValuePair in keysValuePairs)
            {
                // An '=' inside a value is escaped by ToString, but an unescaped one, as in
                // "a=b=c", gives three parts and fails.
                keyValuePair = keysValuePair.Split(new char[] { '=' });
                if (keyValuePair.Length != 2)
                {
                    Debug.LogError("Url encoded data malformed @ " + keysValuePair);
                    dictionary.Clear();
                    return false;
                }
                // A repeated key, in the text or from pairs already held, fails as well.
                if (keyValuePair[0].Length == 0 || dictionary.ContainsKey(keyValuePair[0]))
                {
                    Debug.LogError("Url encoded data malformed @ " + keysValuePair);
                    dictionary.Clear();
                    return false;
                }
                // Only the value is unescaped; the key is stored exactly as it appears in the
                // text.
                keyValuePair[1] = WWW.UnEscapeURL(keyValuePair[1]);
                dictionary.Add(keyValuePair[0], keyValuePair[1]);
            }

            return true;
        }

        public void SetFromDictionary(Dictionary<string, string> _dictionary)
        {
            // The pairs are copied, so later changes to the caller's dictionary do not reach these
            // pairs.
            dictionary = new Dictionary<string, string>(_dictionary);
        }

        public Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>(dictionary);
        }

        public override string ToString()
        {
            // Both fields are reset so a repeated call does not append to the last result. For
            // example, pairs a→"1" and b→"2" give "a=1&b=2", in the dictionary's enumeration
            // order.
            fileText = string.Empty;
            first = true;
            foreach (KeyValuePair<string, string> pair in dictionary)
            {
                AddToFileText(pair.Key, pair.Value);
            }
            return fileText;
        }

        private void AddToFileText(string key, string val)
        {
            fileText += first ? string.Empty : "&";
            fileText += key + "=" + WWW.EscapeURL(val);
            first = false;
        }
    
    }
}
