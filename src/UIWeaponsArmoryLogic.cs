/*
 * Drives an armory screen that shows one weapon at a time from a list given by other screens. For
 * that weapon it shows stat bars, clip size, locked state, a 3D model loaded from an asset bundle,
 * and one selectable mod and one selectable attachment. Start finds every widget under
 * m_WeaponsPanel and wires the button delegates. The panel's bring-in transition then calls
 * UpdateWeaponData, which refreshes the text, rebuilds the mod and attachment panels and starts
 * the bundle load whose callbacks finish the model display. Both panel updates end in
 * UpdateWeaponStats, which adds each unlocked selection's modifiers to the base stats.
 * SetWeaponListAndNavPath is expected to run before bring-in; without it, the empty default list
 * only produces the out-of-bounds warning.
 */
using System.Collections.Generic;
using UnityEngine;
using TelneTro;
using System.Globalization;   // for ParseFloats


public class UIWeaponsArmoryLogic : MonoBehaviour
{
	// Singleton.
	private static UIWeaponsArmoryLogic sUIWeaponsArmoryLogic = null;
	private UIWeaponsArmoryLogic() { }

	/// <summary>
	/// Returns the instance stored by Awake. It is null until some instance has awoken, and the
	/// last one to awake replaces any earlier one.
	/// </summary>
	public static UIWeaponsArmoryLogic Instance { get { return sUIWeaponsArmoryLogic; } }

	// Called by Unity when the script is loaded
	void Awake()
	{
		sUIWeaponsArmoryLogic = this;
	}

	public const string WEAPON_SCREEN_ORANGE_TEXT_TAG = "[#E3A551]";
	/// <summary>
	/// Alpha baked into m_uiCorePartialAlpha's colour in Start, which grays out the mod or
	/// attachment window of a weapon that has none.
	/// </summary>
	const float DISABLED_WINDOW_ALPHA = 0.5f;

	public UIPanel m_WeaponsPanel;					// Access to parent for NavPath, NavigationBack.


	/// <summary>
	/// Set in the inspector. When true, stats and description share one area and are swapped with
	/// the page buttons, and the show-window buttons for mods and attachments are turned on or off
	/// per weapon.
	/// </summary>
	public bool m_IsMultiScreen;

	public enum WEAPON_SCREEN_COMPONENT { STATS, DESCRIPTION };

	/// <summary>
	/// Only ToggleScreenComponentChange writes this, flipping it between its two values. Its STATS
	/// start means the scene's own placement is treated as the stats view.
	/// </summary>
	WEAPON_SCREEN_COMPONENT m_MultiScreenActiveComponent = WEAPON_SCREEN_COMPONENT.STATS;		// Save state across listing switches


	/// <summary>
	/// Values double as indices into m_CurrentWeaponIndex, so CLASS_NONE, the last value, gives the
	/// array length of four and cannot itself serve as the current class.
	/// </summary>
	public enum WeaponClass
	{
		CLASS_PILOT_PRIMARY,
		CLASS_PILOT_SIDEARM,
		CLASS_PILOT_ANTI_TITAN,
		CLASS_TITAN,
		CLASS_NONE
	}

	private TelneTro.WELRITECSpriteText			m_WeaponClipSizeText;

	private TelneTro.LocalizedSpriteText	m_WeaponDescriptionText;

	private Transform	m_WeaponBaseTransform;

	/// <summary>
	/// Set by UpdateWeaponData. The mod, attachment and stat updates all read its data, so none of
	/// them can run before a weapon has first been shown.
	/// </summary>
	private TelneTroWeapon	m_CurrentlyDisplayedWeapon		= null;
	private GameObject m_CurrentlyDisplayedWeaponModel		= null;
	private GameObject m_WeaponModelControllerInputSurface	= null;

	private TelneTroModOrAttachment m_CurrentlyDisplayedMod			= null;
	/// <summary>
	/// Modifier sources for UpdateWeaponStats. The panel updates null them at the start and fill
	/// them only when an unlocked mod or attachment is drawn.
	/// </summary>
	private TelneTroModOrAttachmentChallenge m_CurrentlyDisplayedModChallenge	= null;

	private TelneTroModOrAttachment m_CurrentlyDisplayedAttachment = null;
	private TelneTroModOrAttachmentChallenge m_CurrentlyDisplayedAttachmentChallenge = null;

	/// <summary>
	/// Created in Start as a white material at DISABLED_WINDOW_ALPHA. It gets its texture from
	/// SetUICoreTextureReferences.
	/// </summary>
	private Material	m_uiCorePartialAlpha			= null;
	public Material		OrangeFontMaterial				= null;
	public Material		DarkOrangeFontMaterial			= null;
	public Material		BlueFontMaterial				= null;
	public Material		DarkGrayFontMaterial			= null;

	private UIStateToggleBtn m_WeaponAttachmentImage;
	private TelneTro.LocalizedSpriteText m_WeaponAttachmentTypeText;
	private TelneTro.LocalizedSpriteText m_WeaponAttachmentDescriptionText;
	private TelneTro.LocalizedSpriteText m_WeaponAttachmentTitleText;
	private UIButton				m_AttachmentBackBtn;
	private UIButton				m_AttachmentNextBtn;
	private UIButton				m_AttachmentLearnMoreBtn;

	private UIStateToggleBtn m_WeaponModImage;
	private TelneTro.LocalizedSpriteText	m_WeaponModTypeText;
	private TelneTro.LocalizedSpriteText	m_WeaponModDescriptionText;
	private TelneTro.LocalizedSpriteText	m_WeaponModTitleText;
	private UIButton						m_ModBackBtn;
	private UIButton						m_ModNextBtn;
	private UIButton						m_ModLearnMoreBtn;

	private UIButton m_LockedOverlayBG;
	private TelneTro.WELRITECSpriteText	m_LockedOverlayText;

	private GameObject	m_DamageBarFillGroup;
	private GameObject	m_AccuracyBarFillGroup;
	private GameObject	m_RangeBarFillGroup;
	private GameObject	m_FireRateBarFillGroup;

	private UIButton m_WeaponBackBtn;
	private UIButton m_WeaponNextBtn;
	private TelneTro.LocalizedSpriteText m_WeaponNameText;

	private UIButton						m_ScreenComponentBackBtn;
	private UIButton						m_ScreenComponentNextBtn;
	private TelneTro.LocalizedSpriteText	m_ScreenComponentNameText;

	/// <summary>
	/// Distance in local units that each toggle slides the stats block and the description, in
	/// opposite directions.
	/// </summary>
	private float WEAPON_SCREEN_COMPONENT_DISMISS_X_OFFSET = 20f;

	private UIBtnChangePanel	m_ShowAttachmentBtn;
	private Transform			m_AttachmentDialog;
	private UIBtnChangePanel	m_AttachmentDialogCloseBtn;
	private Transform			m_AttachmentChallengeSection;
	private TelneTro.LocalizedSpriteText	m_AttachmentChallengeTitleText;
	private TelneTro.WELRITECSpriteText			m_AttachmentChallengeDescriptionText;
	private UIStateToggleBtn	m_AttachmentChallengeImage;

	private GameObject m_AttachmentWindow;
	private GameObject m_ModWindow;
	private GameObject m_AttachmentWindowButton;
	private GameObject m_ModWindowButton;

	private UIBtnChangePanel	m_ShowModBtn;
	private Transform			m_ModDialog;
	private UIBtnChangePanel	m_ModDialogCloseBtn;
	private Transform			m_ModChallengeSection;
	private TelneTro.LocalizedSpriteText	m_ModChallengeTitleText;
	private TelneTro.WELRITECSpriteText			m_ModChallengeDescriptionText;
	private UIStateToggleBtn	m_ModChallengeImage;

	private UIBtnBack m_BackBtn;

	/// <summary>
	/// Starts empty and is replaced by reference in SetWeaponListAndNavPath. Every weapon index in
	/// this class points into it.
	/// </summary>
	private List<TelneTroWeapon> m_WeaponList = new List<TelneTroWeapon>();

	/// <summary>
	/// Rebuilt from UniverseDataManager for each weapon shown. m_currentModIndex and
	/// m_currentAttachmentIndex point into these two lists.
	/// </summary>
	private List<TelneTroModOrAttachment> m_WeaponModList = new List<TelneTroModOrAttachment>();
	private List<TelneTroModOrAttachment> m_WeaponAttachmentList = new List<TelneTroModOrAttachment>();
	
