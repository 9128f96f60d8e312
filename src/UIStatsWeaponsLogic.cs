/*
 * Drives a stats panel that shows one weapon or ordnance item at a time, with per-item figures
 * bound to statistic keys and either a live 3D model drawn through a render surface or a 2D card
 * prefab. SetWeaponList stores the two lists and starts the onBringIn coroutine, which waits until
 * both card bundle loads have reported back and then fills the tablet scroll list or wires the
 * phone previous/next buttons. Every selection path (list tap, phone buttons, first population,
 * language change) goes through UpdateWeaponData, which treats weapons and ordnance as one index
 * range, cancels the previous model load and rebinds every stat text. For weapons it also requests
 * the model bundle, whose success callback builds the model. The forward-dismiss transition tears
 * all of this down: it cancels loads, destroys instances, stops the coroutine, unloads both card
 * bundles and detaches the render texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelneTro;

// This script handles all aspects of populating the weapon stats and layout, including switching from one weapon to the next, and weapon preview card presentation and animation control.
public class UIStatsWeaponsLogic : MonoBehaviour
{
	/// <summary>
	/// Hidden constructor. The instance comes from Unity adding the component, and Awake then
	/// records it as Instance.
	/// </summary>
	private UIStatsWeaponsLogic(){}
	
	/// <summary>
	/// Holds whichever instance ran Awake last. Instance returns null before any Awake has run, and
	/// a second copy in the scene would replace the first.
	/// </summary>
	private static  UIStatsWeaponsLogic sUIStatsWeaponsLogic =  null;
	public static  UIStatsWeaponsLogic Instance{get{ return sUIStatsWeaponsLogic; }}
	
	private void Awake(){sUIStatsWeaponsLogic = this;}
	/// <summary>
	/// Pairs with the removal in OnDisable, so only an enabled panel receives language-change
	/// callbacks.
	/// </summary>
	void OnEnable()
	{
		LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
	}

	void OnDisable()
	{
		LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
	}

	/// <summary>
	/// Rebuilds the whole view for the current index, so names, not-applicable labels and the
	/// locked text follow the new language. For a weapon this also cancels its model bundle load
	/// and starts it again.
	/// </summary>
	void LocalizationLanguageChanged(Language lang)
	{
		UpdateWeaponData(m_CurrentWeaponIndex);
	}
	
	// Shared fields
	public GameObject m_generalElement; //< = (Prefab Object) - The element that shows things like number of shots fired.
	public GameObject m_totalKillsElement; //< = (Prefab Object) - The element that shows the total versus soldiers.
	public GameObject m_titanKillsElement; //< = (Prefab Object) - The element that shows the breakdown of kills against different titans.
	public GameObject m_npcTitanKillsElement; //< = (Prefab Object) - The element that shows the breakdown of kills against NPC titans.
	
	public GameObject m_WeaponsListItemPrefab; //< = (Prefab Object) - The weapon card prefab.

	public UIPanel m_StatsWeaponsPanel; //< = (Scene Object) – This panel.
	
	// Private Shared fields
	private UnityEngine.Transform m_WeaponBaseTransform;
	/// <summary>
	/// Weapons take combined indices 0 to Count-1 and ordnance follows them. With 5 weapons and 2
	/// ordnance, index 6 is m_ordnanceList[1]. Both lists are replaced by reference in
	/// SetWeaponList.
	/// </summary>
	private List<TelneTroWeapon> m_WeaponList = new List<TelneTroWeapon>();
	private List<TelneTroOrdnance> m_ordnanceList = new List<TelneTroOrdnance>();
	private GameObject m_CurrentWeaponPreviewCard = null; //< = (Scene Object) – A reference to the currently shown weapon preview card, so it can be destroyed when another is selected.
	private GameObject m_CurrentlyDisplayedWeaponModel = null; //< = (Prefab Object) - A reference to the 3D weapon model that is loaded from an asset bundle based on the player's selection.
	private GameObject m_WeaponModelControllerInputSurface; //< = (Scene Object) - The touch input surface that gives the player interactivity with the weapon preview card.
	/// <summary>
	/// Surface that shows the live model, set in Start to a different child per build. It is
	/// disabled while ordnance is shown, since ordnance uses a 2D card, and re-enabled when a
	/// weapon model finishes loading.
	/// </summary>
	private GameObject m_RenderSurface;
	
	/// <summary>
	/// Locked overlay pieces. They are shown only while the selected item is locked.
	/// </summary>
	private UIButton m_LockedOverlayBG;
	private WELRITECSpriteText m_LockedOverlayText;
	
	// Tablet-specific
	private UIScrollList m_WeaponScrollList;
	/// <summary>
	/// Index into the phone build's four stat groups. ShowGroup moves it and wraps at either end.
	/// </summary>
	private int m_CurrentGroup;
	
	// Phone-specific
	private LocalizedSpriteText m_WeaponNameText; //< = (Scene Object) – A reference to the text that displays the name of the currently selected weapon.
	/// <summary>
	/// Stat texts found inside the instantiated stat prefabs in Start. UpdateWeaponData rebinds
	/// their statistic keys on every selection.
	/// </summary>
	private StatisticViewText m_ShotsFiredStatText;
	private StatisticViewText m_AccuracyStatText;
	private StatisticViewText m_HeadshotsStatText;
	private StatisticViewText m_HeadshotAccuracyStatText;
	private StatisticViewText m_CriticalHitsStatText;
	private StatisticViewText m_CriticalHitAccuractStatText;
	private StatisticViewText m_TimeUsedStatText;
	private StatisticViewText m_TotalKillsStatText;
	private StatisticViewText m_PilotKillsStatText;
	private StatisticViewText m_GruntKillsStatText;
	private StatisticViewText m_SpectreKillsStatText;
	private StatisticViewText m_MarvinKillsStatText;
	private StatisticViewText m_TitanKillsStatText;
	private StatisticViewText m_StryderKillsStatText;
	private StatisticViewText m_AtlasKillsStatText;
	private StatisticViewText m_OgreKillsStatText;
	private StatisticViewText m_NPCTitanKillsStatText;
	private StatisticViewText m_NPCStryderKillsStatText;
	private StatisticViewText m_NPCAtlasKillsStatText;
	private StatisticViewText m_NPCOgreKillsStatText;
	
	// Shared
	private UIButton m_WeaponBackBtn; //< = (Scene Object) – A reference to the button to move to the previous weapon in the list.
	private UIButton m_WeaponNextBtn; //< = (Scene Object) – A reference to the button to move to the next weapon in the list.
	
	private UIBtnBack m_BackBtn;
	
	/// <summary>
	/// Combined index of the selected item. TerminateCurrentLoad reads it to find a bundle that is
	/// still loading, so the index must change only after that call.
	/// </summary>
	private int m_CurrentWeaponIndex = 0;
	/// <summary>
	/// Card bundles set by the load callbacks and searched by Get2DWeaponForModelId. Each is null
	/// when its load failed, and both are null after dismissal.
	/// </summary>
	private AssetBundle m_pilotWeaponBundle = null;
	private AssetBundle m_titanWeaponBundle = null;
	/// <summary>
	/// Count of card bundle loads still outstanding. onBringIn sets it to 2 and each success or
	/// failure callback subtracts one, so a failed load still lets the wait end.
	/// </summary>
	private int weaponBundlesLoading = 0;

	/// <summary>
	/// Caches scene children by path and instantiates the four stat prefabs into their group slots,
	/// so any missing path throws here. Start must run before UpdateWeaponData, which writes to the
	/// cached stat fields.
	/// </summary>
	void Start()
	{
		m_WeaponBaseTransform = transform.FindChild("WeaponTransform").transform;
		m_CurrentlyDisplayedWeaponModel = null;
		
		m_WeaponModelControllerInputSurface = transform.FindChild("InputSurfaceQuad").gameObject;
		
		m_LockedOverlayBG = transform.FindChild("MainWeaponWindow/LockedOverlayBG").GetComponent<UIButton>();
		m_LockedOverlayText = transform.FindChild("MainWeaponWindow/LockedOverlayText").GetComponent<WELRITECSpriteText>();

		
		// Hooks teardown to the start of the forward-dismiss transition, so cleanup begins as the
		// panel leaves.
		GetComponent<UIPanel>().GetTransition( UIPanelManager.SHOW_MODE.DismissForward ).AddTransitionStartDelegate( dismissDelegate );

		var generalStatsGroup = transform.FindChild( "MainWeaponWindow/TopRowGroup" ).gameObject;
		
		// Each stat prefab copy is parented to its group and moved to the group's origin. Its stat
		// texts are then looked up by path inside that copy.
		GameObject statElement = Instantiate(m_generalElement) as GameObject;

		//set chart properties
		statElement.transform.parent = generalStatsGroup.transform;
		statElement.transform.localPosition = Vector3.zero;			
		
		//cache title and values
		m_ShotsFiredStatText = statElement.transform.Find("ShotsFiredGroup/ShotsFiredDataText").GetComponent<StatisticViewText>();
		m_AccuracyStatText = statElement.transform.Find("AccuracyGroup/AccuracyDataText").GetComponent<StatisticViewText>();
		m_HeadshotsStatText = statElement.transform.Find("HeadshotsGroup/HeadshotsDataText").GetComponent<StatisticViewText>();
		m_HeadshotAccuracyStatText = statElement.transform.Find("HeadshotAccuracyGroup/HeadshotAccuracyDataText").GetComponent<StatisticViewText>();
		m_CriticalHitsStatText = statElement.transform.Find("CriticalHitsGroup/CriticalHitsDataText").GetComponent<StatisticViewText>();
		m_CriticalHitAccuractStatText = statElement.transform.Find("CriticalHitAccuracyGroup/CriticalHitAccuracyDataText").GetComponent<StatisticViewText>();
		m_TimeUsedStatText = statElement.transform.Find("TimeUsedGroup/TimeUsedDataText").GetComponent<StatisticViewText>();


		var totalKillsGroup = transform.FindChild ("MainWeaponWindow/TotalKillsGroup").gameObject;
		statElement = Instantiate(m_totalKillsElement) as GameObject;
		
		statElement.transform.parent = totalKillsGroup.transform;
		statElement.transform.localPosition = Vector3.zero;

		m_TotalKillsStatText = statElement.transform.Find ("TotalKillsGroup/TotalKillsDataText").GetComponent<StatisticViewText> ();
		m_PilotKillsStatText = statElement.transform.Find ("PilotKillsGroup/PilotKillsDataText").GetComponent<StatisticViewText> ();                     
		m_GruntKillsStatText = statElement.transform.Find ("GruntKillsGroup/GruntKillsDataText").GetComponent<StatisticViewText> ();
		m_SpectreKillsStatText = statElement.transform.Find ("SpectreKillsGroup/SpectreKillsDataText").GetComponent<StatisticViewText> ();
		m_MarvinKillsStatText = statElement.transform.Find ("MarvinKillsGroup/MarvinKillsDataText").GetComponent<StatisticViewText> ();

		var titanKillsGroup = transform.FindChild ("MainWeaponWindow/TitanKillsGroup").gameObject;
		statElement = Instantiate(m_titanKillsElement) as GameObject;
		
		//set chart properties
		statElement.transform.parent = titanKillsGroup.transform;
		statElement.transform.localPosition = Vector3.zero;
		
		m_TitanKillsStatText = statElement.transform.Find ("TotalGroup/TotalTitanKillsDataText").GetComponent<StatisticViewText> ();
		m_StryderKillsStatText = statElement.transform.Find ("StryderGroup/StryderTitanKillsDataText").GetComponent<StatisticViewText> ();                     
		m_AtlasKillsStatText = statElement.transform.Find ("AtlasGroup/AtlasTitanKillsDataText").GetComponent<StatisticViewText> ();
		m_OgreKillsStatText = statElement.transform.Find ("OgreGroup/OgreTitanKillsDataText").GetComponent<StatisticViewText> ();
		
		
		var npcKillsGroup = transform.FindChild ("MainWeaponWindow/NpcKillsGroup").gameObject;
		statElement = Instantiate(m_npcTitanKillsElement) as GameObject;
		
		//set chart properties
		statElement.transform.parent = npcKillsGroup.transform;
		statElement.transform.localPosition = Vector3.zero;
		
		m_NPCTitanKillsStatText = statElement.transform.Find ("TotalGroup/TotalTitanKillsDataText").GetComponent<StatisticViewText> ();
		m_NPCStryderKillsStatText = statElement.transform.Find ("StryderGroup/StryderTitanKillsDataText").GetComponent<StatisticViewText> ();                     
		m_NPCAtlasKillsStatText = statElement.transform.Find ("AtlasGroup/AtlasTitanKillsDataText").GetComponent<StatisticViewText> ();
		m_NPCOgreKillsStatText = statElement.transform.Find ("OgreGroup/OgreTitanKillsDataText").GetComponent<StatisticViewText> ();
		
		// Stays null on phone builds. Clearing the list is skipped when it is null, and list
		// entries are created only on tablet builds.
		m_WeaponScrollList = null;
		
		// Carve the UI up depending on whether it's a phone or tablet build
		if ( BuildInfo.IsPhoneBuild() )
		{			
			m_WeaponNameText = transform.FindChild( "WeaponSelectGroup/WeaponName" ).GetComponent<LocalizedSpriteText>(); //< = (Scene Object) – A reference to the text that displays the name of the currently selected weapon.

			// Keys and groups are matched by position, so the two arrays must keep the same order
			// and length.
			string[] availableStatKeys = {"GENERAL STATS", "TOTAL KILLS", "TITAN KILLS", "NPC TITAN KILLS" };
			GameObject[] availableStatGroups = { generalStatsGroup, totalKillsGroup, titanKillsGroup, npcKillsGroup };
				
			UIBtnChangePanel prevBtn = transform.FindChild( "StatSelectGroup/ButtonPrevious" ).GetComponent<UIBtnChangePanel>();
			UIBtnChangePanel nextBtn = transform.FindChild( "StatSelectGroup/ButtonNext" ).GetComponent<UIBtnChangePanel>();
			LocalizedSpriteText statTitle = transform.FindChild( "StatSelectGroup/StatName" ).GetComponent<LocalizedSpriteText>();

			// All four groups start hidden. Starting the index at the last group means the first
			// forward step wraps to 0, so general stats show first.
			generalStatsGroup.SetActive(false);
			totalKillsGroup.SetActive(false);
			titanKillsGroup.SetActive(false);
			npcKillsGroup.SetActive(false);
			m_CurrentGroup = availableStatGroups.Length - 1;	
			ShowGroup(ref m_CurrentGroup, 1, availableStatGroups, statTitle, availableStatKeys);
			
			// Both closures step the same m_CurrentGroup field by reference, so the buttons share
			// one position.
			prevBtn.SetValueChangedDelegate( delegate(IUIObject x) {
				ShowGroup(ref m_CurrentGroup, -1, availableStatGroups, statTitle, availableStatKeys);
			});		

			nextBtn.SetValueChangedDelegate( delegate(IUIObject x) {
				ShowGroup(ref m_CurrentGroup, 1, availableStatGroups, statTitle, availableStatKeys);
			});	
			
			// The phone build uses a root-level render surface, while the tablet branch takes the
			// one inside the main window.
			m_RenderSurface = transform.FindChild("RenderSurface").gameObject;
			
		}
		else
		{
			m_WeaponScrollList = transform.FindChild( "ScrollListGroup/WeaponScrollList" ).GetComponent<UIScrollList>(); //< = (Scene Object) – A reference to the UIScrollList object that holds all of the individual weapon preview cards.
			m_WeaponNameText = transform.FindChild( "MainWeaponWindow/WindowTitleText" ).GetComponent<LocalizedSpriteText>(); //< = (Scene Object) – A reference to the editable text that displays the name of the currently selected weapon.
			m_RenderSurface = transform.FindChild("MainWeaponWindow/RenderSurface").gameObject;
		}
	}
	
	/// <summary>
	/// Hides the current group, moves the index by next, wraps it, then shows the new group and
	/// sets the title from the key at the same position. With four groups, index 0 and next -1
	/// gives -1, which wraps to 3, and index 3 and next 1 gives 4, which wraps to 0. The wrap
	/// handles a step of only one past either end, so next is expected to be 1 or -1.
	/// </summary>
	void ShowGroup (ref int group, int next, GameObject[] groups, LocalizedSpriteText title, string[] keys)
	{
		groups[group].SetActive(false);
		
		group += next;
		
		if( group >= groups.Length )
			group = 0;
		else if( group < 0 )
			group = groups.Length - 1;
		
		groups[group].SetActive(true);	
		title.SetLocalizedTextAndTag(keys[group]);
	}
	
	// Called when the panel is brought in.
	IEnumerator onBringIn()
	{
		// Attach the render texture
		if(BuildInfo.IsTabletBuild())
		{
			// The render texture is attached before any loading so a model loaded later has a
			// target. dismissDelegate detaches it from the same child per build.
			transform.FindChild("MainWeaponWindow/RenderSurface").GetComponent<RenderSurface>().AttachRenderTexture();
		}
		else
		{
			transform.FindChild("RenderSurface").GetComponent<RenderSurface>().AttachRenderTexture();
		}
		
		// Both card loads start together, and the loop yields one frame at a time until both
		// callbacks have run, whether they succeeded or failed. Only then is the list populated,
		// because list cards and ordnance cards come from these bundles.
		weaponBundlesLoading = 2;
		FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, "PilotWeaponCards",	onPilotCardSuccess, onPilotCardFail);
		FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, "TitanWeaponCards", onTitanCardSuccess, onTitanCardFail);
		while (weaponBundlesLoading > 0)
		{
			yield return null;
		}
		PopulateWeaponList();
	}
	
	// Called when the panel is dismissed.
	void dismissDelegate(EZTransition transition)
	{
		// Runs before anything is reset, because it still reads the current index to find an
		// in-flight model load.
		TerminateCurrentLoad();
		
		if (m_CurrentWeaponPreviewCard != null)
		{
			Destroy (m_CurrentWeaponPreviewCard);
		}
		
		m_CurrentWeaponPreviewCard = null;
		
		if (m_CurrentlyDisplayedWeaponModel != null)
		{
			Destroy (m_CurrentlyDisplayedWeaponModel);
		}
		m_CurrentlyDisplayedWeaponModel = null;
		
		// Stopping by name works because SetWeaponList starts the coroutine by the same string
		// name. This keeps a pending wait from populating the list after dismissal.
		StopCoroutine("onBringIn");
		
		// Each card bundle is unloaded only when the manager still reports it as loaded or
		// loading. The field is cleared either way.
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
		
		if ( m_WeaponScrollList != null )
			m_WeaponScrollList.ClearList(true);
		if (BuildInfo.IsTabletBuild())
		{
			gameObject.transform.FindChild("MainWeaponWindow/RenderSurface").GetComponent<RenderSurface>().DetachRenderTexture();
		}
		else
		{
			gameObject.transform.FindChild("RenderSurface").GetComponent<RenderSurface>().DetachRenderTexture();
		}
		// Runs after the instances and bundles above are released, so their assets are no longer
		// referenced and can be freed.
		Resources.UnloadUnusedAssets();	
	}
	
	/// <summary>
	/// Each of the four callbacks subtracts exactly one from the counter, whatever the outcome.
	/// This is what lets onBringIn stop waiting.
	/// </summary>
	private void onPilotCardSuccess(string bundleName, AssetBundle bundle)
	{
		weaponBundlesLoading--;
		m_pilotWeaponBundle = bundle;
	}
	
	/// <summary>
	/// On failure the bundle stays null and Get2DWeaponForModelId skips it, so no card from this
	/// bundle can appear.
	/// </summary>
	private void onPilotCardFail(string bundleName, AssetBundle bundle)
	{
		weaponBundlesLoading--;
		m_pilotWeaponBundle = null;
	}
	
	private void onTitanCardSuccess( string bundleName, AssetBundle bundle )
	{
		weaponBundlesLoading--;
		m_titanWeaponBundle = bundle;
	}
	
	private void onTitanCardFail( string bundleName, AssetBundle bundle )
	{
		weaponBundlesLoading--;
		m_titanWeaponBundle = null;
	}
	
	// Called when a new weapon list is retrieved.
	public void SetWeaponList(List<TelneTroWeapon> weaponList, List<TelneTroOrdnance> ordnanceList, int weaponType)
	{
		// A null or empty weapon list is rejected and leaves the previous state in place. The
		// ordnance list is not checked and is used as given.
		if (weaponList == null || weaponList.Count == 0)
		{
			Debug.LogWarning("Attempting to set a nil / empty weapons list in UIStatsWeaponsLogic!");
			return;
		}
		
		// Clears old cards before taking a new list, so repeated calls don't stack entries.
		if ( m_WeaponScrollList != null )
			m_WeaponScrollList.ClearList(true);
		
		m_WeaponList = weaponList;
		m_ordnanceList = ordnanceList;
	
		SetPathAndTitle(weaponType);
		
		// Started by name so that dismissDelegate can stop it by the same name.
		StartCoroutine("onBringIn");	
	}
	
	/// <summary>
	/// Any weaponType other than PILOT is treated as titan, for both the title tag and the
	/// navigation path.
	/// </summary>
	private void SetPathAndTitle(int weaponType)
	{	
		// Set the title based on the weapon type.
		UITitleController.Instance.SetTitleAndShow( weaponType == (int)WEAPON_TYPE.PILOT ? "PILOT WEAPONS" : "TITAN WEAPONS", true );
		
		// Set the navigation path based on the weapon type.
		if ( weaponType == (int)WEAPON_TYPE.PILOT )
		{
			// Passes the method itself rather than a finished string, so the controller can build
			// the path from whichever language is current when it calls it.
			UINavigationPathController.Instance.SetNavPathAndShow( 
				PilotNavPathForCurrentLanguage, true );
		}
		else
		{
			UINavigationPathController.Instance.SetNavPathAndShow( 
				TitanNavPathForCurrentLanguage, true );
		}
	}
	
	private string PilotNavPathForCurrentLanguage()
	{
		return NavPathForCurrentLanguage( (int)WEAPON_TYPE.PILOT );
	}
	
	private string TitanNavPathForCurrentLanguage()
	{
		return NavPathForCurrentLanguage( (int)WEAPON_TYPE.TITAN );
	}
	
	/// <summary>
	/// Joins four localized strings with " &gt; ". Each part is the text for the MAIN MENU, STATS
	/// and PERSONAL_STATS tags and then the weapon-type title.
	/// </summary>
	private string NavPathForCurrentLanguage( int weaponType )
	{
		string mainMenu = LocalizationManager.Instance.GetStringByTag("MAIN MENU");
		string stats = LocalizationManager.Instance.GetStringByTag("STATS");
		string personalStats = LocalizationManager.Instance.GetStringByTag("PERSONAL_STATS");
		string title = LocalizationManager.Instance.GetStringByTag(weaponType == (int)WEAPON_TYPE.PILOT ? "PILOT WEAPONS" : "TITAN WEAPONS");
		return string.Format("{0} > {1} > {2} > {3}", mainMenu, stats, personalStats, title);
	}
	
	/// <summary>
	/// Looks the model id up in the pilot card bundle first and falls back to the titan bundle. It
	/// returns a new instance, or null when neither loaded bundle holds the id. The caller owns the
	/// instance and must destroy it.
	/// </summary>
	private GameObject Get2DWeaponForModelId(string model_id, bool weaponLocked = false)
	{
		GameObject instantiatedPrefab = null;
		if (m_pilotWeaponBundle != null)
		{
			Object prefab = m_pilotWeaponBundle.Load(model_id);
			if (prefab != null)
			{
				instantiatedPrefab = Instantiate(prefab) as GameObject;
			}
		}
		if (instantiatedPrefab == null && m_titanWeaponBundle != null)
		{
			Object prefab = m_titanWeaponBundle.Load(model_id);
			if (prefab != null)
			{
				instantiatedPrefab = Instantiate(prefab) as GameObject;
			}
		}
		return instantiatedPrefab;
	}
	
	/// <summary>
	/// Creates one scroll list entry, so it works only on tablet builds, where m_WeaponScrollList
	/// is set. The card is optional: when no card prefab is found, the entry still gets its radio
	/// button and locked icon.
	/// </summary>
	private void PopulateWeapon(string weaponModelId, bool isFirst, bool isLocked)
	{
		IUIListObject listItem = m_WeaponScrollList.CreateItem(m_WeaponsListItemPrefab);
		
		GameObject weaponCardModel = Get2DWeaponForModelId(weaponModelId);
		if (weaponCardModel != null)
		{
			weaponCardModel.transform.parent = listItem.transform;
			weaponCardModel.transform.localPosition = Vector3.zero;
			// The card is shrunk to 80% inside its list item and given the hologram shader and
			// distortion effect.
			weaponCardModel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			weaponCardModel.renderer.material.shader = Shader.Find("Custom/HologramShader");
			
			HoloDistortion holoDistortionScript = weaponCardModel.AddComponent<HoloDistortion>();	
			weaponCardModel.GetComponent<HoloDistortion>().setupAndTriggerWeaponCard();
			
			if (isLocked == true)
			{
				// Locked cards get a shorter distortion burst, a stronger overlay, no random
				// flicker and 35% alpha.
				holoDistortionScript.distortionBurstTime = 0.5f;
				holoDistortionScript.distortionAmount = 0.05f;
				holoDistortionScript.overlayMinStrength = 0.5f;
				holoDistortionScript.overlayNormalStrength = 0.8f;
				holoDistortionScript.overlayMaxStrength = 1.0f;
				holoDistortionScript.randomFlickerStrength = 0.0f;
				holoDistortionScript.SetMaterialAlpha(0.35f);
			}

			UIListItemContainer uiListItemContainer = listItem.gameObject.GetComponent<UIListItemContainer>();
			if (uiListItemContainer)
			{
				// Scan to find all UI elements for UIScrollTweaks
				uiListItemContainer.ScanChildren();
			}
		}
		
		UIRadioBtn button = listItem.transform.Find("WeaponRadioButton").GetComponent<UIRadioBtn>();
		// Placing every entry's radio button in the list object's group makes selecting one
		// deselect the others.
		button.SetGroup(m_WeaponScrollList.gameObject);
		
		// Show the locked icon only for locked weapons.
		Transform lockedTransform = listItem.transform.Find("WeaponLockedIcon");
		lockedTransform.gameObject.SetActive(isLocked);
		
		// Only the first entry is marked selected and calls UpdateWeaponData(0), so the view opens
		// on the first weapon.
		if (isFirst)
		{
			button.Value = true;
			UpdateWeaponData(0);
		}
		
		// Allow to select the weapon on input
		button.AddInputDelegate(new EZInputDelegate(this.SelectWeaponOnInput));
	}
    
    /// <summary>
    /// Resets the selection to index 0 and builds the selection UI. On tablets this is one list
    /// entry per weapon and then per ordnance, in the same order as the combined index. On phones
    /// it shows index 0 and wires the previous/next buttons with wrap-around.
    /// </summary>
    private void PopulateWeaponList()
    {
		m_CurrentWeaponIndex = 0;
		
		// Tab-specific
		if (BuildInfo.IsTabletBuild())
		{
			bool isFirst = true;
			bool locked = false;
			foreach (TelneTroWeapon weapon in m_WeaponList)
			{
				locked =  TelneTroUnlockController.Instance.IsWeaponLocked(weapon.dataId);
				PopulateWeapon(weapon.model_id, isFirst, locked);
				isFirst = false;
			}
			// Whenever at least one weapon was listed, isFirst is already false here, so ordnance
			// never becomes the initial selection.
			foreach (TelneTroOrdnance ordnance in m_ordnanceList)
			{
				locked =  TelneTroUnlockController.Instance.IsWeaponLocked(ordnance.dataId);
				PopulateWeapon(ordnance.model_id, isFirst, locked);
			}

		}
		else
		{
			UIBtnChangePanel prevBtn = transform.FindChild( "WeaponSelectGroup/ButtonPrevious" ).GetComponent<UIBtnChangePanel>();
			UIBtnChangePanel nextBtn = transform.FindChild( "WeaponSelectGroup/ButtonNext" ).GetComponent<UIBtnChangePanel>();
			
			UpdateWeaponData(0);
			
			// Phone-specific
			prevBtn.SetValueChangedDelegate( delegate(IUIObject x) {
				// Wraps across the combined range. With 5 weapons and 2 ordnance, previous from
				// index 0 gives -1, which becomes 6, and next from 6 gives 7, which becomes 0.
				int prev = m_CurrentWeaponIndex - 1;
				
				if ( prev < 0 )
					prev = m_WeaponList.Count + m_ordnanceList.Count - 1;
				
				UpdateWeaponData(prev);
			});		
			nextBtn.SetValueChangedDelegate( delegate(IUIObject x) {		
				int next = m_CurrentWeaponIndex + 1;
				
				if ( next >= m_WeaponList.Count + m_ordnanceList.Count )
					next = 0;
				
				UpdateWeaponData(next);
			});	
		}
    }

	/// <summary>
	/// Unparents the model before destroying it, so it leaves the weapon transform at once even
	/// though Destroy takes effect at the end of the frame. Unused assets are then released.
	/// </summary>
	private void DestroyInstancedPrefabs()
	{
		if (m_CurrentlyDisplayedWeaponModel != null)
		{
			m_CurrentlyDisplayedWeaponModel.transform.parent = null;
			Destroy (m_CurrentlyDisplayedWeaponModel);
		}
		m_CurrentlyDisplayedWeaponModel = null;
		Resources.UnloadUnusedAssets();
	}

    /// <summary>
    /// Reads the weapon at the current index, so it relies on the index still pointing at the
    /// weapon whose bundle loaded. UpdateWeaponData cancels a loading bundle before it changes the
    /// index, which keeps the two in step.
    /// </summary>
    private void onWeaponModelLoadSuccess(string bundleName, AssetBundle bundle)
    {
		TelneTroWeapon weapon = m_WeaponList[m_CurrentWeaponIndex];
		uint unlockLevel = 0;
		bool isLocked = TelneTroUnlockController.Instance.IsWeaponLocked(weapon.dataId, out unlockLevel);
		
		// Instantiate the model
		m_CurrentlyDisplayedWeaponModel = Instantiate(bundle.Load(weapon.model_id, typeof(GameObject))) as GameObject;
		m_CurrentlyDisplayedWeaponModel.transform.parent = m_WeaponBaseTransform;
		m_CurrentlyDisplayedWeaponModel.transform.localPosition = Vector3.zero;
		m_CurrentlyDisplayedWeaponModel.transform.localRotation = Quaternion.identity;

		// Controller management stuff...
		ModelController modelController = m_CurrentlyDisplayedWeaponModel.AddComponent<ModelController>();
		// Locked weapons still get a ModelController, but it is never given the input surface or
		// panel and never activated.
		if ( !isLocked )
		{
			modelController.inputSurface = m_WeaponModelControllerInputSurface;
			modelController.SetupWithPanelRef( m_StatsWeaponsPanel );
			modelController.Activate();
		}
		
		// Determine whether the bundle can be unloaded, and unload.
		if (FFBundleManager.DoesPlatformSupportUnloadingWhileInUse())
		{
			FFBundleManager.Instance.UnloadBundle(bundleName, false);
		}
		else
		{
			FFBundleReferenceTracker.AddReference(m_CurrentlyDisplayedWeaponModel, bundle);
		}
		
		Resources.UnloadUnusedAssets();
		
		// Turns the render surface and camera back on. UpdateWeaponData switched the camera off
		// and told the effect the model was unloaded before requesting this load.
		HoloDistortion holoDistortionScript = m_RenderSurface.GetComponent<HoloDistortion>();
		m_RenderSurface.gameObject.SetActive(true);
		transform.Find("RenderCamera").gameObject.SetActive(true);
		holoDistortionScript.ModelLoaded();

		m_LockedOverlayBG.gameObject.SetActive(isLocked);
		m_LockedOverlayText.gameObject.SetActive(isLocked);
		
		// Locked weapons get a steady, stronger overlay, rare flicker, 65% surface alpha and the
		// unlock-level text. Unlocked ones get a near-zero normal overlay, more frequent flicker
		// and full alpha.
		if (isLocked)
		{
			holoDistortionScript.overlayMinStrength = 0.4f;
			holoDistortionScript.overlayNormalStrength = 0.4f;
			holoDistortionScript.overlayMaxStrength = 0.5f;
			holoDistortionScript.randomFlickerMinTime = 2.0f;
			holoDistortionScript.randomFlickerMaxTime = 10.0f;
			holoDistortionScript.randomFlickerStrength = 0.05f;
			m_RenderSurface.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 0.65f);
			
			m_LockedOverlayText.Text = TelneTroUnlockController.Instance.GetUnlockLevelLocalizedStringForLevel(unlockLevel);
			m_LockedOverlayText.ResetTargetPrintInString();
		}
		else
		{
			holoDistortionScript.overlayMinStrength = 0.0f;
			holoDistortionScript.overlayNormalStrength = 0.03f;
			holoDistortionScript.overlayMaxStrength = 0.5f;
			holoDistortionScript.randomFlickerStrength = 0.05f;
			holoDistortionScript.randomFlickerMinTime = 0.5f;
			holoDistortionScript.randomFlickerMaxTime = 3.0f;
			m_RenderSurface.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
    }
    
    /// <summary>
    /// Frees assets only. The render camera, switched off before the load, stays off and no model
    /// is shown.
    /// </summary>
    private void onWeaponModelLoadFail(string bundleName, AssetBundle bundle)
    {
		Resources.UnloadUnusedAssets();
    }
    
    /// <summary>
    /// Maps the combined index back to its list and unloads that item's bundle only if it is still
    /// loading; a finished bundle is left alone. With 5 weapons and 2 ordnance, index 6 checks
    /// m_ordnanceList[1], and index 7 or higher matches neither branch and does nothing.
    /// </summary>
    private void TerminateCurrentLoad()
    {
		if (m_CurrentWeaponIndex >= 0)
		{
			if (m_CurrentWeaponIndex < m_WeaponList.Count)
			{
				if (FFBundleManager.Instance.IsBundleLoading(m_WeaponList[m_CurrentWeaponIndex].model_id))
				{
					FFBundleManager.Instance.UnloadBundle(m_WeaponList[m_CurrentWeaponIndex].model_id, true);
				}
			}
			else if (m_CurrentWeaponIndex - m_WeaponList.Count < m_ordnanceList.Count)
			{
				if (FFBundleManager.Instance.IsBundleLoading(m_ordnanceList[m_CurrentWeaponIndex - m_WeaponList.Count].model_id))
				{
					FFBundleManager.Instance.UnloadBundle(m_ordnanceList[m_CurrentWeaponIndex - m_WeaponList.Count].model_id, true);
				}				
			}
			
		}
    }
    
    // Update the weapon's data and model based on the scroll item selected or the previous/next buttons in a phone build.
    //
    //  @param next – (int) - The new index to assume.
    private void UpdateWeaponData(int next)
    {
		// Terminate the current load, if there is one.
		TerminateCurrentLoad();
		
		// Set only after the old load was cancelled, since that cancellation reads the previous
		// index.
		m_CurrentWeaponIndex = next;
		
		// These stay null for an index past both lists, which sends control to the warning at the
		// end.
		string model_id = null;
		string displayName = null;
		string dataId = null;
		bool showHS = true;
		bool showCrit = true;

	   	// Destroy the weapon preview card if it's present
	    if (m_CurrentWeaponPreviewCard != null)
	    {
			Destroy (m_CurrentWeaponPreviewCard);
		}

		// For weapons only the data is gathered here. The model arrives later through the bundle
		// callback.
		if (m_CurrentWeaponIndex < m_WeaponList.Count)
		{
			TelneTroWeapon weaponData = m_WeaponList[m_CurrentWeaponIndex];
			if (weaponData == null)
			{
				Debug.LogWarning("Missing data for weapon at index " +  m_CurrentWeaponIndex.ToString()  +  "!");
				return;
			}
			
			model_id = weaponData.model_id;
			displayName = weaponData.name;
			dataId = weaponData.dataId;
			showHS = weaponData.ShowHS;
			showCrit = weaponData.ShowCrit;
		}
		else if (m_CurrentWeaponIndex < m_WeaponList.Count + m_ordnanceList.Count)
		{
			// For ordnance, headshot and crit stats are forced off, and a 2D card from the
			// already-loaded card bundles replaces the live render surface.
			TelneTroOrdnance ordnanceData = m_ordnanceList[m_CurrentWeaponIndex - m_WeaponList.Count];
			int ordnanceIndex = m_CurrentWeaponIndex - m_WeaponList.Count;
			if (ordnanceData == null)
			{
				Debug.LogWarning("Missing data for weapon at index " +  m_CurrentWeaponIndex.ToString()  +  "!");
				return;
			}
			
			model_id = ordnanceData.model_id;
			displayName = ordnanceData.name;
			dataId = ordnanceData.dataId;
			
			showHS = false;
			showCrit = false;
			
			uint level;
			bool isLocked = TelneTroUnlockController.Instance.IsWeaponLocked(ordnanceData.dataId, out level);
			
			// Shuffle off the live rendering surface, so we don't get errors or problems with it - we're using the original preview card method
			m_RenderSurface.gameObject.SetActive(false);
			// The card is null if neither card bundle loaded or neither holds this id. In that
			// case only the overlay and stats update.
			m_CurrentWeaponPreviewCard = Get2DWeaponForModelId(m_ordnanceList[ordnanceIndex].model_id, isLocked);
			
			m_LockedOverlayBG.gameObject.SetActive(isLocked);
			m_LockedOverlayText.gameObject.SetActive(isLocked);
			// The unlock text is set even for unlocked ordnance; the overlay holding it is simply
			// hidden then.
			m_LockedOverlayText.Text = TelneTroUnlockController.Instance.GetUnlockLevelLocalizedStringForLevel(level);
			m_LockedOverlayText.ResetTargetPrintInString();

			if (m_CurrentWeaponPreviewCard != null)
			{
				m_CurrentWeaponPreviewCard.renderer.material.shader = Shader.Find("Custom/HologramShader");
				HoloDistortion holoDistortionScript = m_CurrentWeaponPreviewCard.AddComponent<HoloDistortion>();	
				holoDistortionScript.setupAndTriggerWeaponCard();

				if (isLocked == true)
				{
					holoDistortionScript.overlayMinStrength = 0.4f;
					holoDistortionScript.overlayNormalStrength = 0.4f;
					holoDistortionScript.overlayMaxStrength = 0.5f;
					holoDistortionScript.randomFlickerMinTime = 2.0f;
					holoDistortionScript.randomFlickerMaxTime = 10.0f;
					holoDistortionScript.randomFlickerStrength = 0.05f;
					m_RenderSurface.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 0.65f);
				}
				else
				{
					holoDistortionScript.overlayMinStrength = 0.0f;
					holoDistortionScript.overlayNormalStrength = 0.03f;
					holoDistortionScript.overlayMaxStrength = 0.5f;
					holoDistortionScript.randomFlickerStrength = 0.05f;
					holoDistortionScript.randomFlickerMinTime = 0.5f;
					holoDistortionScript.randomFlickerMaxTime = 3.0f;
					m_RenderSurface.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				}

				// The card is parented to a per-build anchor and reset to its local origin at unit
				// scale.
				if (BuildInfo.IsTabletBuild())
				{
					m_CurrentWeaponPreviewCard.transform.parent = transform.Find("MainWeaponWindow/WeaponPreviewCardTransform");
				}
				else
				{
					m_CurrentWeaponPreviewCard.transform.parent = transform.Find("WeaponPreviewCardTransform");
				}
				m_CurrentWeaponPreviewCard.transform.localPosition = Vector3.zero;
				m_CurrentWeaponPreviewCard.transform.localRotation = Quaternion.identity;
				m_CurrentWeaponPreviewCard.transform.localScale = Vector3.one;
			}
			 
		}
			
		// dataId is non-null whenever one of the branches above filled it, so this block runs for
		// every in-range item with data.
		if (dataId != null)
		{
			// The camera goes off and the effect is told the model is gone before the old model is
			// destroyed. onWeaponModelLoadSuccess turns them back on.
			transform.Find("RenderCamera").gameObject.SetActive(false);
			m_RenderSurface.GetComponent<HoloDistortion>().ModelUnloaded();

			// Destroy old weapon's instantiated prefabs
			DestroyInstancedPrefabs();
	
			// Load the new bundle, if it wasn't for ordnance. If it is for ordnance, these have already been loaded.
			if (m_CurrentWeaponIndex < m_WeaponList.Count)
			{
				FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, model_id, onWeaponModelLoadSuccess, onWeaponModelLoadFail);
			}

			// Set the title
			m_WeaponNameText.SetLocalizedTextAndTag(displayName);
				
			// Every stat key has the form weaponstats[dataId].field or
			// weaponkillstats[dataId].field. With a dataId of abc, the shots stat reads
			// weaponstats[abc].shotsfired.
			m_ShotsFiredStatText.m_Statistic1Id = "weaponstats[" + dataId + "].shotsfired";
			m_AccuracyStatText.m_Numerator = "weaponstats[" + dataId + "].shotshit";
			m_AccuracyStatText.m_Denominator = "weaponstats[" + dataId + "].shotsfired";
			
			if ( showHS ) {	
				m_HeadshotsStatText.m_Statistic1Id = "weaponstats[" + dataId + "].headshots";
				// Statistic1Id is cleared because the not-applicable branch may have filled it
				// with text for an earlier item. The numerator and denominator then carry the
				// ratio.
				m_HeadshotAccuracyStatText.m_Statistic1Id = null;
				m_HeadshotAccuracyStatText.m_Numerator = "weaponstats[" + dataId + "].headshots";
				m_HeadshotAccuracyStatText.m_Denominator = "weaponstats[" + dataId + "].shotsfired";
			}
			else {
				// Items without headshot tracking, including all ordnance, show the localized
				// not-applicable text in place of a key.
				m_HeadshotsStatText.m_Statistic1Id = LocalizationManager.Instance.GetStringByTag ("STATS_NOT_APPLICABLE");
				m_HeadshotAccuracyStatText.m_Statistic1Id = LocalizationManager.Instance.GetStringByTag ("STATS_NOT_APPLICABLE");
			}
			if ( showCrit )
			{	
				m_CriticalHitsStatText.m_Statistic1Id = "weaponstats["  + dataId + "].crithits";
				m_CriticalHitAccuractStatText.m_Statistic1Id = null;
				m_CriticalHitAccuractStatText.m_Numerator = "weaponstats[" + dataId + "].crithits";
				m_CriticalHitAccuractStatText.m_Denominator = "weaponstats[" + dataId + "].shotsfired";		
			}
			else 
			{
				m_CriticalHitsStatText.m_Statistic1Id = LocalizationManager.Instance.GetStringByTag ("STATS_NOT_APPLICABLE");
				m_CriticalHitAccuractStatText.m_Statistic1Id = LocalizationManager.Instance.GetStringByTag ("STATS_NOT_APPLICABLE");
			}
			
			m_TimeUsedStatText.m_Statistic1Id = "weaponstats[" + dataId + "].hoursequipped";	
			// Marks the hours-equipped value for time display and clears any format string.
			m_TimeUsedStatText.m_TreatStatisticAsTime = true;
			m_TimeUsedStatText.m_FormatString = string.Empty;
			
			m_TotalKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].total";
			m_PilotKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].pilots";                     
			m_GruntKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].grunts";
			m_SpectreKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].spectres";
			m_MarvinKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].marvins";

			// The titan total aggregates the three titan-class keys and is shown through the
			// format string {2}. The per-class texts below bind the same keys one each.
			List<string> titanKillStats = new List<string>();
			titanKillStats.Add("weaponkillstats[" + dataId + "].titans[titan_stryder]");
			titanKillStats.Add("weaponkillstats[" + dataId + "].titans[titan_atlas]");
			titanKillStats.Add("weaponkillstats[" + dataId + "].titans[titan_ogre]");
			m_TitanKillsStatText.m_aggregatedStatistics = titanKillStats;			
			m_TitanKillsStatText.m_FormatString = "{2}";
			m_StryderKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].titans[titan_stryder]";
			m_AtlasKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].titans[titan_atlas]";
			m_OgreKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].titans[titan_ogre]";

			List<string> npcTitanKillStats = new List<string>();
			npcTitanKillStats.Add("weaponkillstats[" + dataId + "].npctitans[titan_stryder]");
			npcTitanKillStats.Add("weaponkillstats[" + dataId + "].npctitans[titan_atlas]");
			npcTitanKillStats.Add("weaponkillstats[" + dataId + "].npctitans[titan_ogre]");
			m_NPCTitanKillsStatText.m_aggregatedStatistics = npcTitanKillStats;
			m_NPCTitanKillsStatText.m_FormatString = "{2}";
			m_NPCStryderKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].npctitans[titan_stryder]";
			m_NPCAtlasKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].npctitans[titan_atlas]";
			m_NPCOgreKillsStatText.m_Statistic1Id = "weaponkillstats[" + dataId + "].npctitans[titan_ogre]";
			
			// Force a text update, don't wait for the LateUpdate.
			
			m_ShotsFiredStatText.UpdateText();
			m_AccuracyStatText.UpdateText();
			m_HeadshotsStatText.UpdateText();
			m_HeadshotAccuracyStatText.UpdateText();
			m_CriticalHitsStatText.UpdateText();
			m_CriticalHitAccuractStatText.UpdateText();
			m_TimeUsedStatText.UpdateText();
			m_TotalKillsStatText.UpdateText();
			m_PilotKillsStatText.UpdateText();
			m_GruntKillsStatText.UpdateText();
			m_SpectreKillsStatText.UpdateText();
			m_MarvinKillsStatText.UpdateText();
			m_TitanKillsStatText.UpdateText();
			m_StryderKillsStatText.UpdateText();
			m_AtlasKillsStatText.UpdateText();
			m_OgreKillsStatText.UpdateText();
			m_NPCTitanKillsStatText.UpdateText();
			m_NPCStryderKillsStatText.UpdateText();
			m_NPCAtlasKillsStatText.UpdateText();
			m_NPCOgreKillsStatText.UpdateText();
			
		}
		else
		{
			// Reached when the index is beyond both lists. The index has already been stored, so
			// later previous/next steps start from it.
			Debug.LogWarning("Attempting to update to an out-of-bounds weapon index! Index = " + m_CurrentWeaponIndex.ToString() + ", weapon count = " + m_WeaponList.Count.ToString());
		}
    }

	/// <summary>
	/// Only taps select an item. Other pointer events on a card's radio button are ignored.
	/// </summary>
	private void SelectWeaponOnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SelectWeaponFromObject(ptr.targetObj);
		}
	}	

	/// <summary>
	/// The radio button's parent holds the list item container, whose Index equals the combined
	/// index because entries were added weapons first and then ordnance. A wrong object type is
	/// only logged, and the lookup still proceeds. Tapping the current item does nothing, so its
	/// model is not reloaded.
	/// </summary>
	private void SelectWeaponFromObject(IUIObject obj)
	{
		if(obj.GetType() != typeof(UIRadioBtn))
		{
			Debug.LogWarning("Stat weapon being selected from something that isn't a list object!");
		}
		
		GameObject targetGO = obj.transform.parent.gameObject;
		UIListItemContainer listItem = targetGO.GetComponent<UIListItemContainer>();
		if (m_CurrentWeaponIndex != listItem.Index)
		{
			UpdateWeaponData(listItem.Index);
		}
	}
}
