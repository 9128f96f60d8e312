/*
 * Runs an armory screen that shows one titan chassis preset at a time, drawn from a list that
 * UniverseDataManager supplies once universe data is loaded. The previous and next arrows move an
 * index through that list, and UpdateTitanChassisData turns each index into text, icons and a lock
 * overlay, then asynchronously loads a model bundle and a weapon-card bundle, which its success
 * callbacks instantiate. Panel transition delegates reset the view on bring-in and cancel loads
 * and destroy instances on dismiss. Buttons hand off to weapons, abilities and lore panels,
 * clearing m_usePopAndRestoreBg so that dismissal keeps the background stack. Phone builds hide
 * the info windows behind buttons that open them over a dismissable mask.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TelneTro;

/// <summary>
/// Singleton component: Awake stores the instance, and every child reference is cached in Start, so
/// the panel transitions and buttons only work after Start has run on the m_TitansPanel hierarchy.
/// </summary>
public class UITitanArmoryLogic : MonoBehaviour
{
	/// <summary>
	/// The private constructor stops other code from creating this component with new, which leaves
	/// Unity's own component creation as the way to get one.
	/// </summary>
	private UITitanArmoryLogic() { }


	//Singleton Functionality
	private static UITitanArmoryLogic sUITitanArmoryLogic = null;

	/// <summary>
	/// Returns null until an Awake has run.
	/// </summary>
	public static UITitanArmoryLogic Instance { get { return sUITitanArmoryLogic; } }

	/// <summary>
	/// If a second instance wakes, it replaces the stored one, so Instance always refers to the
	/// most recently awakened component.
	/// </summary>
	void Awake() { sUITitanArmoryLogic = this; }

	/// <summary>
	/// Resolves a slash-separated path under m_TitansPanel, such as
	/// "WindowGroup/GearWindow/Gear1Image". A missing child is logged with both the path and the
	/// panel name, and null is returned.
	/// </summary>
	Transform Find(string child)
	{
		Transform T = m_TitansPanel.transform.FindChild(child);
		if (T == null)
		{
			Debug.LogError("ERROR: Missing " + child + " in " + m_TitansPanel.name);
		}
		return T;
	}

	// Use this for initialization
	void Start()
	{
		// Get the chassis' data
		UniverseDataManager.Instance.RegisterUniverseDataLoadedCallback(LoadData);

		// Bring-in resets the view to the first chassis and starts its load. Dismiss start handles
		// the background and the render texture, and dismiss end cancels loads and frees
		// instances.
		m_TitansPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(bringinDelegate);

		m_TitansPanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionStartDelegate(dismissStartDelegate);
		m_TitansPanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionEndDelegate(dismissEndDelegate);

		m_renderSurfaceTransform = Find("RenderSurface");
		m_renderCameraTransform = Find("RenderCamera");

		// Hidden here; bring-in shows it, and the load callbacks or the locked-status update hide
		// it.
		m_LoadSpinner = Find("SpinnerParent").gameObject;
		m_LoadSpinner.SetActive(false);

		m_TitanBaseTransform = Find("TitanTransform").transform;

		// Stays null until onTitanChassisLoadSuccess instantiates a model; DestroyInstancedPrefabs
		// resets it.
		m_CurrentlyDisplayedTitan = null;

		m_TitanModelControllerInputSurface = Find("InputSurfaceQuad").gameObject;

		m_WeaponsPanelChangeBtn = Find("ButtonTitanWeapons").GetComponent<UIBtnChangePanel>();
		m_AbilitiesPanelChangeBtn = Find("ButtonTitanAbilities").GetComponent<UIBtnChangePanel>();
		m_ChassisPanelChangeBtn = Find("ButtonTitanChassis").GetComponent<UIBtnChangePanel>();

		// Get Window Group objects
		string mainWeaponPrefix = "WindowGroup/MainWeaponWindow/";
		// The main weapon card object is built later by onWeaponCardSuccess, so m_MainWeaponImage
		// starts null.
		m_MainWeaponWindow = Find("WindowGroup/MainWeaponWindow").gameObject;
		m_MainWeaponImage = null;
		m_MainWeaponImagePosition = Find(mainWeaponPrefix + "WeaponPrefabTransform").transform;
		m_MainWeaponNameText = Find(mainWeaponPrefix + "WeaponNameText").GetComponent<LocalizedSpriteText>();
		m_MainWeaponDescriptionText = Find(mainWeaponPrefix + "DescriptionText").GetComponent<LocalizedSpriteText>();
		m_MainWeaponModTypeText = Find(mainWeaponPrefix + "ModTypeText").GetComponent<LocalizedSpriteText>();
		m_MainWeaponWindowBtn = Find(mainWeaponPrefix + "ButtonMainWeaponWindow").GetComponent<UIBtnChangePanel>();
		m_MainWeaponModIcon = Find(mainWeaponPrefix + "WeaponModificationImage").GetComponent<UIStateToggleBtn>();

		m_OrdnanceWindow = Find("WindowGroup/OrdinanceWindow").gameObject;
		m_OrdnanceTypeText = Find("WindowGroup/OrdinanceWindow/OrdinanceTypeText").GetComponent<LocalizedSpriteText>();
		m_OrdnanceWindowBtn = Find("WindowGroup/OrdinanceWindow/ButtonOrdnanceWindow").GetComponent<UIBtnChangePanel>();
		m_OrdnanceIcon = Find("WindowGroup/OrdinanceWindow/OrdnanceImage").GetComponent<UIStateToggleBtn>();

		m_SpecialAbilityWindow = Find("WindowGroup/SpecialAbilityWindow").gameObject;
		m_SpecialAbilityTypeText = Find("WindowGroup/SpecialAbilityWindow/SpecialAbilityTypeText").GetComponent<LocalizedSpriteText>();
		m_SpecialAbilityWindowBtn = Find("WindowGroup/SpecialAbilityWindow/ButtonAbilityWindow").GetComponent<UIBtnChangePanel>();
		m_SpecialAbilityIcon = Find("WindowGroup/SpecialAbilityWindow/SpecialAbilityImage").GetComponent<UIStateToggleBtn>();

		m_CoreAbilityWindow = Find("WindowGroup/CoreAbilityWindow").gameObject;
		m_CoreAbilityTypeText = Find("WindowGroup/CoreAbilityWindow/CoreAbilityTypeText").GetComponent<LocalizedSpriteText>();
		m_CoreAbilityIcon = Find("WindowGroup/CoreAbilityWindow/CoreAbilityImage").GetComponent<UIStateToggleBtn>();

		string gearPrefix = "WindowGroup/GearWindow/";
		m_GearWindow = Find("WindowGroup/GearWindow").gameObject;
		m_GearType1Text = Find(gearPrefix + "Gear1TypeTect").GetComponent<LocalizedSpriteText>();
		m_GearType2Text = Find(gearPrefix + "Gear2TypeText").GetComponent<LocalizedSpriteText>();
		m_GearSlot1WindowBtn = Find(gearPrefix + "ButtonGearSlot1Window").GetComponent<UIBtnChangePanel>();
		m_GearSlot2WindowBtn = Find(gearPrefix + "ButtonGearSlot2Window").GetComponent<UIBtnChangePanel>();
		m_GearSlot1Icon = Find(gearPrefix + "Gear1Image").GetComponent<UIStateToggleBtn>();
		m_GearSlot2Icon = Find(gearPrefix + "Gear2Image").GetComponent<UIStateToggleBtn>();

		m_LockedOverlayBG = Find("LockedOverlayBG").GetComponent<UIButton>();
		m_LockedOverlayText = Find("LockedOverlayText").GetComponent<LocalizedSpriteText>();

		m_TitanBackBtn = Find("ButtonPreviousTitan").GetComponent<UIButton>();
		m_TitanNextBtn = Find("ButtonNextTitan").GetComponent<UIButton>();
		m_TitanNameText = Find("TitanNameText").GetComponent<LocalizedSpriteText>();
		m_TitanNameBG = Find("TitanNameBG").gameObject;

		m_PhoneWindowGroup = Find("WindowButtonGroup").gameObject;
		m_GearButton = Find("WindowButtonGroup/ButtonGear").GetComponent<UIBtnChangePanel>();
		m_MainWeaponButton = Find("WindowButtonGroup/ButtonMainWeapon").GetComponent<UIBtnChangePanel>();
		m_OrdinanceButton = Find("WindowButtonGroup/ButtonOrdinance").GetComponent<UIBtnChangePanel>();
		m_SpecialAbilityButton = Find("WindowButtonGroup/ButtonSpecialAbility").GetComponent<UIBtnChangePanel>();
		m_CoreAbilityButton = Find("WindowButtonGroup/ButtonCoreAbility").GetComponent<UIBtnChangePanel>();

		m_BackgroundMask = Find("BGMask").gameObject;
		// A tap on the mask closes whichever phone info window is open, because DismissWindow
		// hides all of them.
		m_BackgroundMask.GetComponent<UIStateToggleBtn>().AddButtonActionDelegate(DismissWindow);

		// The panel-change buttons open the full weapons or abilities panels with default
		// selections. The window buttons open the same panels with the current chassis's preset
		// item selected.
		m_WeaponsPanelChangeBtn.AddValueChangedDelegate(MainWeaponButtonDelegate);
		m_MainWeaponWindowBtn.AddValueChangedDelegate(MainWeaponWindowBtnDelegate);

		m_AbilitiesPanelChangeBtn.AddValueChangedDelegate(AbilitiesButtonDelegate);
		m_SpecialAbilityWindowBtn.AddValueChangedDelegate(SpecialAbilityWindowBtnDelegate);

		m_ChassisPanelChangeBtn.AddValueChangedDelegate(ShowChassisPanel);
		// The chassis button is pointed at the panel manager that parents m_AbilitiesPanel,
		// replacing whatever manager it had.
		m_ChassisPanelChangeBtn.panelManager = m_AbilitiesPanel.transform.parent.GetComponent<UIPanelManager>();
		// The abilities button now has two delegates, one opening the panel and one refreshing it,
		// and both run on each click.
		m_AbilitiesPanelChangeBtn.AddValueChangedDelegate(RefreshAbilitiesUI);

		m_OrdnanceWindowBtn.AddValueChangedDelegate(OrdnanceWindowBtnDelegate);
		m_GearSlot1WindowBtn.AddValueChangedDelegate(GearSlot1WindowBtnDelegate);
		m_GearSlot2WindowBtn.AddValueChangedDelegate(GearSlot2WindowBtnDelegate);

		m_TitanBackBtn.AddValueChangedDelegate(PreviousTitan);
		m_TitanNextBtn.AddValueChangedDelegate(NextTitan);
	}

	/// <summary>
	/// Set by startTitanAnimation. It is cleared by stopTitanAnimation, or by
	/// lerpAnimationSpeedToOne once a state reaches full speed.
	/// </summary>
	bool lerpAnimationSpeed = false;
	/// <summary>
	/// Eases the model's animation speed up from zero each frame while the flag is set.
	/// </summary>
	void Update()
	{
		if (lerpAnimationSpeed)
		{
			lerpAnimationSpeedToOne();
		}
	}

	// Force this object to get updated when the universe soup loads
	private void LoadData()
	{
		// Replaces the list, which is empty until this callback fires. Until then, the Count
		// checks elsewhere route to warnings or skip work.
		m_ChassisList = UniverseDataManager.Instance.GetAllTitanChassis(false);
	}

	/// <summary>
	/// Starts every visit at index 0. The render texture is attached while its surface stays hidden
	/// until a model loads. The weapons and abilities panels are told to return here. The first
	/// chassis is shown with background pushing allowed. The spinner is switched on after the
	/// update, so it is visible on each bring-in until a load callback hides it.
	/// </summary>
	void bringinDelegate(EZTransition transition)
	{
		m_CurrentTitanIndex = 0;
		m_renderSurfaceTransform.gameObject.GetComponent<RenderSurface>().AttachRenderTexture();
		m_renderSurfaceTransform.gameObject.SetActive(false);

		UIWeaponsArmoryLogic.Instance.SetPanelToBackOutTo(m_TitansPanel);
		UIAbilitiesLogic.Instance.SetPanelToBackOutTo(m_TitansPanel);

		UITitleController.Instance.SetTitleAndShow("TITANS", true);
		UINavigationPathController.Instance.SetNavPathAndShow(NavPathForCurrentLanguage, true);

		UpdateTitanChassisData(m_CurrentTitanIndex, true);
		m_BackgroundMask.gameObject.SetActive(false);

		if (BuildInfo.IsPhoneBuild())
		{
			SetUpPhoneUI();
		}

		m_LoadSpinner.SetActive(true);
	}

	/// <summary>
	/// Passed as a delegate, so the navigation controller can rebuild the path from four localized
	/// tags joined by " &gt; ".
	/// </summary>
	string NavPathForCurrentLanguage()
	{
		return LocalizationManager.Instance.GetStringByTag("MAIN MENU")
			+ " > " + LocalizationManager.Instance.GetStringByTag("INTEL")
			+ " > " + LocalizationManager.Instance.GetStringByTag("ARMORY")
			+ " > " + LocalizationManager.Instance.GetStringByTag("TITANS");
	}
	
	/// <summary>
	/// Cleared by each hand-off method so that the dismiss they trigger leaves the background image
	/// stack untouched for the next panel. dismissStartDelegate sets it back to true after every
	/// dismiss, so only the dismiss right after a hand-off skips the pop.
	/// </summary>
	bool m_usePopAndRestoreBg = true;
	void dismissStartDelegate(EZTransition transition)
	{
		if(m_usePopAndRestoreBg)
			BackgroundUILogic.Instance.PopAndRestoreBgImages();

		m_usePopAndRestoreBg = true;

		m_renderSurfaceTransform.gameObject.GetComponent<RenderSurface>().DetachRenderTexture();
	}


	/// <summary>
	/// Cancels bundles still in flight before destroying instances, so a late success callback does
	/// not add a model to a dismissed panel.
	/// </summary>
	void dismissEndDelegate(EZTransition transition)
	{
		TerminateCurrentLoad();
		DestroyInstancedPrefabs();
	}

	/// <summary>
	/// Destroys the displayed model and the weapon card and nulls both references. Later null
	/// checks in the animation and locked-status code then treat them as absent. Freed assets are
	/// then released.
	/// </summary>
	void DestroyInstancedPrefabs()
	{
		if (m_CurrentlyDisplayedTitan != null) { Object.Destroy(m_CurrentlyDisplayedTitan); }
		m_CurrentlyDisplayedTitan = null;

		if (m_MainWeaponImage != null) { Object.Destroy(m_MainWeaponImage); }
		m_MainWeaponImage = null;

		Resources.UnloadUnusedAssets();
	}


	/// <summary>
	/// Only phone builds reach here from bring-in. A build that also reports as a tablet returns
	/// before anything changes and keeps the always-visible windows.
	/// </summary>
	void SetUpPhoneUI()
	{
		if (BuildInfo.IsTabletBuild())
		{
			return;
		}

		m_MainWeaponWindow.SetActive(false);
		m_OrdnanceWindow.SetActive(false);
		m_SpecialAbilityWindow.SetActive(false);
		m_CoreAbilityWindow.SetActive(false);
		m_GearWindow.SetActive(false);
		m_TitanNameBG.SetActive(true);
		m_PhoneWindowGroup.SetActive(true);

		m_GearButton.AddValueChangedDelegate(ShowGearWindow);
		m_MainWeaponButton.AddValueChangedDelegate(ShowMainWeaponWindow);
		m_OrdinanceButton.AddValueChangedDelegate(ShowOrdinanceWindow);
		m_SpecialAbilityButton.AddValueChangedDelegate(ShowSpecialAbilityWindow);
		m_CoreAbilityButton.AddValueChangedDelegate(ShowCoreAbilityWindow);
	}

	/// <summary>
	/// Each Show method turns on the mask first, so the next tap outside the window reaches
	/// DismissWindow.
	/// </summary>
	void ShowGearWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
		m_GearWindow.SetActive(true);
	}

	void ShowMainWeaponWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
		m_MainWeaponWindow.SetActive(true);
	}

	void ShowOrdinanceWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
		m_OrdnanceWindow.SetActive(true);
	}

	void ShowSpecialAbilityWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
		m_SpecialAbilityWindow.SetActive(true);
	}

	void ShowCoreAbilityWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(true);
		m_CoreAbilityWindow.SetActive(true);
	}

	/// <summary>
	/// Hides the mask and all five windows whichever one was opened; it is public, so other code
	/// can close them too.
	/// </summary>
	public void DismissWindow(IUIObject obj)
	{
		m_BackgroundMask.gameObject.SetActive(false);
		m_MainWeaponWindow.SetActive(false);
		m_OrdnanceWindow.SetActive(false);
		m_SpecialAbilityWindow.SetActive(false);
		m_CoreAbilityWindow.SetActive(false);
		m_GearWindow.SetActive(false);
	}

	/// <summary>
	/// Uses m_CurrentTitanIndex, so it must run before that index changes. Both team variants of
	/// the model bundle are checked, because the one requested depends on the team at load time,
	/// and the shared weapon-card bundle is cancelled too. An out-of-range index, including while
	/// the list is empty, skips everything.
	/// </summary>
	void TerminateCurrentLoad()
	{
		if (m_CurrentTitanIndex >= 0 && m_CurrentTitanIndex < m_ChassisList.Count)
		{
			if (FFBundleManager.Instance.IsBundleLoading(GetTitanModelId(m_ChassisList[m_CurrentTitanIndex], GameState.Team.IMC)))
			{
				FFBundleManager.Instance.UnloadBundle(GetTitanModelId(m_ChassisList[m_CurrentTitanIndex], GameState.Team.IMC), true);
			}
			if (FFBundleManager.Instance.IsBundleLoading(GetTitanModelId(m_ChassisList[m_CurrentTitanIndex], GameState.Team.Militia)))
			{
				FFBundleManager.Instance.UnloadBundle(GetTitanModelId(m_ChassisList[m_CurrentTitanIndex], GameState.Team.Militia), true);
			}
			if (FFBundleManager.Instance.IsBundleLoading("TitanWeaponCards"))
			{
				FFBundleManager.Instance.UnloadBundle("TitanWeaponCards", true);
			}
		}
	}

	/// <summary>
	/// Forces a garbage collection first on Normal quality devices. The weapons panel gets only
	/// PRIMARY titan weapons. With a preset, the chassis main weapon is matched by model_id,
	/// falling back to index 0. The mod index stays -1 when the chassis has no mod or it is absent
	/// from the weapon's mods; a match on the third mod gives 2.
	/// </summary>
	void BringInWeaponsPanel(bool useTitanPresetWeapon)
	{
		if (DeviceQualityController.Instance.CrrentQualityLevel == DeviceQualityController.QualityLevel.Normal)
		{
			System.GC.Collect();
		}

		m_usePopAndRestoreBg = false;

		List<TelneTroWeapon> AllTitanWeapons = UniverseDataManager.Instance.GetAllTitanWeapons().Cast<TelneTroWeapon>().ToList();
		List<TelneTroWeapon> WeaponList = UniverseDataManager.Instance.GetAllWeaponsOfCategory(AllTitanWeapons, TelneTroWeapon.WEAPON_CATEGORY.PRIMARY);
		UIWeaponsArmoryLogic.Instance.SetWeaponListAndNavPath(WeaponList, UIWeaponsArmoryLogic.WeaponClass.CLASS_TITAN);

		if (useTitanPresetWeapon)
		{
			TitanChassis currentchassis = m_ChassisList[m_CurrentTitanIndex];
			TitanWeapon weapon = UniverseDataManager.Instance.GetTitanWeapon(currentchassis.main_weapon);
			int index = 0;
			for (int i = 0; i < WeaponList.Count(); ++i)
			{
				if (weapon.model_id.Equals(WeaponList[i].model_id))
				{
					index = i;
					break;
				}
			}

			UIWeaponsArmoryLogic.Instance.SetCurrentWeaponForWeaponClass(index, UIWeaponsArmoryLogic.WeaponClass.CLASS_TITAN);

			index = -1;
			if (currentchassis.mod != null && currentchassis.mod.Length > 0)
			{
				List<TelneTroModOrAttachment> modList = UniverseDataManager.Instance.GetAllModsForWeapon(weapon);
				for (int i = 0; i < modList.Count(); ++i)
				{
					if (currentchassis.mod.Equals(modList[i].dataId))
					{
						index = i;
						break;
					}
				}
			}
			UIWeaponsArmoryLogic.Instance.SetCurrentModIndex(index);
		}

		m_WeaponsPanel.transform.parent.GetComponent<UIPanelManager>().BringIn("ArmoryWeaponsPanelRT");
	}

	/// <summary>
	/// The tab button opens the weapons panel without preselecting the chassis weapon.
	/// </summary>
	void MainWeaponButtonDelegate(IUIObject obj)
	{
		BringInWeaponsPanel(false);
	}

	/// <summary>
	/// The window button opens the weapons panel with the chassis main weapon and mod preselected.
	/// </summary>
	void MainWeaponWindowBtnDelegate(IUIObject obj)
	{
		BringInWeaponsPanel(true);
	}

	/// <summary>
	/// The full ability, ordnance and gear lists are handed over on every call. Without a preset,
	/// the selection starts at index 0 of the requested class. With a preset, the chassis's own
	/// item for that class is located, and useGearSlot2 picks gear2 over gear1. The panel is
	/// brought in before RefreshUI so the refresh acts on the shown panel.
	/// </summary>
	void BringInAbilitiesPanel(bool useTitanPresetAbilities, bool useGearSlot2, UIAbilitiesLogic.AbilityClass currentAbilityClass)
	{
		m_usePopAndRestoreBg = false;

		List<TelneTroAbility> AllTitanAbilities = UniverseDataManager.Instance.GetAllTitanAbilities().Cast<TelneTroAbility>().ToList();
		List<TelneTroOrdnance> AllTitanOrdnance = UniverseDataManager.Instance.GetAllTitanOrdnance().Cast<TelneTroOrdnance>().ToList();
		List<TelneTroGear> AllTitanGear = UniverseDataManager.Instance.GetAllTitanGear().Cast<TelneTroGear>().ToList();

		UIAbilitiesLogic.Instance.SetAbilityList(AllTitanAbilities);
		UIAbilitiesLogic.Instance.SetOrdnanceList(AllTitanOrdnance);
		UIAbilitiesLogic.Instance.SetGearList(AllTitanGear);

		if (!useTitanPresetAbilities)
		{
			UIAbilitiesLogic.Instance.SetCurrentIndexAndAbilityClass(0, currentAbilityClass);
		}
		else
		{
			TitanChassis currentchassis = m_ChassisList[m_CurrentTitanIndex];
			int telneTroObjectListIndex = 0;

			if (currentAbilityClass == UIAbilitiesLogic.AbilityClass.CLASS_TITAN_ABILITY)
			{
				TitanAbility ability = UniverseDataManager.Instance.GetTitanAbility(currentchassis.ability);
				telneTroObjectListIndex = FindIndexInTelneTroObjectList(ability, AllTitanAbilities.Cast<TelneTroUniverseObject>().ToList());
			}
			else if (currentAbilityClass == UIAbilitiesLogic.AbilityClass.CLASS_TITAN_ORDNANCE)
			{
				TitanOrdnance ordnance = UniverseDataManager.Instance.GetTitanOrdnance(currentchassis.ordnance);
				telneTroObjectListIndex = FindIndexInTelneTroObjectList(ordnance, AllTitanOrdnance.Cast<TelneTroUniverseObject>().ToList());
			}
			else if (currentAbilityClass == UIAbilitiesLogic.AbilityClass.CLASS_TITAN_GEAR)
			{
				TitanGear gear = UniverseDataManager.Instance.GetTitanGear(useGearSlot2 ? currentchassis.gear2 : currentchassis.gear1);
				telneTroObjectListIndex = FindIndexInTelneTroObjectList(gear, AllTitanGear.Cast<TelneTroUniverseObject>().ToList());
			}

			UIAbilitiesLogic.Instance.SetCurrentIndexAndAbilityClass(telneTroObjectListIndex, currentAbilityClass);
		}

		UIAbilitiesLogic.Instance.SetPathFromLocation("TITANS");
		m_AbilitiesPanel.transform.parent.GetComponent<UIPanelManager>().BringIn("AbilitiesPanel");
		UIAbilitiesLogic.Instance.RefreshUI();
	}

	/// <summary>
	/// Linear match on dataId. A missing item, or an empty list, gives 0 with a warning, so the
	/// panel then shows the first entry instead of failing.
	/// </summary>
	int FindIndexInTelneTroObjectList(TelneTroUniverseObject TFObject, List<TelneTroUniverseObject> TFObjectList)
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
	/// The tab button opens abilities at index 0. The window buttons below pass the preset flag
	/// with the ability, ordnance or gear class.
	/// </summary>
	void AbilitiesButtonDelegate(IUIObject obj)
	{
		BringInAbilitiesPanel(false, false, UIAbilitiesLogic.AbilityClass.CLASS_TITAN_ABILITY);
	}

	void SpecialAbilityWindowBtnDelegate(IUIObject obj)
	{
		BringInAbilitiesPanel(true, false, UIAbilitiesLogic.AbilityClass.CLASS_TITAN_ABILITY);
	}

	void OrdnanceWindowBtnDelegate(IUIObject obj)
	{
		BringInAbilitiesPanel(true, false, UIAbilitiesLogic.AbilityClass.CLASS_TITAN_ORDNANCE);
	}

	/// <summary>
	/// Slot 1 and slot 2 differ only in the useGearSlot2 flag, which chooses the chassis's gear1 or
	/// gear2.
	/// </summary>
	void GearSlot1WindowBtnDelegate(IUIObject obj)
	{
		BringInAbilitiesPanel(true, false, UIAbilitiesLogic.AbilityClass.CLASS_TITAN_GEAR);
	}

	void GearSlot2WindowBtnDelegate(IUIObject obj)
	{
		BringInAbilitiesPanel(true, true, UIAbilitiesLogic.AbilityClass.CLASS_TITAN_GEAR);
	}

	/// <summary>
	/// Opens the lore panel on the manager that parents this panel and hands it the current
	/// chassis, a texture bundle name and this panel's name.
	/// </summary>
	void ShowChassisPanel(IUIObject obj)
	{
		m_usePopAndRestoreBg = false;

		m_TitansPanel.transform.parent.GetComponent<UIPanelManager>().BringIn("LoreInfoPanel");
		// The lore panel shows the titan on screen.
		UILogic.getInstance().DisplayLoreInfo(m_ChassisList[m_CurrentTitanIndex], false, "UniverseTexturesTitans", "TitansPanelRT");
	}

	void RefreshAbilitiesUI(IUIObject obj)
	{
		UIAbilitiesLogic.Instance.RefreshUI();
	}

	//This function is called when the Titan asset bundle is loaded
	void onTitanChassisLoadSuccess(string bundleName, AssetBundle bundle)
	{
		// The model id is recomputed from the current index and team when the callback runs. The
		// model sits at the base transform's origin, with animation stopped and restarted after
		// titanAnimationDelay. Where the platform allows it, the bundle is unloaded at once;
		// otherwise it is tracked against the model so it lives as long as that instance. The
		// render surface and camera show only for an unlocked preset.
		string modelId = GetCurrentTitanModelIdForCurrentTeam();
		m_CurrentlyDisplayedTitan = Object.Instantiate(bundle.Load(modelId, typeof(GameObject))) as GameObject;
		m_CurrentlyDisplayedTitan.transform.parent = m_TitanBaseTransform;
		m_CurrentlyDisplayedTitan.transform.localPosition = Vector3.zero;

		stopTitanAnimation();
		Invoke("startTitanAnimation", titanAnimationDelay);

		ModelController titanModelController = m_CurrentlyDisplayedTitan.GetComponent<ModelController>();
		titanModelController.inputSurface = m_TitanModelControllerInputSurface;
		titanModelController.SetupWithPanelRef(m_TitansPanel);
		titanModelController.Activate();

		if (FFBundleManager.DoesPlatformSupportUnloadingWhileInUse())
		{
			FFBundleManager.Instance.UnloadBundle(bundleName, false);
		}
		else
		{
			FFBundleReferenceTracker.AddReference(m_CurrentlyDisplayedTitan, bundle);
		}

		m_LoadSpinner.SetActive(false);

		uint unlockLevel;
		if (!TelneTroUnlockController.Instance.isTitanPresetLocked(m_ChassisList[m_CurrentTitanIndex].dataId, out unlockLevel))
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
	/// Stops every direct child's animation and cancels any speed ramp in progress; it touches
	/// direct children only.
	/// </summary>
	void stopTitanAnimation()
	{
		lerpAnimationSpeed = false;
		foreach (Transform trans in m_CurrentlyDisplayedTitan.transform)
		{
			trans.animation.Stop();
		}
	}

	/// <summary>
	/// Invoked by name, so the method name must match the Invoke string. Every state starts at
	/// speed 0 before Play, and Update then ramps the speed. If the model was destroyed during the
	/// delay, only the flag is set, and the ramp finds nothing to do.
	/// </summary>
	void startTitanAnimation()
	{
		lerpAnimationSpeed = true;
		if (m_CurrentlyDisplayedTitan != null)
		{

			foreach (Transform trans in m_CurrentlyDisplayedTitan.transform)
			{
				foreach (AnimationState state in trans.animation)
				{
					state.speed = 0.0f;
				}
				trans.animation.Play();
			}
		}
	}

	/// <summary>
	/// Each frame closes 5% of the gap to 1: from 0 the speed goes 0.05, 0.0975, and so on, passing
	/// 0.95 after about 59 frames, and then snaps to 1. All states start together at 0 and rise in
	/// step, so they snap to 1 in the same frame, which also clears the flag.
	/// </summary>
	void lerpAnimationSpeedToOne()
	{
		if (m_CurrentlyDisplayedTitan != null)
		{
			foreach (Transform trans in m_CurrentlyDisplayedTitan.transform)
			{
				foreach (AnimationState state in trans.animation)
				{
					if (state.speed >= 0.95f)
					{
						state.speed = 1.0f;
						lerpAnimationSpeed = false;
					}
					else
					{
						state.speed = Mathf.Lerp(state.speed, 1.0f, 0.05f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the spinner and leaves no model; the info text already shown stays in place.
	/// </summary>
	void onTitanChassisLoadFail(string bundleName, AssetBundle bundle)
	{
		m_LoadSpinner.SetActive(false);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// The weapon card prefab is found in the shared bundle under the main weapon's model_id. It is
	/// placed at the card anchor with unit scale and given the hologram shader and a HoloDistortion
	/// effect. The bundle is then unloaded or tracked by the same platform rule as the model.
	/// </summary>
	void onWeaponCardSuccess(string bundleName, AssetBundle bundle)
	{
		TitanChassis currentchassis = m_ChassisList[m_CurrentTitanIndex];
		TitanWeapon weapon = UniverseDataManager.Instance.GetTitanWeapon(currentchassis.main_weapon);
		m_MainWeaponImage = Object.Instantiate(bundle.Load(weapon.model_id, typeof(GameObject))) as GameObject;
		m_MainWeaponImage.transform.parent = m_MainWeaponImagePosition.transform;
		m_MainWeaponImage.transform.localPosition = Vector3.zero;
		m_MainWeaponImage.transform.localScale = Vector3.one;
		m_MainWeaponImage.renderer.material.shader = Shader.Find("Custom/HologramShader");
		m_MainWeaponImage.AddComponent<HoloDistortion>();
		m_MainWeaponImage.GetComponent<HoloDistortion>().setupAndTriggerWeaponCard();

		if (FFBundleManager.DoesPlatformSupportUnloadingWhileInUse())
		{
			FFBundleManager.Instance.UnloadBundle(bundleName, false);
		}
		else
		{
			FFBundleReferenceTracker.AddReference(m_MainWeaponImage, bundle);
		}

		Resources.UnloadUnusedAssets();
	}

	void onWeaponCardFail(string bundleName, AssetBundle bundle)
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Tablet builds show or hide the info windows themselves. Phone builds toggle the buttons
	/// instead, since their windows open only on demand. While the render surface is not in the
	/// active hierarchy, a load is pending, so the spinner shows only for an unlocked preset. With
	/// a model on screen, the surface and camera follow the lock. The overlay text is filled in
	/// even when hidden.
	/// </summary>
	void UpdateUIForChassisLockedStatus(TitanChassis chassis)
	{
		uint unlockLevel;
		bool locked = TelneTroUnlockController.Instance.isTitanPresetLocked(chassis.dataId, out unlockLevel);

		if(BuildInfo.IsTabletBuild())
		{
			m_MainWeaponWindow.SetActive(!locked);
			m_CoreAbilityWindow.SetActive(!locked);
			m_SpecialAbilityWindow.SetActive(!locked);
			m_OrdnanceWindow.SetActive(!locked);
			m_GearWindow.SetActive(!locked);
		}
		else
		{
			m_MainWeaponButton.gameObject.SetActive(!locked);
			m_CoreAbilityButton.gameObject.SetActive(!locked);
			m_SpecialAbilityButton.gameObject.SetActive(!locked);
			m_OrdinanceButton.gameObject.SetActive(!locked);
			m_GearButton.gameObject.SetActive(!locked);
		}

		if(!m_renderSurfaceTransform.gameObject.activeInHierarchy)
		{
			m_LoadSpinner.SetActive(!locked);
		}
		else if (m_CurrentlyDisplayedTitan != null)
		{
			m_renderSurfaceTransform.gameObject.SetActive(!locked);
			m_renderCameraTransform.gameObject.SetActive(!locked);
		}

		m_LockedOverlayBG.gameObject.SetActive(locked);
		m_LockedOverlayText.gameObject.SetActive(locked);

		m_LockedOverlayText.Text = TelneTroUnlockController.Instance.GetUnlockLevelLocalizedStringForLevel(unlockLevel);
		m_LockedOverlayText.ResetTargetPrintInString();
	}

	/// <summary>
	/// Acts only while an object named "TitansPanelRT" exists and chassis data is present. Pausing
	/// hides the render camera, and resuming rebuilds the current chassis without pushing
	/// background images.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (GameObject.Find("TitansPanelRT") != null && m_ChassisList.Count > 0)
		{
			if (pauseStatus)
			{
				m_renderCameraTransform.gameObject.SetActive(false);
			}
			else
			{
				UpdateTitanChassisData(m_CurrentTitanIndex, false);
			}
		}
	}

	/// <summary>
	/// Cancels the old index's loads before storing the new one, because TerminateCurrentLoad reads
	/// the index. Missing weapon, ordnance, ability or gear data returns before any UI change,
	/// leaving the previous chassis's text and model. A missing mod is allowed and shows as stock.
	/// The background image is pushed only when pushBgImgs is true and the stack is empty.
	/// </summary>
	void UpdateTitanChassisData(int nextIndex, bool pushBgImgs)
	{
		// Terminate current data load
		TerminateCurrentLoad();

		//Update the index to the new index.
		m_CurrentTitanIndex = nextIndex;

		//Bounds check to prevent out-of-range errors
		if (m_CurrentTitanIndex < m_ChassisList.Count)
		{

			TitanChassis currentChassis = m_ChassisList[m_CurrentTitanIndex];
			TitanWeapon weapon = UniverseDataManager.Instance.GetTitanWeapon(currentChassis.main_weapon);
			TitanOrdnance ordnance = UniverseDataManager.Instance.GetTitanOrdnance(currentChassis.ordnance);
			TitanAbility ability = UniverseDataManager.Instance.GetTitanAbility(currentChassis.ability);
			TitanGear gear1 = UniverseDataManager.Instance.GetTitanGear(currentChassis.gear1);
			TitanGear gear2 = UniverseDataManager.Instance.GetTitanGear(currentChassis.gear2);
			TitanModOrAttachment mod = UniverseDataManager.Instance.GetTitanModOrAttachmentByDataId(currentChassis.mod);

			//If any of the current_titan values are null, error.
			if (weapon == null || ordnance == null || ability == null || gear1 == null || gear2 == null)
			{
				Debug.LogWarning("Missing data for titan at index " + m_CurrentTitanIndex + "!");
				return;
			}

			//Update the UI with the new chassis values.
			UpdateUIForChassisLockedStatus(currentChassis);
			m_TitanNameText.SetLocalizedTextAndTag(currentChassis.presetName);
			m_MainWeaponNameText.SetLocalizedTextAndTag(weapon.name);
			m_MainWeaponDescriptionText.SetLocalizedTextAndTag(weapon.short_description);
			m_MainWeaponModTypeText.SetLocalizedTextAndTag(mod == null ? "MOD_SELECT_STOCK" : mod.name);
			m_OrdnanceTypeText.SetLocalizedTextAndTag(ordnance.name);
			m_SpecialAbilityTypeText.SetLocalizedTextAndTag(ability.name);
			// The localization tag is core_ability upper-cased, while the icon lookup below uses
			// it unchanged.
			m_CoreAbilityTypeText.SetLocalizedTextAndTag(currentChassis.core_ability.ToUpper());
			m_GearType1Text.SetLocalizedTextAndTag(gear1.name);
			m_GearType2Text.SetLocalizedTextAndTag(gear2.name);

			// The camera is hidden and the old model and card destroyed before new loads start, so
			// each success callback builds into an empty slot.
			m_renderCameraTransform.gameObject.SetActive(false);
			m_renderSurfaceTransform.gameObject.GetComponent<HoloDistortion>().ModelUnloaded();
			DestroyInstancedPrefabs();

			//Load the new asset bundle information
			FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, GetCurrentTitanModelIdForCurrentTeam(), onTitanChassisLoadSuccess, onTitanChassisLoadFail);
			// Both requests return at once; their callbacks fill in the model and the weapon card
			// later, reading m_CurrentTitanIndex at that time.
			FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, "TitanWeaponCards", onWeaponCardSuccess, onWeaponCardFail);

			// Update the mod information
			Texture2D modIcon = null;
			// A mod with dataId "abc" loads "Textures/WeaponModIcons/abc_small". A missing texture
			// leaves the icon's previous material texture in place, and the same holds for the
			// icons below.
			modIcon = Resources.Load(mod == null ? "Textures/WeaponModIcons/factory_issue_small" : "Textures/WeaponModIcons/" + mod.dataId + "_small") as Texture2D;
			if (modIcon != null)
			{
				m_MainWeaponModIcon.renderer.material.SetTexture("_MainTex", modIcon);
			}

			// Update ordnance icon
			Texture2D ordnanceIcon = Resources.Load("Textures/OrdnanceIcons/" + ordnance.dataId + "_small") as Texture2D;
			if (ordnanceIcon != null)
			{
				m_OrdnanceIcon.renderer.material.SetTexture("_MainTex", ordnanceIcon);
			}

			// Update ability icon
			Texture2D abilityIcon = Resources.Load("Textures/AbilitiesIcons/" + ability.dataId + "_small") as Texture2D;
			if (abilityIcon != null)
			{
				m_SpecialAbilityIcon.renderer.material.SetTexture("_MainTex", abilityIcon);
			}

			// Update core ability icon
			Texture2D coreAbilityIcon = Resources.Load("Textures/AbilitiesIcons/mp_titanability_" + currentChassis.core_ability) as Texture2D;
			if (coreAbilityIcon != null)
			{
				m_CoreAbilityIcon.renderer.material.SetTexture("_MainTex", coreAbilityIcon);
			}

			// Update gear 1 icon
			Texture2D gear1Icon = Resources.Load("Textures/GearIcons/" + gear1.dataId + "_small") as Texture2D;
			if (gear1Icon != null)
			{
				m_GearSlot1Icon.renderer.material.SetTexture("_MainTex", gear1Icon);
			}

			// Update gear 2 icon
			Texture2D gear2Icon = Resources.Load("Textures/GearIcons/" + gear2.dataId + "_small") as Texture2D;
			if (gear2Icon != null)
			{
				m_GearSlot2Icon.renderer.material.SetTexture("_MainTex", gear2Icon);
			}

			//Update Background Image

			BackgroundUILogic.Instance.UseBgImage(currentChassis.armoryBgImage, pushBgImgs && BackgroundUILogic.Instance.BgImageStackSize == 0, false, false, true);
		}
		else
		{
			Debug.LogWarning("Attempting to update to an out-of-bounds titan index! Index = " + m_CurrentTitanIndex + ", chassis count = " + m_ChassisList.Count);
		}
	}

	//Callbacks for arrow buttons
	void PreviousTitan(IUIObject obj)
	{
		// Wraps from the first entry to the last: with four chassis, index 0 goes to 3.
		int nextIndex = m_CurrentTitanIndex - 1;
		if (nextIndex < 0)
		{
			nextIndex = m_ChassisList.Count - 1;
		}
		UpdateTitanChassisData(nextIndex, false);
	}
	void NextTitan(IUIObject obj)
	{
		// Wraps from the last entry to the first: with four chassis, index 3 goes to 0.
		int nextIndex = m_CurrentTitanIndex + 1;
		if (nextIndex >= m_ChassisList.Count)
		{
			nextIndex = 0;
		}
		UpdateTitanChassisData(nextIndex, false);
	}

	//Returns the model name of the current titan.
	string GetCurrentTitanModelIdForCurrentTeam()
	{
		// Throws if the index is out of range; callers reach it only after the bounds check or
		// from load callbacks.
		TitanChassis currentChassis = m_ChassisList[m_CurrentTitanIndex];
		GameState.Team team = GameState.Instance.CurrentTeam;
		return GetTitanModelId(currentChassis, team);
	}

	//Returns the model ID of the given titan.
	string GetTitanModelId(TitanChassis chassis, GameState.Team team)
	{
		// A null chassis gives an empty id after a warning.
		if (chassis == null)
		{
			//Safety check to catch any issues with the current Titan being null.
			Debug.LogWarning("Trying to get Titan model name without a valid chassis!");
			return string.Empty;
		}

		// IMC maps to "_IMC" and every other team to "_MCOR", so a Militia chassis with dataId
		// "alpha" gives "Titan_Alpha_MCOR".
		string team_string = (team == GameState.Team.IMC) ? "_IMC" : "_MCOR";

		return "Titan_" + CapitalizeWord(chassis.dataId) + team_string;
	}

	//Necessary to capitalize the model names in a way that works when it's pre-compiled
	public static string CapitalizeWord(string word)
	{
		// Upper-cases only the first character using the current culture: "alpha" becomes "Alpha".
		// The word must be non-null and non-empty, since word[0] is read directly.
		return char.ToUpper(word[0]) + word.Substring(1);
	}

	// UI Elements
	//Titan panel gameobject
	private Transform m_renderSurfaceTransform;
	private Transform m_renderCameraTransform;
	private Transform m_TitanBaseTransform;
	private GameObject m_CurrentlyDisplayedTitan;

	private GameObject m_TitanModelControllerInputSurface;

	/// <summary>
	/// Public and assigned outside this code; it must be set before Start, because Find resolves
	/// every child under it.
	/// </summary>
	public UIPanel m_TitansPanel;

	public UIPanel m_WeaponsPanel;
	public UIPanel m_AbilitiesPanel;

	private UIBtnChangePanel m_WeaponsPanelChangeBtn;
	private UIBtnChangePanel m_AbilitiesPanelChangeBtn;
	private UIBtnChangePanel m_ChassisPanelChangeBtn;

	//Window Group objects
	private GameObject m_MainWeaponWindow;
	/// <summary>
	/// Created by onWeaponCardSuccess and destroyed by DestroyInstancedPrefabs.
	/// </summary>
	private GameObject m_MainWeaponImage;
	private Transform m_MainWeaponImagePosition;
	private LocalizedSpriteText m_MainWeaponNameText;
	private LocalizedSpriteText m_MainWeaponDescriptionText;
	private LocalizedSpriteText m_MainWeaponModTypeText;
	private UIBtnChangePanel m_MainWeaponWindowBtn;
	private UIStateToggleBtn m_MainWeaponModIcon;

	private GameObject m_OrdnanceWindow;
	private LocalizedSpriteText m_OrdnanceTypeText;
	private UIBtnChangePanel m_OrdnanceWindowBtn;
	private UIStateToggleBtn m_OrdnanceIcon;

	private GameObject m_SpecialAbilityWindow;
	private LocalizedSpriteText m_SpecialAbilityTypeText;
	private UIBtnChangePanel m_SpecialAbilityWindowBtn;
	private UIStateToggleBtn m_SpecialAbilityIcon;

	private GameObject m_CoreAbilityWindow;
	private LocalizedSpriteText m_CoreAbilityTypeText;
	private UIStateToggleBtn m_CoreAbilityIcon;

	private GameObject m_GearWindow;
	private LocalizedSpriteText m_GearType1Text;
	private LocalizedSpriteText m_GearType2Text;
	private UIBtnChangePanel m_GearSlot1WindowBtn;
	private UIBtnChangePanel m_GearSlot2WindowBtn;
	private UIStateToggleBtn m_GearSlot1Icon;
	private UIStateToggleBtn m_GearSlot2Icon;

	//Locked overlay
	private UIButton m_LockedOverlayBG;
	private LocalizedSpriteText m_LockedOverlayText;
	private GameObject m_LoadSpinner;

	//Chassis mode objects
	private UIButton m_TitanBackBtn;
	private UIButton m_TitanNextBtn;
	private LocalizedSpriteText m_TitanNameText;
	private GameObject m_TitanNameBG;

	//Phone-only objects
	private GameObject m_PhoneWindowGroup;
	private UIBtnChangePanel m_GearButton;
	private UIBtnChangePanel m_MainWeaponButton;
	private UIBtnChangePanel m_OrdinanceButton;
	private UIBtnChangePanel m_SpecialAbilityButton;
	private UIBtnChangePanel m_CoreAbilityButton;

	private GameObject m_BackgroundMask;

	/// <summary>
	/// Position in m_ChassisList. The arrow callbacks keep it within range for a non-empty list,
	/// and the load callbacks read it when they complete.
	/// </summary>
	int m_CurrentTitanIndex;

	/// <summary>
	/// Seconds between a model appearing and its animation starting.
	/// </summary>
	private float titanAnimationDelay = 0.5f;

	/// <summary>
	/// Starts empty, so the Count checks hold before LoadData replaces the list.
	/// </summary>
	private List<TitanChassis> m_ChassisList = new List<TitanChassis>();
}