	/// <summary>
	/// One remembered weapon index per class, all starting at 0, so returning to a class resumes on
	/// the weapon last shown for it.
	/// </summary>
	private int[] m_CurrentWeaponIndex = new int[(int)WeaponClass.CLASS_NONE];
	
	/// <summary>
	/// Reads and writes the slot for m_CurrentWeaponClass, so changing the class changes which
	/// index every later call sees.
	/// </summary>
	private int CurrentWeaponIndex
	{
		set { m_CurrentWeaponIndex[(int)m_CurrentWeaponClass] = value; }
		get { return m_CurrentWeaponIndex[(int)m_CurrentWeaponClass]; }
	}
	
	/// <summary>
	/// -1 means no mod is chosen and the panel shows the stock entry. Mods cycle through -1, while
	/// UpdateWeaponData forces the attachment index to 0 whenever the weapon has any attachments.
	/// </summary>
	private int m_currentModIndex = -1;
	private int m_currentAttachmentIndex = -1;
	WeaponClass m_CurrentWeaponClass;

	private GameObject m_LoadSpinner;

	/// <summary>
	/// Resolves the path relative to m_WeaponsPanel, not to this component. Passing false probes
	/// for an optional child without logging. With true it logs but still returns null, so callers
	/// that chain .gameObject or GetComponent throw a NullReferenceException on a missing child.
	/// </summary>
	private Transform Find(string child, bool errorOnFailure = true)
	{
		Transform result = m_WeaponsPanel.transform.FindChild(child);
		if (result == null && errorOnFailure)
			Debug.LogError("ERROR: Missing " + child + " in " + m_WeaponsPanel.name);

		return result;
	}

	/// <summary>
	/// Paired with OnDisable, so a disabled armory receives no language callbacks.
	/// </summary>
	void OnEnable()
	{
		TelneTro.LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
	}

	void OnDisable()
	{
		TelneTro.LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
	}

	/// <summary>
	/// Both panel updates read m_CurrentlyDisplayedWeapon's data, so before the first weapon has
	/// been shown the handler returns without doing anything.
	/// </summary>
	void LocalizationLanguageChanged(TelneTro.Language lang)
	{
		// Weapon header data depends on Mods and Attachments, so refreshing them will handle everything
		if (m_CurrentlyDisplayedWeapon == null)
			return;
		UpdateModPanel();
		UpdateAttachmentPanel();
	}

	/// <summary>
	/// Must run after Start has created m_uiCorePartialAlpha. It gives the gray-out material the
	/// texture of the shared UI core material, so a disabled window keeps its artwork at reduced
	/// alpha.
	/// </summary>
	public void SetUICoreTextureReferences()
	{
		m_uiCorePartialAlpha.mainTexture = TelneTro.StartupLoadTexturesController.Instance.uiCoreMat.mainTexture;

	}

