/*
 * Builds and shows the challenges browser: a texture cache of challenge icons is loaded from an
 * asset bundle, then a categories prefab is instantiated and its scroll lists are filled from the
 * challenge tree under ChallengeController's root category. Control runs CreateAndShowChallenges,
 * then LoadIconCache, then (once the bundle loads) OnLoadSuccess, which invokes
 * FinishCreateAndShowChallenges to wire back buttons, title, navigation path and language callback
 * and bring the panel in. Tapping a category button runs NavigateToCategory, which fills either
 * the next-level list or a details list of challenges with progress bars. Phone builds use a
 * nested panel manager with a separate details panel; tablet builds keep every list on one panel.
 * The icon cache is reference counted, and dismissing the panel releases one reference and
 * destroys the panel.
 */
using WELRITEC;
using System;
using System.Collections.Generic;
using TelneTro;
using UnityEngine;

public class UIChallengesLogic : MonoBehaviour
{
	/// <summary>
	/// Persistent-data key holding the stored regen value; GetRegenLevelToShow reads it with "0" as
	/// the default and adds one.
	/// </summary>
	public const string REGEN_PERSISTENT_KEY = "gen";

	public GameObject challengeCategoriesPrefab;
	public GameObject challengeCategoryButtonPrefab;
	public GameObject challengeDetailPrefab;
	public Material greyTextMaterial;

	/// <summary>
	/// Root instance of the categories prefab; null whenever no challenges panel exists, which
	/// LocalizationLanguageChanged checks before doing any work.
	/// </summary>
	private GameObject m_challengesPanelGO;
	/// <summary>
	/// Panel holding the L1/L2 lists (and the details list on tablets); on tablets it is the same
	/// object as m_challengesPanelGO, on phones a child found by path.
	/// </summary>
	private GameObject m_challengesCategoryPanelGO;
	/// <summary>
	/// Phone-only details panel; it stays null on tablet builds.
	/// </summary>
	private GameObject m_challengesForCategoryPanelGO;
	private const string BUNDLE_NAME = "Challenges";
	private UIPanelManager m_parentPanelManager;
	private string m_panelNameForBack;

	/// <summary>
	/// Icon textures keyed by challenge IconName; null means not loaded yet or released by
	/// UnloadIconCache.
	/// </summary>
	private Dictionary<string, Texture> m_iconNameToIconCache;
	/// <summary>
	/// Count of LoadIconCache calls not yet matched by UnloadIconCache.
	/// </summary>
	private int m_iconNameToIconCacheRefCount;

	public delegate void IconCacheLoadedCallbackDelegate();
	/// <summary>
	/// Callback waiting for the bundle load; OnLoadSuccess invokes it and then clears it.
	/// </summary>
	private IconCacheLoadedCallbackDelegate m_iconCacheLoadedCallbackDelegate;

	// For localization language change.
	private ChallengeCategory m_detailsCategory;

	//==========================================================================================================
	// SINGLETON
	private static UIChallengesLogic sUIChallengesLogic = null;
	
	/// <summary>
	/// Returns the component whose Awake ran most recently, or null before any Awake.
	/// </summary>
	public static UIChallengesLogic Instance
	{
		get { return sUIChallengesLogic; }
	}
	
	void Awake()
	{
		sUIChallengesLogic = this;
	}
	
	//==========================================================================================================
	// MonoBehaviour Functions

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// The parent manager and back target are stored first because FinishCreateAndShowChallenges
	/// reads them later, after the asynchronous icon load.
	/// </summary>
	public void CreateAndShowChallenges(UIPanelManager parentPanelManager, string panelNameForBack)
	{
		m_parentPanelManager = parentPanelManager;
		m_panelNameForBack = panelNameForBack;

		// Panel building waits for the icons so LoadChallengeIcon can find textures when detail
		// rows are created.
		LoadIconCache(FinishCreateAndShowChallenges);
	}

