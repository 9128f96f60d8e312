/*
 * Builds the unlocks summary from the end-of-game stats: items unlocked by level-ups between the
 * previous and new XP, plus mods or attachments whose challenge goal tier was reached this game.
 * On bring-in, a coroutine starts two asset bundle loads and waits until each has reported success
 * or failure through a shared counter, then fills the list. Weapon rows use prefabs from those
 * bundles, and other rows load textures from Resources. On dismiss, the bundles are unloaded, the
 * references dropped and the list cleared. Every frame, Update rewrites an "n / total" label from
 * the scroll position.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TelneTro;

//=========================================================================================================
//Responsible for handling the Unlocks summary screen logic
//=========================================================================================================
public class UISummaryUnlockedLogic : MonoBehaviour {

    UIScrollList        m_UnlocksScrollList;
    WELRITECSpriteText       m_ScrollListIndexText;
    public GameObject   m_ListItemPrefab;
    WELRITECSpriteText       m_NoUnlocksText;

    /// <summary>
    /// Set by the load callbacks and null after a failed load or a dismiss; weapon rows then keep
    /// the default image.
    /// </summary>
    AssetBundle m_pilotWeaponBundle;
    AssetBundle m_titanWeaponBundle;
    /// <summary>
    /// Holds the loads still outstanding; it is set to 2 and each success or failure callback
    /// lowers it by one.
    /// </summary>
    int m_WeaponBundlesLoading;

    private UISummaryUnlockedLogic() {}
    private static UISummaryUnlockedLogic sUISummaryUnlockedLogic = null;
    public static UISummaryUnlockedLogic Instance {
        get { return sUISummaryUnlockedLogic; }
    }

    void Awake() {
        sUISummaryUnlockedLogic = this;
    }

    // Use this for initialization
    void Start () {

        UIPanel panel = this.gameObject.GetComponent<UIPanel>();
        panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward ).AddTransitionStartDelegate( bringinDelegate );
        panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionEndDelegate(DismissDelegate);

        m_UnlocksScrollList = this.transform.Find("UnlocksScrollList").GetComponent<UIScrollList>();
        m_ScrollListIndexText = this.transform.Find("ScrollListItemNumberText").GetComponent<WELRITECSpriteText>();
        m_NoUnlocksText = this.transform.Find("NoUnlocksText").GetComponent<WELRITECSpriteText>();
    }

    void Update()
    {
        UpdateScrollListPositionIndicator();
    }

    void bringinDelegate( EZTransition transition ) {
        StartCoroutine("onBringIn");
    }

    IEnumerator onBringIn()
    {

        // The counter is set before the loads are issued, so every callback's decrement is counted
        // against it.
        m_WeaponBundlesLoading = 2;
        FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, "PilotWeaponCards", onPilotCardSuccess, onPilotCardFail);
        FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, "TitanWeaponCards", onTitanCardSuccess, onTitanCardFail);

        // Yields one frame per pass until both loads have reported back.
        while (m_WeaponBundlesLoading > 0)
        {
            yield return null;
        }

        // Failure callbacks also decrement, so the list is still filled when a bundle is missing;
        // only the weapon visuals are affected.
        UpdateStatData();
    }

    void DismissDelegate(EZTransition transition) {
        // Unloads only bundles the manager still tracks, but clears both references regardless so
        // later rows cannot use an unloaded bundle.
        if (FFBundleManager.Instance.IsBundleLoadedOrLoading("PilotWeaponCards"))
        {
            FFBundleManager.Instance.UnloadBundle("PilotWeaponCards", true);
        }
        m_pilotWeaponBundle = null;

        if (FFBundleManager.Instance.IsBundleLoadedOrLoading("TitanWeaponCards"))
        {
            FFBundleManager.Instance.UnloadBundle("TitanWeaponCards", true);
        }
        m_titanWeaponBundle = null;

        m_UnlocksScrollList.ClearList(true);
        // Runs after the list is cleared so assets held only by the removed rows can be released.
        Resources.UnloadUnusedAssets();
    }

    void onPilotCardSuccess(string bundleName, AssetBundle bundle)
    {
        m_WeaponBundlesLoading--;
        m_pilotWeaponBundle = bundle;
    }

    void onPilotCardFail(string bundleName, AssetBundle bundle)
    {
        // Failure still counts toward the wait, and the null reference makes Get2DWeaponForModelId
        // skip this bundle.
        m_WeaponBundlesLoading--;
        m_pilotWeaponBundle = null;
    }

    void onTitanCardSuccess(string bundleName, AssetBundle bundle)
    {
        m_WeaponBundlesLoading--;
        m_titanWeaponBundle = bundle;
    }

    void onTitanCardFail(string bundleName, AssetBundle bundle)
    {
        m_WeaponBundlesLoading--;
        m_titanWeaponBundle = null;
    }

    /// <summary>
    /// Static and independent of the screen state: starts from the level-up unlocks for the levels
    /// derived from both XP values, then appends challenge-linked mods. The same object can appear
    /// more than once if several sources grant it.
    /// </summary>
    public static List<TelneTroUniverseObject> GetUnlockedObjectsFromStats(EOGStats stats)
    {
        int startingLevel = TelneTroPlayerLevel.Instance.GetPlayerLevelFromXP(stats.PreviousXP);
        int endingLevel = TelneTroPlayerLevel.Instance.GetPlayerLevelFromXP(stats.NewXP);
        List<TelneTroUniverseObject> unlockedObjects = TelneTroUnlockController.Instance.GetItemsUnlockedForLevelUp(startingLevel, endingLevel);

        foreach (EOGStats.ChallengeEntry stat in stats.ChallengeEntries)
        {
            Challenge challenge = ChallengeController.Instance.GetChallengeForChallengeId(stat.challengeId);
            List<TelneTroModOrAttachmentChallenge> challengeMods = UniverseDataManager.Instance.GetModAndAttachmentChallengesForChallenge(challenge);
            // Entries whose challenge is unknown or has no linked mods add nothing.
            if (challenge == null || challengeMods == null || challengeMods.Count == 0)
            {
                continue;
            }

            foreach (TelneTroModOrAttachmentChallenge universeMod in challengeMods)
            {
                int goal = -1;
                // goalIndex is read as a zero-based tier index and turned into a one-based tier
                // number; for example, "2" becomes goal 3.
                WELRITECConvert.StringToInt(universeMod.goalIndex, out goal, true);
                goal++;

                // Indices of -1 or below give a goal of 0 or less and are skipped.
                if (goal <= 0)
                {
                    continue;
                }

                int currentTier = stat.currentTier;

                int previousTier = stat.previousTier;

                // With goal 3, a currentTier of 4 unlocks, a currentTier of 3 with progress 10 of
                // 10 unlocks, and a currentTier of 3 with progress 7 of 10 does not.
                if (currentTier > goal || (currentTier == goal && stat.currentProgress >= stat.currentGoal))
                {
                    // A previous tier above the goal means the mod was already earned in an
                    // earlier game, so it is not listed again; a previous tier equal to the goal
                    // is still listed.
                    if (previousTier > goal)
                    {
                        continue;
                    }

                    // Data ids that resolve to no object are dropped without a message.
                    TelneTroUniverseObject universeObject = UniverseDataManager.Instance.GetModOrAttachmentByDataId(universeMod.mod);
                    if (universeObject != null)
                    {
                        unlockedObjects.Add(universeObject);
                    }
                }
            }            
        }

        return unlockedObjects;
    }

    public void UpdateStatData() {
        m_UnlocksScrollList.ClearList(true);

        EOGStats stats = EndOfGameDataManager.Instance.EndOfGameStats;
        if (stats == null)
        {
            return;
        }

        List<TelneTroUniverseObject> unlocks = GetUnlockedObjectsFromStats(stats);
        foreach (TelneTroUniverseObject universeObject in unlocks)
        {
            AddNewListItemWithInfo(universeObject);
        }

        // Both labels depend on the unlock count, not on how many rows were actually created.
        m_NoUnlocksText.gameObject.SetActive(unlocks.Count == 0);
        m_ScrollListIndexText.gameObject.SetActive(unlocks.Count > 0);
    }

    /// <summary>
    /// Builds one row. It creates the item, finds its named child texts and image, and sets the
    /// name and description. It then picks the visual and the category tag from the object's
    /// runtime type. It returns null when the item cannot be created.
    /// </summary>
    IUIListObject AddNewListItemWithInfo(TelneTroUniverseObject universeObject) { 
        
        string name         = universeObject.name;
        string description  = universeObject.description;


        IUIListObject item = m_UnlocksScrollList.CreateItem(m_ListItemPrefab);
        if (item == null)
        {
            Debug.LogWarning("Failed to load list item prefab for UISummaryUnlockedLogic!");
            return null; 
        }

        LocalizedSpriteText itemName = item.transform.Find("WindowTitleText").GetComponent<LocalizedSpriteText>();
        LocalizedSpriteText itemType = item.transform.Find("CategoryNameText").GetComponent<LocalizedSpriteText>();
        LocalizedSpriteText itemDescription = item.transform.Find("DescriptionText").GetComponent<LocalizedSpriteText>();

        UIStateToggleBtn itemImage = item.transform.Find("Image").GetComponent<UIStateToggleBtn>();
        if (item == null)
        {
            Debug.LogWarning("Failed to acquire list item prefab components for UISummaryUnlockedLogic!");
            return null;
        }

        itemName.SetLocalizedTextAndTag(name);
        itemDescription.SetLocalizedTextAndTag(description);

        string type = string.Empty;
        if (universeObject is TelneTroWeapon)
        {
            TelneTroWeapon weapon = universeObject as TelneTroWeapon;
            // Weapon rows never use Resources textures; if neither bundle has the model, the image
            // keeps its existing material.
            GameObject weaponObject = Get2DWeaponForModelId(weapon.model_id);
            if (weaponObject != null)
            {
                weaponObject.transform.parent = item.transform;
                // The weapon model takes the image's place under the row, at the image's local
                // position and unit scale.
                weaponObject.transform.localPosition = itemImage.transform.localPosition;
                weaponObject.transform.localScale = Vector3.one;

                // load a shader to render this object
                weaponObject.renderer.material.shader = Shader.Find("Custom/HologramShader");

                weaponObject.AddComponent<HoloDistortion>();
                weaponObject.GetComponent<HoloDistortion>().setupAndTriggerWeaponCard();
                
                // turn off the mesh
                itemImage.gameObject.SetActive(false);
            }

            if (universeObject is PilotWeapon)
            {
                // A pilot weapon in a category other than these three leaves the tag empty; any
                // weapon that is not a PilotWeapon is tagged as a titan primary.
                switch (weapon.GetCategory())
                {
                    case TelneTroWeapon.WEAPON_CATEGORY.PRIMARY:
                        type = "ITEM_TYPE_PILOT_PRIMARY";
                        break;
                    case TelneTroWeapon.WEAPON_CATEGORY.SIDEARM:
                        type = "ITEM_TYPE_PILOT_SIDEARM";
                        break;
                    case TelneTroWeapon.WEAPON_CATEGORY.ANTI_TITAN:
                        type = "ITEM_TYPE_PILOT_SECONDARY";
                        break;
                }
            }
            else
            {
                type = "ITEM_TYPE_TITAN_PRIMARY";
            }
        }
        else
        {
            // The texture path is "Textures/" + folder + name; for example, gear with dataId X
            // loads "Textures/GearIcons/X". An object matching no branch loads "Textures/" plus
            // its dataId and keeps an empty tag.
            string resourceDir = string.Empty;
            string imageResourceName = null;

            if (universeObject is TelneTroAbility)
            {
                resourceDir = "AbilitiesIcons/";

                if (universeObject is PilotAbility)
                {
                    type = "ITEM_TYPE_PILOT_SPECIAL";
                }
                else
                {
                    type = "ITEM_TYPE_TITAN_SPECIAL";
                }
            }
            else if (universeObject is TelneTroGear)
            {
                resourceDir = "GearIcons/";

                if (universeObject is PilotGear)
                {
                    type = "ITEM_TYPE_PILOT_PASSIVE";
                }
                else
                {
                    type = "ITEM_TYPE_TITAN_PASSIVE";
                }
            }
            else if (universeObject is TelneTroOrdnance)
            {
                resourceDir = "OrdnanceIcons/";

                if (universeObject is PilotOrdnance)
                {
                    type = "ITEM_TYPE_PILOT_ORDNANCE";
                }
                else
                {
                    type = "ITEM_TYPE_TITAN_ORDNANCE";
                }
            }
            else if (universeObject is TelneTroModOrAttachment)
            {
                resourceDir = "WeaponModIcons/";

                TelneTroModOrAttachment modOrAttachment = (TelneTroModOrAttachment)universeObject;
                // The tag is chosen by IsAttachment alone; both kinds share one icon folder.
                if (modOrAttachment.IsAttachment())
                {
                    type = "ITEM_TYPE_WEAPON_ATTACHMENT";
                }
                else
                {
                    type = "ITEM_TYPE_WEAPON_MOD";
                }
            }
            else if (universeObject is UnlockLevelMapping)
            {
                // Check our object for "NonItemUnlocks" category
                resourceDir = "NonItemUnlocks/";
                // The object's subtitle is used directly as the tag, and its image field names the
                // texture.
                type = (universeObject as UnlockLevelMapping).subTitle;
                imageResourceName = universeObject.image;
            }

            // This also covers an UnlockLevelMapping whose image field is null.
            if (imageResourceName == null)
            {
                imageResourceName = universeObject.dataId;
            }

            // A texture that fails to load leaves the material unchanged.
            Texture2D texture = Resources.Load("Textures/" + resourceDir + imageResourceName) as Texture2D;
            if (texture != null)
            {
                itemImage.renderer.material.SetTexture("_MainTex", texture);
            }
        }
        
        itemType.SetLocalizedTextAndTag(type);

        return item;
    }

    /// <summary>
    /// Searches the pilot bundle first and the titan bundle only if that finds nothing. It returns
    /// null when neither bundle is loaded or neither holds model_id.
    /// </summary>
    GameObject Get2DWeaponForModelId(string model_id)
    {
        GameObject weaponObject = null;

        if (m_pilotWeaponBundle != null)
        {
            UnityEngine.Object weaponPrefab = m_pilotWeaponBundle.Load(model_id);
            if (weaponPrefab != null)
            {
                weaponObject = Instantiate(weaponPrefab) as GameObject;
            }
        }

        if (weaponObject == null && m_titanWeaponBundle != null)
        {
            UnityEngine.Object weaponPrefab = m_titanWeaponBundle.Load(model_id);
            if (weaponPrefab != null)
            {
                weaponObject = Instantiate(weaponPrefab) as GameObject;
            }
        }

        return weaponObject;
    }

    void UpdateScrollListPositionIndicator()
    {
        int listCount = m_UnlocksScrollList.Count;
        int currentListPosition = 0;

        // Maps the scroll fraction to a one-based index. With 5 items at position 0.5, round(0.5 ×
        // 4 + 1) gives 3, shown as "3 / 5". Math.Round sends halves to the even neighbour, so 2.5
        // becomes 2.
        currentListPosition = (int)Math.Round((m_UnlocksScrollList.ScrollPosition * (listCount-1) )+1);
        
        // The result is clamped to the range 1 to the item count.
        if(currentListPosition > listCount){
            currentListPosition = listCount;
        }else if (currentListPosition < 1){
            currentListPosition = 1;
        }

        m_ScrollListIndexText.Text = currentListPosition.ToString() + " / " + listCount;
    }
}