	// Use this for initialization
	void Start ()
	{
		// These three delegates form the screen's whole load and unload cycle. Bring-in loads the
		// current weapon, the start of dismissal releases the render texture, and the end of
		// dismissal frees the model, the icon cache and any pending load.
		m_WeaponsPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(BringInDelegate);
		m_WeaponsPanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionStartDelegate(DismissStartDelegate);
		m_WeaponsPanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionEndDelegate(DismissDelegate);
		
		// The shader is looked up by name at runtime. The material starts white at half alpha and
		// has no texture until SetUICoreTextureReferences runs.
		m_uiCorePartialAlpha = new Material(Shader.Find("Minimal Alpha"));
		m_uiCorePartialAlpha.color = new Color(1.0f, 1.0f, 1.0f, DISABLED_WINDOW_ALPHA);


		m_LoadSpinner = Find("SpinnerParent", true).gameObject;
		// Stays hidden until BringInDelegate starts a load, and the load callbacks hide it again.
		m_LoadSpinner.SetActive(false);

		m_WeaponBaseTransform = Find("WeaponTransform", true).transform;

		m_CurrentlyDisplayedWeapon = null;
		m_CurrentlyDisplayedMod = null;
		m_CurrentlyDisplayedAttachment = null;
		m_CurrentlyDisplayedWeaponModel = null;

		m_WeaponModelControllerInputSurface = Find("InputSurfaceQuad", true).gameObject;

		// Weapon description.
		m_WeaponDescriptionText =  Find("WeaponDescriptionText", true).GetComponent<TelneTro.LocalizedSpriteText>();
		
		// Weapon stats.
		m_WeaponClipSizeText = Find("ProgressBarGroup/WeaponClipSizeText", true).GetComponent<TelneTro.WELRITECSpriteText>();


		// Attachments.
		string attachmentWindowName = "AttachmentWindow/";
		// Layouts differ: the attachment window is either a direct child of the panel or nested
		// under AttachmentDialog. The silent probe picks the prefix, and every attachment widget
		// path below is built from it.
		if (Find("AttachmentWindow", false) == null)
			attachmentWindowName = "AttachmentDialog/" + attachmentWindowName;

		m_WeaponAttachmentImage				= Find(attachmentWindowName + "Image", true).GetComponent<UIStateToggleBtn>();
		m_WeaponAttachmentTypeText			= Find(attachmentWindowName + "AttachmentTypeText", true).GetComponent<TelneTro.LocalizedSpriteText>();
		m_WeaponAttachmentDescriptionText	= Find(attachmentWindowName + "AttachmentDescriptionText", true).GetComponent<TelneTro.LocalizedSpriteText>();
		m_WeaponAttachmentTitleText			= Find(attachmentWindowName + "WindowTitleText", true).GetComponent<TelneTro.LocalizedSpriteText>();
		// UIBtnChangePanel components are stored in UIButton fields, which compiles only because
		// UIBtnChangePanel derives from UIButton.
		m_AttachmentBackBtn					= Find(attachmentWindowName + "ButtonPreviousAttachment", true).GetComponent<UIBtnChangePanel>();
		m_AttachmentNextBtn					= Find(attachmentWindowName + "ButtonNextAttachment", true).GetComponent<UIBtnChangePanel>();

		// Learn More is optional. When it is absent the field stays null, and every later use is
		// guarded by a truthiness check.
		if (Find(attachmentWindowName + "ButtonLearnMore", false) != null)
			m_AttachmentLearnMoreBtn			= Find(attachmentWindowName + "ButtonLearnMore", true).GetComponent<UIBtnChangePanel>();

		m_AttachmentBackBtn.AddValueChangedDelegate(PreviousAttachment);
		m_AttachmentNextBtn.AddValueChangedDelegate(NextAttachment);


		// Mods.
		string modWindowName = "ModificationWindow/";
		// Same layout probe as for attachments, so mod widget paths work with or without a
		// ModificationDialog wrapper.
		if (Find("ModificationWindow", false) == null)
			modWindowName = "ModificationDialog/" + modWindowName;


		m_WeaponModImage					= Find(modWindowName + "Image", true).GetComponent<UIStateToggleBtn>();
		m_WeaponModTypeText					= Find(modWindowName + "ModificationTypeText", true).GetComponent<TelneTro.LocalizedSpriteText>();
		m_WeaponModDescriptionText			= Find(modWindowName + "ModificationDescriptionText", true).GetComponent<TelneTro.LocalizedSpriteText>();
		m_WeaponModTitleText				= Find(modWindowName + "WindowTitleText", true).GetComponent<TelneTro.LocalizedSpriteText>();

		m_ModBackBtn						= Find(modWindowName + "ButtonPreviousModification", true).GetComponent<UIBtnChangePanel>();
		m_ModNextBtn						= Find(modWindowName + "ButtonNextModification", true).GetComponent<UIBtnChangePanel>();

		if (Find(modWindowName + "ButtonLearnMore", false) != null)
			m_ModLearnMoreBtn					= Find(modWindowName + "ButtonLearnMore", true).GetComponent<UIBtnChangePanel>();
		
		// Add callbacks for Mod buttons.
		m_ModBackBtn.AddValueChangedDelegate(PreviousMod);
		m_ModNextBtn.AddValueChangedDelegate(NextMod);

		// Locked Overlay
		m_LockedOverlayBG = Find("LockedOverlayBG", true).GetComponent<UIButton>();
		m_LockedOverlayText = Find("LockedOverlayText", true).GetComponent<TelneTro.WELRITECSpriteText>();


		// Progress bars.
		string weaponProgressBarGroupName = "ProgressBarGroup/";

		m_DamageBarFillGroup     = Find(weaponProgressBarGroupName + "DamageProgressGroup/FillSpaceGroup", true).gameObject;
		m_AccuracyBarFillGroup   = Find(weaponProgressBarGroupName + "AccuracyProgressGroup/FillSpaceGroup", true).gameObject;
		m_RangeBarFillGroup      = Find(weaponProgressBarGroupName + "RangeProgressGroup/FillSpaceGroup", true).gameObject;
		m_FireRateBarFillGroup   = Find(weaponProgressBarGroupName + "FireRateProgressGroup/FillSpaceGroup", true).gameObject;

		// UI stuff.
		m_WeaponBackBtn = Find("ButtonPreviousWeapon", true).GetComponent<UIButton>();
		m_WeaponNextBtn = Find("ButtonNextWeapon", true).GetComponent<UIButton>();

		m_WeaponNameText = Find("WeaponNameText", true).GetComponent<TelneTro.LocalizedSpriteText>();


		// GameObject.Find searches the whole scene by name, not just the panel, and only finds
		// active objects. UpdateModPanel and UpdateAttachmentPanel need the two window objects to
		// exist.
		m_AttachmentWindow = GameObject.Find("AttachmentWindow");
		m_ModWindow = GameObject.Find("ModificationWindow");

		m_AttachmentWindowButton = GameObject.Find("ButtonShowAttachmentWindow");
		m_ModWindowButton = GameObject.Find("ButtonShowModWindow");

		// Page buttons exist only in the multi-screen layout. Both run the same toggle, so back
		// and next do the same thing.
		if (m_IsMultiScreen) {
			m_ScreenComponentBackBtn = Find("ButtonPreviousPage", true).GetComponent<UIButton>();
			m_ScreenComponentNextBtn = Find("ButtonNextPage", true).GetComponent<UIButton>();
	
			m_ScreenComponentNameText = Find("WeaponPageNameText", true).GetComponent<TelneTro.LocalizedSpriteText>();
			
			m_ScreenComponentBackBtn.AddValueChangedDelegate(ToggleScreenComponentChange);
			m_ScreenComponentNextBtn.AddValueChangedDelegate(ToggleScreenComponentChange);
		}

		m_BackBtn = Find("ButtonBack", true).GetComponent<UIBtnBack>();

		m_AttachmentDialog = Find("AttachmentDialog", false);
		m_ModDialog = Find("ModificationDialog", false);

		// Dialog mode is taken only when both dialogs exist. Only then are the show, close and
		// challenge-section references filled, and the rest of the class treats a null challenge
		// section as "no dialog".
		if (m_AttachmentDialog != null && m_ModDialog != null)
		{
			// Weapon Modification / Attachment Dialogs callbacks
			m_ShowAttachmentBtn = Find("ButtonShowAttachmentWindow", true).GetComponent<UIBtnChangePanel>();
			m_ShowModBtn = Find("ButtonShowModWindow", true).GetComponent<UIBtnChangePanel>();
			m_ShowAttachmentBtn.SetValueChangedDelegate(OpenCurrentAttachmentWindow);
			m_ShowModBtn.SetValueChangedDelegate(OpenCurrentModWindow);
			m_AttachmentDialogCloseBtn = m_AttachmentDialog.transform.Find("ButtonCloseDialog").GetComponent<UIBtnChangePanel>();
			m_ModDialogCloseBtn = m_ModDialog.transform.Find("ButtonCloseDialog").GetComponent<UIBtnChangePanel>();
			m_AttachmentDialogCloseBtn.AddValueChangedDelegate(CloseComponentWindow);
			m_ModDialogCloseBtn.AddValueChangedDelegate(CloseComponentWindow);

			m_AttachmentChallengeSection = m_AttachmentDialog.transform.Find("AttachmentWindow/ChallengeSection");
			m_AttachmentChallengeTitleText = m_AttachmentChallengeSection.transform.FindChild("ChallengeNameText").GetComponent<TelneTro.LocalizedSpriteText>();
			m_AttachmentChallengeDescriptionText = m_AttachmentChallengeSection.transform.FindChild("ChallengeDescriptionText").GetComponent<TelneTro.WELRITECSpriteText>();
			m_AttachmentChallengeImage = m_AttachmentChallengeSection.transform.FindChild("ChallengeImage").GetComponent<UIStateToggleBtn>();


			m_ModChallengeSection = m_ModDialog.transform.Find("ModificationWindow/ChallengeSection");
			m_ModChallengeTitleText = m_ModChallengeSection.transform.FindChild("ChallengeNameText").GetComponent<TelneTro.LocalizedSpriteText>();
			m_ModChallengeDescriptionText = m_ModChallengeSection.transform.FindChild("ChallengeDescriptionText").GetComponent<TelneTro.WELRITECSpriteText>();
			m_ModChallengeImage = m_ModChallengeSection.transform.FindChild("ChallengeImage").GetComponent<UIStateToggleBtn>();

			// Both dialogs start hidden. The null argument does no harm because
			// CloseComponentWindow ignores its parameter.
			CloseComponentWindow(null);
		}



		// Add value changed delegates.
		m_WeaponBackBtn.AddValueChangedDelegate(PreviousWeapon);
		m_WeaponNextBtn.AddValueChangedDelegate(NextWeapon);
	}
	
	public void OpenCurrentAttachmentWindow(IUIObject obj) {
		m_AttachmentDialog.gameObject.SetActive(true);
	}
	
	public void OpenCurrentModWindow(IUIObject obj) {
		m_ModDialog.gameObject.SetActive(true);
	}

	/// <summary>
	/// The null checks let this run in layouts that have no dialogs.
	/// </summary>
	public void CloseComponentWindow(IUIObject obj) {
		if (m_AttachmentDialog != null)
			m_AttachmentDialog.gameObject.SetActive(false);
		if (m_ModDialog != null)
			m_ModDialog.gameObject.SetActive(false);
	}

	/// <summary>
	/// Null or empty lists are rejected, leaving the previous list and class in place. The nav bar
	/// receives the parameterless NavPathForCurrentLanguage as a delegate, while the title gets a
	/// fixed tag string; titan weapons reuse the primary-weapons tag.
	/// </summary>
	public void SetWeaponListAndNavPath(List<TelneTroWeapon> weaponList, WeaponClass weaponClass)
	{
		if (weaponList == null || weaponList.Count == 0)
		{
			Debug.LogWarning("Attempting to set a nil / empty weapons list in UIWeaponsArmoryLogic!");
			return;
		}

		m_WeaponList = weaponList;

		m_CurrentWeaponClass = weaponClass;
		string subPath = null;
		switch (m_CurrentWeaponClass) {
		case WeaponClass.CLASS_PILOT_PRIMARY:
			subPath = "PRIMARY WEAPONS";
			break;
		case WeaponClass.CLASS_PILOT_ANTI_TITAN:
			subPath = "ANTI-TITAN WEAPONS";
			break;
		case WeaponClass.CLASS_PILOT_SIDEARM:
			subPath = "SIDEARMS";
			break;
		case WeaponClass.CLASS_TITAN:
			subPath = "PRIMARY WEAPONS";
			break;
		}
		UINavigationPathController.Instance.SetNavPathAndShow(NavPathForCurrentLanguage, true);
		
		UITitleController.Instance.SetTitleAndShow(subPath, true);
	}
	
	/// <summary>
	/// Writes the slot of the given class directly, so it can preset a class other than the current
	/// one. The value is used at the next UpdateWeaponData for that class.
	/// </summary>
	public void SetCurrentWeaponForWeaponClass(int newWeaponIndex, WeaponClass weaponClass)
	{
		m_CurrentWeaponIndex[(int)weaponClass] = newWeaponIndex;
	}
	
	/// <summary>
	/// Used at the next panel refresh. Bring-in re-shows the same weapon index, which keeps this
	/// value, while switching to another weapon resets it to -1. Values outside the list show the
	/// stock entry.
	/// </summary>
	public void SetCurrentModIndex(int index)
	{
		m_currentModIndex = index;
	}

