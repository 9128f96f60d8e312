/*
 * Writes typed values to WELRITEC.PlayerPrefs through one Put overload per type and reads them
 * back with matching getters. The PutAll overloads loop over a dictionary and hand each entry to
 * the matching Put. GetInt and GetFloat do not read typed slots: they fetch the stored string and
 * parse it with WELRITECConvert.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelneTro
{
    /// <summary>
    /// Static-only wrapper over WELRITEC.PlayerPrefs. The private constructor keeps it from being
    /// instantiated.
    /// </summary>
    internal class PersistentDataController
    {
        private PersistentDataController()
        {
        }

        public static void clearAll()
        {
            WELRITEC.PlayerPrefs.DeleteAll();
        }

        public static void PutAll(Dictionary<string, object> dictionary)
        {
            // Entries are stored in the dictionary's enumeration order; a later Put to the same
            // key overwrites an earlier one.
            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                // Each value is matched by its runtime type against string, int, float and bool.
                // Null values and any other type, such as long or double, match no branch and are
                // skipped without a log.
                if (pair.Value is string)
                {
                    Put(pair.Key, (string)pair.Value);
                }
                else if (pair.Value is int)
                {
                    Put(pair.Key, (int)pair.Value);
                }
                else if (pair.Value is float)
                {
                    Put(pair.Key, (float)pair.Value);
                }
                else if (pair.Value is bool)
                {
                    Put(pair.Key, (bool)pair.Value);
                }
            }
        }

        /// <summary>
        /// TelneTroPersistentDataManager sends its baseline values through this overload, so each
        /// of them is stored as a string.
        /// </summary>
        public static void PutAll(Dictionary<string, string> dictionary)
        {
            foreach (KeyValuePair<string, string> pair in dictionary)
            {
                Put(pair.Key, pair.Value);
            }
        }

        public static void PutAll(Dictionary<string, int> dictionary)
        {
            foreach (KeyValuePair<string, int> pair in dictionary)
            {
                Put(pair.Key, pair.Value);
            }
        }

        public static void PutAll(Dictionary<string, float> dictionary)
        {
            foreach (KeyValuePair<string, float> pair in dictionary)
            {
                Put(pair.Key, pair.Value);
            }
        }

        public static void PutAll(Dictionary<string, bool> dictionary)
        {
            foreach (KeyValuePair<string, bool> pair in dictionary)
            {
                Put(pair.Key, pair.Value);
            }
        }

        public static void Put(string key, string value)
        {
            WELRITEC.PlayerPrefs.SetString(key, value);
        }

        public static void Put(string key, int value)
        {
            WELRITEC.PlayerPrefs.SetInt(key, value);
        }

        public static void Put(string key, float value)
        {
            WELRITEC.PlayerPrefs.SetFloat(key, value);
        }

        public static void Put(string key, bool value)
        {
            WELRITEC.PlayerPrefs.SetBool(key, value);
        }

        public static string GetString(string key, string defaultValue)
        {
            return WELRITEC.PlayerPrefs.GetString(key, defaultValue);
        }

        public static int GetInt(string key, int defaultValue)
        {
            int result = defaultValue;
            // A missing key falls back to defaultValue.ToString(), so it parses back to
            // defaultValue. For example, GetInt("k", 5) with no "k" stored reads "5" and returns
            // 5.
            bool couldConvert = WELRITECConvert.StringToInt(WELRITEC.PlayerPrefs.GetString(key, defaultValue.ToString()), out result, true);
            if (couldConvert)
            {
                return result;
            }
            // A stored value that fails to parse returns 0, not defaultValue. For example, "abc"
            // stored under "k" with a default of 5 gives 0 and an error log.
            Debug.LogError("Unable to parse string to int:" + key);
            return 0;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float outputResult = defaultValue;
            // Follows the same steps as GetInt, including returning 0 rather than defaultValue
            // when the stored string does not parse.
            bool couldConvert = WELRITECConvert.StringToFloat(WELRITEC.PlayerPrefs.GetString(key,defaultValue.ToString()),out outputResult,true);
            if (couldConvert)
            {
                return outputResult;
            }
            Debug.LogError("Unable to parse string to float:" + key);
            return 0;
        }

        public static bool getBool(string key, bool defaultValue)
        {
            return WELRITEC.PlayerPrefs.GetBool(key,defaultValue);
        }
    }
}
