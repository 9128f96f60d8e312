/*
 * Loads the game's universe reference data from JSON text assets in the UniverseJsonData asset
 * bundle and answers lookups over it through a lazily created singleton. Creating the instance
 * hooks two start-up controllers into one gate, and that gate requests the bundle once neither
 * controller is busy. A coroutine then parses each list in a fixed order and yields a frame
 * between lists. Any failure logs, offers a retry or local-load dialog and unloads the bundle.
 * After a full success, queued callbacks run once and the bundle is unloaded. The getters search
 * the stored lists by name, dataId or index, return sorted copies, or step to the next or previous
 * item in a type's sorted list with wraparound.
 */
using WELRITEC;
using BrimeVo;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace TelneTro
{
    public class UniverseDataManager
    {
        /// <summary>
        /// Parameterless callback run after every list in the bundle has parsed.
        /// RegisterUniverseDataLoadedCallback decides whether it is queued for that moment or
        /// called at once.
        /// </summary>
        public delegate void UniverseDataLoadedCallbackDelegate();

        /// <summary>
        /// Each list below stays null until DoLoad reaches its step, and the getters walk or copy
        /// these fields directly. Callers should wait for a loaded callback, or for
        /// IsLoadingUniverseJsonBundle to turn false, before querying. Every list keeps the element
        /// order of its JSON array.
        /// </summary>
        private List<Frontier> m_frontiers;
        private List<History> m_histories;
        private List<Character> m_characters;
        private List<Faction> m_factions;
        private List<Tech> m_tech;
        private List<GameplayTip> m_gameplayTips;
        /// <summary>
        /// These titan lists, together with m_titanWeaponAndChallengeMapping, are all cut from the
        /// one "titans" text asset, each from a different top-level array.
        /// </summary>
        private List<TitanChassis> m_titanChassis;
        private List<TitanWeapon> m_titanWeapons;
        private List<TitanOrdnance> m_titanOrdnance;
        private List<TitanAbility> m_titanAbilities;
        private List<TitanGear> m_titanGear;
        private List<TitanModOrAttachment> m_titanMods;
        /// <summary>
        /// The pilot lists come from the "pilots" text asset, and this one is filled from its
        /// "roles" array.
        /// </summary>
        private List<PilotType> m_pilotTypes;
        private List<PilotWeapon> m_pilotWeapons;
        private List<PilotOrdnance> m_pilotOrdnance;
        private List<PilotAbility> m_pilotAbilities;
        private List<PilotGear> m_pilotGear;
        private List<PilotModOrAttachment> m_pilotMods;
        private List<GameMode> m_gameModes;
        /// <summary>
        /// Maps, map elements and map icons are three arrays of the single "maps" text asset.
        /// </summary>
        private List<Map> m_maps;
        private List<MapElement> m_mapElements;
        private List<MapIcon> m_mapIcons;
        private List<BurnCard> m_burnCards;
        private List<UnlockLevelMapping> m_unlockLevelMappings;
        private List<Generation> m_generations;
        /// <summary>
        /// Each row pairs a weapon with a mod dataId and a challenge id; the row's name holds the
        /// weapon's dataId. The weapon mod, attachment and challenge queries scan this list and its
        /// pilot counterpart.
        /// </summary>
        private List<TitanWeaponModsAndChallenges> m_titanWeaponAndChallengeMapping;
        private List<PilotWeaponModsAndChallenges> m_pilotWeaponAndChallengeMapping;

        /// <summary>
        /// Starts true and is cleared only at the end of a fully successful DoLoad. A failed load
        /// leaves it true, so registered callbacks stay queued until a later retry succeeds.
        /// </summary>
        private bool m_isLoadingJsonBundle = true;

        /// <summary>
        /// Callbacks registered while loading; they run in registration order and the list is then
        /// cleared, so each queued entry runs at most once.
        /// </summary>
        private List<UniverseDataLoadedCallbackDelegate> m_universeDataLoadedCallbacks = new List<UniverseDataLoadedCallbackDelegate>();

        //Singleton related
        private UniverseDataManager()
        {
            // Both controllers report into the same gate, ProceedToLoadJsonFiles, which starts a
            // load only when neither is busy. Whichever controller finishes second therefore
            // triggers the request.
            DeviceQualityController.Instance.RegisterForDeviceQuailityLoadedCallback(ProceedToLoadJsonFiles);
            ConfirmRemoteAssetBundleDownloadController.Instance.RegisterForConfirmedDownloadCallback(ProceedToLoadJsonFiles);
        }

        private static UniverseDataManager sManager = null;
        /// <summary>
        /// Created on first access. Because the constructor is what registers the load triggers, no
        /// universe data is requested until something touches Instance.
        /// </summary>
        public static UniverseDataManager Instance
        {
            get
            {
                if (sManager == null)
                {
                    sManager = new UniverseDataManager();
                }
                return sManager;
            }
        }

        private void ProceedToLoadJsonFiles()
        {
            // Both flags must be clear. A callback from one controller while the other is still
            // working does nothing, and the later callback starts the load. Loads started here
            // always pass the configured URL.
            if (!DeviceQualityController.Instance.IsLoadingBundle && !ConfirmRemoteAssetBundleDownloadController.Instance.IsConfirmingDownload)
            {
                LoadJsonFiles(true);
            }
        }
        //Public utility for loading universe data.
        public bool IsLoadingUniverseJsonBundle
        {
            get { return m_isLoadingJsonBundle; }
        }

        private void LoadJsonFiles( bool checkForRemoteUpdate )
        {
            // With checkForRemoteUpdate false the URL is null, which is the path taken by the
            // local choice in the failure dialog. Both branches of the inner conditional append an
            // empty string, so the name is "UniverseJsonData" either way, and that same name is
            // later handed to UnloadBundle. OnLoadFail doubles as the bundle manager's failure
            // callback.
            FFBundleManager.Instance.LoadBundle(checkForRemoteUpdate ? TFConfig.ASSETBUNDLE_URL : null, "UniverseJsonData" +(checkForRemoteUpdate ? string.Empty : string.Empty), OnLoadSuccess, OnLoadFail);
        }

        private void OnLoadSuccess(string bundleName, AssetBundle bundle)
        {
            // Parsing moves into a coroutine run by the Invoker, so the work can be spread across
            // frames instead of running entirely inside the bundle manager's success callback.
            Invoker.Instance.StartCoroutine(() => DoLoad(bundleName, bundle));
        }

        /// <summary>
        /// C# does not allow yield return inside a try block that has a catch clause. Each parse
        /// therefore sits in its own try, with the frame yield after it. The first exception ends
        /// the coroutine through EndDoLoad. Lists parsed before that point keep their new contents,
        /// while later lists keep whatever they held before.
        /// </summary>
        private IEnumerator DoLoad(string bundleName, AssetBundle bundle)
        {
            try
            {
                // A missing text asset yields an empty string and therefore an empty list, not an
                // exception. Exceptions thrown while parsing, such as malformed JSON or a bad
                // order value, land in the catch.
                m_frontiers = ParseJSON<Frontier>(LoadJSONFile("frontiers", bundle), "frontiers");
            }
            catch (Exception e)
            {
                // EndDoLoad logs the exception, raises the retry or local dialog, and unloads the
                // bundle, all before the coroutine stops.
                EndDoLoad(bundleName, e); 
                // Stopping here skips every later list and the loaded callbacks, and the loading
                // flag stays true.
                yield break;
            }
            // Yielding null waits one frame before the next list is parsed; the same pause follows
            // every parse below.
            yield return null;
            try
            {
                m_histories = ParseJSON<History>(LoadJSONFile("histories", bundle), "histories");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_characters = ParseJSON<Character>(LoadJSONFile("characters", bundle), "characters");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_factions = ParseJSON<Faction>(LoadJSONFile("factions", bundle), "factions");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_tech = ParseJSON<Tech>(LoadJSONFile("tech", bundle), "tech");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_gameplayTips = ParseJSON<GameplayTip>(LoadJSONFile("gameplayTips", bundle), "gameplayTips");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                // GetGameMode and GetGameModeByIndex fall back to the first entry of this list, so
                // it must not come back empty.
                m_gameModes = ParseJSON<GameMode>(LoadJSONFile("game_modes", bundle), "game_modes");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_unlockLevelMappings = ParseJSON<UnlockLevelMapping>(LoadJSONFile("unlockLevelMappings", bundle), "unlockLevelMappings");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_generations = ParseJSON<Generation>(LoadJSONFile("generations", bundle), "generations");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;

            try
            {
                m_burnCards = ParseJSON<BurnCard>(LoadJSONFile("burn_cards", bundle), "burn_cards");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            // Runs as soon as the burn card list exists and outside any try. It registers one
            // message variable per card before the titan data is read.
            AddBurnCardsToFilter();

            //seperated for load speed.
            string titansJson = LoadJSONFile("titans", bundle);
            try
            {
                m_titanChassis = ParseJSON<TitanChassis>(titansJson, "chassis");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_titanWeapons = ParseJSON<TitanWeapon>(titansJson, "weapons");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_titanOrdnance = ParseJSON<TitanOrdnance>(titansJson, "ordnance");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_titanAbilities = ParseJSON<TitanAbility>(titansJson, "abilities");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_titanGear = ParseJSON<TitanGear>(titansJson, "gear");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                // The titan "weaponMod" array holds both mods and attachments; the weapon queries
                // tell them apart with IsAttachment.
                m_titanMods = ParseJSON<TitanModOrAttachment>(titansJson, "weaponMod");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;

            try
            {
                m_titanWeaponAndChallengeMapping = ParseJSON<TitanWeaponModsAndChallenges>(titansJson, "weaponModAndChallengeMapping");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;

            //seperated for load speed.
            string pilotsJson = LoadJSONFile("pilots", bundle);
            try
            {
                m_pilotTypes = ParseJSON<PilotType>(pilotsJson, "roles");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;

            try
            {
                m_pilotWeapons = ParseJSON<PilotWeapon>(pilotsJson, "weapons");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_pilotOrdnance = ParseJSON<PilotOrdnance>(pilotsJson, "ordnance");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;

            try
            {
                m_pilotAbilities = ParseJSON<PilotAbility>(pilotsJson, "abilities");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_pilotGear = ParseJSON<PilotGear>(pilotsJson, "gear");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;

            try
            {
                // This uses the same "weaponMod" key as the titans text, but reads it from the
                // pilots text into the pilot mod list.
                m_pilotMods = ParseJSON<PilotModOrAttachment>(pilotsJson, "weaponMod");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_pilotWeaponAndChallengeMapping = ParseJSON<PilotWeaponModsAndChallenges>(pilotsJson, "weaponModAndChallengeMapping");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;

            //seperated for load speed.
            string mapsJson = LoadJSONFile("maps", bundle);
            try
            {
                m_maps = ParseJSON<Map>(mapsJson, "maps");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_mapElements = ParseJSON<MapElement>(mapsJson, "elements");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                m_mapIcons = ParseJSON<MapIcon>(mapsJson, "icons");
            }
            catch (Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;

            // The flag is cleared before the callbacks run. A callback that registers another
            // callback therefore has it called at once, instead of appended to the list being
            // walked.
            m_isLoadingJsonBundle = false;

            m_universeDataLoadedCallbacks.ForEach((UniverseDataLoadedCallbackDelegate callback) =>
            {
                callback();
            });

            // Clearing makes each queued callback one-shot. Registrations after this point run
            // immediately because the flag is now false.
            m_universeDataLoadedCallbacks.Clear();
            // A null exception skips the error path, so on success this only unloads the bundle.
            // The lists keep the objects ParseJSON built.
            EndDoLoad(bundleName, null);
        }

        /// <summary>
        /// Shared exit for DoLoad. With an exception, it logs through the native logger and raises
        /// the same dialog as a bundle-load failure, passing a null bundle, which OnLoadFail does
        /// not read. In every case it unloads the named bundle afterwards.
        /// </summary>
        private void EndDoLoad(string bundleName, Exception e)
        {
            if (e != null)
            {
                SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, "Error loading Universe data: " + e);
                OnLoadFail(bundleName, null);
            }
            FFBundleManager.Instance.UnloadBundle(bundleName, true);
        }

        private void OnLoadFail(string bundleName, AssetBundle bundle)
        {
            Debug.LogError("Loading Universe Json Data Failed For " + bundleName);
            // Retry requests the bundle again with the configured URL; the other button loads with
            // a null URL. Either choice re-enters the full load, so every list is parsed again
            // from the first.
            StartUpController.Instance.ShowBundleLoadFailed(new UIGenericDialog.ButtonCallbackDelegate(RetryBundleLoadCallback), new UIGenericDialog.ButtonCallbackDelegate(UseLocalBundleLoadCallback));
        }

        private void RetryBundleLoadCallback()
        {
            LoadJsonFiles(true);
        }

        private void UseLocalBundleLoadCallback()
        {
            LoadJsonFiles(false);
        }

        /// <summary>
        /// While the flag is true, the callback is queued for the end of DoLoad; after a successful
        /// load, it runs synchronously inside this call. Registering the same delegate twice during
        /// loading queues it twice.
        /// </summary>
        public void RegisterUniverseDataLoadedCallback(UniverseDataLoadedCallbackDelegate callback)
        {
            if (m_isLoadingJsonBundle)
            {
                m_universeDataLoadedCallbacks.Add(callback);
            }
            else
            {
                callback();
            }
        }

        /// <summary>
        /// Looks up an asset by name in the bundle. A missing asset, or one that is not a
        /// TextAsset, fails the as-cast, is logged, and becomes an empty string, which ParseJSON
        /// turns into an empty list.
        /// </summary>
        private string LoadJSONFile(string filename, UnityEngine.AssetBundle bundle)
        {
            TextAsset text = bundle.Load(filename) as TextAsset;
            if (text == null)
            {
                Debug.LogError("Error LoadJSONFile " + filename);
                return string.Empty;
            }
            return text.text;
        }

        /// <summary>
        /// Builds one T for each element of the array stored under the key type, filling every
        /// field FFReflection.GetFields returns for T from the element's value of the same name. A
        /// field called order is parsed as an int. Every other field receives the node's string
        /// Value, so those fields must accept a string or SetValue throws. For example, the element
        /// {"name":"a","order":"3"} gives name "a" and order 3.
        /// </summary>
        private List<T> ParseJSON<T>(string json, string type) where T : TelneTroUniverseObject, new()
        {
            List<T> populatedList = new List<T>();
            // Null or empty text, which is what LoadJSONFile returns for a missing asset, gives an
            // empty list without parsing.
            if (string.IsNullOrEmpty(json))
            {
                return populatedList;
            }

            JSONNode rootNode = JSON.Parse(json);
            JSONArray arrayNode = rootNode[type].AsArray;
            
            for (int i = 0; i < arrayNode.Count; i++)
            {
                T item = new T();
                JSONNode _node = arrayNode[i];

                FieldInfo[] fields = FFReflection.GetFields(typeof(T));

                foreach (FieldInfo field in fields)
                {
                    if (field.Name == "order")
                    {
                        string orderText = _node[field.Name].Value;
                        // Empty order text becomes 0, so such an item gets order 0. A non-numeric
                        // value makes Int32.Parse throw, which DoLoad treats as a load failure.
                        if(string.IsNullOrEmpty(orderText))
                        {
                            orderText = "0";
                        }
                        field.SetValue(item, System.Int32.Parse(orderText));
                    }
                    else
                    {
                        // Value is a string for every node, so JSON numbers and booleans arrive
                        // here as their text.
                        object value = _node[field.Name].Value;
                        field.SetValue(item, value);
                    }
                }

                populatedList.Add(item);
            }

            return populatedList;
        }

        /// <summary>
        /// Linear scan by name, ignoring case with ordinal comparison; it returns the first match
        /// in file order, or null. Only the name-based getters use it. The titan and pilot dataId
        /// lookups below use case-sensitive Equals instead.
        /// </summary>
        private T Get<T>(string name, List<T> list) where T : TelneTroUniverseObject
        {
            foreach (T item in list)
            {
                if (string.Equals(item.name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new list and never reorders the source, so the stored lists keep file order.
        /// The sort order itself comes from WELRITEC.ListUtil.QuickSortList.
        /// </summary>
        private List<T> SortList<T>(List<T> original) where T : TelneTroUniverseObject
        {
            T[] arr = original.ToArray();
            WELRITEC.ListUtil.QuickSortList(arr);
            return arr.ToList();
        }

        //FRONTIERS///////////////////////////////////////////

        //Return a particular frontier object
        public Frontier GetFrontier(string name)
        {
            return Get(name, m_frontiers);
        }

        //Return a list of all frontier objects
        public List<Frontier> GetAllFrontiers()
        {
            // Each call returns a freshly sorted copy, so a caller can reorder or trim it without
            // touching the stored list. The elements themselves are the same objects the manager
            // holds; the other GetAll methods behave the same way.
            return SortList(m_frontiers);
        }


        //HISTORIES///////////////////////////////////////////

        //Return a particular history object
        public History GetHistory(string name)
        {
            return Get(name, m_histories);
        }

        //Return a list of all history objects
        public List<History> GetAllHistories()
        {
            return SortList(m_histories);
        }


        //CHARACTERS///////////////////////////////////////////

        //Return a particular character object
        public Character GetCharacter(string name)
        {
            return Get(name, m_characters);
        }

        //Return a list of all character objects
        public List<Character> GetAllCharacters()
        {
            return SortList(m_characters);
        }


        //FACTIONS///////////////////////////////////////////

        //Return a particular faction object
        public Faction GetFaction(string name)
        {
            return Get(name, m_factions);
        }

        //Return a list of all faction objects
        public List<Faction> GetAllFactions()
        {
            return SortList(m_factions);
        }

        //TECH///////////////////////////////////////////

        //Return a particular tech object
        public Tech GetTech(string name)
        {
            return Get(name, m_tech);
        }

        //Return a list of all tech objects
        public List<Tech> GetAllTech()
        {
            return SortList(m_tech);
        }

        //GAMEPLAY TIPS///////////////////////////////////////////

        //Return a particular tip object
        public GameplayTip GetGameplayTip(string name)
        {
            return Get(name, m_gameplayTips);
        }

        //Return a list of all tip objects
        public List<GameplayTip> GetAllGameplayTips()
        {
            return SortList(m_gameplayTips);
        }

        //WEAPONS///////////////////////////////////////////////////
        //Returns titan & pilot weapons
        public List<TelneTroWeapon> GetAllWeapons()
        {
            // Pilot weapons are appended before titan weapons, but the final order comes from
            // sorting the combined list, not from the append order.
            List<TelneTroWeapon> allWeapons = new List<TelneTroWeapon>();

            // These checks only log. Each getter builds a new sorted list from its field, and the
            // loops below call the getters again.
            if (GetAllPilotWeapons() == null)
            {
                Debug.LogWarning("Null pilot weapons list!");
            }
            if (GetAllTitanWeapons() == null)
            {
                Debug.LogWarning("Null titan weapons list!");
            }

            foreach (TelneTroWeapon weapon in GetAllPilotWeapons())
            {
                allWeapons.Add(weapon);
            }

            foreach (TelneTroWeapon weapon in GetAllTitanWeapons())
            {
                allWeapons.Add(weapon);
            }

            return SortList(allWeapons);
        }

        //ORDNANCE///////////////////////////////////////////////////
        //Returns titan & pilot ordnance
        public List<TelneTroOrdnance> GetAllOrdance()
        {
            // Built the same way as GetAllWeapons: pilot ordnance first, then titan ordnance, then
            // one sort over the combined list.
            List<TelneTroOrdnance> allOrdnance = new List<TelneTroOrdnance>();

            if (GetAllPilotOrdnance() == null)
            {
                Debug.LogWarning("Null pilot ordance list!");
            }
            if (GetAllTitanOrdnance() == null)
            {
                Debug.LogWarning("Null titan ordance list!");
            }

            foreach (TelneTroOrdnance ordnance in GetAllPilotOrdnance())
            {
                allOrdnance.Add(ordnance);
            }

            foreach (TelneTroOrdnance ordnance in GetAllTitanOrdnance())
            {
                allOrdnance.Add(ordnance);
            }

            return SortList(allOrdnance);
        }

        /// <summary>
        /// Searches the combined, sorted weapons with case-sensitive Equals. If a pilot weapon and
        /// a titan weapon share a dataId, whichever comes first in that sorted order is returned;
        /// null when none matches.
        /// </summary>
        public TelneTroWeapon GetWeaponByDataId(string dataId)
        {
            foreach (TelneTroWeapon weapon in GetAllWeapons())
            {
                if (weapon.dataId.Equals(dataId))
                {
                    return weapon;
                }
            }

            return null;
        }

        /// <summary>
        /// A mapping belongs to the weapon when its name equals the weapon's dataId. Its mod is
        /// then resolved in the pilot mod list for pilot mappings, or in the titan mod list for
        /// titan mappings. Only entries whose IsAttachment is true are kept, and a mod linked by
        /// several mappings appears once per mapping.
        /// </summary>
        public List<TelneTroModOrAttachment> GetAllAttachmentsForWeapon(TelneTroWeapon weapon)
        {
            List<TelneTroModOrAttachment> attachments = new List<TelneTroModOrAttachment>();

            foreach (PilotWeaponModsAndChallenges mapping in m_pilotWeaponAndChallengeMapping)
            {
                if (mapping.name == weapon.dataId)
                {
                    TelneTroModOrAttachment attachment = GetPilotModOrAttachmentByDataId(mapping.mod);

                    if (attachment.IsAttachment())
                    {
                        attachments.Add(attachment);
                    }
                }
            }

            foreach (TitanWeaponModsAndChallenges mapping in m_titanWeaponAndChallengeMapping)
            {
                if (mapping.name == weapon.dataId)
                {
                    TelneTroModOrAttachment attachment = GetTitanModOrAttachmentByDataId(mapping.mod);

                    if (attachment.IsAttachment())
                    {
                        attachments.Add(attachment);
                    }
                }
            }

            return SortList<TelneTroModOrAttachment>(attachments);
        }

        /// <summary>
        /// Same walk as GetAllAttachmentsForWeapon with the test inverted. For example, a weapon
        /// with three mappings, one of them to an attachment, returns the other two here, sorted.
        /// Together the two methods split the weapon's mapped items.
        /// </summary>
        public List<TelneTroModOrAttachment> GetAllModsForWeapon(TelneTroWeapon weapon)
        {
            List<TelneTroModOrAttachment> mods = new List<TelneTroModOrAttachment>();

            foreach (PilotWeaponModsAndChallenges mapping in m_pilotWeaponAndChallengeMapping)
            {
                if (mapping.name == weapon.dataId)
                {
                    TelneTroModOrAttachment mod = GetPilotModOrAttachmentByDataId(mapping.mod);

                    if (!mod.IsAttachment())
                    {
                        mods.Add(mod);
                    }
                }
            }

            foreach (TitanWeaponModsAndChallenges mapping in m_titanWeaponAndChallengeMapping)
            {
                if (mapping.name == weapon.dataId)
                {
                    TelneTroModOrAttachment mod = GetTitanModOrAttachmentByDataId(mapping.mod);

                    if (!mod.IsAttachment())
                    {
                        mods.Add(mod);
                    }
                }
            }

            return SortList<TelneTroModOrAttachment>(mods);
        }

        /// <summary>
        /// Returns the mapping row itself as the challenge record: the first row whose name matches
        /// the weapon's dataId and whose mod matches the mod's dataId. Pilot rows are checked
        /// before titan rows, and both comparisons are case-sensitive string equality. Returns null
        /// when nothing matches.
        /// </summary>
        public TelneTroModOrAttachmentChallenge GetChallengeForWeaponAndMod(TelneTroWeapon weapon, TelneTroModOrAttachment mod)
        {
            foreach (PilotWeaponModsAndChallenges mapping in m_pilotWeaponAndChallengeMapping)
            {
                if (mapping.name == weapon.dataId && mapping.mod == mod.dataId)
                {
                    return mapping;
                }
            }

            foreach (TitanWeaponModsAndChallenges mapping in m_titanWeaponAndChallengeMapping)
            {
                if (mapping.name == weapon.dataId && mapping.mod == mod.dataId)
                {
                    return mapping;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first mapping whose challenge equals the challenge's ChallengeVarId,
        /// checking pilot rows first. When several rows share one challenge, only that first row
        /// comes back; GetModAndAttachmentChallengesForChallenge returns them all.
        /// </summary>
        public TelneTroModOrAttachmentChallenge GetModorAttachmentChallengeForChallenge(Challenge challenge)
        {
            foreach (PilotWeaponModsAndChallenges mapping in m_pilotWeaponAndChallengeMapping)
            {
                if (mapping.challenge == challenge.ChallengeVarId)
                {
                    return mapping;
                }
            }

            foreach (TitanWeaponModsAndChallenges mapping in m_titanWeaponAndChallengeMapping)
            {
                if (mapping.challenge == challenge.ChallengeVarId)
                {
                    return mapping;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every matching row, pilot rows then titan rows, each in file order. This result
        /// is not sorted.
        /// </summary>
        public List<TelneTroModOrAttachmentChallenge> GetModAndAttachmentChallengesForChallenge(Challenge challenge)
        {
            List<TelneTroModOrAttachmentChallenge> mappings = new List<TelneTroModOrAttachmentChallenge>();

            foreach (PilotWeaponModsAndChallenges mapping in m_pilotWeaponAndChallengeMapping)
            {
                if (mapping.challenge == challenge.ChallengeVarId)
                {
                    mappings.Add(mapping);
                }
            }

            foreach (TitanWeaponModsAndChallenges mapping in m_titanWeaponAndChallengeMapping)
            {
                if (mapping.challenge == challenge.ChallengeVarId)
                {
                    mappings.Add(mapping);
                }
            }

            return mappings;
        }

        //CHASSIS//////////////////////////////////////////////
        public TitanChassis GetTitanChassis(string dataId)
        {
            // Case-sensitive dataId match that returns the first entry in file order, or null when
            // absent. The single-list titan and pilot lookups below follow the same pattern.
            foreach (TitanChassis chassis in m_titanChassis)
            {
                if (chassis.dataId.Equals(dataId))
                {
                    return chassis;
                }
            }

            return null;
        }

        /// <summary>
        /// With sorted false, the stored list itself is returned in file order. Changes a caller
        /// makes to it therefore change what every later lookup and GetNextItem sees. With sorted
        /// true, the caller gets a sorted copy.
        /// </summary>
        public List<TitanChassis> GetAllTitanChassis(bool sorted)
        {
            if (sorted)
            {
                return SortList<TitanChassis>(m_titanChassis);
            }
            else
            {
                return m_titanChassis;
            }
        }

        //WEAPONS//////////////////////////////////////////////
        public TitanWeapon GetTitanWeapon(string dataId)
        {
            foreach (TitanWeapon weapon in m_titanWeapons)
            {
                if (weapon.dataId.Equals(dataId))
                {
                    return weapon;
                }
            }

            return null;
        }

        public List<TitanWeapon> GetAllTitanWeapons()
        {
            return SortList<TitanWeapon>(m_titanWeapons);
        }

        public TitanModOrAttachment GetTitanModOrAttachmentByDataId(string dataId)
        {
            foreach (TitanModOrAttachment mod in m_titanMods)
            {
                if (mod.dataId.Equals(dataId))
                {
                    return mod;
                }
            }
            return null;
        }

        public List<TitanWeaponModsAndChallenges> GetTitanWeaponModAndChallengeMappings()
        {
            // Sorted copy of the titan mapping rows; GetPilotWeaponModAndChallengeMappings does
            // the same for pilot rows.
            return SortList(m_titanWeaponAndChallengeMapping);
        }

        //ORDNANCE//////////////////////////////////////////////
        public TitanOrdnance GetTitanOrdnance(string dataId)
        {
            foreach (TitanOrdnance Ordnance in m_titanOrdnance)
            {
                if (Ordnance.dataId.Equals(dataId))
                {
                    return Ordnance;
                }
            }

            return null;
        }

        public List<TitanOrdnance> GetAllTitanOrdnance()
        {
            return SortList<TitanOrdnance>(m_titanOrdnance);
        }

        /// <summary>
        /// Titan ordnance is searched before pilot ordnance, so a dataId present in both lists
        /// returns the titan entry.
        /// </summary>
        public TelneTroOrdnance GetOrdnanceByDataId(string dataId)
        {
            foreach (TitanOrdnance ordnanceModel in m_titanOrdnance)
            {
                if (ordnanceModel.dataId.Equals(dataId))
                {
                    return ordnanceModel;
                }
            }
            foreach (PilotOrdnance ordnanceModel in m_pilotOrdnance)
            {
                if (ordnanceModel.dataId.Equals(dataId))
                {
                    return ordnanceModel;
                }
            }
            return null;
        }

        //ABILITIES//////////////////////////////////////////////
        public TitanAbility GetTitanAbility(string dataId)
        {
            foreach (TitanAbility ability in m_titanAbilities)
            {
                if (ability.dataId.Equals(dataId))
                {
                    return ability;
                }
            }

            return null;
        }

        public List<TitanAbility> GetAllTitanAbilities()
        {
            return SortList<TitanAbility>(m_titanAbilities);
        }

        /// <summary>
        /// As with ordnance, titan abilities are searched first, so a shared dataId resolves to the
        /// titan ability.
        /// </summary>
        public TelneTroAbility GetAbilityByDataId(string dataId)
        {
            foreach (TitanAbility ability in m_titanAbilities)
            {
                if (ability.dataId.Equals(dataId))
                {
                    return ability;
                }
            }
            foreach (PilotAbility ability in m_pilotAbilities)
            {
                if (ability.dataId.Equals(dataId))
                {
                    return ability;
                }
            }
            return null;
        }

        //GEAR//////////////////////////////////////////////
        public TitanGear GetTitanGear(string dataId)
        {
            foreach (TitanGear gear in m_titanGear)
            {
                if (gear.dataId.Equals(dataId))
                {
                    return gear;
                }
            }

            return null;
        }

        public List<TitanGear> GetAllTitanGear()
        {
            return SortList<TitanGear>(m_titanGear);
        }

        /// <summary>
        /// Titan gear is searched before pilot gear; a shared dataId returns the titan entry.
        /// </summary>
        public TelneTroGear GetGearByDataId(string dataId)
        {
            foreach (TitanGear Gear in m_titanGear)
            {
                if (Gear.dataId.Equals(dataId))
                {
                    return Gear;
                }
            }
            foreach (PilotGear Gear in m_pilotGear)
            {
                if (Gear.dataId.Equals(dataId))
                {
                    return Gear;
                }
            }
            return null;
        }

        //PILOT //////////////////////////////////////////////////////
        public PilotType GetPilotType(string modelId)
        {
            // Pilot types are keyed by model_id rather than dataId, and the comparison is
            // case-sensitive.
            foreach (PilotType pilot in m_pilotTypes)
            {
                if (pilot.model_id.Equals(modelId))
                {
                    return pilot;
                }
            }
            return null;
        }

        public List<PilotType> GetAllPilotTypes()
        {
            return SortList<PilotType>(m_pilotTypes);
        }

        //WEAPONS//////////////////////////////////////////////
        public PilotWeapon GetPilotWeapon(string dataId)
        {
            foreach (PilotWeapon weapon in m_pilotWeapons)
            {
                if (weapon.dataId.Equals(dataId))
                {
                    return weapon;
                }
            }

            return null;
        }

        public List<PilotWeapon> GetAllPilotWeapons()
        {
            return SortList<PilotWeapon>(m_pilotWeapons);
        }
        /// <summary>
        /// Filters the list the caller passes rather than any stored field, keeping weapons whose
        /// GetCategory equals category, and returns them sorted. An empty input gives an empty
        /// list.
        /// </summary>
        public List<TelneTroWeapon> GetAllWeaponsOfCategory(List<TelneTroWeapon> weaponList, TelneTroWeapon.WEAPON_CATEGORY category)
        {
            List<TelneTroWeapon> categoryList = new List<TelneTroWeapon>();

            foreach (TelneTroWeapon weapon in weaponList)
            {
                if (weapon.GetCategory() == category)
                {
                    categoryList.Add(weapon);
                }
            }

            return SortList<TelneTroWeapon>(categoryList);
        }

        public PilotModOrAttachment GetPilotModOrAttachmentByDataId(string dataId)
        {
            foreach (PilotModOrAttachment mod in m_pilotMods)
            {
                if (mod.dataId.Equals(dataId))
                {
                    return mod;
                }
            }
            return null;
        }

        public List<PilotWeaponModsAndChallenges> GetPilotWeaponModAndChallengeMappings()
        {
            return SortList(m_pilotWeaponAndChallengeMapping);
        }

        //ORDNANCE//////////////////////////////////////////////
        public PilotOrdnance GetPilotOrdnance(string dataId)
        {
            foreach (PilotOrdnance Ordnance in m_pilotOrdnance)
            {
                if (Ordnance.dataId.Equals(dataId))
                {
                    return Ordnance;
                }
            }

            return null;
        }

        public List<PilotOrdnance> GetAllPilotOrdnance()
        {
            return SortList<PilotOrdnance>(m_pilotOrdnance);
        }

        //ABILITIES//////////////////////////////////////////////
        public PilotAbility GetPilotAbility(string dataId)
        {
            foreach (PilotAbility ability in m_pilotAbilities)
            {
                if (ability.dataId.Equals(dataId))
                {
                    return ability;
                }
            }

            return null;
        }

        public List<PilotAbility> GetAllPilotAbilities()
        {
            return SortList<PilotAbility>(m_pilotAbilities);
        }

        //GEAR//////////////////////////////////////////////
        public PilotGear GetPilotGear(string dataId)
        {
            foreach (PilotGear gear in m_pilotGear)
            {
                if (gear.dataId.Equals(dataId))
                {
                    return gear;
                }
            }

            return null;
        }

        public List<PilotGear> GetAllPilotGear()
        {
            return SortList<PilotGear>(m_pilotGear);
        }

        //GENERIC////////////////////////////////////////

        public TelneTroModOrAttachment GetModOrAttachmentByDataId(string dataId)
        {
            // Unlike the ordnance, ability and gear lookups, this one searches pilot entries
            // first, so a dataId present in both lists resolves to the pilot mod.
            foreach (PilotModOrAttachment mod in m_pilotMods)
            {
                if (mod.dataId.Equals(dataId))
                {
                    return mod;
                }
            }
            foreach (TitanModOrAttachment mod in m_titanMods)
            {
                if (mod.dataId.Equals(dataId))
                {
                    return mod;
                }
            }
            return null;
        }

        //GAMEMODES////////////////////////////////////
        public GameMode GetGameMode(string abbreviation)
        {
            // Matches dataId ignoring case. When nothing matches, it logs and falls back to the
            // first game mode in file order rather than returning null. With an empty list, the
            // index below throws.
            foreach (GameMode gameMode in m_gameModes)
            {
                if (string.Equals(gameMode.dataId, abbreviation, StringComparison.OrdinalIgnoreCase))
                {
                    return gameMode;
                }
            }
            Debug.LogError("End of game gamemode " + abbreviation + " not found");
            return m_gameModes[0];
        }

        public GameMode GetGameModeByIndex(string index)
        {
            foreach (GameMode gameMode in m_gameModes)
            {
                // gmIndex is a string and is compared ignoring case; the same first-entry fallback
                // applies when nothing matches.
                if (string.Equals(gameMode.gmIndex, index, StringComparison.OrdinalIgnoreCase))
                {
                    return gameMode;
                }
            }
            Debug.LogError("End of game gamemode " + index + " not found");
            return m_gameModes[0];
        }

        public List<GameMode> GetAllGameModes()
        {
            return SortList<GameMode>(m_gameModes);
        }
        ///////////////////
        //UnlockLevelMapping
        public UnlockLevelMapping GetUnlockLevelMapping(string dataId)
        {
            foreach (UnlockLevelMapping unlockMapping in m_unlockLevelMappings)
            {
                if (string.Equals(unlockMapping.dataId, dataId, StringComparison.OrdinalIgnoreCase))
                {
                    return unlockMapping;
                }
            }
            return null;
        }

        public List<UnlockLevelMapping> GetAllUnlockLevelMappings()
        {
            return SortList<UnlockLevelMapping>(m_unlockLevelMappings);
        }

        //Generations////////////////////////
        public Generation GetGeneration(uint generationNumber)
        {
            // Compares each entry's getGenerationNumber result with the requested number and
            // returns the first match in file order, or null.
            foreach (Generation generation in m_generations)
            {
                if (generation.getGenerationNumber() == generationNumber)
                {
                    return generation;
                }
            }
            return null;
        }

        public List<Generation> GetAllGenerations()
        {
            return SortList<Generation>(m_generations);
        }

        //BurnCard//////////////
        public BurnCard GetBurnCard(string dataId)
        {
            foreach (BurnCard burnCard in m_burnCards)
            {
                if (string.Equals(burnCard.dataId, dataId, StringComparison.OrdinalIgnoreCase))
                {
                    return burnCard;
                }
            }
            return null;
        }

        public List<BurnCard> GetAllBurnCards()
        {
            return SortList<BurnCard>(m_burnCards);
        }
        public void AddBurnCardsToFilter()
        {
            // One name is built per card; for example, a card with dataId abc becomes
            // persdata_historyburncards[abc].collected. Duplicate dataIds produce duplicate names.
            // DoLoad calls this right after the burn cards parse, and any later call passes the
            // full set again.
            List<string> badgeNames = new List<string>(m_burnCards.Count);
            foreach (BurnCard card in m_burnCards)
            {
                badgeNames.Add(String.Format("persdata_historyburncards[{0}].collected", card.dataId));
            }
            TelneTroMessageController.Instance.AddVariableNames(badgeNames);
        }

        //MAPS//////////////////////
        public Map GetMap(string name)
        {
            // Matches on name ignoring case through Get, unlike the dataId and mapIndex lookups
            // below. unknown_map is not filtered out here.
            return Get(name, m_maps);
        }

        /// <summary>
        /// Leaves out the map whose dataId is exactly unknown_map, compared case-sensitively. With
        /// campaignOnly, it then keeps only maps with a non-empty loreCampaignName. The result is a
        /// new sorted list, while GetMapByDataId and MapExistsByDataId can still find unknown_map.
        /// </summary>
        public List<Map> GetAllMaps(bool campaignOnly = false)
        {
            List<Map> maps = new List<Map>();

            foreach (Map map in m_maps)
            {
                if (!map.dataId.Equals("unknown_map"))
                {
                    if (campaignOnly)
                    {
                        if (!string.IsNullOrEmpty(map.loreCampaignName))
                        {
                            maps.Add(map);
                        }
                    }
                    else
                    {
                        maps.Add(map);
                    }
                }
            }

            return SortList<Map>(maps);
        }

        public List<MapElement> GetAllMapElements()
        {
            return SortList<MapElement>(m_mapElements);
        }

        public List<MapIcon> GetAllMapIcons()
        {
            return SortList<MapIcon>(m_mapIcons);
        }

        public Map GetMapByDataId(string dataId)
        {
            foreach (Map map in m_maps)
            {
                if (string.Equals(map.dataId, dataId, StringComparison.OrdinalIgnoreCase))
                {
                    return map;
                }
            }

            return null;
        }

        public Map GetMapByMapIndex(string index)
        {
            foreach (Map map in m_maps)
            {
                // mapIndex is a string and is compared ignoring case; returns the first match in
                // file order, or null.
                if (string.Equals(map.mapIndex, index, StringComparison.OrdinalIgnoreCase))
                {
                    return map;
                }
            }

            return null;
        }

        public bool MapExistsByDataId(string dataId)
        {
            // Uses the same case-insensitive dataId match as GetMapByDataId, reporting only
            // whether a match exists.
            foreach (Map map in m_maps)
            {
                if (string.Equals(map.dataId, dataId, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        //Next / previous object helpers; can probably be used for listscrolls.
        public TelneTroUniverseObject GetNextItem(TelneTroUniverseObject current)
        {
            // Picks the stored list by the object's runtime type and steps to the following entry
            // in sorted order, wrapping from last to first. An object that matches none of the
            // checks comes back unchanged.
            if (current is Frontier)
            {
                return GetNextItem<Frontier>(current, m_frontiers);
            }
            if (current is History)
            {
                return GetNextItem<History>(current, m_histories);
            }
            if (current is Character)
            {
                return GetNextItem<Character>(current, m_characters);
            }
            if (current is Faction)
            {
                return GetNextItem<Faction>(current, m_factions);
            }
            if (current is Tech)
            {
                return GetNextItem<Tech>(current, m_tech);
            }
            if (current is GameplayTip)
            {
                return GetNextItem<GameplayTip>(current, m_gameplayTips);
            }
            if (current is TitanChassis)
            {
                return GetNextItem<TitanChassis>(current, m_titanChassis);
            }
            if (current is TitanWeapon)
            {
                return GetNextItem<TitanWeapon>(current, m_titanWeapons);
            }
            if (current is TitanOrdnance)
            {
                return GetNextItem<TitanOrdnance>(current, m_titanOrdnance);
            }
            if (current is TitanAbility)
            {
                return GetNextItem<TitanAbility>(current, m_titanAbilities);
            }
            if (current is TitanGear)
            {
                return GetNextItem<TitanGear>(current, m_titanGear);
            }
            if (current is PilotType)
            {
                return GetNextItem<PilotType>(current, m_pilotTypes);
            }
            if (current is PilotWeapon)
            {
                return GetNextItem<PilotWeapon>(current, m_pilotWeapons);
            }
            if (current is PilotOrdnance)
            {
                return GetNextItem<PilotOrdnance>(current, m_pilotOrdnance);
            }
            if (current is PilotAbility)
            {
                return GetNextItem<PilotAbility>(current, m_pilotAbilities);
            }
            if (current is PilotGear)
            {
                return GetNextItem<PilotGear>(current, m_pilotGear);
            }
            if (current is GameMode)
            {
                return GetNextItem<GameMode>(current, m_gameModes);
            }

            if (current is UnlockLevelMapping)
            {
                return GetNextItem<UnlockLevelMapping>(current, m_unlockLevelMappings);
            }

            if (current is Generation)
            {
                return GetNextItem<Generation>(current, m_generations);
            }

            if (current is BurnCard)
            {
                return GetNextItem<BurnCard>(current, m_burnCards);
            }

            if (current is Map)
            {
                //We do not want to stop on unknown_map, it is a fake one that needs to exist for other reasons.
                Map item = (Map)GetNextItem<Map>(current, m_maps);
                // Only one extra step is taken. With sorted order [A, unknown_map, B], moving on
                // from A lands on unknown_map and steps again to B. If unknown_map is the only
                // map, the second step returns it again.
                if (item.dataId.Equals("unknown_map"))
                {
                    item = (Map)GetNextItem<Map>(item, m_maps);
                }
                return item;
            }

            return current;
        }

        /// <summary>
        /// Uses the same type dispatch as GetNextItem but steps backward with wraparound; an object
        /// that matches none of the checks comes back unchanged.
        /// </summary>
        public TelneTroUniverseObject GetPreviousItem(TelneTroUniverseObject current)
        {
            if (current is Frontier)
            {
                return GetPreviousItem<Frontier>(current, m_frontiers);
            }
            if (current is History)
            {
                return GetPreviousItem<History>(current, m_histories);
            }
            if (current is Character)
            {
                return GetPreviousItem<Character>(current, m_characters);
            }
            if (current is Faction)
            {
                return GetPreviousItem<Faction>(current, m_factions);
            }
            if (current is Tech)
            {
                return GetPreviousItem<Tech>(current, m_tech);
            }
            if (current is GameplayTip)
            {
                return GetPreviousItem<GameplayTip>(current, m_gameplayTips);
            }
            if (current is TitanChassis)
            {
                return GetPreviousItem<TitanChassis>(current, m_titanChassis);
            }
            if (current is TitanWeapon)
            {
                return GetPreviousItem<TitanWeapon>(current, m_titanWeapons);
            }
            if (current is TitanOrdnance)
            {
                return GetPreviousItem<TitanOrdnance>(current, m_titanOrdnance);
            }
            if (current is TitanAbility)
            {
                return GetPreviousItem<TitanAbility>(current, m_titanAbilities);
            }
            if (current is TitanGear)
            {
                return GetPreviousItem<TitanGear>(current, m_titanGear);
            }
            if (current is PilotType)
            {
                return GetPreviousItem<PilotType>(current, m_pilotTypes);
            }
            if (current is PilotWeapon)
            {
                return GetPreviousItem<PilotWeapon>(current, m_pilotWeapons);
            }
            if (current is PilotOrdnance)
            {
                return GetPreviousItem<PilotOrdnance>(current, m_pilotOrdnance);
            }
            if (current is PilotAbility)
            {
                return GetPreviousItem<PilotAbility>(current, m_pilotAbilities);
            }
            if (current is PilotGear)
            {
                return GetPreviousItem<PilotGear>(current, m_pilotGear);
            }
            if (current is GameMode)
            {
                return GetPreviousItem<GameMode>(current, m_gameModes);
            }

            if (current is UnlockLevelMapping)
            {
                return GetPreviousItem<UnlockLevelMapping>(current, m_unlockLevelMappings);
            }

            if (current is Generation)
            {
                return GetPreviousItem<Generation>(current, m_generations);
            }
            if (current is BurnCard)
            {
                return GetPreviousItem<BurnCard>(current, m_burnCards);
            }
            if (current is Map)
            {
                //We do not want to stop on unknown_map, it is a fake one that needs to exist for other reasons.
                Map item = (Map)GetPreviousItem<Map>(current, m_maps);
                // Backward version of the same skip. With sorted order [A, unknown_map, B],
                // stepping back from B passes over unknown_map to A.
                if (item.dataId.Equals("unknown_map"))
                {
                    item = (Map)GetPreviousItem<Map>(item, m_maps);
                }
                return item;
            }

            return current;
        }

        /// <summary>
        /// Sorts a fresh copy on every call, then finds the current item as the first entry with an
        /// equal name (case-sensitive), not by reference. An item whose name repeats therefore
        /// always steps from the first holder of that name, and a name not found returns the item
        /// unchanged. With three sorted entries at indices 0 to 2, index 2 goes to 0 and any other
        /// index goes to index plus one.
        /// </summary>
        private TelneTroUniverseObject GetNextItem<T>(TelneTroUniverseObject currentItem, List<T> list) where T : TelneTroUniverseObject
        {
            list = SortList(list);

            int index = -1;
            for (int i = 0; i < list.Count; ++i)
            {
                if (currentItem.name.Equals(list[i].name))
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return currentItem;
            }

            if (index == list.Count - 1)
            {
                return list[0];
            }
            else
            {
                return list[index + 1];
            }
        }

        /// <summary>
        /// Mirror of GetNextItem&lt;T&gt;, with the same sorting and name lookup. Index 0 wraps to
        /// the last entry; with four entries, for example, index 0 goes to 3 and any other index
        /// goes to index minus one. A one-entry list returns that entry.
        /// </summary>
        private TelneTroUniverseObject GetPreviousItem<T>(TelneTroUniverseObject currentItem, List<T> list) where T : TelneTroUniverseObject
        {
            list = SortList(list);

            int index = -1;
            for (int i = 0; i < list.Count; ++i)
            {
                if (currentItem.name.Equals(list[i].name))
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return currentItem;
            }

            if (index == 0)
            {
                return list[list.Count - 1];
            }
            else
            {
                return list[index - 1];
            }
        }
        
    }
}