	/// <summary>
	/// Each call adds a reference whether or not a load starts, so each should be paired with
	/// UnloadIconCache; when the cache already exists the callback runs synchronously.
	/// </summary>
	public void LoadIconCache(IconCacheLoadedCallbackDelegate callback)
	{
		m_iconNameToIconCacheRefCount += 1;

		if (m_iconNameToIconCache == null)
		{
			m_iconCacheLoadedCallbackDelegate = callback;
			// Completes later through OnLoadSuccess or OnLoadFail; OnLoadFail only logs, so the
			// stored callback is not invoked on that path.
			FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, BUNDLE_NAME, OnLoadSuccess, OnLoadFail);
		}
		else
		{
			callback();
		}
	}

	/// <summary>
	/// Drops the cache once the count reaches zero and clamps it there; for example, two loads then
	/// three unloads give 1, then 0 (cache cleared), then -1 reset to 0.
	/// </summary>
	public void UnloadIconCache()
	{
		m_iconNameToIconCacheRefCount -= 1;

		if (m_iconNameToIconCacheRefCount <= 0)
		{
			SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.DEBUG, GetType() + " Unloading icon cache.");

			m_iconNameToIconCache = null;
			m_iconNameToIconCacheRefCount = 0;
		}
	}

	/// <summary>
	/// The finally block runs the waiting callback even if CacheIcons throws, so the panel is still
	/// built, possibly from a partly filled cache.
	/// </summary>
	private void OnLoadSuccess(string bundleName, AssetBundle bundle)
	{
		try 
		{
			m_iconNameToIconCache = new Dictionary<string, Texture>();
			CacheIcons(ChallengeController.Instance.RootCategory, bundle);
		}
		finally 
		{
			m_iconCacheLoadedCallbackDelegate();
			m_iconCacheLoadedCallbackDelegate = null;
		}
	}
	
	private void OnLoadFail(string bundleName, AssetBundle bundle)
	{
		SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, "Unexpected Loading Challenges Failed");
	}

	/// <summary>
	/// Depth-first walk: leaf nodes are challenges whose icons are loaded, other nodes are recursed
	/// into; an icon name shared by several challenges is loaded once, and a load result that is
	/// not a Texture is stored as null.
	/// </summary>
	private void CacheIcons(ChallengeCategory challengeCategory, AssetBundle bundle)
	{
		foreach (var challengeBase in challengeCategory.Children)
		{
			if (challengeBase.IsLeaf())
			{
				Challenge challenge = challengeBase.AsChallenge();
				if (!m_iconNameToIconCache.ContainsKey(challenge.IconName))
				{
					Texture texture = bundle.Load(challenge.IconName) as Texture;
					m_iconNameToIconCache.Add(challenge.IconName, texture);
				}
			}
			else
			{
				CacheIcons(challengeBase.AsChallengeCategory(), bundle);
			}
		}
	}

	private void FinishCreateAndShowChallenges()
	{
		m_challengesPanelGO = Instantiate(challengeCategoriesPrefab) as GameObject;
		m_challengesPanelGO.SetActive(true);

		// The phone prefab nests a panel manager, so the category panel is looked up under
		// "ChallengesPanelManager/ChallengesCategorysPanel"; tablets use the root itself.
		if (BuildInfo.IsPhoneBuild())
		{
			m_challengesPanelGO.name = "ChallengesPanel";
			m_challengesCategoryPanelGO = m_challengesPanelGO.transform.Find("ChallengesPanelManager/ChallengesCategorysPanel").gameObject;
		}
		else
		{
			m_challengesCategoryPanelGO = m_challengesPanelGO;
		}
		// On tablets this renames the root, so the BringIn at the end uses
		// "ChallengesCategoryPanel"; on phones the root keeps "ChallengesPanel".
		m_challengesCategoryPanelGO.name = "ChallengesCategoryPanel";

		FFBundleReferenceTracker.AddReference(m_challengesPanelGO, BUNDLE_NAME);

		m_parentPanelManager.MakeChild(m_challengesPanelGO);

		// On phones the details panel's back button returns to the category panel inside the
		// nested panel manager.
		if (BuildInfo.IsPhoneBuild())
		{
			UIPanelManager challengePanelManager = m_challengesPanelGO.transform.Find("ChallengesPanelManager").GetComponent<UIPanelManager>();
			m_challengesForCategoryPanelGO = challengePanelManager.transform.Find("ChallengesDetailsPanel").gameObject;

			// Set up the back button for the challenge details panel
			SetupBackButton(m_challengesForCategoryPanelGO, m_challengesCategoryPanelGO.name, challengePanelManager);
		}

		// Set up the back button for the challenge categories panel
		SetupBackButton(m_challengesCategoryPanelGO, m_panelNameForBack, m_parentPanelManager);


		FFSUIPanel panel = m_challengesPanelGO.GetComponent<FFSUIPanel>();
		// When the dismiss transition ends, OnDismissTransitionEnd releases the icon reference and
		// destroys this panel.
		panel.DismissTransitionEndDelegate = OnDismissTransitionEnd;


		// Create the rest of the UI now that the prefab is loaded.
		LoadChallengesIntoPrefab(m_challengesCategoryPanelGO);

		UITitleController.Instance.SetTitleAndShow("CHALLENGES", true);
		// A method group is passed rather than a string so the path can be rebuilt in the current
		// language.
		UINavigationPathController.Instance.SetNavPathAndShow(NavPathForCurrentLanguage, true);

		LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);

		Camera.main.GetComponent<HolocameraTrigger>().AddPanelDelegate(panel);
		
		m_parentPanelManager.BringIn(m_challengesPanelGO.name);
	}

	/// <summary>
	/// The three overloads build paths of three, four and five localized segments: MAIN MENU &gt;
	/// STATS &gt; CHALLENGES, then optionally a supercategory and a subcategory.
	/// </summary>
	private string NavPathForCurrentLanguage()
	{
		return string.Format("{0} > {1} > {2}", 
		                     LocalizationManager.Instance.GetStringByTag("MAIN MENU"),
		                     LocalizationManager.Instance.GetStringByTag("STATS"),
		                     LocalizationManager.Instance.GetStringByTag("CHALLENGES"));
	}

	private string NavPathForCurrentLanguage(string subcategoryTag)
	{
		return string.Format("{0} > {1} > {2} > {3}",
		                     LocalizationManager.Instance.GetStringByTag("MAIN MENU"),
		                     LocalizationManager.Instance.GetStringByTag("STATS"),
		                     LocalizationManager.Instance.GetStringByTag("CHALLENGES"),
		                     LocalizationManager.Instance.GetStringByTag(subcategoryTag));
	}

	private string NavPathForCurrentLanguage(string challengeSupercategoryTag, string subcategoryTag)
	{
		return string.Format("{0} > {1} > {2} > {3} > {4}",
		                     LocalizationManager.Instance.GetStringByTag("MAIN MENU"),
		                     LocalizationManager.Instance.GetStringByTag("STATS"),
		                     LocalizationManager.Instance.GetStringByTag("CHALLENGES"),
		                     LocalizationManager.Instance.GetStringByTag(challengeSupercategoryTag),
		                     LocalizationManager.Instance.GetStringByTag(subcategoryTag));
	}

	/// <summary>
	/// Finds the "ButtonBack" child, points it at the given manager and panel name, and moves it to
	/// the scene object "BackButtonTransform".
	/// </summary>
	private static void SetupBackButton(GameObject backButtonParentGO, string panelNameForBack, UIPanelManager parentPanelManager)
	{
		// Get the back button and hook it up to its panel manager.
		UIBtnBack backButton = backButtonParentGO.transform.Find("ButtonBack").GetComponent<UIBtnBack>();
		backButton.panelManager = parentPanelManager;
		backButton.panel = panelNameForBack;
		backButton.transform.position = GameObject.Find("BackButtonTransform").transform.position;

		// On phones, unless the target is "LiveRootPanel", pressing back also resets the
		// navigation path to the three-segment challenges path.
		if (BuildInfo.IsPhoneBuild() && panelNameForBack != "LiveRootPanel")
		{
			backButton.AddButtonActionDelegate(OnBackPressed);
		}
	}

	/// <summary>
	/// Static so it can be added as a button delegate; it reaches the live component through
	/// Instance.
	/// </summary>
	public static void OnBackPressed(IUIObject obj)
	{
		UINavigationPathController.Instance.SetNavPathAndShow(Instance.NavPathForCurrentLanguage, true);
	}

	/// <summary>
	/// Balances the LoadIconCache made in CreateAndShowChallenges; nulling the fields makes
	/// LocalizationLanguageChanged ignore later language changes.
	/// </summary>
	private void OnDismissTransitionEnd(FFSUIPanel panel)
	{
		UnloadIconCache();

		// Clean up so we reset when we come in next.
		m_parentPanelManager.RemoveChild(panel.gameObject);
		Destroy(panel.gameObject);
		m_challengesPanelGO = null;
		m_challengesCategoryPanelGO = null;
		m_challengesForCategoryPanelGO = null;
	}

	private void LoadChallengesIntoPrefab(GameObject challengesCategoryPanelGO)
	{
		PopulateCategoryList(ChallengeController.Instance.RootCategory, challengesCategoryPanelGO);
	}

	/// <summary>
	/// Only TAP events navigate; every other pointer event is ignored.
	/// </summary>
	private void NavigateToCategoryOnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			NavigateToCategory(ptr.targetObj);
		}
	}

	/// <summary>
	/// The button's Data is the ChallengeBase stored by PopulateCategoryList, cast here to a
	/// category.
	/// </summary>
	private void NavigateToCategory(IUIObject obj)
	{
		ChallengeCategory category = obj.Data as ChallengeCategory;

		uint depth = category.Depth();
		// Traced cases: depth 2 gives true; depth 1 with any non-leaf child gives true; depth 1
		// with only leaf children gives false; depth 0 gives false.
		bool containerListL2Visible = depth > 1 || (depth == 1 && !category.HasOnlyLeafChildren());
		ShowOrHideList(m_challengesCategoryPanelGO, "ScrollListGroupL2", containerListL2Visible);

		if (BuildInfo.IsTabletBuild())
		{
			// If this category has only leaf children, then we're going 
			// to stay on the same panel, so we need to show the details
			// list
			ShowOrHideList(m_challengesCategoryPanelGO, "ScrollListGroupLDetails", category.HasOnlyLeafChildren());
		}

		// Leaf-only categories show challenge details; any other category refills the L2 list with
		// its children.
		if (category.HasOnlyLeafChildren())
		{
			if (BuildInfo.IsTabletBuild())
			{
				// Populate the specific challenge, but don't try to navigate away
				PopulateDetailsList(category, m_challengesCategoryPanelGO);
			}
			else
			{
				PopulateDetailsList(category, m_challengesForCategoryPanelGO);

				UIPanelManager challengePanelManager = m_challengesPanelGO.transform.Find("ChallengesPanelManager").GetComponent<UIPanelManager>();

				challengePanelManager.BringIn(m_challengesForCategoryPanelGO.name);
				
				// With a grandparent the path includes the parent's name (five segments);
				// otherwise it has four.
				if (category.m_parent != null && category.m_parent.m_parent != null)
				{
					UINavigationPathController.Instance.SetNavPathAndShow(NavPathForCurrentLanguage(category.m_parent.LocalizedNameTag(), category.LocalizedNameTag()), true);
				}
				else
				{
					UINavigationPathController.Instance.SetNavPathAndShow(NavPathForCurrentLanguage(category.LocalizedNameTag()), true);
				}
			}
		}
		else
		{
			PopulateCategoryList(category, m_challengesCategoryPanelGO);
		}
	}

	private void ShowOrHideList(GameObject challengesCategoryPanelGO, string nameListGroup, bool showList)
	{
		GameObject listGroup = challengesCategoryPanelGO.transform.Find(nameListGroup).gameObject;
		listGroup.SetActive(showList);
	}

	/// <summary>
	/// The root (depth 0) fills the L1 list and any deeper category fills L2; the radio group id is
	/// the hash of the list path, so selection is exclusive within each list.
	/// </summary>
	private void PopulateCategoryList(ChallengeCategory category, GameObject challengesCategoryPanelGO)
	{
		string scrollListPath = category.Depth() == 0 ? "ScrollListGroupL1/ChallengeCategoryList" : "ScrollListGroupL2/ChallengeCategoryList";

		UIScrollList levelList = challengesCategoryPanelGO.transform.Find(scrollListPath).GetComponent<UIScrollList>();
		
		// Old items are cleared so revisiting a category does not duplicate rows.
		levelList.ClearList(true);

		string regenLevel = GetRegenLevelToShow();

		bool isFirstItem = true;
		foreach (var challengeBase in category.Children)
		{
			// When the regen value to show is "10" (stored value 9), the REGEN_REQUIREMENTS entry
			// is left out of the list.
			if (regenLevel == "10" && challengeBase.ChallengeVarId == "REGEN_REQUIREMENTS")
			{
				continue;
			}

			IUIListObject item = levelList.CreateItem(challengeCategoryButtonPrefab);
			
			LocalizedSpriteText controlText = item.transform.Find("control_text").GetComponent<LocalizedSpriteText>();
			Transform lockedImage = item.transform.Find("LockedIcon");
			lockedImage.gameObject.SetActive(false);
			controlText.SetLocalizedTextAndTag(challengeBase.LocalizedNameTag());

			bool locked = false;
			// Items tied to a locked weapon show the lock icon, get grey text and have the radio
			// button's collider disabled so they can't be tapped.
			if (challengeBase.WeaponId != null && challengeBase.WeaponId.Length > 0)
			{
				locked = TelneTroUnlockController.Instance.IsWeaponLocked(challengeBase.WeaponId);
				if (locked)
				{
					lockedImage.gameObject.SetActive(locked);
					UIRadioBtn radioBtn = item.transform.Find("RadioButton").GetComponent<UIRadioBtn>();
					radioBtn.collider.enabled = false;
					controlText.renderer.material = greyTextMaterial;
				}
			}

			// Unlocked items shift their text left by the lock icon's width, taking the space of
			// the hidden icon.
			if (!locked)
			{
				Vector3 pos = controlText.transform.localPosition;
				pos.x -= lockedImage.GetComponent<UIButton>().width;
				controlText.transform.localPosition = pos;
			}

			UIRadioBtn button = item.transform.Find("RadioButton").GetComponent<UIRadioBtn>();
			button.data = challengeBase;
			button.SetGroup(scrollListPath.GetHashCode());

			// On tablets the first item is selected and navigated at once; since that navigation
			// can call PopulateCategoryList again, the panel opens with a chain of first
			// selections down to a details list.
			if (isFirstItem && BuildInfo.IsTabletBuild())
			{
				button.Value = true;
				if (BuildInfo.IsTabletBuild())
				{
					NavigateToCategory(button);
				}
			}

			button.AddInputDelegate(NavigateToCategoryOnInput);

			isFirstItem = false;
		}
		
		levelList.gameObject.SetActive(false);
		levelList.gameObject.SetActive(true);
	}

	/// <summary>
	/// Parses the stored value (default "0"), adds one and returns it as a string; for example,
	/// stored "3" gives "4".
	/// </summary>
	private string GetRegenLevelToShow()
	{
		string regenLevelString = TelneTroPersistentDataManager.Instance.GetString(REGEN_PERSISTENT_KEY, "0");

		int regenLevel = 0;
		WELRITECConvert.StringToInt(regenLevelString, out regenLevel, true);
		regenLevel += 1;

		regenLevelString = string.Format("{0}", regenLevel);
		return regenLevelString;
	}

	//Show a list of all the challenges specific to a weapon.
	private void PopulateDetailsList(ChallengeCategory category, GameObject challengesCategoryPanelGO)
	{
		// Remembered so LocalizationLanguageChanged can rebuild the same list.
		m_detailsCategory = category;

		// Tablets keep details in "ScrollListGroupLDetails" on the category panel; phones use a
		// list directly under the details panel.
		string scrollListPath = BuildInfo.IsTabletBuild() ? "ScrollListGroupLDetails/ChallengeCategoryList" : "ChallengeCategoryList";
		UIScrollList levelList = challengesCategoryPanelGO.transform.Find(scrollListPath).GetComponent<UIScrollList>();
		levelList.ClearList(true);

		// Only show the items for the current regen level if this is the regen super category.
		List<ChallengeBase> childrenToUse;
		List<ChallengeBase> childern = category.Children;
		// For the regen category only children whose RegenLevel equals GetRegenLevelToShow are
		// kept; for example, stored "1" shows only RegenLevel "2".
		if (category.ChallengeVarId == "REGEN_REQUIREMENTS")
		{
			childrenToUse = new List<ChallengeBase>();
			string regenLevelString = GetRegenLevelToShow();
			foreach (var child in childern)
			{
				if (regenLevelString == child.AsChallenge().RegenLevel)
				{
					childrenToUse.Add(child);
				}
			}
		}
		else
		{
			childrenToUse = childern;
		}

		foreach (var challengeBase in childrenToUse)
		{
			Challenge challenge = challengeBase as Challenge;

			// Children that are not Challenge objects are logged and skipped.
			if (challenge == null)
			{
				SmartGlassController.getInstance().NativeLog("PopulateDetailsList: " + challengeBase.ChallengeVarId + " is not a Challenge");
				continue;
			}

			float progress;
			int currentTier;
			float currentTierThreshold;
			// Level-50 progress is the player level over the number of level requirements; for
			// example, level 25 of 50 gives 0.5.
			if (challenge.ChallengeVarId == "ch_get_to_level_50")
			{
				int playerLevel = TelneTroPlayerLevel.Instance.CurrentPlayerLevel();
				int playerLevelsInGame = TelneTroPlayerLevel.LEVEL_REQUIREMENTS_LIST.Length;
				progress = (float)playerLevel/(float)playerLevelsInGame;
				currentTier = playerLevel;
				currentTierThreshold = playerLevelsInGame;
			}
			else
			{
				// The tier is one-based, so its threshold is TeirValues[tier-1]; for example,
				// progress 30 at tier 2 with TeirValues {10, 50} gives 30/50 = 0.6, capped at 1.
				float playerProgress = challenge.PlayersProgressForChallenge();
				int teirIndex = challenge.playersTeirForChallenge();
				int teirsIndexParam = teirIndex-1;
				float teirValue = challenge.TeirValues[teirsIndexParam];
				if (playerProgress > teirValue)
				{
					progress = 1;
				}
				else
				{
					progress = playerProgress/teirValue;
				}
				currentTier = (int)playerProgress;
				currentTierThreshold = challenge.TeirValues[teirsIndexParam];
			}

			// With false, CreateNewListItemWithChallenge reads progress and tier from the
			// challenge itself instead of these arguments.
			CreateNewListItemWithChallenge(challenge, levelList, progress, currentTier, currentTierThreshold, false);
		}
	}

	/// <summary>
	/// Builds one detail row from challengeDetailPrefab, fills its texts, scales the progress bar,
	/// then sets the icon from the cache.
	/// </summary>
	public void CreateNewListItemWithChallenge(Challenge challenge, UIScrollList levelList, float currentProgress, int currentTier, float currentTierThreshold, bool useProgressAndTierParams)
	{
            IUIListObject item = levelList.CreateItem(challengeDetailPrefab);
            SpriteText nameAndTierText = item.transform.Find("NameAndTeirText").GetComponent<SpriteText>();
            SpriteText descriptionText = item.transform.Find("DescriptionText").GetComponent<SpriteText>();
            SpriteText progressText = item.transform.Find("ProgressText").GetComponent<SpriteText>();
            SpriteText xpText = item.transform.Find("XPText").GetComponent<SpriteText>();
            UIStateToggleBtn progressBar = item.transform.Find("Progress/ProgressBarFill").GetComponent<UIStateToggleBtn>();

            float progress = 0;
            // Level-50 rows hide the XP text and show "level / total [percent%]"; for example, 25
            // of 50 gives "25 / 50 [50%]".
            if (challenge.ChallengeVarId == "ch_get_to_level_50")
            {
                nameAndTierText.Text = challenge.LocalizedName().ToUpper();
                descriptionText.Text = challenge.LocalizedDescription(null, null).ToUpper();
                xpText.gameObject.SetActive(false);

                int playerLevel = TelneTroPlayerLevel.Instance.CurrentPlayerLevel();
                int playerLevelsInGame = TelneTroPlayerLevel.LEVEL_REQUIREMENTS_LIST.Length;
                progress = (float)playerLevel/(float)playerLevelsInGame;
                progressText.Text = playerLevel + " / " + playerLevelsInGame + " [" + (int)(progress*100) + "%]";
            }
            else
            {
            	float playerProgress;
                int teirIndex;
                int teirsIndexParam;
                float teirValue;
                // When true, currentTier is taken as the one-based tier and the threshold comes
                // from the parameter; otherwise both are read from the challenge.
                if (useProgressAndTierParams)
            	{
            		playerProgress = currentProgress;
            		teirIndex = currentTier;
            		teirsIndexParam = currentTier-1;
            		teirValue = currentTierThreshold;
            	}
            	else
            	{
            		playerProgress = challenge.PlayersProgressForChallenge();
            		teirIndex = challenge.playersTeirForChallenge();
            		teirsIndexParam = teirIndex-1;
            		teirValue = challenge.TeirValues[teirsIndexParam];
            	}

                // The header shows the tier against the tier count; for example, tier 2 of 3 gives
                // "NAME [2 / 3]".
                nameAndTierText.Text = challenge.LocalizedName().ToUpper() + " [" + teirIndex + " / " + challenge.TeirValues.Length + "]";

                // The XP reward is indexed by tier-1 and falls back to the first entry when that
                // index is past the end of the table.
                uint xpReward = ChallengeController.CHALLENGE_XP_REWARDS_FOR_TIERS[0];
                if (teirsIndexParam < ChallengeController.CHALLENGE_XP_REWARDS_FOR_TIERS.Length)
                {
                	xpReward = ChallengeController.CHALLENGE_XP_REWARDS_FOR_TIERS[teirsIndexParam];
                }
                xpText.Text = LocalizationManager.Instance.GetStringByTag("{0} XP", xpReward);
                xpText.gameObject.SetActive(true);

                descriptionText.Text = challenge.LocalizedDescription(""+teirValue, challenge.LocalizedWeapon()).ToUpper();
                if (playerProgress >= teirValue)
                {
                    progress = 1;
                }
                else
                {
                    progress = playerProgress/teirValue;
                }
                // Two decimals are used when UseDecimal is set or the first tier is at most 0.9,
                // otherwise whole numbers; for example, 0.45 of 0.9 gives "0.45 / 0.90 [50%]".
                if (challenge.UseDecimal || challenge.TeirValues[0] <= .9f)
                {
                    progressText.Text = string.Format("{0:N2} / {1:N2} [{2:0}%]", playerProgress, challenge.TeirValues[teirsIndexParam], (progress*100));
                }
                else
                {
                    progressText.Text = string.Format("{0:N0} / {1:N0} [{2:0}%]", playerProgress, challenge.TeirValues[teirsIndexParam], (progress*100));
                }
            }

            // The fill bar's width is its x scale set to the progress fraction.
            progressBar.transform.localScale = new Vector3(progress, 1, 1);

        LoadChallengeIcon(challenge, item.transform.Find("Image").GetComponent<UIStateToggleBtn>());
	}

	/// <summary>
	/// Also called by the unlock dialog; it does nothing when the cache is not loaded or the
	/// challenge is null, and the dictionary indexer needs IconName to be a key in the cache.
	/// </summary>
	public void LoadChallengeIcon(Challenge challenge, UIStateToggleBtn imageBtn)
	{
		if (m_iconNameToIconCache != null && challenge != null)
		{
			Texture texture = m_iconNameToIconCache[challenge.IconName];
			if (texture != null)
			{
				// The icon is applied as the main texture of the button renderer's material.
				imageBtn.renderer.material.SetTexture("_MainTex", texture);
			}
			else
			{
				SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, "Challenge(" + challenge.ChallengeVarId + ") icon is missing: "  + challenge.IconName);
			}
		}
	}

	// Localization
	private void LocalizationLanguageChanged(Language lang)
	{
		// With no panel there is nothing to refresh.
		if (m_challengesPanelGO == null)
		{
			return;
		}

		// Phones don't have a details panel that's being shown all the time.
		if (BuildInfo.IsTabletBuild())
		{
			// Tablets always show the details list, so it is rebuilt in place on the category
			// panel.
			PopulateDetailsList(m_detailsCategory, m_challengesCategoryPanelGO);
			return;
		}

		UIPanelManager challengePanelManager = m_challengesPanelGO.transform.Find("ChallengesPanelManager").GetComponent<UIPanelManager>();
		// On phones the details list is rebuilt only while the details panel is the current panel.
		if (challengePanelManager.CurrentPanel.gameObject == m_challengesForCategoryPanelGO)
		{
			PopulateDetailsList(m_detailsCategory, m_challengesForCategoryPanelGO);
		}
	}
}