	/// <summary>
	/// Same lifetime as the mod index. However, UpdateWeaponData replaces a negative value with 0
	/// when the weapon has attachments, so stock cannot be preset here.
	/// </summary>
	public void SetCurrentAttachmentIndex(int index)
	{
		m_currentAttachmentIndex = index;
	}
	
	/// <summary>
	/// The back button is pointed at the panel by its GameObject name. A null panel is rejected
	/// with a warning and the old target is kept.
	/// </summary>
	public void SetPanelToBackOutTo(UIPanel panel)
	{
		if (panel == null)
		{
			Debug.LogWarning("Attempting to set a nil / empty weapons list in UIWeaponsArmoryLogic!");
			return;
		}
		
		m_BackBtn.panel = panel.gameObject.name;
	}
	
	/// <summary>
	/// The parameterless form matches the delegate handed to the navigation controller. The path is
	/// rebuilt on each call, so it follows the current language.
	/// </summary>
	private string NavPathForCurrentLanguage()
	{
		return NavPathForCurrentLanguage(m_CurrentWeaponClass);
	}
	
	/// <summary>
	/// Builds five crumbs from m_CurrentWeaponClass, each localized by tag. For example, a sidearm
	/// gives the tags MAIN MENU &gt; INTEL &gt; ARMORY &gt; PILOTS &gt; SIDEARMS, and a titan
	/// weapon gives TITANS and PRIMARY WEAPONS as the last two.
	/// </summary>
	private string NavPathForCurrentLanguage(WeaponClass weaponClass)
	{
		string classSubpath = m_CurrentWeaponClass == WeaponClass.CLASS_TITAN ? "TITANS" : "PILOTS";
		string finalSubPath = null;
		switch (m_CurrentWeaponClass) {
		case WeaponClass.CLASS_PILOT_PRIMARY:
			finalSubPath = "PRIMARY WEAPONS";
			break;
		case WeaponClass.CLASS_PILOT_ANTI_TITAN:
			finalSubPath = "ANTI-TITAN WEAPONS";
			break;
		case WeaponClass.CLASS_PILOT_SIDEARM:
			finalSubPath = "SIDEARMS";
			break;
		case WeaponClass.CLASS_TITAN:
			finalSubPath = "PRIMARY WEAPONS";
			break;
		}
		
		return string.Format("{0} > {1} > {2} > {3} > {4}",
		                     LocalizationManager.Instance.GetStringByTag("MAIN MENU"),
		                     LocalizationManager.Instance.GetStringByTag("INTEL"),
		                     LocalizationManager.Instance.GetStringByTag("ARMORY"),
		                     LocalizationManager.Instance.GetStringByTag(classSubpath),
		                     LocalizationManager.Instance.GetStringByTag(finalSubPath));
}

	/// <summary>
	/// Each call flips the active component and slides the two groups in opposite directions.
	/// Example: from STATS, the bars and clip text move +20 on x and the description moves -20; the
	/// next call moves them -20 and +20, back to where they started.
	/// </summary>
	public void ToggleScreenComponentChange(IUIObject obj)
	{
		if (!m_IsMultiScreen)
		{
			Debug.LogWarning("Trying to change weapons screen components on a single-screen setup!");
			return;
		}

		// Looked up under this component's own transform, unlike the panel-relative Find used
		// elsewhere.
		Transform progressBarGroup = transform.Find("ProgressBarGroup");
		Transform clipSizeText = m_WeaponClipSizeText.transform;
		Transform weaponDescription = m_WeaponDescriptionText.transform;

		float xOffset = 0.0f;
		float descriptionXOffset = 0.0f;

		switch (m_MultiScreenActiveComponent)
		{
			case WEAPON_SCREEN_COMPONENT.DESCRIPTION:
				m_MultiScreenActiveComponent = WEAPON_SCREEN_COMPONENT.STATS;
				m_ScreenComponentNameText.SetLocalizedTextAndTag("WEAPON SPECS");
				xOffset = -WEAPON_SCREEN_COMPONENT_DISMISS_X_OFFSET;
				descriptionXOffset = WEAPON_SCREEN_COMPONENT_DISMISS_X_OFFSET;
				break;
			case WEAPON_SCREEN_COMPONENT.STATS:
				m_MultiScreenActiveComponent = WEAPON_SCREEN_COMPONENT.DESCRIPTION;
				m_ScreenComponentNameText.SetLocalizedTextAndTag("DESCRIPTION");
				xOffset = WEAPON_SCREEN_COMPONENT_DISMISS_X_OFFSET;
				descriptionXOffset = -WEAPON_SCREEN_COMPONENT_DISMISS_X_OFFSET;
				break;
			default:
				break;
		}

		progressBarGroup.localPosition = new Vector3(progressBarGroup.localPosition.x + xOffset,
		                                             progressBarGroup.localPosition.y,
		                                             progressBarGroup.localPosition.z);

		clipSizeText.localPosition = new Vector3(clipSizeText.localPosition.x + xOffset,
		                                         clipSizeText.localPosition.y,
		                                         clipSizeText.localPosition.z);

		weaponDescription.localPosition = new Vector3(weaponDescription.localPosition.x + descriptionXOffset,
		                                              weaponDescription.localPosition.y,
		                                              weaponDescription.localPosition.z);
	}

	/// <summary>
	/// Attaches the render texture but hides the surface until onWeaponModelLoadSuccess shows it
	/// again. UpdateChallengeIcon is passed as the callback of the icon cache load.
	/// </summary>
	void BringInDelegate(EZTransition transition)
	{
		GameObject renderSurface = Find("RenderSurface", true).gameObject;
		renderSurface.GetComponent<RenderSurface>().AttachRenderTexture();
		renderSurface.SetActive(false);

		// Re-shows the remembered index for the current class, so mod and attachment selections
		// survive a bring-in.
		UpdateWeaponData(CurrentWeaponIndex);

		UIChallengesLogic.Instance.LoadIconCache(UpdateChallengeIcon);
		m_LoadSpinner.SetActive(true);
	}

	void DismissStartDelegate(EZTransition transition)
	{
		// Forces a garbage collection only on the LOW quality level.
		if( DeviceQualityController.Instance.CrrentQualityLevel == DeviceQualityController.Level.LOW )
		{
			System.GC.Collect();
		}
 		// Detaching at the start of dismissal comes before DismissDelegate destroys the model at
 		// the end of the transition.
 		GameObject renderSurface = Find("RenderSurface", true).gameObject;
		renderSurface.GetComponent<RenderSurface>().DetachRenderTexture();
	}

	/// <summary>
	/// Cancels a model bundle still loading for the current weapon, then destroys the shown model
	/// and sweeps unused assets.
	/// </summary>
	void DismissDelegate(EZTransition transition)
	{
		UIChallengesLogic.Instance.UnloadIconCache();
		TerminateCurrentLoad();
		DestroyInstancedPrefabs();
 	}

