using System;
using UnityEngine;
using System.Collections.Generic;

namespace TelneTro
{
    public class TelneTroPersistentDataManager
    {
        // Singleton instance
        private static TelneTroPersistentDataManager sDataManager = null;
        /// <summary>
        /// Created on first access. The constructor is public as well, so other instances can still
        /// be made.
        /// </summary>
        public static TelneTroPersistentDataManager Instance
        {
            get
            {
                if (sDataManager == null)
                {
                    sDataManager = new TelneTroPersistentDataManager();
                }
                return sDataManager;
            }
        }

        public TelneTroPersistentDataManager()
        {
        }

        /// <summary>
        /// Per-variable handlers are attached for the names active at the time of this call, and
        /// each baseline attaches them for names that became active later (challenges, burn cards).
        /// </summary>
        public void RegisterForDataChanges()
        {
            // Register for base line data updates -- this is when we give the
            // data framework the names of the variables it needs to track
            TelneTroMessageController.Instance.RegisterForBaseLineDataChanges(this.baseLineChanged);
            RegisterForDataVarChanges();
        }

        private HashSet<string> m_registeredVariableNames = new HashSet<string>();

        private void RegisterForDataVarChanges()
        {
            // get the names of the variables that we will get values for

            List<string> variableNames = TelneTroVariableNameFilter.GetAllActiveVariableNames();

            // register for all routine updates for these variables
            foreach(string variableName in variableNames)
            {
                if (m_registeredVariableNames.Add(variableName))
                    TelneTroMessageController.Instance.RegisterForDataVarChanges(variableName, this.dataVarChanged);
            }
        }

        public void LoadPreviouslySavedData()
        {
            WELRITEC.PlayerPrefs.Init();
        }


        private void baseLineChanged(TelneTroBaseLineData data)
        {
            RegisterForDataVarChanges();
            try
            {
                // Pairs with a null key or value are dropped before saving.
                Dictionary<string, string> convertedDictionary = new Dictionary<string, string>();
                Dictionary<string, string> dict = data.GetNameToValuesDictionary();
                foreach (KeyValuePair<string, string> entry in dict)
                {
                    if (entry.Key != null && entry.Value != null)
                    {
                        convertedDictionary.Add(entry.Key, entry.Value);
                    }
                }
                // Nothing is written until the whole copy succeeds, so a NullReferenceException
                // while reading data leaves storage as it was.
                PersistentDataController.PutAll(convertedDictionary);
                // Flush runs only after the baseline write succeeds. On NullReferenceException the
                // error is logged and no Flush happens.
                WELRITEC.PlayerPrefs.Flush();
            }
            catch (NullReferenceException e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// No Flush here. In this class only the baseline handler calls it.
        /// </summary>
        private void dataVarChanged(string name, string value)
        {
            PersistentDataController.Put(name, value);
        }

        public void Put(string key, string value)
        {
            PersistentDataController.Put(key, value);
        }

        public void Put(Dictionary<string, string> dictionary)
        {
            PersistentDataController.PutAll(dictionary);
        }

        public string GetString(string key, string defaultValue)
        {
            return PersistentDataController.GetString(key, defaultValue);
        }

        public float GetFloat(string key, float defaultValue)
        {
            return PersistentDataController.GetFloat(key, defaultValue);
        }

        public int GetInt(string key, int defaultValue)
        {
            return PersistentDataController.GetInt(key, defaultValue);
        }
    }
}
