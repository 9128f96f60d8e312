using System;
using System.Text;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace TelneTro
{
	/// <summary>
	/// Class that manages all Localization throughout the game.
	/// </summary>
	public class LocalizationManager
	{
		#region Properties
	    /// <summary>
	    /// Created on first access to Instance. Creation loads the strings file for the device
	    /// language.
	    /// </summary>
	    private static LocalizationManager sManager = null;
	    /// <summary>
		/// Specifies the preferred language used in the game    
		/// </summary>
		private Language preferredLanguage;

        /// <summary>
        /// Roots searched by LocalizeViews. Objects are only ever added to this list.
        /// </summary>
        private List<GameObject> m_rootGameObjects = new List<GameObject>();

        public delegate void LocalizationLanguageChangedCallbackDelegate( Language lang );

        private List<LocalizationLanguageChangedCallbackDelegate> m_localizationLanguageChangedCallbacks = new List<LocalizationLanguageChangedCallbackDelegate>();

        /// <summary>
        /// Starts true so that ChangeLanguage does not request the bundle while the first load is
        /// pending. Only a successful parse in OnLoadSuccess sets it false.
        /// </summary>
        private bool m_IsLoadingBundle = true;

        /// <summary>
        /// Accessor for preferredLanguage
        /// </summary>
        public Language CurrentLanguage
        {
            get
            {
                return preferredLanguage;
            }
        }

        /// <summary>
        /// Specifies the string dictionary for fast lookups.    
        /// </summary>
        private Dictionary<string, string> loadedStrings;
		
		/// <summary>
		/// singleton instance
		/// </summary>
		public static LocalizationManager Instance
		{
			get
			{
                if (sManager == null)
                {
                    sManager = new LocalizationManager();
                }
                return sManager;
			}
		}

        public bool IsLoadingBundle
        {
            get
            {
                return m_IsLoadingBundle;
            }
        }
        #endregion

		#region Constructors
		
		/// <summary>
		/// Private Constructor 
		/// for this Singleton Class
		/// </summary>
		private LocalizationManager()
		{							
			// Default Language
			preferredLanguage = GetLanguageFromName( Application.systemLanguage.ToString() );
            LoadStringsFile();
		}

        /// <summary>
        /// Starts loading the additional strings bundle, checking for a remote update.
        /// </summary>
        public void OnAssetManifestLoaded()
        {
            LoadAdditionalStrings(true);
        }

        /// <summary>
        /// Passes TFConfig.ASSETBUNDLE_URL when checking for an update and null otherwise. The
        /// bundle name is AdditionalStrings in both cases.
        /// </summary>
        private void LoadAdditionalStrings(bool checkForRemoteUpdate)
        {
            FFBundleManager.Instance.LoadBundle(checkForRemoteUpdate ? TFConfig.ASSETBUNDLE_URL : null,
                "AdditionalStrings" + (checkForRemoteUpdate ? string.Empty : string.Empty),
                OnLoadSuccess, OnLoadFail);

        }

        /// <summary>
        /// Merges the current language's additional strings over the base strings. If that
        /// language's asset is missing, the English asset from the bundle is used.
        /// </summary>
        private void OnLoadSuccess(string bundleName, AssetBundle bundle)
        {
            try
            {
                SmartGlassController.getInstance().NativeLog("Loading asset bundle strings for " + preferredLanguage.ToString());

                StringBuilder builder = new StringBuilder();
                builder.Append("additional_strings_");

                switch (preferredLanguage)
                {
                    case Language.FRENCH:
                        builder.Append("fr");
                        break;
                    case Language.ITALIAN:
                        builder.Append("it");
                        break;
                    case Language.GERMAN:
                        builder.Append("de");
                        break;
                    case Language.SPANISH:
                        builder.Append("es");
                        break;
                    case Language.RUSSIAN:
                        builder.Append("ru");
                        break;
                    case Language.POLISH:
                        builder.Append("pl");
                        break;
                    case Language.PORTUGUESE:
                        builder.Append("pt");
                        break;
                    case Language.JAPANESE:
                        builder.Append("ja");
                        break;
                    case Language.TRADITIONAL_CHINESE:
                        builder.Append("zh");
                        break;
                    case Language.KOREAN:
                        builder.Append("ko");
                        break;
                    default:
                        builder.Append("en");
                        break;
                }
                string assetName = builder.ToString();

                TextAsset wrappedAsset = bundle.Load(assetName) as TextAsset;
                if (wrappedAsset == null)
                {
                    SmartGlassController.getInstance().NativeLog("Unable to load asset bundle strings file named " + assetName + ", defaulting to ENGLISH");
                    wrappedAsset = bundle.Load("additional_strings_en") as TextAsset;
                }

                // false merges the strings, so bundle values overwrite base strings that have the
                // same key.
                ParseStringsFile(wrappedAsset, false);

                // Cleared only after a successful parse. On failure it stays true, and the retry
                // dialog takes over.
                m_IsLoadingBundle = false;

                LocalizeViews();

            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                // A parse failure is handled like a load failure, offering retry or the local
                // bundle.
                OnLoadFail(bundleName, null);
                return;
            }
            finally
            {
                // Runs on success and after the early return in the catch, so the bundle is
                // unloaded on every path.
                FFBundleManager.Instance.UnloadBundle(bundleName, true);
            }

        }

        private void OnLoadFail(string bundleName, AssetBundle bundle)
        {
            UnityEngine.Debug.LogError("Failed to load additional strings from bundle: " + bundleName);

            // Retry loads from the remote URL again; the local option loads with no URL.
            StartUpController.Instance.ShowBundleLoadFailed(RetryBundleLoadCallback, UseLocalBundleLoadCallback);
        }

        private void RetryBundleLoadCallback()
        {
            LoadAdditionalStrings(true);
        }

        private void UseLocalBundleLoadCallback()
        {
            LoadAdditionalStrings(false);
        }

        public void AddRootGameObject(GameObject obj)
        {
            m_rootGameObjects.Add(obj);
        }

        /// <summary>
        /// Always call this after you add new objects with LocalizedSpriteText component 
        /// that should be altered based on the current language from strings files.
        /// </summary>
        public void LocalizeViews()
        {
            foreach (GameObject obj in m_rootGameObjects)
            {
                // The true argument includes inactive children, so hidden views are localized too.
                object[] localizedSpriteTextList = obj.GetComponentsInChildren(typeof(LocalizedSpriteText), true);
                foreach (object localizedSpriteTextObj in localizedSpriteTextList)
                {
                    (localizedSpriteTextObj as LocalizedSpriteText).LocalizeFromTag();
                }
            }           
        }

        public void ChangeLanguage(Language language)
        {
            if (language != preferredLanguage)
            {
                preferredLanguage = language;
                // LoadStringsFile replaces the whole table, so bundle strings from the previous
                // language are gone until the bundle loads again.
                LoadStringsFile();

                if (!m_IsLoadingBundle)
                {
                    // Only do this if we don't have a bundle request pending; otherwise, there will
                    // be overlap/conflicts with multiple loading requests at the same time.
                    m_IsLoadingBundle = true;
                    LoadAdditionalStrings(true);
                }

                // Views and listeners are updated right after the base strings load. OnLoadSuccess
                // calls LocalizeViews again once the bundle strings are merged.
                LocalizeViews();
                LocalizationLanguageChanged(language);
            }
        }

		public void ChangeLanguage(string language)
		{
			// A null name is ignored; any other unknown name maps to English.
			if (language != null)
			{
				ChangeLanguage(GetLanguageFromName(language));
			}
		}

		/// <summary>
		/// Returns the string for
		/// a given specified tag, if not found
		/// returns valueIfNotFound string
		/// </summary>
		/// <param name="tag">
		/// Specifies the tag for the label.
		/// </param>
		public string GetStringByTag(string tag, string valueIfNotFound)
		{

			// A key whose value is null counts as missing.
			if( loadedStrings != null && loadedStrings.ContainsKey( tag ) && ( loadedStrings[ tag ] != null ) )
			{
				return loadedStrings[ tag ];
			}

			return valueIfNotFound;
		}
		
		/// <summary>
		/// Returns the string for
		/// a given specified tag, if not found
		/// returns string.Empty
		/// </summary>
		/// <param name="tag">
		/// Specifies the tag for the label.
		/// </param>
		public string GetStringByTag(string tag)
		{
			// An empty string in the table also logs the warning, because it cannot be told apart
			// from a missing tag.
			string str =  GetStringByTag(tag, string.Empty);
			
			if (str == string.Empty)
			{
				SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.WARN, GetType() + " can't find localization for " + tag);
			}
			
			return str;
		}

        /// <summary>
        /// Given a string and set of arguments, creates a formatted string.
        /// </summary>
        /// <param name="tag">The localization tag to get the string for</param>
        /// <param name="arg0">The formatting argument</param>
        /// <returns>A fully formatted string with replaced argument</returns>
		public string GetStringByTag(string tag, object arg0)
		{
			// A missing tag formats an empty string, so the result is empty.
			return String.Format(GetStringByTag(tag), arg0);
		}

        /// <summary>
        /// Given a string and set of arguments, creates a formatted string.
        /// </summary>
        /// <param name="tag">The localization tag to get the string for</param>
        /// <param name="arg0">The first of two formatting arguments</param>
        /// <param name="arg1">The second of two formatting arguments</param>
        /// <returns>A fully formatted string with replaced arguments</returns>
		public string GetStringByTag(string tag, object arg0, object arg1)
		{
			return String.Format(GetStringByTag(tag), arg0, arg1);
		}

        /// <summary>
        /// Given a string and set of arguments, creates a formatted string.
        /// </summary>
        /// <param name="tag">The localization tag to get the string for</param>
        /// <param name="arg0">The first of three formatting arguments</param>
        /// <param name="arg1">The second of three formatting arguments</param>
        /// <param name="arg2">The third of three formatting arguments</param>
        /// <returns>A fully formatted string with replaced arguments</returns>
		public string GetStringByTag(string tag, object arg0, object arg1, object arg2)
		{
			return String.Format(GetStringByTag(tag), arg0, arg1, arg2);
		}

        /// <summary>
        /// Given a string and set of arguments, creates a formatted string.
        /// </summary>
        /// <param name="tag">The localization tag to get the string for</param>
        /// <param name="args">An array of formatting arguments</param>
        /// <returns>A fully formatted string with replaced arguments</returns>
		public string GetStringByTag(string tag, object[] args)
		{
			return String.Format(GetStringByTag(tag), args);
		}

        #endregion

		#region Methods

        /// <summary>
        /// Loads Resources/LocalizationFiles/&lt;code&gt;/combined_strings_&lt;code&gt; and
        /// replaces the whole table. Unknown languages use English.
        /// </summary>
        private void LoadStringsFile()
        {
			SmartGlassController.getInstance().NativeLog("Loading strings for " + preferredLanguage.ToString());

            StringBuilder builder = new StringBuilder();
            builder.Append("LocalizationFiles/");
			
			switch( preferredLanguage )
			{
				case Language.FRENCH:
					builder.Append("fr/combined_strings_fr");
					break;
				case Language.ITALIAN:
					builder.Append("it/combined_strings_it");
					break;
				case Language.GERMAN:
					builder.Append("de/combined_strings_de");
					break;
				case Language.SPANISH:
					builder.Append("es/combined_strings_es");
					break;
				case Language.RUSSIAN:
					builder.Append("ru/combined_strings_ru");
					break;
				case Language.POLISH:
					builder.Append("pl/combined_strings_pl");
					break;
				case Language.PORTUGUESE:
					builder.Append("pt/combined_strings_pt");
					break;
				case Language.JAPANESE:
					builder.Append("ja/combined_strings_ja");
					break;
				case Language.TRADITIONAL_CHINESE:
					builder.Append("zh/combined_strings_zh");
					break;
				case Language.KOREAN:
					builder.Append("ko/combined_strings_ko");
					break;
				default:
					builder.Append("en/combined_strings_en");
					break;
			}
            string assetName = builder.ToString();

            TextAsset wrappedAsset = (TextAsset)(Resources.Load(assetName, typeof(TextAsset)));
			
			if( wrappedAsset == null)
			{
				SmartGlassController.getInstance().NativeLog("Unable to load strings file named " + assetName + ", defaulting to ENGLISH");
                wrappedAsset = (TextAsset)(Resources.Load("LocalizationFiles/en/combined_strings_en", typeof(TextAsset)));
			}
			
			ParseStringsFile(wrappedAsset, true);
		}

		/// <summary>
		/// parameter used to determine if the we should clear out any existing strings
		/// </summary>
		/// <param name="textAsset"></param>
		private void ParseStringsFile(TextAsset textAsset, bool clearExisting)
		{
			// true starts a fresh table for the base strings, and false merges bundle strings into
			// the existing one. The parsed text must be a JSON array at the top level, or the cast
			// throws.
			if (clearExisting)
			{
				loadedStrings = new Dictionary<string, string>();
			}

            // Parse the json string into a List of key/value pairs.
            // We expect our asset to look something like [ { "key":"tag1", "value":"string value1" }, { "key":"tag2", "value":"string value2" }, ... ]
            JSONArray jarr = (JSONArray)(JSON.Parse(textAsset.text));
			for (int loop = 0; loop < jarr.Count; loop ++)
			{			
				JSONNode pair = jarr[loop];
				string key = (string)pair["key"];
				string value = (string)pair["value"];
				
                // Within one base file, a duplicate key keeps the first value and logs a warning.
                // During a merge, the later value wins.
                if (!loadedStrings.ContainsKey(key))
                {
                    loadedStrings.Add(key, value);
                }                   
                else if (!clearExisting)
                {
                    loadedStrings[key] = value;
                }
				else
				{
					SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.WARN, "Duplicate string key found: " + key);
				}
			}
		}

		/// <summary>
		/// Maps a two-letter code, ignoring case, and returns English for anything unrecognised.
		/// languageCode must not be null.
		/// </summary>
		private Language GetLanguageFromCode( string languageCode )
		{
            string lanCode = languageCode.ToUpper();
            
            if (lanCode.Equals("EN"))
            {
                return Language.ENGLISH;
            }
            
            if (lanCode.Equals("FR"))
            {
                return Language.FRENCH;
            }
            
            if (lanCode.Equals("IT"))
            {
                return Language.ITALIAN;
            }
            
            if (lanCode.Equals("DE"))
            {
                return Language.GERMAN;
            }
            
            if (lanCode.Equals("ES"))
            {
                return Language.SPANISH;
            }
            
            if (lanCode.Equals("RU"))
            {
                return Language.RUSSIAN;
            }

            if (lanCode.Equals("PL"))
            {
                return Language.POLISH;
            }
            
            if (lanCode.Equals("PT"))
            {
                return Language.PORTUGUESE;
            }
            
            if (lanCode.Equals("JA"))
            {
                return Language.JAPANESE;
            }
            
            if (lanCode.Equals("ZH"))
            {
                return Language.TRADITIONAL_CHINESE;
            }
            
            if (lanCode.Equals("KO"))
            {
                return Language.KOREAN;
            }

		    return Language.ENGLISH;
		}
		
		/// <summary>
		/// Both "CHINESE" and "TRADITIONAL CHINESE" map to TRADITIONAL_CHINESE, and unknown names
		/// map to English. The comparison ignores case, and languageName must not be null.
		/// </summary>
		private Language GetLanguageFromName( string languageName )
		{
			string lanName = languageName.ToUpper();

			if (lanName.Equals("ENGLISH")){
				return Language.ENGLISH;
			}
			
			if (lanName.Equals("FRENCH")){
				return Language.FRENCH;
			}
			
			if (lanName.Equals("ITALIAN")){
				return Language.ITALIAN;
			}
			
			if (lanName.Equals("GERMAN")){
				return Language.GERMAN;
			}
			
			if (lanName.Equals("SPANISH")){
				return Language.SPANISH;
			}
			
			if (lanName.Equals("RUSSIAN")){
				return Language.RUSSIAN;
			}

            if (lanName.Equals("POLISH")){
                return Language.POLISH;
            }
			
			if (lanName.Equals("PORTUGUESE")){
				return Language.PORTUGUESE;
			}
			
			if (lanName.Equals("JAPANESE")){
				return Language.JAPANESE;
			}
			
			if (lanName.Equals("TRADITIONAL CHINESE") || lanName.Equals("CHINESE")) {
				return Language.TRADITIONAL_CHINESE;
			}
			
			if (lanName.Equals("KOREAN")){
				return Language.KOREAN;
			}

			return Language.ENGLISH;
		}

        /// <summary>
        /// The same callback can be added more than once and is then invoked once per registration.
        /// Unregister removes one registration per call.
        /// </summary>
        public void RegisterForLocalizationLanguageChangedCallback( LocalizationLanguageChangedCallbackDelegate callback )
        {
            m_localizationLanguageChangedCallbacks.Add( callback );
        }

        public void UnregisterForLocalizationLanguageChangedCallback( LocalizationLanguageChangedCallbackDelegate callback )
        {
            m_localizationLanguageChangedCallbacks.Remove( callback );
        }

        private void LocalizationLanguageChanged(Language lang)
        {
            WELRITEC.ListUtil.ForEach( m_localizationLanguageChangedCallbacks, delegate( LocalizationLanguageChangedCallbackDelegate callback )
            {
                callback.Invoke( lang );
            });
        }

        #endregion
    }
}