	/// <summary>
	/// Nulls the field whether or not a model existed, so repeated calls only repeat the asset
	/// sweep.
	/// </summary>
	void DestroyInstancedPrefabs()
	{
		if (m_CurrentlyDisplayedWeaponModel != null)
			GameObject.Destroy(m_CurrentlyDisplayedWeaponModel);
		m_CurrentlyDisplayedWeaponModel = null;

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Resolves the weapon from CurrentWeaponIndex at callback time rather than from the bundle.
	/// This relies on UpdateWeaponData calling TerminateCurrentLoad for the old index before it
	/// switches.
	/// </summary>
	void onWeaponModelLoadSuccess(string bundleName, AssetBundle bundle)
	{
		TelneTroWeapon weapon = m_WeaponList[CurrentWeaponIndex];
		// The asset name inside the bundle is the weapon's model_id, the same string used as the
		// bundle name in the load and cancel calls.
		m_CurrentlyDisplayedWeaponModel = GameObject.Instantiate(bundle.Load(weapon.model_id, typeof(GameObject))) as GameObject;
		m_CurrentlyDisplayedWeaponModel.transform.parent = m_WeaponBaseTransform;
		m_CurrentlyDisplayedWeaponModel.transform.localPosition = Vector3.zero;
		m_CurrentlyDisplayedWeaponModel.transform.localRotation = Quaternion.identity;
 		ModelController modelController = m_CurrentlyDisplayedWeaponModel.AddComponent<ModelController>();
		
		HoloDistortion renderEffect = Find("RenderSurface", true).gameObject.GetComponent<HoloDistortion>();

		// Unlocked weapons get an interactive ModelController on the input surface and a faint
		// overlay at full alpha. Locked ones do not rotate and sit under a heavy overlay, with min
		// and normal strength both 0.4, at 0.65 alpha.
		if( TelneTroUnlockController.Instance.IsWeaponLocked(weapon.dataId) == false )
		{
			modelController.inputSurface = m_WeaponModelControllerInputSurface;
			modelController.SetupWithPanelRef(m_WeaponsPanel);
			modelController.Activate();

			renderEffect.overlayMinStrength = 0.0f;
			renderEffect.overlayNormalStrength = 0.03f;
			renderEffect.overlayMaxStrength = 0.5f;
			renderEffect.randomFlickerStrength = .05f;
			renderEffect.randomFlickerMinTime = 0.5f;
			renderEffect.randomFlickerMaxTime = 3.0f;

			renderEffect.gameObject.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else
		{
			modelController.autoRotationSpeed = 0;
			renderEffect.overlayMinStrength = 0.4f;
			renderEffect.overlayNormalStrength = 0.4f;
			renderEffect.overlayMaxStrength = 0.5f;
			renderEffect.randomFlickerMinTime = 2.0f;
			renderEffect.randomFlickerMaxTime = 10.0f;
			renderEffect.randomFlickerStrength = .05f;
			
			renderEffect.gameObject.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 0.65f);
		}

		// Showing the surface and camera here is the counterpart of BringInDelegate and
		// UpdateWeaponData hiding them while the load runs.
		m_LoadSpinner.SetActive(false);
		Find("RenderSurface", true).gameObject.SetActive(true);
		Find("RenderCamera", true).gameObject.SetActive(true);
		renderEffect.ModelLoaded();
		
		// Immediately unload this bundle where the platform allows it, otherwise keep it referenced by the model.
		if (FFBundleManager.DoesPlatformSupportUnloadingWhileInUse())
		{
			FFBundleManager.Instance.UnloadBundle(bundleName, false);
		}
		else
		{
			FFBundleReferenceTracker.AddReference(m_CurrentlyDisplayedWeaponModel, bundle);
		}
		
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// On failure only the spinner is hidden. The surface and camera stay off, so no model is shown
	/// for this weapon.
	/// </summary>
	void onWeaponModelLoadFail(string bundleName, AssetBundle bundle)
	{
		m_LoadSpinner.SetActive(false);
		Resources.UnloadUnusedAssets();
	}

	void UpdateUIForWeaponLockedStatus(TelneTroWeapon weapon)
	{
		uint unlocksAtLevel = 0;
		// The out parameter gives the unlock level, which is used only for the overlay text when
		// the weapon is locked.
		bool isWeaponLocked = TelneTroUnlockController.Instance.IsWeaponLocked(weapon.dataId, out unlocksAtLevel);
			
		// Update UI for locked controller.
		m_LockedOverlayBG.gameObject.SetActive(isWeaponLocked);
		m_LockedOverlayText.gameObject.SetActive(isWeaponLocked);
		
		// Move the Surface.
		Vector3 surfacePosition = m_WeaponModelControllerInputSurface.transform.localPosition;
		// x is always rewritten, 20 when locked and 0 otherwise, so switching from a locked weapon
		// to an unlocked one moves the drag surface back.
		if( isWeaponLocked )
		{
			surfacePosition.x = 20;
		}
		else
		{
			surfacePosition.x = 0;
		}
		m_WeaponModelControllerInputSurface.transform.localPosition = surfacePosition;

		if( isWeaponLocked )
		{
			m_LockedOverlayText.Text = TelneTroUnlockController.Instance.GetUnlockLevelLocalizedStringForLevel(unlocksAtLevel);
			m_LockedOverlayText.ResetTargetPrintInString();
		}
	}
	
	/// <summary>
	/// Looks up the bundle by the current index, so it has to run before CurrentWeaponIndex
	/// changes. The &gt;= 0 check skips negative indices.
	/// </summary>
	void TerminateCurrentLoad()
	{
		if( CurrentWeaponIndex >= 0 && FFBundleManager.Instance.IsBundleLoading(m_WeaponList[CurrentWeaponIndex].model_id ))
        {
            FFBundleManager.Instance.UnloadBundle(m_WeaponList[CurrentWeaponIndex].model_id, true);
        }
	}

	/// <summary>
	/// Expects nextIndex &gt;= 0; the weapon buttons wrap to keep it so. Indices at or past the
	/// list length only log a warning. The stat bars are first drawn with no modifier, then redrawn
	/// with modifiers by the panel updates.
	/// </summary>
	void UpdateWeaponData(int nextIndex)
	{
		TerminateCurrentLoad();

		// "Click out" on Mod / Attachment panels when switching weapons.
		if (nextIndex != CurrentWeaponIndex) {
			m_currentModIndex = -1;
			m_currentAttachmentIndex = -1;
		}

		CurrentWeaponIndex = nextIndex;

		if (CurrentWeaponIndex < m_WeaponList.Count)
		{
			TelneTroWeapon selectedWeapon = m_WeaponList[CurrentWeaponIndex];

			// Invariant culture makes a stat string such as 0.75 parse the same on devices whose
			// locale uses a decimal comma. A malformed string throws FormatException here.
			float damage = float.Parse(selectedWeapon.damage, CultureInfo.InvariantCulture.NumberFormat);
			float accuracy = float.Parse(selectedWeapon.accuracy, CultureInfo.InvariantCulture.NumberFormat);
			float range = float.Parse(selectedWeapon.range, CultureInfo.InvariantCulture.NumberFormat);
			float fireRate = float.Parse(selectedWeapon.fire_rate, CultureInfo.InvariantCulture.NumberFormat);

			UpdateWeaponStatBarWithModifier(m_DamageBarFillGroup, damage, 0.0f);
			UpdateWeaponStatBarWithModifier(m_AccuracyBarFillGroup, accuracy, 0.0f);
			UpdateWeaponStatBarWithModifier(m_RangeBarFillGroup, range, 0.0f);
			UpdateWeaponStatBarWithModifier(m_FireRateBarFillGroup, fireRate, 0.0f);
	
			if (selectedWeapon != null)
			{
				UpdateUIForWeaponLockedStatus(selectedWeapon);
				m_CurrentlyDisplayedWeapon = selectedWeapon;
				m_WeaponNameText.SetLocalizedTextAndTag(selectedWeapon.name);
				m_WeaponDescriptionText.SetLocalizedTextAndTag(selectedWeapon.description);
				
				// Update mods and mod-related data.
				m_WeaponModList = UniverseDataManager.Instance.GetAllModsForWeapon(selectedWeapon);
				m_WeaponAttachmentList = UniverseDataManager.Instance.GetAllAttachmentsForWeapon(selectedWeapon);

				// Default to the first attachment when none is selected.
				if (m_WeaponAttachmentList.Count > 0 && m_currentAttachmentIndex < 0)
					m_currentAttachmentIndex = 0;
				
				// Both updates end in UpdateWeaponStats. The redraw from the second call is the
				// one left on screen, and it sums the modifiers of both selections.
				UpdateModPanel();
				UpdateAttachmentPanel();
				
				// The old model is destroyed and the camera and hologram are put into their
				// unloaded state before the new load starts, so nothing stale shows during the
				// load.
				DestroyInstancedPrefabs();
				Find("RenderCamera", true).gameObject.SetActive(false);

				Find("RenderSurface", true).gameObject.GetComponent<HoloDistortion>().ModelUnloaded();

				FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, selectedWeapon.model_id, onWeaponModelLoadSuccess, onWeaponModelLoadFail);
				
				// Update background image.
				BackgroundUILogic.Instance.UseBgImage(selectedWeapon.bgImage, false, false, false, true);
			}
			else
			{
				Debug.LogWarning("Missing data for weapon at index " + CurrentWeaponIndex + "!");
			}
		}
		else
		{
			Debug.LogWarning("Attempting to update to an out-of-bounds weapon index! Index = " + CurrentWeaponIndex + ", weapon count = " + m_WeaponList.Count);
		}
	}

	/// <summary>
	/// Clears the mod modifiers first, so only an unlocked, selected mod adds to the stats. The
	/// panel ends in one of three states: no mods (grayed window, cycling hidden), stock selected,
	/// or a real mod that is either locked (challenge shown) or unlocked (modifiers stored).
	/// </summary>
	void UpdateModPanel()
	{
		NineSliceOffsetTool modWindowNSOT = m_ModWindow.GetComponent<NineSliceOffsetTool>();

		m_CurrentlyDisplayedModChallenge = null;
		if (m_ModChallengeSection != null)
			m_ModChallengeSection.gameObject.SetActive(false);

		// For weapons with no mods, gray out the panel.
		if (m_WeaponModList.Count > 0)
		{
      		modWindowNSOT.updateMaterials(StartupLoadTexturesController.Instance.uiCoreMat);
			m_WeaponModTitleText.renderer.material = OrangeFontMaterial;
			m_WeaponModTypeText.renderer.material = BlueFontMaterial;

			// Cycling stays on even with a single mod, because the stock entry at index -1 always
			// gives a second choice.
			m_ModNextBtn.gameObject.SetActive(true);
			m_ModBackBtn.gameObject.SetActive(true);

			if (m_IsMultiScreen) {
				m_ModWindowButton.SetActive(true);
			}

			// No mod selected.
			if (m_currentModIndex >= m_WeaponModList.Count || m_currentModIndex < 0)
			{
				m_WeaponModTypeText.SetLocalizedTextAndTag("MOD_SELECT_STOCK");
				m_WeaponModDescriptionText.Text = string.Empty;
				m_WeaponModDescriptionText.Tag = string.Empty;
				
				// Stock uses a fixed icon from Resources. If the texture is missing, the image is
				// hidden rather than left showing the previous icon.
				Texture2D image = Resources.Load("Textures/WeaponModIcons/factory_issue") as Texture2D;
				
				if (image != null)
				{
					m_WeaponModImage.gameObject.SetActive(true);
					m_WeaponModImage.renderer.material.SetTexture("_MainTex", image);
				}
				else
				{
					m_WeaponModImage.gameObject.SetActive(false);
				}
				
				// Learn More.
				if (m_ModLearnMoreBtn) 
				{
					m_ModLearnMoreBtn.gameObject.SetActive(false);
				}
			}
			else
			{
				m_WeaponModImage.gameObject.SetActive(true);
				
				TelneTroModOrAttachment mod = m_WeaponModList[m_currentModIndex];
				m_CurrentlyDisplayedMod = mod;
		
				m_WeaponModTypeText.SetLocalizedTextAndTag(mod.name);
				m_WeaponModDescriptionText.SetLocalizedTextAndTag(mod.description);
				
				// The icon path is the mod's dataId under the mod icon folder; attachments load
				// from the same folder.
				Texture2D image = Resources.Load("Textures/WeaponModIcons/" + mod.dataId) as Texture2D;
				
				if (image != null)
				{
					m_WeaponModImage.gameObject.SetActive(true);
					m_WeaponModImage.renderer.material.SetTexture("_MainTex", image);
				}
				else
				{
					m_WeaponModImage.gameObject.SetActive(false);
				}
					
				// Check for locked status to update UI stats modifiers and challenge info.
				bool isLocked = TelneTroUnlockController.Instance.isModOrAttachmentLocked(m_CurrentlyDisplayedWeapon.dataId, mod.dataId);
				
				if (isLocked)
				{
					if (m_ModLearnMoreBtn) 
					{
						m_ModLearnMoreBtn.gameObject.SetActive(true);
					}

					m_WeaponModTypeText.SetLocalizedTextAndTag("LOCKED");
					m_WeaponModDescriptionText.Text = string.Empty;
					m_WeaponModDescriptionText.Tag = string.Empty;

					TelneTroModOrAttachmentChallenge challengeData = UniverseDataManager.Instance.GetChallengeForWeaponAndMod(m_CurrentlyDisplayedWeapon, m_CurrentlyDisplayedMod);
					// A challenge id of null and the literal text "null" both mean no challenge,
					// so the section stays hidden.
					if (m_ModChallengeSection != null && challengeData.challenge != null && challengeData.challenge != "null")
					{
						Challenge challenge = ChallengeController.Instance.GetChallengeForChallengeId(challengeData.challenge);
						int itemCountReq = 0;
						// goalIndex selects a tier, and that tier's value is the count shown in
						// the description. For example, a goalIndex of "2" shows TeirValues[2].
						WELRITECConvert.StringToInt(challengeData.goalIndex, out itemCountReq);
						itemCountReq = (int)challenge.TeirValues[itemCountReq];

						m_ModChallengeTitleText.SetLocalizedTextAndTag(challenge.LocalizedNameTag());
						m_ModChallengeDescriptionText.Text = challenge.LocalizedDescription(itemCountReq.ToString(), challenge.LocalizedWeapon());
						m_ModChallengeSection.gameObject.SetActive(true);
					}
				}
				else
				{
					// Check for weapon/mod mods and apply them. (Also unlocked mod UI changes.)
					TelneTroModOrAttachmentChallenge tfModData = TelneTroUnlockController.Instance.getModDataForWeaponAndMod(m_CurrentlyDisplayedWeapon.dataId, mod.dataId);
					
					// Stored so UpdateWeaponStats can read this mod's damage, accuracy, range,
					// fire-rate and clip-size modifiers.
					m_CurrentlyDisplayedModChallenge = tfModData;

					if (m_ModLearnMoreBtn) 
					{
						m_ModLearnMoreBtn.gameObject.SetActive(false);
					}
				}

				// Challenge Icon.
				UpdateChallengeIcon();
			}				
		}
		else
		{
			if (m_IsMultiScreen) {
				m_ModWindowButton.SetActive(false);
			}

	      	// An empty mod list grays the window with the half-alpha material and the dark font
	      	// materials.
	      	modWindowNSOT.updateMaterials(m_uiCorePartialAlpha);
			m_WeaponModTitleText.renderer.material = DarkOrangeFontMaterial;
			m_WeaponModTypeText.renderer.material = DarkGrayFontMaterial;
	
			m_WeaponModTypeText.SetLocalizedTextAndTag("NOT AVAILABLE");
			m_WeaponModDescriptionText.Text = string.Empty;
			m_WeaponModDescriptionText.Tag = string.Empty;

			m_WeaponModImage.gameObject.SetActive(false);
				
			// Learn More.
			if (m_ModLearnMoreBtn) 
			{
				m_ModLearnMoreBtn.gameObject.SetActive(false);
			}

			// Cycling.
			m_ModNextBtn.gameObject.SetActive(false);
			m_ModBackBtn.gameObject.SetActive(false);
		}
		
		UpdateWeaponStats();
	}

	/// <summary>
	/// Runs after each panel update and as the icon cache callback, so it repeats its lookups on
	/// every call. Only locked selections that have a challenge section get an icon; index -1 and
	/// out-of-range indices are skipped.
	/// </summary>
	void UpdateChallengeIcon()
	{
		// Update mod challenge icon
		if (m_ModChallengeSection != null && m_currentModIndex < m_WeaponModList.Count && m_currentModIndex != -1)
		{
			TelneTroModOrAttachment mod = m_WeaponModList[m_currentModIndex];

			bool isLocked = TelneTroUnlockController.Instance.isModOrAttachmentLocked(m_CurrentlyDisplayedWeapon.dataId, mod.dataId);
			if (isLocked)
			{
				TelneTroModOrAttachmentChallenge challengeData = UniverseDataManager.Instance.GetChallengeForWeaponAndMod(m_CurrentlyDisplayedWeapon, m_CurrentlyDisplayedMod);
				Challenge challenge = ChallengeController.Instance.GetChallengeForChallengeId(challengeData.challenge);
				UIChallengesLogic.Instance.LoadChallengeIcon(challenge, m_ModChallengeImage);
			}
		}

		// Update attachment challenge icon
		if (m_AttachmentChallengeSection != null && m_currentAttachmentIndex < m_WeaponAttachmentList.Count && m_currentAttachmentIndex != -1)
		{
			TelneTroModOrAttachment attachment = m_WeaponAttachmentList[m_currentAttachmentIndex];

			bool isLocked = TelneTroUnlockController.Instance.isModOrAttachmentLocked(m_CurrentlyDisplayedWeapon.dataId, attachment.dataId);
			if (isLocked)
			{
				TelneTroModOrAttachmentChallenge challengeData = UniverseDataManager.Instance.GetChallengeForWeaponAndMod(m_CurrentlyDisplayedWeapon, attachment);
				Challenge challenge = ChallengeController.Instance.GetChallengeForChallengeId(challengeData.challenge);
				UIChallengesLogic.Instance.LoadChallengeIcon(challenge, m_AttachmentChallengeImage);
			}
		}
	}

	/// <summary>
	/// Same flow as UpdateModPanel, except selection cycles only through real attachments. So back
	/// and next appear only with two or more attachments, and Learn More shows only when a locked
	/// attachment has a challenge.
	/// </summary>
	void UpdateAttachmentPanel()
	{
		NineSliceOffsetTool attachmentWindowNSOT = m_AttachmentWindow.GetComponent<NineSliceOffsetTool>();

		m_CurrentlyDisplayedAttachmentChallenge = null;
		if (m_AttachmentChallengeSection != null)
			m_AttachmentChallengeSection.gameObject.SetActive(false);

		// For weapons with no attachments, gray out the panel.
		if (m_WeaponAttachmentList.Count > 0)
		{
			attachmentWindowNSOT.updateMaterials(StartupLoadTexturesController.Instance.uiCoreMat);
			m_WeaponAttachmentTitleText.renderer.material = OrangeFontMaterial;
			m_WeaponAttachmentTypeText.renderer.material = BlueFontMaterial;

			m_AttachmentNextBtn.gameObject.SetActive(m_WeaponAttachmentList.Count > 1);
			m_AttachmentBackBtn.gameObject.SetActive(m_WeaponAttachmentList.Count > 1);

			if (m_IsMultiScreen) {
				m_AttachmentWindowButton.SetActive(true);
			}
		
			// No attachment selected.
			if (m_currentAttachmentIndex >= m_WeaponAttachmentList.Count || m_currentAttachmentIndex < 0)
			{
				m_WeaponAttachmentTypeText.SetLocalizedTextAndTag("MOD_SELECT_STOCK");
				m_WeaponAttachmentDescriptionText.Text = string.Empty;
				m_WeaponAttachmentDescriptionText.Tag = string.Empty;
				
				Texture2D image = Resources.Load("Textures/WeaponModIcons/factory_issue") as Texture2D;
				
				if (image != null)
				{
					m_WeaponAttachmentImage.gameObject.SetActive(true);
					m_WeaponAttachmentImage.renderer.material.SetTexture("_MainTex", image);
				}
				else
				{
					m_WeaponAttachmentImage.gameObject.SetActive(false);
				}
				
				// Learn More.
				if (m_AttachmentLearnMoreBtn) 
				{
					m_AttachmentLearnMoreBtn.gameObject.SetActive(false);
				}
			}
			else
			{
				m_WeaponAttachmentImage.gameObject.SetActive(true);
				
				TelneTroModOrAttachment attachment = m_WeaponAttachmentList[m_currentAttachmentIndex];
				m_CurrentlyDisplayedAttachment = attachment;
		
				m_WeaponAttachmentTypeText.SetLocalizedTextAndTag(attachment.name);
				m_WeaponAttachmentDescriptionText.SetLocalizedTextAndTag(attachment.description);
				
				Texture2D image = Resources.Load("Textures/WeaponModIcons/" + attachment.dataId) as Texture2D;
				
				if (image != null)
				{
					m_WeaponAttachmentImage.gameObject.SetActive(true);
					m_WeaponAttachmentImage.renderer.material.SetTexture("_MainTex", image);
				}
				else
				{
					m_WeaponAttachmentImage.gameObject.SetActive(false);
				}
					
				// Check for locked status to update UI stats modifiers and challenge info.
				bool isLocked = TelneTroUnlockController.Instance.isModOrAttachmentLocked(m_CurrentlyDisplayedWeapon.dataId, attachment.dataId);
				
				if (isLocked)
				{
					TelneTroModOrAttachmentChallenge challengeData = UniverseDataManager.Instance.GetChallengeForWeaponAndMod(m_CurrentlyDisplayedWeapon, m_CurrentlyDisplayedAttachment);

					// Learn More.
					if (m_AttachmentLearnMoreBtn) 
					{
						// Unlike the mod panel, Learn More here depends on a challenge id being
						// present, using the same null and "null" test.
						m_AttachmentLearnMoreBtn.gameObject.SetActive(challengeData.challenge != null && challengeData.challenge != "null");
					}
		
					m_WeaponAttachmentTypeText.SetLocalizedTextAndTag("LOCKED");
					m_WeaponAttachmentDescriptionText.Text = string.Empty;
					m_WeaponAttachmentDescriptionText.Tag = string.Empty;
					
					if (m_AttachmentChallengeSection != null && challengeData.challenge != null && challengeData.challenge != "null")
					{
						Challenge challenge = ChallengeController.Instance.GetChallengeForChallengeId(challengeData.challenge);
						int itemCountReq = 0;
						WELRITECConvert.StringToInt(challengeData.goalIndex, out itemCountReq);
						itemCountReq = (int)challenge.TeirValues[itemCountReq];

						m_AttachmentChallengeTitleText.SetLocalizedTextAndTag(challenge.LocalizedNameTag());
						m_AttachmentChallengeDescriptionText.Text = challenge.LocalizedDescription(itemCountReq.ToString(), challenge.LocalizedWeapon());
						m_AttachmentChallengeSection.gameObject.SetActive(true);
					}
				}
				else
				{
					// Check for weapon/mod mods and apply them. (Also unlocked mod UI changes.)
					TelneTroModOrAttachmentChallenge tfModData = TelneTroUnlockController.Instance.getModDataForWeaponAndMod(m_CurrentlyDisplayedWeapon.dataId, attachment.dataId);
					
					m_CurrentlyDisplayedAttachmentChallenge = tfModData;

					// Learn More.
					if (m_AttachmentLearnMoreBtn) 
					{
						m_AttachmentLearnMoreBtn.gameObject.SetActive(false);
					}
				}

				// Challenge Icon.
				UpdateChallengeIcon();
			}				
		}
		else
		{
			if (m_IsMultiScreen) {
				m_AttachmentWindowButton.SetActive(false);
			}

	      	attachmentWindowNSOT.updateMaterials(m_uiCorePartialAlpha);
			m_WeaponAttachmentTitleText.renderer.material = DarkOrangeFontMaterial;
			m_WeaponAttachmentTypeText.renderer.material = DarkGrayFontMaterial;
	
			m_WeaponAttachmentTypeText.SetLocalizedTextAndTag("NOT AVAILABLE");
			m_WeaponAttachmentDescriptionText.Text = string.Empty;
			m_WeaponAttachmentDescriptionText.Tag = string.Empty;

			m_WeaponAttachmentImage.gameObject.SetActive(false);
				
			// Learn More.
			if (m_AttachmentLearnMoreBtn) 
			{
				m_AttachmentLearnMoreBtn.gameObject.SetActive(false);
			}

			// Cycling.
			m_AttachmentNextBtn.gameObject.SetActive(false);
			m_AttachmentBackBtn.gameObject.SetActive(false);
		}
		
		UpdateWeaponStats();
	}

	/// <summary>
	/// Base stats come from the displayed weapon. Mod and attachment modifiers stay 0 unless an
	/// unlocked selection filled them in. Example: clip size 30 with a mod of +5 and no attachment
	/// shows the localized CLIP SIZE prefix followed by 35.
	/// </summary>
	void UpdateWeaponStats()
	{
		// Update UI stat bars based on weapon stats and modifier, then update clip size.
		float WDamage = 0.0f;
		float WAccuracy = 0.0f;
		float WRange = 0.0f;
		float WFireRate = 0.0f;
		int WClipSize = 0; 
		
		WELRITECConvert.StringToFloat(m_CurrentlyDisplayedWeapon.damage, out WDamage);
		WELRITECConvert.StringToFloat(m_CurrentlyDisplayedWeapon.accuracy, out WAccuracy);
		WELRITECConvert.StringToFloat(m_CurrentlyDisplayedWeapon.range, out WRange);
		WELRITECConvert.StringToFloat(m_CurrentlyDisplayedWeapon.fire_rate, out WFireRate);
		WELRITECConvert.StringToInt(m_CurrentlyDisplayedWeapon.clip_size, out WClipSize);		

		float MDamage = 0.0f;
		float MAccuracy = 0.0f;
		float MRange = 0.0f;
		float MFireRate = 0.0f;
		int MClipSize = 0; 

		if (m_CurrentlyDisplayedModChallenge != null)
		{
			WELRITECConvert.StringToFloat(m_CurrentlyDisplayedModChallenge.damageMod, out MDamage);
			WELRITECConvert.StringToFloat(m_CurrentlyDisplayedModChallenge.accuracyMod, out MAccuracy);
			WELRITECConvert.StringToFloat(m_CurrentlyDisplayedModChallenge.rangeMod, out MRange);
			WELRITECConvert.StringToFloat(m_CurrentlyDisplayedModChallenge.fireRateMod, out MFireRate);
			WELRITECConvert.StringToInt(m_CurrentlyDisplayedModChallenge.clipSizeMod, out MClipSize);
		}
		
		float ADamage = 0.0f;
		float AAccuracy = 0.0f;
		float ARange = 0.0f;
		float AFireRate = 0.0f;
		int AClipSize = 0; 
		
		if (m_CurrentlyDisplayedAttachmentChallenge != null)
		{
			WELRITECConvert.StringToFloat(m_CurrentlyDisplayedAttachmentChallenge.damageMod, out ADamage);
			WELRITECConvert.StringToFloat(m_CurrentlyDisplayedAttachmentChallenge.accuracyMod, out AAccuracy);
			WELRITECConvert.StringToFloat(m_CurrentlyDisplayedAttachmentChallenge.rangeMod, out ARange);
			WELRITECConvert.StringToFloat(m_CurrentlyDisplayedAttachmentChallenge.fireRateMod, out AFireRate);
			WELRITECConvert.StringToInt(m_CurrentlyDisplayedAttachmentChallenge.clipSizeMod, out AClipSize);
		}

		// Each bar receives the attachment and mod modifiers summed into one signed change.
		UpdateWeaponStatBarWithModifier(m_DamageBarFillGroup, WDamage, ADamage + MDamage);
		UpdateWeaponStatBarWithModifier(m_AccuracyBarFillGroup, WAccuracy, AAccuracy + MAccuracy);
		UpdateWeaponStatBarWithModifier(m_RangeBarFillGroup, WRange, ARange + MRange);
		UpdateWeaponStatBarWithModifier(m_FireRateBarFillGroup, WFireRate, AFireRate + MFireRate);
		
		m_WeaponClipSizeText.Text = LocalizationManager.Instance.GetStringByTag("CLIP SIZE: ") + (WClipSize + MClipSize + AClipSize).ToString();
	}
	
	/// <summary>
	/// Bar length is the fill's localScale x, so stats are measured in the bar's local units. The
	/// plain fill spans the smaller of the before and after values, and the red or green piece
	/// starts where it ends and spans a negative or positive change. Example: base 0.6 with -0.2
	/// gives fill 0.4 and red 0.2 at x 0.4; base 0.6 with +0.1 gives fill 0.6 and green 0.1 at x
	/// 0.6.
	/// </summary>
	void UpdateWeaponStatBarWithModifier(GameObject barGroup, float baseStat, float modifier)
	{		
		GameObject barFill = barGroup.transform.FindChild("ProgressBarFill").gameObject;
		GameObject barFillInc = barGroup.transform.FindChild("ProgressBarFillGreen").gameObject;
		GameObject barFillDec = barGroup.transform.FindChild("ProgressBarFillRed").gameObject;
		
		float widthToUse = Mathf.Min( baseStat, (baseStat + modifier) );
		barFill.transform.localScale = new Vector3(widthToUse, 1.0f, 1.0f);
		barFillDec.transform.localPosition = new Vector3(widthToUse, 0.0f, 0.0f);
		barFillDec.transform.localScale = new Vector3(Mathf.Abs(Mathf.Min(0.0f, modifier)), 1.0f, 1.0f);
		barFillInc.transform.localPosition = new Vector3(widthToUse, 0.0f, 0.0f);
		barFillInc.transform.localScale = new Vector3(Mathf.Abs(Mathf.Max(0.0f, modifier)), 1.0f, 1.0f);
	}

	/// <summary>
	/// Uses m_CurrentlyDisplayedAttachment, the last attachment drawn by UpdateAttachmentPanel, and
	/// hands it with its challenge to the shared dialog.
	/// </summary>
	void BringInLearnMoreForAttachment()
	{
		// Update attachment data.
		TelneTroModOrAttachmentChallenge challengeData = UniverseDataManager.Instance.GetChallengeForWeaponAndMod(m_CurrentlyDisplayedWeapon, m_CurrentlyDisplayedAttachment);
		
		UIDialogPanelManagerLogic.Instance.BringInChallengeDialog(m_CurrentlyDisplayedAttachment, challengeData);

	}

	/// <summary>
	/// m_CurrentlyDisplayedMod is set only when a real mod is drawn and is not cleared for stock,
	/// so it names the last real mod shown.
	/// </summary>
	void BringInLearnMoreForMod()
	{
		// Update mod data.
		TelneTroModOrAttachmentChallenge challengeData = UniverseDataManager.Instance.GetChallengeForWeaponAndMod(m_CurrentlyDisplayedWeapon, m_CurrentlyDisplayedMod);
		
		UIDialogPanelManagerLogic.Instance.BringInChallengeDialog(m_CurrentlyDisplayedMod, challengeData);
	}
	
	/// <summary>
	/// The cycle includes -1 for stock. With three mods, back goes 2, 1, 0, -1, then wraps to 2.
	/// </summary>
	void PreviousMod(IUIObject obj)
	{
		if (m_currentModIndex > -1)
		{
			m_currentModIndex--;
		}
		else
		{
			m_currentModIndex = m_WeaponModList.Count-1;
		}
		
		UpdateModPanel();
	}
	
	/// <summary>
	/// With three mods, next goes -1, 0, 1, 2, then back to -1. With none, it stays at -1.
	/// </summary>
	void NextMod(IUIObject obj)
	{
		if (m_currentModIndex < (m_WeaponModList.Count-1))
		{
			m_currentModIndex++;
		}
		else
		{
			m_currentModIndex = -1;
		}

		UpdateModPanel();
	}
	
	/// <summary>
	/// Cycles only real attachments. With three, back goes 2, 1, 0, then wraps to 2; an empty list
	/// gives -1.
	/// </summary>
	void PreviousAttachment(IUIObject obj)
	{
		if (m_currentAttachmentIndex > 0)
		{
			m_currentAttachmentIndex--;
		}
		else
		{
			m_currentAttachmentIndex = m_WeaponAttachmentList.Count-1;
		}
		
		UpdateAttachmentPanel();
	}
	
	/// <summary>
	/// With three attachments, next goes 0, 1, 2, then 0.
	/// </summary>
	void NextAttachment(IUIObject obj)
	{
		if (m_currentAttachmentIndex < (m_WeaponAttachmentList.Count-1))
		{
			m_currentAttachmentIndex++;
		}
		else
		{
			m_currentAttachmentIndex = 0;
		}
		
		UpdateAttachmentPanel();
	}
	
	/// <summary>
	/// Wraps around the list: with five weapons, back from 0 selects 4.
	/// </summary>
	void PreviousWeapon(IUIObject obj)
	{
		int newWeaponIndex = CurrentWeaponIndex - 1;
		if (newWeaponIndex < 0)
			newWeaponIndex = m_WeaponList.Count - 1;

		UpdateWeaponData(newWeaponIndex);
	}
	
	/// <summary>
	/// With five weapons, next from 4 selects 0.
	/// </summary>
	void NextWeapon(IUIObject obj)
	{
		int newWeaponIndex = CurrentWeaponIndex + 1;
		if (newWeaponIndex >= m_WeaponList.Count)
			newWeaponIndex = 0;

		UpdateWeaponData(newWeaponIndex);
	}
}
