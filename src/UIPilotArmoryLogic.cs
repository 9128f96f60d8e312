/*
 * Drives the pilot armory screen: when its panel comes in, it shows one pilot type at a time,
 * fills text and icon slots from universe data, and loads the pilot model and weapon cards from
 * asset bundles without waiting for them. The pilot type list arrives through a data-loaded
 * callback. The current index, gender and team together name the bundle being loaded, so they
 * change only inside UpdatePilotTypeData, which first aborts the pending load. Window buttons hand
 * off to the weapons or abilities panels with the pilot's own loadout preselected, and leaving for
 * those sub-panels skips the background pop done on other dismissals. Back and next buttons step
 * through each type as male, then female.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using TelneTro;

public class UIPilotArmoryLogic : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////
	// SINGLETON INSTANCE
	private static UIPilotArmoryLogic sUIPilotArmoryLogic = null;
	/// <summary>
	/// Returns whichever instance last ran Awake, and null before any Awake has run.
	/// </summary>
	public static UIPilotArmoryLogic Instance {
		get { 
			return sUIPilotArmoryLogic;
		}
	}
	private UIPilotArmoryLogic() { }
	private void Awake()
	{
		sUIPilotArmoryLogic = this;
	}
	//////////////////////////////////////////////////////////////////
	
	public UIPanel m_PilotTypePanel;
	/// <summary>
	/// This field and m_AbilitiesPanel are used only to reach the UIPanelManager on their parent,
	/// which brings in the target panel by name.
	/// </summary>
	public UIPanel m_WeaponsPanel;
	public UIPanel m_AbilitiesPanel;
	
	/// <summary>
	/// Render surface and camera that show the pilot model. They are kept inactive while a model
	/// loads and while the pilot type is locked.
	/// </summary>
	private Transform m_renderSurfaceTransform;
	private Transform m_renderCameraTransform;
	
	private Transform m_PilotBaseTransform;
	/// <summary>
	/// Instance of the model from the last successful load. It is null while no model is shown and
	/// is destroyed on every change of type or gender.
	/// </summary>
	private GameObject m_CurrentlyDisplayedPilot;
	/// <summary>
	/// Handed to each loaded model's ModelController as its input surface.
	/// </summary>
	private GameObject m_PilotModelControllerInputSurface;
	
	/// <summary>
	/// These four buttons open the weapons or abilities panel without preselecting the pilot's
	/// loadout.
	/// </summary>
	private UIBtnChangePanel m_PrimaryWeaponsPanelChangeBtn;
	private UIBtnChangePanel m_SidearmWeaponsPanelChangeBtn;
	private UIBtnChangePanel m_AntiTitanWeaponsPanelChangeBtn;
	private UIBtnChangePanel m_AbilitiesPanelChangeBtn;
	
	private GameObject m_MainWeaponWindow;
	private GameObject m_MainWeaponImage;
	/// <summary>
	/// Parent for the main weapon card instance. m_MainWeaponImage stays null until the weapon card
	/// bundle has loaded.
	/// </summary>
	private Transform m_MainWeaponImageTransform;
	private LocalizedSpriteText m_MainWeaponNameText;
	private LocalizedSpriteText m_MainWeaponDescriptionText;
	private LocalizedSpriteText m_MainWeaponAttachmentTypeText;
	private LocalizedSpriteText m_MainWeaponModTypeText;
	/// <summary>
	/// Opens the primary weapons panel with the pilot's preset weapon, mod and attachment selected.
	/// </summary>
	private UIBtnChangePanel m_MainWeaponWindowBtn;
	/// <summary>
	/// Cleared when leaving for a weapons or abilities sub-panel, so the next dismiss leaves the
	/// background stack alone. dismissStartDelegate sets it back to true after every dismiss.
	/// </summary>
	private bool m_usePopAndRestoreBg = true;
	
	/// <summary>
	/// Icons whose materials receive the current mod and attachment textures in
	/// UpdatePilotTypeData.
	/// </summary>
	private UIStateToggleBtn m_MainWeaponModIcon;
	private UIStateToggleBtn m_MainWeaponAttachmentIcon;

	
	private GameObject m_AntiTitanWeaponWindow;
	private GameObject m_AntiTitanWeaponImage;
	private Transform m_AntiTitanWeaponImageTransform;
	private LocalizedSpriteText m_AntiTitanWeaponNameText;
	private LocalizedSpriteText m_AntiTitanWeaponDescriptionText;
	private UIBtnChangePanel m_AntiTitanWeaponWindowBtn;
	
	private GameObject m_SidearmWindow;
	private GameObject m_SidearmImage;
	private Transform m_SidearmImageTransform;
	private LocalizedSpriteText m_SidearmNameText;
	private LocalizedSpriteText m_SidearmDescriptionText;
	private UIBtnChangePanel m_SidearmWindowBtn;
	
	private GameObject m_OrdinanceWindow;
	private LocalizedSpriteText m_OrdnanceTypeText;
	private UIBtnChangePanel m_OrdnanceWindowBtn;
	
	private UIStateToggleBtn m_OrdnanceIcon;
	
	private GameObject m_SpecialAbilityWindow;
	private LocalizedSpriteText m_SpecialAbilityTypeText;
	private UIBtnChangePanel m_SpecialAbilityWindowBtn;
	
	private UIStateToggleBtn m_SpecialAbilityIcon;
	
	private GameObject m_GearWindow;
	private LocalizedSpriteText m_GearType1Text;
	private LocalizedSpriteText m_GearType2Text;
	private UIBtnChangePanel m_GearSlot1WindowBtn;
	private UIBtnChangePanel m_GearSlot2WindowBtn;
	
	private UIStateToggleBtn m_GearSlot1Icon;
	private UIStateToggleBtn m_GearSlot2Icon;
	
	/// <summary>
	/// Shown only while the current pilot type is locked, together with the required-level text.
	/// </summary>
	private UIButton m_LockedOverlayBG;
	private LocalizedSpriteText m_LockedOverlayText;
	
	private UIButton m_PilotBackBtn;
	private UIButton m_PilotNextBtn;
	private LocalizedSpriteText m_PilotNameText;
	/// <summary>
	/// Starts empty, so index range checks fail with a warning instead of throwing until LoadData
	/// replaces the list.
	/// </summary>
	private List<PilotType> m_PilotTypeList = new List<PilotType>();
	
	private GameObject m_PilotNameBG;
	
	/// <summary>
	/// On phone layouts these buttons stand in for the always-visible windows, and each one opens a
	/// single window over m_BackgroundMask.
	/// </summary>
	private GameObject m_PhoneWindowButtonGroup;
	private UIBtnChangePanel m_AntiTitanWeaponButton;
	private UIBtnChangePanel m_GearButton;
	private UIBtnChangePanel m_MainWeaponButton;
	private UIBtnChangePanel m_OrdinanceButton;
	private UIBtnChangePanel m_SidearmButton;
	private UIBtnChangePanel m_SpecialAbilityButton;
	
	/// <summary>
	/// Mask shown behind an open phone window. Its button action closes all windows.
	/// </summary>
	private GameObject m_BackgroundMask;
	private GameObject m_LoadSpinner;
	
	/// <summary>
	/// Resolves a path relative to m_PilotTypePanel, logging an error and returning null when the
	/// child is absent. Start chains calls on every result, so each child looked up there must
	/// exist in the panel hierarchy.
	/// </summary>
	private Transform Find(string child)
	{
		Transform result = m_PilotTypePanel.transform.FindChild(child);
		if (result == null)
		{
			Debug.LogError("ERROR: Missing " + child + " in " + m_PilotTypePanel.name);
		}
		return result;
	}
	
	/// <summary>
	/// Hooks up the data callback and the panel transitions, caches every child by path, and wires
	/// the buttons. The transition delegates rely on these cached fields.
	/// </summary>
	private void Start () 
	{
		// Register to have our class data loaded when ready.
		UniverseDataManager.Instance.RegisterUniverseDataLoadedCallback( LoadData );
		
		// Bring-in prepares and loads the current pilot. Dismiss start restores the background and
		// detaches the render texture. Dismiss end aborts loads and destroys instances.
		m_PilotTypePanel.GetTransition( UIPanelManager.SHOW_MODE.BringInForward ).AddTransitionStartDelegate( bringinDelegate );
		m_PilotTypePanel.GetTransition( UIPanelManager.SHOW_MODE.DismissForward ).AddTransitionStartDelegate( dismissStartDelegate );
		m_PilotTypePanel.GetTransition( UIPanelManager.SHOW_MODE.DismissForward ).AddTransitionEndDelegate( dismissEndDelegate );

		m_renderSurfaceTransform = Find("RenderSurface");
		m_renderCameraTransform = Find("RenderCamera");
		
		m_LoadSpinner = Find("SpinnerParent").gameObject;
		// Hidden at startup. bringinDelegate shows it, and both model load callbacks hide it.
		m_LoadSpinner.SetActive(false);
		
		m_PilotBaseTransform = Find("PilotTransform").transform;
		m_CurrentlyDisplayedPilot = null;
		m_PilotModelControllerInputSurface = Find("InputSurfaceQuad").gameObject;
		
		// Early UI Fetch and setup
		m_PrimaryWeaponsPanelChangeBtn = Find("ButtonPilotWeapons").GetComponent<UIBtnChangePanel>();
		m_SidearmWeaponsPanelChangeBtn = Find("ButtonPilotSidearm").GetComponent<UIBtnChangePanel>();
		m_AntiTitanWeaponsPanelChangeBtn = Find("ButtonPilotAntiTitan").GetComponent<UIBtnChangePanel>();
		m_AbilitiesPanelChangeBtn = Find("ButtonPilotAbilities").GetComponent<UIBtnChangePanel>();
		
		string prefix = "WindowGroup/MainWeaponWindow/";
		m_MainWeaponWindow = Find("WindowGroup/MainWeaponWindow").gameObject;
		// The weapon card instances are created later, by onWeaponCardSuccess.
		m_MainWeaponImage = null;
		m_MainWeaponImageTransform = Find(prefix + "WeaponPrefabTransform").transform;
		m_MainWeaponNameText = Find(prefix + "WeaponNameText").GetComponent<LocalizedSpriteText>();
		m_MainWeaponDescriptionText = Find(prefix + "DescriptionText").GetComponent<LocalizedSpriteText>();
		m_MainWeaponAttachmentTypeText = Find(prefix + "AttachmentTypeText").GetComponent<LocalizedSpriteText>();
		m_MainWeaponModTypeText = Find(prefix + "ModTypeText").GetComponent<LocalizedSpriteText>();
		m_MainWeaponWindowBtn = Find(prefix + "ButtonPrimaryWeaponWindow").GetComponent<UIBtnChangePanel>();
		
		m_MainWeaponModIcon = Find(prefix + "WeaponModificationImage").GetComponent<UIStateToggleBtn>();
		m_MainWeaponAttachmentIcon = Find(prefix + "WeaponAttachmentImage").GetComponent<UIStateToggleBtn>();
		
		prefix = "WindowGroup/AntiTitanWeaponWindow/";
		m_AntiTitanWeaponWindow = Find("WindowGroup/AntiTitanWeaponWindow").gameObject;
		m_AntiTitanWeaponImage = null;
		m_AntiTitanWeaponImageTransform = Find(prefix + "WeaponPrefabTransform").transform;
		m_AntiTitanWeaponNameText = Find(prefix + "WeaponNameText").GetComponent<LocalizedSpriteText>();
		m_AntiTitanWeaponDescriptionText = Find(prefix + "DescriptionText").GetComponent<LocalizedSpriteText>();
		m_AntiTitanWeaponWindowBtn = Find(prefix + "ButtonAntiTitanWeaponWindow").GetComponent<UIBtnChangePanel>();
		
		prefix = "WindowGroup/SidearmWindow/";
		m_SidearmWindow = Find("WindowGroup/SidearmWindow").gameObject;
		m_SidearmImage = null;
		m_SidearmImageTransform = Find(prefix + "WeaponPrefabTransform").transform;
		m_SidearmNameText = Find(prefix + "WeaponNameText").GetComponent<LocalizedSpriteText>();
		m_SidearmDescriptionText = Find(prefix + "DescriptionText").GetComponent<LocalizedSpriteText>();
		m_SidearmWindowBtn = Find(prefix + "ButtonSidearmWindow").GetComponent<UIBtnChangePanel>();
		
		m_OrdinanceWindow = Find("WindowGroup/OrdinanceWindow").gameObject;
		m_OrdnanceTypeText = Find("WindowGroup/OrdinanceWindow/OrdinanceTypeText").GetComponent<LocalizedSpriteText>();
		m_OrdnanceWindowBtn = Find("WindowGroup/OrdinanceWindow/ButtonOrdnanceWindow").GetComponent<UIBtnChangePanel>();
		
		m_OrdnanceIcon = Find("WindowGroup/OrdinanceWindow/OrdnanceImage").GetComponent<UIStateToggleBtn>();
		
		m_SpecialAbilityWindow = Find("WindowGroup/SpecialAbilityWindow").gameObject;
		m_SpecialAbilityTypeText = Find("WindowGroup/SpecialAbilityWindow/SpecialAbilityTypeText").GetComponent<LocalizedSpriteText>();
		m_SpecialAbilityWindowBtn = Find("WindowGroup/SpecialAbilityWindow/ButtonAbilityWindow").GetComponent<UIBtnChangePanel>();
		
		m_SpecialAbilityIcon = Find("WindowGroup/SpecialAbilityWindow/SpecialAbilityImage").GetComponent<UIStateToggleBtn>();
		
		prefix = "WindowGroup/GearWindow/";
		m_GearWindow = Find("WindowGroup/GearWindow").gameObject;
		m_GearType1Text = Find(prefix + "Gear1TypeTect").GetComponent<LocalizedSpriteText>();
		m_GearType2Text = Find(prefix + "Gear2TypeText").GetComponent<LocalizedSpriteText>();
		m_GearSlot1WindowBtn = Find(prefix + "ButtonGearSlot1Window").GetComponent<UIBtnChangePanel>();
		m_GearSlot2WindowBtn = Find(prefix + "ButtonGearSlot2Window").GetComponent<UIBtnChangePanel>();
		
		m_GearSlot1Icon = Find(prefix + "Gear1Image").GetComponent<UIStateToggleBtn>();
		m_GearSlot2Icon = Find(prefix + "Gear2Image").GetComponent<UIStateToggleBtn>();
		
		m_LockedOverlayBG = Find("LockedOverlayBG").GetComponent<UIButton>();
		m_LockedOverlayText = Find("LockedOverlayText").GetComponent<LocalizedSpriteText>();
		
		m_PilotBackBtn = Find("ButtonPreviousPilot").GetComponent<UIButton>();
		m_PilotNextBtn = Find("ButtonNextPilot").GetComponent<UIButton>();
		m_PilotNameText = Find("PilotNameText").GetComponent<LocalizedSpriteText>();
		
		m_PilotNameBG = Find("PilotNameBG").gameObject;
		
		m_PhoneWindowButtonGroup = Find("WindowButtonGroup").gameObject;
		m_AntiTitanWeaponButton = Find("WindowButtonGroup/ButtonAntiTitanWeapon").GetComponent<UIBtnChangePanel>();
		m_GearButton = Find("WindowButtonGroup/ButtonGear").GetComponent<UIBtnChangePanel>();
		m_MainWeaponButton = Find("WindowButtonGroup/ButtonMainWeapon").GetComponent<UIBtnChangePanel>();
		m_OrdinanceButton = Find("WindowButtonGroup/ButtonOrdinance").GetComponent<UIBtnChangePanel>();
		m_SidearmButton = Find("WindowButtonGroup/ButtonSidearm").GetComponent<UIBtnChangePanel>();
		m_SpecialAbilityButton = Find("WindowButtonGroup/ButtonSpecialAbility").GetComponent<UIBtnChangePanel>();
		
		m_BackgroundMask = Find("BGMask").gameObject;
		// Tapping the mask closes every window.
		m_BackgroundMask.GetComponent<UIStateToggleBtn>().AddButtonActionDelegate(DismissWindow);
		
		// Set up delegates
		// Main weapons
		m_PrimaryWeaponsPanelChangeBtn.AddValueChangedDelegate(PrimaryWeaponButtonDelegate);
		// A panel button opens the list without preselection, while the matching window button
		// opens it with the pilot's loadout preselected. The same pairing holds for sidearm,
		// anti-titan and abilities below.
		m_MainWeaponWindowBtn.AddValueChangedDelegate(PrimaryWeaponWindowBtnDelegate);
		// Sidearm
		m_SidearmWeaponsPanelChangeBtn.AddValueChangedDelegate(SidearmButtonDelegate);
		m_SidearmWindowBtn.AddValueChangedDelegate(SidearmWindowBtnDelegate);
		// Anti-titan
		m_AntiTitanWeaponsPanelChangeBtn.AddValueChangedDelegate(AntiTitanWeaponButtonDelegate);
		m_AntiTitanWeaponWindowBtn.AddValueChangedDelegate(AntiTitanWeaponWindowBtnDelegate);
		// Special
		m_AbilitiesPanelChangeBtn.AddValueChangedDelegate(AbilitiesButtonDelegate);
		m_SpecialAbilityWindowBtn.AddValueChangedDelegate(SpecialAbilityWindowBtnDelegate);
		// Ordinance
		m_OrdnanceWindowBtn.AddValueChangedDelegate(OrdnanceWindowBtnDelegate);
		// Gear
		m_GearSlot1WindowBtn.AddValueChangedDelegate(GearSlot1WindowBtnDelegate);
		// Slot 2 differs only in passing useGearSlot2, so the abilities panel preselects gear2
		// instead of gear1.
		m_GearSlot2WindowBtn.AddValueChangedDelegate(GearSlot2WindowBtnDelegate);
		
		// Main
		m_PilotBackBtn.AddValueChangedDelegate(PreviousPilotType);
		// Both buttons step through the order type 0 male, type 0 female, type 1 male and so on,
		// wrapping at either end.
		m_PilotNextBtn.AddValueChangedDelegate(NextPilotType);
	}
	
	/// <summary>
	/// Replaces the whole list when universe data finishes loading. m_CurrentPilotTypeIndex is not
	/// reset here.
	/// </summary>
	private void LoadData()
	{
		m_PilotTypeList = UniverseDataManager.Instance.GetAllPilotTypes();
	}
	
	/// <summary>
	/// Index into m_PilotTypeList, starting at 0. With the gender and team below it names the model
	/// bundle, so TerminateCurrentLoad and onPilotModelLoadSuccess must see the values the load was
	/// started with.
	/// </summary>
	private int m_CurrentPilotTypeIndex;
	private bool m_CurrentlyDisplayedPilotIsMale = true;
	/// <summary>
	/// Team captured when a load starts rather than read from GameState later, so the bundle name
	/// stays the same even if the current team changes mid-load.
	/// </summary>
	private GameState.Team m_CurrentlyDisplayedPilotTeam;
	
	/// <summary>
	/// Runs as the pilots panel starts coming in. It readies the render texture, points both
	/// sub-panels back to this panel, sets the title and path, and reloads the current pilot with a
	/// background push allowed.
	/// </summary>
	private void bringinDelegate( EZTransition transition )
	{
		// Attaches the texture first, then deactivates the renderer, leaving it to be activated whenever it's needed.
		m_renderSurfaceTransform.gameObject.GetComponent<RenderSurface>().AttachRenderTexture();
		// Stays inactive until onPilotModelLoadSuccess turns it on for an unlocked pilot.
		// UpdateUIForPilotTypeLockedStatus reads this state to decide whether the spinner follows
		// the lock.
		m_renderSurfaceTransform.gameObject.SetActive(false);
		
		UIWeaponsArmoryLogic.Instance.SetPanelToBackOutTo( m_PilotTypePanel );
		UIAbilitiesLogic.Instance.SetPanelToBackOutTo( m_PilotTypePanel );
		
		UITitleController.Instance.SetTitleAndShow( "PILOTS" );
		// Passed as a method rather than as a finished string.
		UINavigationPathController.Instance.SetNavPathAndShow( NavPathForCurrentLanguage );
		
		// Reloads the remembered index and gender, so coming back to the panel shows the same
		// pilot as before.
		UpdatePilotTypeData(m_CurrentPilotTypeIndex, m_CurrentlyDisplayedPilotIsMale, true);
		
		m_BackgroundMask.gameObject.SetActive(false);
		
		if (BuildInfo.IsPhoneBuild())
		{
			SetUpPhoneUI();
		}
		
		// Shown after the update, so it appears even if the locked-status check left it hidden.
		// The load callbacks hide it again.
		m_LoadSpinner.SetActive(true);
	}
	
	/// <summary>
	/// Joins four localized tags with " &gt; ", in whatever language is current at call time.
	/// </summary>
	private string NavPathForCurrentLanguage()
	{
		return string.Format("{0} > {1} > {2} > {3}",
			LocalizationManager.Instance.GetStringByTag("MAIN MENU"),
			LocalizationManager.Instance.GetStringByTag("INTEL"),
			LocalizationManager.Instance.GetStringByTag("ARMORY"),
			LocalizationManager.Instance.GetStringByTag("PILOTS")
		);
	}

	/// <summary>
	/// Pops the background only when leaving for somewhere other than a weapons or abilities
	/// sub-panel, then re-arms the flag for the next dismissal.
	/// </summary>
	private void dismissStartDelegate( EZTransition transition )
	{
		if (m_usePopAndRestoreBg)
		{
			BackgroundUILogic.Instance.PopAndRestoreBgImages();
		}
		
		m_usePopAndRestoreBg = true;

		// Paired with AttachRenderTexture in bringinDelegate.
		m_renderSurfaceTransform.GetComponent<RenderSurface>().DetachRenderTexture();
	}

	/// <summary>
	/// Once the panel has gone, aborts any model or weapon card load still running and destroys
	/// every instance, weapon cards included.
	/// </summary>
	private void dismissEndDelegate( EZTransition transition )
	{
		TerminateCurrentLoad(true);
		DestroyInstancedPrefabs(true);		
	}
	
	/// <summary>
	/// Always destroys the pilot instance, and destroys the three weapon card instances only when
	/// destroyWeapons is true. Each field is nulled so that later null checks and loads start
	/// fresh. The cards are kept when only the gender changes, because they depend on the pilot
	/// type alone.
	/// </summary>
	private void DestroyInstancedPrefabs(bool destroyWeapons = true)
	{
		if (m_CurrentlyDisplayedPilot != null)
		{
			Destroy(m_CurrentlyDisplayedPilot);
		}
		m_CurrentlyDisplayedPilot = null;
		
		if (destroyWeapons)
		{
			if (m_MainWeaponImage != null)
			{
				Destroy(m_MainWeaponImage);	
			}
			m_MainWeaponImage = null;
			
			if (m_AntiTitanWeaponImage != null)
			{
				Destroy(m_AntiTitanWeaponImage);	
			}
			m_AntiTitanWeaponImage = null;
			
			if (m_SidearmImage != null)
			{
				Destroy(m_SidearmImage);	
			}
			m_SidearmImage = null;
		}
		
		// Unload resources that are no longer in use to claim memory.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Phone layout: hides all six windows and shows the button group that opens them one at a
	/// time. Tablet builds return early and keep the windows visible.
	/// </summary>
	private void SetUpPhoneUI()
	{
		if (BuildInfo.IsTabletBuild())
		{
			return;
		}
		
		m_MainWeaponWindow.SetActive(false);
		m_AntiTitanWeaponWindow.SetActive(false);
		m_GearWindow.SetActive(false);
		m_OrdinanceWindow.SetActive(false);
		m_SidearmWindow.SetActive(false);
		m_SpecialAbilityWindow.SetActive(false);
		
		m_PilotNameBG.SetActive(true);
		m_PhoneWindowButtonGroup.SetActive(true);
		
		m_AntiTitanWeaponButton.AddValueChangedDelegate(ShowAntiTitanWeaponWindow);
		m_GearButton.AddValueChangedDelegate(ShowGearWindow);
		m_MainWeaponButton.AddValueChangedDelegate(ShowMainWeaponWindow);
		m_OrdinanceButton.AddValueChangedDelegate(ShowOrdinanceWindow);
		m_SidearmButton.AddValueChangedDelegate(ShowSidearmWindow);
		m_SpecialAbilityButton.AddValueChangedDelegate(ShowSpecialAbilityWindow);
	}
	
	/// <summary>
	/// Each Show method raises the mask first, so a tap outside the window reaches DismissWindow.
	/// </summary>
	private void ShowAntiTitanWeaponWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
        m_AntiTitanWeaponWindow.SetActive(true);
	}
	
	private void ShowGearWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
        m_GearWindow.SetActive(true);
	}
	
	private void ShowMainWeaponWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
        m_MainWeaponWindow.SetActive(true);
	}
	
	private void ShowOrdinanceWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
        m_OrdinanceWindow.SetActive(true);
	}
	
	private void ShowSidearmWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
        m_SidearmWindow.SetActive(true);
	}
	
	private void ShowSpecialAbilityWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
        m_SpecialAbilityWindow.SetActive(true);
	}
	
	/// <summary>
	/// Hides the mask and all six windows, whichever one is open. It is public and wired to the
	/// mask's button action.
	/// </summary>
	public void DismissWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(false);
		m_MainWeaponWindow.SetActive(false);
		m_AntiTitanWeaponWindow.SetActive(false);
		m_GearWindow.SetActive(false);
		m_OrdinanceWindow.SetActive(false);
		m_SidearmWindow.SetActive(false);
		m_SpecialAbilityWindow.SetActive(false);
	}
	
	/// <summary>
	/// Must run before the index, gender or team change, because it rebuilds the bundle name of the
	/// load in flight from them. Only bundles still loading are unloaded. The weapon card load is
	/// aborted only when weaponCards is true, matching the cases where UpdatePilotTypeData starts a
	/// new card load.
	/// </summary>
	private void TerminateCurrentLoad(bool weaponCards)
	{
		if (m_CurrentPilotTypeIndex >= 0 && m_CurrentPilotTypeIndex < m_PilotTypeList.Count)
		{
			PilotType pilotType = m_PilotTypeList[m_CurrentPilotTypeIndex];
			var bundleName = GetPilotModelName(pilotType, m_CurrentlyDisplayedPilotTeam, m_CurrentlyDisplayedPilotIsMale);
			if (FFBundleManager.Instance.IsBundleLoading( bundleName ))
			{
				FFBundleManager.Instance.UnloadBundle( bundleName, true );
			}
			
			if (weaponCards && FFBundleManager.Instance.IsBundleLoading("PilotWeaponCards"))
			{
				FFBundleManager.Instance.UnloadBundle( "PilotWeaponCards", true );
			}
		}
	}
	
	/// <summary>
	/// Fills the weapons panel with every primary pilot weapon. When asked, it preselects the
	/// pilot's main weapon, mod and attachment before bringing the panel in.
	/// </summary>
	private void BringInPrimaryWeaponsPanel(bool usePilotPresetWeapon)
		{
			// Leaving for a sub-panel, so dismissStartDelegate keeps the background stack.
			m_usePopAndRestoreBg = false;
			
			List<TelneTroWeapon> allWeapons = UniverseDataManager.Instance.GetAllPilotWeapons().Cast<TelneTroWeapon>().ToList();
			List<TelneTroWeapon> primaryWeapons = UniverseDataManager.Instance.GetAllWeaponsOfCategory(allWeapons, TelneTroWeapon.WEAPON_CATEGORY.PRIMARY);
			
			UIWeaponsArmoryLogic.Instance.SetWeaponListAndNavPath(primaryWeapons, UIWeaponsArmoryLogic.WeaponClass.CLASS_PILOT_PRIMARY);
			
			if (usePilotPresetWeapon)
			{
				PilotType pilotType = m_PilotTypeList[m_CurrentPilotTypeIndex];
				
				// First set the currently selected weapon based on the data of the current pilot
				PilotWeapon pilotWeapon = UniverseDataManager.Instance.GetPilotWeapon(pilotType.main_weapon);
				
				// Matches by model_id and falls back to index 0 when the pilot's weapon is not in
				// the list. Example: if the pilot's weapon is the third primary, vectorIndex
				// becomes 2.
				int vectorIndex = 0;
				for (int i = 0; i < primaryWeapons.Count(); ++i)
				{
					if (pilotWeapon.model_id.Equals(primaryWeapons[i].model_id))
					{
						vectorIndex = i;
						break;
					}
				}
				UIWeaponsArmoryLogic.Instance.SetCurrentWeaponForWeaponClass(vectorIndex, UIWeaponsArmoryLogic.WeaponClass.CLASS_PILOT_PRIMARY);
				
				// Select mod and attachment preset as well, if any. Default to stock.
				vectorIndex = -1; // stock
				// -1 means stock. It stays -1 when the pilot has no mod tag or the tag matches
				// none of this weapon's mods.
				if (pilotType.mod != null && pilotType.mod.Length > 0)
				{
					List<TelneTroModOrAttachment> weaponMods = UniverseDataManager.Instance.GetAllModsForWeapon(pilotWeapon);
					for (int i = 0; i < weaponMods.Count; ++i)
					{
						if (pilotType.mod.Equals(weaponMods[i].dataId))
						{
							vectorIndex = i;
							break;
						}
					}
				}
				// The index counts only this weapon's mods, matched by dataId, not all mods in the
				// data.
				UIWeaponsArmoryLogic.Instance.SetCurrentModIndex(vectorIndex);
				
				// Then update the attachment
				vectorIndex = -1; // stock
				// Attachments follow the same rule: -1 for stock when the tag is empty or
				// unmatched, otherwise the position among this weapon's attachments.
				if (pilotType.attachment != null && pilotType.attachment.Length > 0)
				{
					List<TelneTroModOrAttachment> weaponAttachments = UniverseDataManager.Instance.GetAllAttachmentsForWeapon(pilotWeapon);
					for (int i = 0; i < weaponAttachments.Count; ++i)
					{
						if (pilotType.attachment.Equals(weaponAttachments[i].dataId))
						{
							vectorIndex = i;
							break;
						}
					}
				}
				UIWeaponsArmoryLogic.Instance.SetCurrentAttachmentIndex(vectorIndex);
			}

			// Now enable the panel - important to do after the weapon list is set.
			m_WeaponsPanel.transform.parent.GetComponent<UIPanelManager>().BringIn( "ArmoryWeaponsPanelRT" );
		}
		
		/// <summary>
		/// Same flow as the primary panel, but for sidearms and with no mod or attachment
		/// selection.
		/// </summary>
		private void BringInSidearmWeaponsPanel(bool usePilotPresetWeapon)
		{
			m_usePopAndRestoreBg = false;
			
			List<TelneTroWeapon> allWeapons = UniverseDataManager.Instance.GetAllPilotWeapons().Cast<TelneTroWeapon>().ToList();
			List<TelneTroWeapon> sideArmWeapons = UniverseDataManager.Instance.GetAllWeaponsOfCategory(allWeapons, TelneTroWeapon.WEAPON_CATEGORY.SIDEARM);
			
			UIWeaponsArmoryLogic.Instance.SetWeaponListAndNavPath(sideArmWeapons, UIWeaponsArmoryLogic.WeaponClass.CLASS_PILOT_SIDEARM);
			
			if (usePilotPresetWeapon)
			{
				PilotType pilotType = m_PilotTypeList[m_CurrentPilotTypeIndex];
				
				// First set the currently selected weapon based on the data of the current pilot
				PilotWeapon pilotWeapon = UniverseDataManager.Instance.GetPilotWeapon(pilotType.sidearm);
				
				// Falls back to index 0, the first sidearm, when the pilot's sidearm model_id
				// matches none in the list.
				int vectorIndex = 0;
				for (int i = 0; i < sideArmWeapons.Count(); ++i)
				{
					if (pilotWeapon.model_id.Equals(sideArmWeapons[i].model_id))
					{
						vectorIndex = i;
						break;
					}
				}
				UIWeaponsArmoryLogic.Instance.SetCurrentWeaponForWeaponClass(vectorIndex, UIWeaponsArmoryLogic.WeaponClass.CLASS_PILOT_SIDEARM);
			}
			
			// Now enable the panel - important to do after the weapon list is set.
			m_WeaponsPanel.transform.parent.GetComponent<UIPanelManager>().BringIn( "ArmoryWeaponsPanelRT" );
		}
		
		/// <summary>
		/// Same flow as the sidearm panel, but for anti-titan weapons.
		/// </summary>
		private void BringInAntiTitanWeaponsPanel(bool usePilotPresetWeapon)
		{
			m_usePopAndRestoreBg = false;
			
			List<TelneTroWeapon> allWeapons = UniverseDataManager.Instance.GetAllPilotWeapons().Cast<TelneTroWeapon>().ToList();
			List<TelneTroWeapon> antiTitanWeapons = UniverseDataManager.Instance.GetAllWeaponsOfCategory(allWeapons, TelneTroWeapon.WEAPON_CATEGORY.ANTI_TITAN);
			
			UIWeaponsArmoryLogic.Instance.SetWeaponListAndNavPath(antiTitanWeapons, UIWeaponsArmoryLogic.WeaponClass.CLASS_PILOT_ANTI_TITAN);
			
			if (usePilotPresetWeapon)
			{
				PilotType pilotType = m_PilotTypeList[m_CurrentPilotTypeIndex];
				
				// First set the currently selected weapon based on the data of the current pilot
				PilotWeapon pilotWeapon = UniverseDataManager.Instance.GetPilotWeapon(pilotType.anti_titan_weapon);
				
				int vectorIndex = 0;
				for (int i = 0; i < antiTitanWeapons.Count(); ++i)
				{
					if (pilotWeapon.model_id.Equals(antiTitanWeapons[i].model_id))
					{
						vectorIndex = i;
						break;
					}
				}
				UIWeaponsArmoryLogic.Instance.SetCurrentWeaponForWeaponClass(vectorIndex, UIWeaponsArmoryLogic.WeaponClass.CLASS_PILOT_ANTI_TITAN);
				
			}

			// Now enable the panel - important to do after the weapon list is set.
			m_WeaponsPanel.transform.parent.GetComponent<UIPanelManager>().BringIn( "ArmoryWeaponsPanelRT" );
		}
		
		/// <summary>
		/// Panel buttons open the lists without preselection, while window buttons use the current
		/// pilot's loadout.
		/// </summary>
		private void PrimaryWeaponButtonDelegate(IUIObject obj)
		{
			BringInPrimaryWeaponsPanel(false);
		}
		
		private void PrimaryWeaponWindowBtnDelegate(IUIObject obj)
		{
			BringInPrimaryWeaponsPanel(true);
		}
		
		private void SidearmButtonDelegate(IUIObject obj)
		{
			BringInSidearmWeaponsPanel(false);
		}
		
		private void SidearmWindowBtnDelegate(IUIObject obj)
		{
			BringInSidearmWeaponsPanel(true);
		}
		
		private void AntiTitanWeaponButtonDelegate(IUIObject obj)
		{
			BringInAntiTitanWeaponsPanel(false);
		}
		
		private void AntiTitanWeaponWindowBtnDelegate(IUIObject obj)
		{
			BringInAntiTitanWeaponsPanel(true);
		}
	
		/// <summary>
		/// Loads all abilities, ordnance and gear into the abilities panel and picks the starting
		/// index. It is 0 without a preset, and otherwise the position of the pilot's item in the
		/// list for currentAbilityClass. useGearSlot2 matters only for gear.
		/// </summary>
		private void BringInAbilitiesPanel(bool usePilotPresetAbilities, bool useGearSlot2, UIAbilitiesLogic.AbilityClass currentAbilityClass)
		{
			m_usePopAndRestoreBg = false;
			
			List<TelneTroAbility> allAbilities = UniverseDataManager.Instance.GetAllPilotAbilities().Cast<TelneTroAbility>().ToList();
			List<TelneTroOrdnance> allOrdnance = UniverseDataManager.Instance.GetAllPilotOrdnance().Cast<TelneTroOrdnance>().ToList();
			List<TelneTroGear> allGear = UniverseDataManager.Instance.GetAllPilotGear().Cast<TelneTroGear>().ToList();
			
			UIAbilitiesLogic.Instance.SetAbilityList(allAbilities);
			UIAbilitiesLogic.Instance.SetOrdnanceList(allOrdnance);
			UIAbilitiesLogic.Instance.SetGearList(allGear);
			
			if (!usePilotPresetAbilities)
			{
				// Without a preset, the first entry of the chosen class is selected.
				UIAbilitiesLogic.Instance.SetCurrentIndexAndAbilityClass(0, currentAbilityClass);
			}
			else
			{
				PilotType pilotType = m_PilotTypeList[m_CurrentPilotTypeIndex];
				int index = 0;
				if (currentAbilityClass == UIAbilitiesLogic.AbilityClass.CLASS_PILOT_ABILITY)
				{
					PilotAbility pilotAbility = UniverseDataManager.Instance.GetPilotAbility(pilotType.ability);
					index = FindIndexInTelneTroObjectList(pilotAbility, allAbilities.Cast<TelneTroUniverseObject>().ToList());
				}
				else if (currentAbilityClass == UIAbilitiesLogic.AbilityClass.CLASS_PILOT_ORDNANCE)
				{
					PilotOrdnance pilotOrdnance = UniverseDataManager.Instance.GetPilotOrdnance(pilotType.ordnance);
					index = FindIndexInTelneTroObjectList(pilotOrdnance, allOrdnance.Cast<TelneTroUniverseObject>().ToList());
				}
				else if (currentAbilityClass == UIAbilitiesLogic.AbilityClass.CLASS_PILOT_GEAR)
				{
					// get appropriate gear object
					PilotGear pilotGear = UniverseDataManager.Instance.GetPilotGear(useGearSlot2 ? pilotType.gear2 : pilotType.gear1);
					// A pilot with no gear in the chosen slot starts at index 0.
					index = pilotGear != null ? FindIndexInTelneTroObjectList(pilotGear, allGear.Cast<TelneTroUniverseObject>().ToList()) : 0;
				}
				UIAbilitiesLogic.Instance.SetCurrentIndexAndAbilityClass(index, currentAbilityClass);
			}
			
			
			// The lists, index and path are set before BringIn, and RefreshUI runs after it.
			UIAbilitiesLogic.Instance.SetPathFromLocation("PILOTS");
			// Now enable the panel - important to do after the ability list is set.
			m_AbilitiesPanel.transform.parent.GetComponent<UIPanelManager>().BringIn( "AbilitiesPanel" );
			
			UIAbilitiesLogic.Instance.RefreshUI();
		}
	
		/// <summary>
		/// Linear search by dataId that returns the first match. A miss and an empty list both
		/// return 0 with a warning, so callers get 0 rather than a negative index.
		/// </summary>
		private int FindIndexInTelneTroObjectList(TelneTroUniverseObject TFObject, List<TelneTroUniverseObject> TFObjectList)
		{
			for (int i = 0; i < TFObjectList.Count(); ++i)
			{
				if (TFObject.dataId.Equals(TFObjectList[i].dataId))
				{
					return i;
				}
			}
			Debug.LogWarning("Unable to find matching TelneTroUniverseObject in list");
			return 0;
		}
	
		/// <summary>
		/// Opens the abilities list on the ability class at index 0. The window delegates below
		/// preselect the pilot's own ability, ordnance or gear.
		/// </summary>
		private void AbilitiesButtonDelegate(IUIObject obj)
		{
			BringInAbilitiesPanel(false, false, UIAbilitiesLogic.AbilityClass.CLASS_PILOT_ABILITY);
		}
		
		private void SpecialAbilityWindowBtnDelegate(IUIObject obj)
		{
			BringInAbilitiesPanel(true, false, UIAbilitiesLogic.AbilityClass.CLASS_PILOT_ABILITY);
		}
	
		private void OrdnanceWindowBtnDelegate(IUIObject obj)
		{
			BringInAbilitiesPanel(true, false, UIAbilitiesLogic.AbilityClass.CLASS_PILOT_ORDNANCE);
		}
		
		private void GearSlot1WindowBtnDelegate(IUIObject obj)
		{
			BringInAbilitiesPanel(true, false, UIAbilitiesLogic.AbilityClass.CLASS_PILOT_GEAR);
		}
	
		private void GearSlot2WindowBtnDelegate(IUIObject obj)
		{
			BringInAbilitiesPanel(true, true, UIAbilitiesLogic.AbilityClass.CLASS_PILOT_GEAR);
		}
	
	/// <summary>
	/// Instantiates the model named by the current index, team and gender, which still match the
	/// load because any earlier load was aborted. It parents the model at the pilot base with an
	/// identity transform and activates its ModelController against this panel.
	/// </summary>
	private void onPilotModelLoadSuccess( string bundleName, AssetBundle bundle )
	{
		// Get model name from index
		PilotType pt = m_PilotTypeList[m_CurrentPilotTypeIndex];
		var modelName = GetPilotModelName(pt, m_CurrentlyDisplayedPilotTeam, m_CurrentlyDisplayedPilotIsMale);
		
		m_CurrentlyDisplayedPilot = Instantiate( bundle.Load( modelName, typeof(GameObject) ) ) as GameObject;
		m_CurrentlyDisplayedPilot.transform.parent = m_PilotBaseTransform;
		m_CurrentlyDisplayedPilot.transform.localPosition = Vector3.zero;
		m_CurrentlyDisplayedPilot.transform.localRotation = Quaternion.identity;
		m_CurrentlyDisplayedPilot.transform.localScale = Vector3.one;
		
		ModelController mc = m_CurrentlyDisplayedPilot.GetComponent<ModelController>();
		mc.inputSurface = m_PilotModelControllerInputSurface;
		mc.SetupWithPanelRef( m_PilotTypePanel );
		mc.Activate();
		
		// Where the platform allows it, the bundle is unloaded at once with false, as opposed to
		// the true used when aborting a load. Otherwise the bundle is tied to the instance through
		// FFBundleReferenceTracker.
		if(FFBundleManager.DoesPlatformSupportUnloadingWhileInUse()) {
			FFBundleManager.Instance.UnloadBundle( bundleName, false );
		} else {
			FFBundleReferenceTracker.AddReference( m_CurrentlyDisplayedPilot, bundle );
		}
		
		m_LoadSpinner.SetActive(false);
		
		// A locked pilot keeps the render surface and camera hidden even though the model exists,
		// so only the locked overlay shows.
		uint requiredLevel = 0;
		if (!TelneTroUnlockController.Instance.IsPilotTypeLocked( m_PilotTypeList[m_CurrentPilotTypeIndex].dataId, out requiredLevel ))
		{
			m_renderSurfaceTransform.gameObject.SetActive(true);
			m_renderCameraTransform.gameObject.SetActive(true);
			m_renderSurfaceTransform.gameObject.GetComponent<HoloDistortion>().ModelLoaded();
		}
		else
		{
			m_renderSurfaceTransform.gameObject.SetActive(false);
			m_renderCameraTransform.gameObject.SetActive(false);
		}

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Only hides the spinner. No model is shown, and the render surface keeps its current state.
	/// </summary>
	private void onPilotModelLoadFail( string bundleName, AssetBundle bundle )
	{
		m_LoadSpinner.SetActive(false);
		
		// Unload resources that are no longer in use to claim memory.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Instantiates three cards from the one shared bundle, each looked up by the current pilot's
	/// weapon model_id and placed under its window transform. Each card gets the hologram shader
	/// and a HoloDistortion that is set up and triggered.
	/// </summary>
	private void onWeaponCardSuccess( string bundleName, AssetBundle bundle )
	{
		PilotType pt = m_PilotTypeList[m_CurrentPilotTypeIndex];
		PilotWeapon weaponData = UniverseDataManager.Instance.GetPilotWeapon(pt.main_weapon);
		PilotWeapon antiTitanWeaponData = UniverseDataManager.Instance.GetPilotWeapon(pt.anti_titan_weapon);
		PilotWeapon sidearmWeaponData = UniverseDataManager.Instance.GetPilotWeapon(pt.sidearm);
		
		// MAIN WEAPON
		m_MainWeaponImage = Instantiate( bundle.Load( weaponData.model_id, typeof(GameObject) ) ) as GameObject;
		m_MainWeaponImage.transform.parent = m_MainWeaponImageTransform.transform;
		m_MainWeaponImage.transform.localPosition = Vector3.zero;
		m_MainWeaponImage.transform.localScale = Vector3.one;
		
		// Replaces the shader on the card's existing material before HoloDistortion is added.
		m_MainWeaponImage.renderer.material.shader = Shader.Find("Custom/HologramShader");
		m_MainWeaponImage.AddComponent<HoloDistortion>();
		m_MainWeaponImage.GetComponent<HoloDistortion>().setupAndTriggerWeaponCard();
		
		// ANTI TITAN
		m_AntiTitanWeaponImage = Instantiate( bundle.Load( antiTitanWeaponData.model_id, typeof(GameObject) ) ) as GameObject;
		m_AntiTitanWeaponImage.transform.parent = m_AntiTitanWeaponImageTransform.transform;
		m_AntiTitanWeaponImage.transform.localPosition = Vector3.zero;
		m_AntiTitanWeaponImage.transform.localScale = Vector3.one;
		
		m_AntiTitanWeaponImage.renderer.material.shader = Shader.Find("Custom/HologramShader");
		m_AntiTitanWeaponImage.AddComponent<HoloDistortion>();
		m_AntiTitanWeaponImage.GetComponent<HoloDistortion>().setupAndTriggerWeaponCard();
		
		// SIDEARM
		m_SidearmImage = Instantiate( bundle.Load( sidearmWeaponData.model_id, typeof(GameObject) ) ) as GameObject;
		m_SidearmImage.transform.parent = m_SidearmImageTransform.transform;
		m_SidearmImage.transform.localPosition = Vector3.zero;
		m_SidearmImage.transform.localScale = Vector3.one;
		
		m_SidearmImage.renderer.material.shader = Shader.Find("Custom/HologramShader");
		m_SidearmImage.AddComponent<HoloDistortion>();
		m_SidearmImage.GetComponent<HoloDistortion>().setupAndTriggerWeaponCard();
		
		// Same unload-or-track rule as for the pilot model, with all three cards holding a
		// reference to the bundle.
		if(FFBundleManager.DoesPlatformSupportUnloadingWhileInUse()) {
			FFBundleManager.Instance.UnloadBundle( bundleName, false );
		} else {
			FFBundleReferenceTracker.AddReference( m_MainWeaponImage, bundle );
			FFBundleReferenceTracker.AddReference( m_AntiTitanWeaponImage, bundle );
			FFBundleReferenceTracker.AddReference( m_SidearmImage, bundle );
		}
		
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// The weapon slots stay empty when the card bundle fails.
	/// </summary>
	private void onWeaponCardFail( string bundleName, AssetBundle bundle )
	{
		// Unload resources that are no longer in use to claim memory.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Applies the lock state of pilotType. Tablet builds toggle the windows themselves, while
	/// other builds toggle the phone buttons that open them.
	/// </summary>
	private void UpdateUIForPilotTypeLockedStatus(PilotType pilotType)
	{
		uint requiredLevel = 0;
		bool locked = TelneTroUnlockController.Instance.IsPilotTypeLocked( pilotType.dataId, out requiredLevel );
	
		if (BuildInfo.IsTabletBuild())
		{
			m_MainWeaponWindow.SetActive(!locked);
			m_AntiTitanWeaponWindow.SetActive(!locked);
			m_SidearmWindow.SetActive(!locked);
			m_SpecialAbilityWindow.SetActive(!locked);
			m_OrdinanceWindow.SetActive(!locked);
			m_GearWindow.SetActive(!locked);
		}
		else
		{
			m_MainWeaponButton.gameObject.SetActive(!locked);
			m_AntiTitanWeaponButton.gameObject.SetActive(!locked);
			m_SidearmButton.gameObject.SetActive(!locked);
			m_SpecialAbilityButton.gameObject.SetActive(!locked);
			m_OrdinanceButton.gameObject.SetActive(!locked);
			m_GearButton.gameObject.SetActive(!locked);
		}
		
		// While the render surface is inactive, the spinner follows the lock state. Otherwise the
		// surface and camera follow it, but only once a model instance exists.
		if (!m_renderSurfaceTransform.gameObject.activeInHierarchy)
		{
			m_LoadSpinner.SetActive(!locked);
		}
		else
		{
			if (locked)
			{
				Debug.Log("BREAKHERE");
			}
			
			if (m_CurrentlyDisplayedPilot != null)
			{
				m_renderSurfaceTransform.gameObject.SetActive(!locked);
				m_renderCameraTransform.gameObject.SetActive(!locked);
			}
		}
		
		// The overlay and its text show only when locked, but the text is refreshed with
		// requiredLevel either way.
		m_LockedOverlayBG.gameObject.SetActive(locked);
		m_LockedOverlayText.gameObject.SetActive(locked);
		m_LockedOverlayText.Text = TelneTroUnlockController.Instance.GetUnlockLevelLocalizedStringForLevel(requiredLevel);
		m_LockedOverlayText.ResetTargetPrintInString();
	}
	
	/// <summary>
	/// Runs on both pause and resume. If the pilots panel object exists and the list is loaded, it
	/// hides the camera and reloads the current pilot without touching the weapon cards or the
	/// background stack.
	/// </summary>
	void OnApplicationPause( bool pauseStatus )
	{
		// PilotsPanelRT only exists while the pilots panel is visible
		GameObject checkGameObject = GameObject.Find("PilotsPanelRT");
		
		if (checkGameObject != null && m_PilotTypeList.Count > 0)
		{
			// First hide the visible character
			m_renderCameraTransform.gameObject.SetActive(false);
			UpdatePilotTypeData(m_CurrentPilotTypeIndex, m_CurrentlyDisplayedPilotIsMale, false, false);
		}
	}
	
	/// <summary>
	/// Central update. It aborts the pending load and stores the new index and gender. It then
	/// fills every text and icon and starts the model load, plus the weapon card load when
	/// updateWeapons is true. pushBgImgs is true only when called from bringinDelegate.
	/// </summary>
	private void UpdatePilotTypeData(int nextIndex, bool nextIsMale, bool pushBgImgs, bool updateWeapons = true)
	{
		// Runs before the fields change, so the aborted bundle name is the one in flight.
		TerminateCurrentLoad(updateWeapons);
		
		m_CurrentPilotTypeIndex = nextIndex;
		m_CurrentlyDisplayedPilotIsMale = nextIsMale;
		
		if (m_CurrentPilotTypeIndex >= 0 && m_CurrentPilotTypeIndex < m_PilotTypeList.Count)
		{
			PilotType pilotType = m_PilotTypeList[m_CurrentPilotTypeIndex];
			PilotWeapon weaponData = UniverseDataManager.Instance.GetPilotWeapon(pilotType.main_weapon);
			PilotWeapon antiTitanWeaponData = UniverseDataManager.Instance.GetPilotWeapon(pilotType.anti_titan_weapon);
			PilotWeapon sidearmWeaponData = UniverseDataManager.Instance.GetPilotWeapon(pilotType.sidearm);
			PilotOrdnance ordnanceData = UniverseDataManager.Instance.GetPilotOrdnance(pilotType.ordnance);
			PilotAbility ablityData = UniverseDataManager.Instance.GetPilotAbility(pilotType.ability);
			PilotGear gear1Data = UniverseDataManager.Instance.GetPilotGear(pilotType.gear1);
			PilotGear gear2Data = UniverseDataManager.Instance.GetPilotGear(pilotType.gear2);
			PilotModOrAttachment modData = UniverseDataManager.Instance.GetPilotModOrAttachmentByDataId(pilotType.mod);
			PilotModOrAttachment attachData = UniverseDataManager.Instance.GetPilotModOrAttachmentByDataId(pilotType.attachment);
			
			// Sanity check
			if (weaponData == null ||
				antiTitanWeaponData == null || 
				sidearmWeaponData == null || 
				ordnanceData == null || 
				ablityData == null)
			{
				// Mods, attachments and gear may be missing, but weapons, ordnance and ability may
				// not. On this early return the index and gender are already updated, while the
				// texts, instances and loads keep their previous state.
				Debug.LogWarning("Missing data for pilot type at index " + m_CurrentPilotTypeIndex + "!");
				return;
			}
			
			// Update texts
			UpdateUIForPilotTypeLockedStatus(pilotType);
			
			// The tag is the pilot name plus a gender suffix: a name tag A becomes A_MALE or
			// A_FEMALE.
			m_PilotNameText.SetLocalizedTextAndTag(pilotType.name + (m_CurrentlyDisplayedPilotIsMale ? "_MALE" : "_FEMALE"));
			
			// Main Weapon
			m_MainWeaponNameText.SetLocalizedTextAndTag(weaponData.name);
			m_MainWeaponDescriptionText.SetLocalizedTextAndTag(weaponData.short_description);
			// A missing mod or attachment shows the stock label.
			m_MainWeaponModTypeText.SetLocalizedTextAndTag(modData == null ? "MOD_SELECT_STOCK" : modData.name);
			m_MainWeaponAttachmentTypeText.SetLocalizedTextAndTag(attachData == null ? "MOD_SELECT_STOCK" : attachData.name);
			
			// Anti-Titan Weapon
			m_AntiTitanWeaponNameText.SetLocalizedTextAndTag(antiTitanWeaponData.name);
			m_AntiTitanWeaponDescriptionText.SetLocalizedTextAndTag(antiTitanWeaponData.short_description);
			
			// Sidearm
			m_SidearmNameText.SetLocalizedTextAndTag(sidearmWeaponData.name);
			m_SidearmDescriptionText.SetLocalizedTextAndTag(sidearmWeaponData.short_description);
			
			// Ordnance
			m_OrdnanceTypeText.SetLocalizedTextAndTag(ordnanceData.name);
			
			// Special ability
			m_SpecialAbilityTypeText.SetLocalizedTextAndTag(ablityData.name);
			
			// Gear
			m_GearType1Text.SetLocalizedTextAndTag(gear1Data != null ? gear1Data.name : string.Empty);
			// Missing gear shows an empty string.
			m_GearType2Text.SetLocalizedTextAndTag(gear2Data != null ? gear2Data.name : string.Empty);
						
			// Prepare for pilot specific content loading
			// If we're not updating the weapons, then we just want to keep the weapon prefabs around.
			DestroyInstancedPrefabs(updateWeapons);
			
			// The team is captured after the old instances are gone and before the load starts, so
			// later aborts and the success callback rebuild the same bundle name.
			m_CurrentlyDisplayedPilotTeam = GameState.Instance.CurrentTeam;
			
			var modelName = GetPilotModelName(pilotType, GameState.Instance.CurrentTeam, m_CurrentlyDisplayedPilotIsMale);
			var bgImageName = GetPilotBgImageName(pilotType, GameState.Instance.CurrentTeam, m_CurrentlyDisplayedPilotIsMale);
			// First hide the visible character
			m_renderCameraTransform.gameObject.SetActive(false);
			// Resets the hologram effect before the new model arrives. onPilotModelLoadSuccess
			// later calls ModelLoaded.
			m_renderSurfaceTransform.gameObject.GetComponent<HoloDistortion>().ModelUnloaded();
			
			// Results arrive through the callbacks, which read the current fields instead of
			// receiving the pilot type.
			FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, modelName, onPilotModelLoadSuccess, onPilotModelLoadFail);
			
			if (updateWeapons)
				FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, "PilotWeaponCards", onWeaponCardSuccess, onWeaponCardFail);
			
			Texture2D modIcon = null;
			Texture2D attachIcon = null;
			
			// Example: a mod with dataId X loads Textures/WeaponModIcons/X_small, and no mod loads
			// factory_issue_small. If the texture is not found, the icon keeps its previous
			// texture.
			modIcon = Resources.Load(modData == null ? "Textures/WeaponModIcons/factory_issue_small" : "Textures/WeaponModIcons/" + modData.dataId + "_small") as Texture2D;
			if (modIcon != null)
				m_MainWeaponModIcon.renderer.material.SetTexture("_MainTex", modIcon);

			attachIcon = Resources.Load(attachData == null ? "Textures/WeaponModIcons/factory_issue_small" : "Textures/WeaponModIcons/" + attachData.dataId + "_small") as Texture2D;
			if (attachIcon != null)
				m_MainWeaponAttachmentIcon.renderer.material.SetTexture("_MainTex", attachIcon);
			
			
			// Ordnance and ability icons follow the same path pattern under their own folders, and
			// a miss again leaves the old texture.
			Texture2D ordnanceIcon = Resources.Load("Textures/OrdnanceIcons/" + ordnanceData.dataId + "_small") as Texture2D;
			if (ordnanceIcon != null)
				m_OrdnanceIcon.renderer.material.SetTexture("_MainTex", ordnanceIcon);
			
			Texture2D specialAbilityIcon = Resources.Load("Textures/AbilitiesIcons/" + ablityData.dataId + "_small") as Texture2D;
			if (specialAbilityIcon != null)
				m_SpecialAbilityIcon.renderer.material.SetTexture("_MainTex", specialAbilityIcon);
			
			// An empty gear slot skips the lookup and leaves the previous texture.
			Texture2D gear1Icon = gear1Data != null ? Resources.Load("Textures/GearIcons/" + gear1Data.dataId + "_small") as Texture2D : null;
			if (gear1Icon != null)
				m_GearSlot1Icon.renderer.material.SetTexture("_MainTex", gear1Icon);
			
			Texture2D gear2Icon = gear2Data != null ? Resources.Load("Textures/GearIcons/" + gear2Data.dataId + "_small") as Texture2D : null;
			if (gear2Icon != null)
				m_GearSlot2Icon.renderer.material.SetTexture("_MainTex", gear2Icon);
			
			// The second argument is true only on bring-in while the background stack is empty.
			// Every other update swaps the image with false.
			BackgroundUILogic.Instance.UseBgImage(bgImageName, pushBgImgs && BackgroundUILogic.Instance.BgImageStackSize == 0);
			
		} else {
			Debug.LogWarning("Attempting to update to an out-of-bounds pilot type index! Index = " + m_CurrentPilotTypeIndex + ", pilot type count = " + m_PilotTypeList.Count);
		}
	}
	
	// Male First
	private void PreviousPilotType(IUIObject obj)
	{
		// From a male pilot, steps to the previous type's female and reloads the weapon cards.
		// From a female pilot, stays on the same type, shows the male and keeps the cards.
		// Example: at index 0 male with 3 types, nextIndex wraps to 2 and the female is shown.
		int nextIndex = m_CurrentPilotTypeIndex;
		bool nextIsMale = true;
		bool updateWeapons = false;
		
		if (m_CurrentlyDisplayedPilotIsMale)
		{
			nextIndex = m_CurrentPilotTypeIndex - 1;
			if (nextIndex < 0)
			{
				// With an empty list this gives -1, which UpdatePilotTypeData reports as out of
				// bounds.
				nextIndex = m_PilotTypeList.Count - 1;
			}
			
			nextIsMale = false;
			
			updateWeapons = true;
		}
		
		UpdatePilotTypeData(nextIndex, nextIsMale, false, updateWeapons);
	}
	
	// Female First
	private void NextPilotType(IUIObject obj)
	{
		// From a female pilot, moves to the next type's male and reloads the cards. From a male
		// pilot, shows the female of the same type. Example: at index 2 female with 3 types, the
		// index wraps to 0.
		int nextIndex = m_CurrentPilotTypeIndex;
		bool nextIsMale = false;
		bool updateWeapons = false;
		
		if (!m_CurrentlyDisplayedPilotIsMale)
		{
			nextIndex = m_CurrentPilotTypeIndex + 1;
			if (nextIndex >= m_PilotTypeList.Count)
			{
				nextIndex = 0;
			}
			
			nextIsMale = true;
			
			updateWeapons = true;
		}
		
		UpdatePilotTypeData(nextIndex, nextIsMale, false, updateWeapons);
	}
	
	/// <summary>
	/// Fills placeholders {0} and {1} in the pilot's model_id with the team and the gender.
	/// Example: a model_id of P_{0}_{1} for an IMC female gives P_IMC_Female, and any other team
	/// gives MCOR in place of IMC.
	/// </summary>
	private string GetPilotModelName(PilotType pilotType, GameState.Team team, bool isMale)
	{
		if (pilotType == null)
		{
			Debug.LogWarning("Trying to get Pilot model name without a valid pilot type!");
			return string.Empty;
		}
		
		string teamString = (team == GameState.Team.IMC ? "IMC" : "MCOR");
		string genderString = (isMale ? "Male" : "Female");
		return string.Format(pilotType.model_id, teamString, genderString);
	}
	
	/// <summary>
	/// Same pattern on bgImage, using lower-case imc or militia and m or f. Example: P_{0}_{1} for
	/// a non-IMC male gives P_militia_m.
	/// </summary>
	private string GetPilotBgImageName(PilotType pilotType, GameState.Team team, bool isMale)
	{
		if (pilotType == null)
		{
			Debug.LogWarning("Trying to get Pilot BG name without a valid pilot type!");
			return string.Empty;
		}
		
		string teamString = (team == GameState.Team.IMC ? "imc" : "militia");
		string genderString = (isMale ? "m" : "f");
		return string.Format(pilotType.bgImage, teamString, genderString);
	}
}
