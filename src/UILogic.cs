/*
 * Runs the app's top-level UI in a Unity scene. Start finds panel managers and controls by object
 * name and wires button delegates. A repeating timer then holds the splash screen until startup is
 * ready, after which sign-in begins from a persisted auto-sign-in flag. Sign-in and
 * console-connection results arrive as calls from other managers; they switch panels, dialogs,
 * background and arm through ShowMainUI and HideMainUI. Game-state changes go through
 * SetMainMenuGameState, which picks the title-state panel and refreshes the map description, whose
 * background image loads later from an asset bundle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


using TelneTro;

/// <summary>
/// Scene component reached through the static getInstance. Most references it holds are looked up
/// in Start, so the public entry points assume Start has already run.
/// </summary>
public class UILogic : MonoBehaviour
{
	// Menu/Panel Management
	private UIPanelManager mainPanelManager;
	/// <summary>
	/// Each panel manager is found by object name in Start. They stay null until then, so any
	/// method that calls into them earlier throws.
	/// </summary>
	private UIPanelManager loginSubscreenPanelManager;
	private UIPanelManager mainSubscreenPanelManager;
	private UIPanelManager mainTitleStatePanelManager;
	private UIPanelManager dialogPanelManager;
	private UIPanelManager m_liveMapDialogPanelManager;

	/// <summary>
	/// Lives under the splash panel, so it is set to null when that panel is destroyed.
	/// </summary>
	private GameObject m_downloadProgressGO;
	private GameObject m_currentMapDescriptionGO;
	/// <summary>
	/// Holds the map background texture. Its first child, if there is one, is the reference-count
	/// object for the bundle that texture came from (see setMapBgTexture).
	/// </summary>
	private GameObject m_currentMapBgGO;

	//buttons
	public GameObject mainMenuIntelButton = null;
	GameObject liveMapPanel = null;
	/// <summary>
	/// Its enabled flag is recomputed every frame by checkBackButtonVisibility.
	/// </summary>
	private UIBtnChangePanel theOneBackButton;
	private UIBtnChangePanel buttonXBLConnection;
	private UIBtnChangePanel buttonXBConnection;
	private UIStateToggleBtn toggleXBLConnection;
	private UIStateToggleBtn toggleXBConnection;
	/// <summary>
	/// Selects the console toggle's look in SetXBButtonState: ACTIVE shows disconnect text,
	/// AVAILABLE shows connect text, DISABLED shows connect text greyed.
	/// </summary>
	public enum toggleXBConnectionState { DISABLED, AVAILABLE, ACTIVE };

	private GameObject dropdownXBButtonNormal;
	private GameObject dropdownXBButtonPrimary;
	private GameObject dropdownXBButtonNotConnected;
	private UIPanelManager dropDownPM;

	/// <summary>
	/// Nothing in this class assigns it, so OnSignInArmAnimationDone always takes the
	/// discover-and-connect path.
	/// </summary>
	private bool autoXBConnect = true;

	/// <summary>
	/// Lets the next Update skip its close-on-mouse-release check once, so the dropdown button's
	/// own click does not close the open dropdown. It is cleared after that single skip.
	/// </summary>
	private bool m_skipNextDropdownClose = false;

	/// <summary>
	/// These strings are passed as tags to SetLocalizedTextAndTag, not shown as written.
	/// </summary>
	private string xbDisconnectText = "DISCONNECT";
	private string xbConnectText = "CONNECT";
	private string xblSignOutText = "SIGN OUT";
	private string xblSignInText = "SIGN IN";

	/// <summary>
	/// -1 means no countdown. Any value above -1 makes DisplayCountdownTime show the labels.
	/// </summary>
	private int countdownTimerRemaining = -1;

	private LoreInfoPanel loreInfoPanel;

	/// <summary>
	/// Earliest Time.time at which the splash may end. Start sets it to the start time plus 3
	/// seconds, and it becomes -1 once the splash is torn down.
	/// </summary>
	float m_splashScreenTimer = 0;
	private GameObject m_appBackgroundGO = null;
	private UIPanel onlineLobbyPanel;

	private GameObject startsInLabel;
	private GameObject countdownTimerLabel;

	/// <summary>
	/// Remembered when a connection is lost so Retry can reconnect to it. It is cleared on explicit
	/// disconnect and on connection failure.
	/// </summary>
	SmartGlassConsole m_lastConnectedConsole;
	/// <summary>
	/// Only read by the end-of-game test button.
	/// </summary>
	bool m_isMainUIShowing = false;

	/// <summary>
	/// The private constructor keeps other code from creating the component with new.
	/// </summary>
	private UILogic() { }
	// singleton instance
	static UILogic sUILogic;
    /// <summary>
    /// Returns the instance whose Awake ran last, or null if none has run yet.
    /// </summary>
    public static UILogic getInstance()
    {
		return sUILogic;
	}
	void Awake()
	{
		sUILogic = this;
	}
	
	void Start()
	{
		//always grab panel managers
		mainPanelManager = GameObject.Find("MainPanelManager").GetComponent<UIPanelManager>();
		// GameObject.Find only returns active objects. Each named object must be active when Start
		// runs, or the chained GetComponent throws on null.
		loginSubscreenPanelManager = GameObject.Find("LoginSubscreenPanelManager").GetComponent<UIPanelManager>();
		mainSubscreenPanelManager = GameObject.Find("UIMainSubscreenPanelManager").GetComponent<UIPanelManager>();
		mainTitleStatePanelManager = GameObject.Find("MainTitleStatePanelManager").GetComponent<UIPanelManager>();
		dialogPanelManager = GameObject.Find("UIDialogPanelManager").GetComponent<UIPanelManager>();
		m_liveMapDialogPanelManager = GameObject.Find("UILiveMapDialogPanelManager").GetComponent<UIPanelManager>();

		// These use Transform.Find paths, which also reach inactive children.
		m_downloadProgressGO = loginSubscreenPanelManager.transform.Find("SplashPanel/DownloadProgressGO").gameObject;
		m_currentMapDescriptionGO = mainSubscreenPanelManager.transform.Find("LiveRootPanel/CurrentMapDescription").gameObject;
		m_currentMapBgGO = mainSubscreenPanelManager.transform.Find("LiveRootPanel/MapBG").gameObject;

		// find other buttons and set events
		liveMapPanel = GameObject.Find("LiveMapPanel");
		theOneBackButton = GameObject.Find("TheOneBackButton").GetComponent<UIBtnChangePanel>();
		loreInfoPanel = GameObject.Find("LoreInfoPanel").GetComponent<LoreInfoPanel>();
		onlineLobbyPanel = GameObject.Find("OnlineLobbyPanel").GetComponent<UIPanel>();
		startsInLabel = GameObject.Find("StartsInLabel");
		countdownTimerLabel = GameObject.Find("CountdownTimer");

		buttonXBLConnection = GameObject.Find("ButtonXBLConnection").GetComponent<UIBtnChangePanel>();
		buttonXBConnection = GameObject.Find("ButtonXBConnection").GetComponent<UIBtnChangePanel>();
		toggleXBLConnection = GameObject.Find("ToggleXBLConnection").GetComponent<UIStateToggleBtn>();
		toggleXBConnection = GameObject.Find("ToggleXBConnection").GetComponent<UIStateToggleBtn>();

		// Login 
		GameObject.Find("ButtonXBSkip").GetComponent<UIBtnChangePanel>().AddValueChangedDelegate(DelegateXBConnectSkip);
		GameObject.Find("ButtonXBLSkip").GetComponent<UIBtnChangePanel>().AddValueChangedDelegate(DelegateXBLLoginSkip);
		GameObject.Find("ButtonXBLSignIn").GetComponent<UIBtnChangePanel>().AddValueChangedDelegate(DelegateXBLWebSignIn);

		// Connection To XBone
		buttonXBLConnection.AddValueChangedDelegate(DelegateXBLConnection);
		buttonXBConnection.AddValueChangedDelegate(DelegateXBConnection);
	
		// Found by path under the title-state manager, so the dropdown may be inactive at this
		// point.
		dropDownPM = mainTitleStatePanelManager.transform.Find("ConnectionDropdown/XBConnectionDropdownPanelManager").GetComponent<UIPanelManager>();
		GameObject.Find ("ButtonXBDropdownLarge").GetComponent<UIBtnChangePanel>().AddValueChangedDelegate(DelegateXBDropdown);

		dropdownXBButtonNotConnected = GameObject.Find("ButtonXBDropdownNotConnected");
		dropdownXBButtonPrimary = GameObject.Find("ButtonXBDropdownPrimary");
		dropdownXBButtonNormal = GameObject.Find("ButtonXBDropdownNormal");
		// Only the NotConnected variant stays visible until PrimaryDeviceStateChanged chooses one.
		dropdownXBButtonNormal.SetActive(false);
		dropdownXBButtonPrimary.SetActive(false);
		
		// Must come after the lookups above. It uses the title-state manager, the countdown labels
		// and the map description objects.
		SetMainMenuGameState(GameState.Instance.CurrentState);

		m_appBackgroundGO = GameObject.Find("AppBackground");
		// The app background stays hidden until the splash ends in SplashScreenTimerCheck.
		m_appBackgroundGO.SetActive(false);

		theOneBackButton.AddValueChangedDelegate(TheOneBackButtonDelegate);

		// debug stuff
		GameObject classButton = GameObject.Find("ButtonTestPlayerClass");
		// The test buttons are optional. The null checks let a scene leave them out.
		if (classButton != null) {
			classButton.GetComponent<UIBtnChangePanel>().AddValueChangedDelegate(DelegateButtonTestPlayerClass);
		}
		GameObject ButtonTestLocalizeLoop = GameObject.Find("ButtonTestLocalizeLoop");
		if (ButtonTestLocalizeLoop != null) {
			ButtonTestLocalizeLoop.GetComponent<UIBtnChangePanel>().AddValueChangedDelegate(DelegateButtonTestLocalizeLoop);
		}
		GameObject testEndGameButton = GameObject.Find("ButtonTestEndGame");
		if (testEndGameButton != null){
			testEndGameButton.GetComponent<UIBtnChangePanel>().AddValueChangedDelegate(DelegateButtonTestTestEndGame);
		}
		// debug stuff

		m_splashScreenTimer = Time.time + 3f;
		// InvokeRepeating and CancelInvoke find the method by this exact name string.
		InvokeRepeating("SplashScreenTimerCheck", 0f, 0.1f);
	}
	
	void Update()
	{
		// A flag set during the dropdown click consumes this frame's release check instead of
		// closing the dropdown.
		if (m_skipNextDropdownClose) {
			m_skipNextDropdownClose = false;
		}
		else if (Input.GetMouseButtonUp(0)) {
			CloseXBConnectionDropdownPanel();
		}

		// Runs every frame because the intel button, live map and dialog can change without
		// notifying this class.
		checkBackButtonVisibility();
	}

	void checkBackButtonVisibility()
	{
		if (mainMenuIntelButton != null) {
			// Enabled when the intel button is not active in the hierarchy, the live map panel is
			// active, or a dialog is showing. liveMapPanel has no null check here, so it must have
			// been found in Start.
			theOneBackButton.controlIsEnabled = (!mainMenuIntelButton.activeInHierarchy || liveMapPanel.activeInHierarchy
				|| UIGenericDialog.Instance.IsShowingDialog());
		}
	}

	void DelegateXBDropdown (IUIObject obj)
	{
		// Only sets the skip flag when the dropdown's current panel is already active.
		if(dropDownPM.CurrentPanel != null && dropDownPM.CurrentPanel.gameObject.activeInHierarchy)
			m_skipNextDropdownClose = true;
	}
	
	public GameObject getMainSubscreenObject()
	{
		// Returns the subscreen manager's object so callers can parent to it or search under it.
		return mainSubscreenPanelManager.gameObject;
	}

	void SplashScreenTimerCheck()
	{
		// Readiness is queried on every tick, even before the 3-second minimum has passed.
		bool canProgressPastSplashScreen = StartUpController.Instance.CanProgressPastSplashScreen();
		// Before the minimum time, nothing happens. After it, each tick either updates progress
		// or, once ready, tears down the splash.
		if (m_splashScreenTimer <= Time.time) {
			if (!canProgressPastSplashScreen) {
				bool isDownloadingAssets = StartUpController.Instance.IsDownloadingAssets();
				// Progress is shown only while assets download and no dialog is up.
				m_downloadProgressGO.SetActive(isDownloadingAssets && !UIGenericDialog.Instance.IsShowingDialog());
				if (isDownloadingAssets) {
					// The spinner is hidden while a bundle is loading and shown otherwise.
					m_downloadProgressGO.transform.Find("SpinnerParent").gameObject.SetActive(!StartupLoadTexturesController.Instance.IsLoadingBundle);
				}
			} else {
				// Polling is cancelled first so this method never runs again against the destroyed
				// splash panel.
				m_splashScreenTimer = -1f;
				CancelInvoke("SplashScreenTimerCheck");
				TriggerXBLLoginCheck();
				m_appBackgroundGO.SetActive(true);

				// The progress object was a child of the splash panel being destroyed below.
				m_downloadProgressGO = null;
				GameObject splashPanelGO = loginSubscreenPanelManager.transform.Find("SplashPanel").gameObject;
				loginSubscreenPanelManager.RemoveChild(splashPanelGO);
				Destroy(splashPanelGO);
			}
		}
	}

	/// <summary>
	/// Both overloads only forward to loreInfoPanel.
	/// </summary>
	public void DisplayLoreInfo(TelneTroUniverseObject data, string textureBundleName)
	{
		loreInfoPanel.ShowData(data, textureBundleName);
	}

	public void DisplayLoreInfo(TelneTroUniverseObject data, bool isCampaignMap, string textureBundleName, string returnPanelName)
	{
		loreInfoPanel.ShowData(data, isCampaignMap, textureBundleName, returnPanelName);
	}
	
	void DelegateXBLSignInSuccess(IUIObject obj)
	{
		XBLSignInSuccess();
	}

	void DelegateXBConnectSuccess(IUIObject obj)
	{
		XBConnectSuccess(true);
	}

	void XBDiscoverXboxLive(IUIObject obj)
	{
	}

	void DelegateXBConnectFail(IUIObject obj)
	{
		XBConnectFail(null);
	}
	
	/// <summary>
	/// Button callback of the dialog built in TriggerAppUpdateUI.
	/// </summary>
	void DelegateAppUpdate()
	{
		TelneTroVersionChecker.Instance.OpenAppUpdateURL();
	}

	/// <summary>
	/// Skips only the console step. The toggle is left AVAILABLE so the user can connect later from
	/// the dropdown.
	/// </summary>
	void DelegateXBConnectSkip(IUIObject obj)
	{
		loginSubscreenPanelManager.DismissImmediate();
		SetXBButtonState(toggleXBConnectionState.AVAILABLE);
		ShowMainUI();
	}
	
	/// <summary>
	/// Skips sign-in entirely. After the fade, XBLoginSkipAll greys the console toggle, since it
	/// cannot be used without sign-in.
	/// </summary>
	void DelegateXBLLoginSkip(IUIObject obj){
		loginSubscreenPanelManager.DismissImmediate();
		BackgroundUILogic.Instance.FadeOutInitialBgImgToBlack(XBLoginSkipAll);
	}

	/// <summary>
	/// One-button dialog whose button callback is null, so it only closes.
	/// </summary>
	public void InternetRequiredDialog() {
		UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.uiDialogPanelManager, 
			LocalizationManager.Instance.GetStringByTag("Internet_connection_required_message"), 
			LocalizationManager.Instance.GetStringByTag("OK").ToUpper(), 
			null);
	}

	/// <summary>
	/// Without network, the dialog appears over the still-visible login panel. Otherwise the panel
	/// is dismissed and web sign-in starts only after the background fade completes.
	/// </summary>
	void DelegateXBLWebSignIn(IUIObject obj){
		if (!XboxConnectionManager.Instance.HasNetworkConnection())
		{
			InternetRequiredDialog();
		}
		else{
			loginSubscreenPanelManager.Dismiss();
			BackgroundUILogic.Instance.FadeOutInitialBgImgToBlack(TriggerXBLWebSignIn);
		}
	}
	
	/// <summary>
	/// When signed in, asks for confirmation; only the SIGN OUT button runs DelegateXBLDisconnect.
	/// When not signed in, hides the main UI (initial background shown, arm removed) and goes to
	/// sign-in.
	/// </summary>
	void DelegateXBLConnection(IUIObject obj)
	{
		// The dropdown is closed before any dialog or panel change.
		CloseXBConnectionDropdownPanel();
		if (!XboxConnectionManager.Instance.HasNetworkConnection())
		{
			getInstance().InternetRequiredDialog();
			return;
		}

		if (LoginManager.Instance._isSignedIn)
		{
			UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.uiDialogPanelManager, 
				LocalizationManager.Instance.GetStringByTag("ARE YOU SURE YOU WANT TO SIGN OUT FROM XBOX LIVE?"), 
				LocalizationManager.Instance.GetStringByTag("CANCEL").ToUpper(),
				null,
				LocalizationManager.Instance.GetStringByTag("SIGN OUT"), 
				DelegateXBLDisconnect);
		}
		else
		{
			HideMainUI(true, false);

			if (!XboxConnectionManager.Instance.HasNetworkConnection())
			{
				TriggerXBLLoginCheck();
			}
			else
			{
				DelegateXBLWebSignIn(null);
			}
		}
	}
	
	/// <summary>
	/// Three cases. If connected, confirm disconnect. If signed in but not connected, search for
	/// consoles. If not signed in, explain that sign-in comes first.
	/// </summary>
	void DelegateXBConnection(IUIObject obj)
	{
		CloseXBConnectionDropdownPanel();
		SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.DEBUG, "DelegateXBConnection isConnectedToXbox " + XboxConnectionManager.Instance.isConnectedToXbox);
		if (XboxConnectionManager.Instance.isConnectedToXbox)
		{
			UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.uiDialogPanelManager, 
				LocalizationManager.Instance.GetStringByTag("ARE YOU SURE YOU WANT TO DISCONNECT FROM YOUR XBOX ONE?"), 
				LocalizationManager.Instance.GetStringByTag("CANCEL").ToUpper(),
				null,
				LocalizationManager.Instance.GetStringByTag("DISCONNECT"), 
				DelegateXBDisconnect);
		}
		else if (LoginManager.Instance._isSignedIn)
		{
			if (!XboxConnectionManager.Instance.HasNetworkConnection())
			{
				InternetRequiredDialog();
			}
			else{
				// Keeps the arm and hides the background while the discovery spinner shows.
				HideMainUI(false, true);
				getInstance().BringInDiscoveringXboxesPanel();
				StartUpController.Instance.discoverXboxes();
			}
		}
		else
		{
			UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.uiDialogPanelManager, 
				LocalizationManager.Instance.GetStringByTag("YOU MUST SIGN INTO XBOX LIVE BEFORE YOU CONNECT TO YOUR XBOX ONE"), 
				LocalizationManager.Instance.GetStringByTag("OK").ToUpper(),
				null);
		}
	}

	/// <summary>
	/// Dismisses only when the dropdown is visible, and then forces a full garbage collection.
	/// </summary>
	void CloseXBConnectionDropdownPanel()
	{
		if (dropDownPM.CurrentPanel != null && dropDownPM.CurrentPanel.gameObject.activeInHierarchy)
		{
			dropDownPM.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);	
			System.GC.Collect();
		}
	}
	
	/// <summary>
	/// The toggle text and UI change right away, before logout finishes. XBLDisconnectComplete runs
	/// when LogoutXboxLive calls back.
	/// </summary>
	void DelegateXBLDisconnect()
	{
		UIGenericDialog.Instance.ShowSpinnerDialog(UIGenericDialog.Instance.uiDialogPanelManager, 
			LocalizationManager.Instance.GetStringByTag("SIGNING OUT FROM XBOX LIVE"));
		SetXBLButtonState(false);
		HideMainUI(true, false);
		XboxConnectionManager.Instance.LogoutXboxLive(XBLDisconnectComplete);
	}

	/// <summary>
	/// Persisting "F" makes the next TriggerXBLLoginCheck show the manual sign-in panel instead of
	/// auto sign-in. The flush writes the preference out immediately.
	/// </summary>
	void XBLDisconnectComplete()
	{
		UIGenericDialog.Instance.Dismiss();
		// Remember user selection for XBOX-LIVE Auto-Signin
		TelneTroPersistentDataManager.Instance.Put("XBOXLIVE_AUTO_SIGNIN", "F");
		WELRITEC.PlayerPrefs.Flush();
		loginSubscreenPanelManager.BringIn("XBLSignInPanel");
		UIPilotTitanHudLogic.Instance.DisableHuds();
	}

	/// <summary>
	/// After DisconnectFromXbox calls back, DisconnectedFromXbox goes straight to discovery.
	/// </summary>
	void DelegateXBDisconnect()
	{
		UIGenericDialog.Instance.ShowSpinnerDialog(UIGenericDialog.Instance.uiDialogPanelManager, 
			LocalizationManager.Instance.GetStringByTag("DISCONNECTING FROM THE XBOX ONE"));
		
		HideMainUI(false, true);
		XboxConnectionManager.Instance.DisconnectFromXbox(DisconnectedFromXbox);	
	}
	
	/// <summary>
	/// Discovery restarts with auto-connect off, so the user chooses a console. The remembered
	/// console is forgotten.
	/// </summary>
	void DisconnectedFromXbox()
	{
		UIGenericDialog.Instance.Dismiss();
		TriggerXBDiscoverAndConnect(false);
		m_lastConnectedConsole = null;
	}

	/// <summary>
	/// Shows exactly one of the three dropdown buttons. If connected but the device state is
	/// neither Alternate nor Primary, the buttons are left as they were.
	/// </summary>
	public void PrimaryDeviceStateChanged()
	{
		if (!XboxConnectionManager.Instance.IsConnectedToRunningTitle) {
			dropdownXBButtonNotConnected.SetActive(true);
			dropdownXBButtonNormal.SetActive(false);
			dropdownXBButtonPrimary.SetActive(false);
		}
		else if (GameState.Instance.CurrentDeviceState == GameState.XboxDeviceState.AlternateDevice) {
			dropdownXBButtonNotConnected.SetActive(false);
			dropdownXBButtonNormal.SetActive(true);
			dropdownXBButtonPrimary.SetActive(false);
		}
		else if (GameState.Instance.CurrentDeviceState == GameState.XboxDeviceState.PrimaryDevice) {
			dropdownXBButtonNotConnected.SetActive(false);
			dropdownXBButtonNormal.SetActive(false);
			dropdownXBButtonPrimary.SetActive(true);
		}
	}

	void TheOneBackButtonDelegate(IUIObject obj)
	{
		BackButtonController.Instance.DoBackPress(false);
	}
	
	/// <summary>
	/// The auto-sign-in flag is stored as "T" immediately, before the fade and arm animation
	/// finish. The console step begins in OnSignInArmAnimationDone.
	/// </summary>
	public void XBLSignInSuccess()
	{
		loginSubscreenPanelManager.Dismiss();
		BackgroundUILogic.Instance.FadeOutInitialBgImgToBlack(() => 
		{ 
			UIPilotTitanHudLogic.Instance.RunArmAnimationIfNotActive(OnSignInArmAnimationDone); 
		});

		// Remember user selection for XBOX-LIVE Auto-Signin
		TelneTroPersistentDataManager.Instance.Put("XBOXLIVE_AUTO_SIGNIN", "T");
		WELRITEC.PlayerPrefs.Flush();
	}

	/// <summary>
	/// Marks the sign-in toggle as signed in only after the arm animation ends.
	/// </summary>
	void OnSignInArmAnimationDone()
	{
		if (autoXBConnect)
		{
			TriggerXBDiscoverAndConnect(true);
		}
		else
		{
			BringInConnectPanel();
		}
		SetXBLButtonState(true);
	}

	/// <summary>
	/// The dialog sits on the login subscreen manager. Pressing OK runs XBLAutoSignInFail, which
	/// returns to the sign-in panel.
	/// </summary>
	public void XBLSignInFail()
	{
		UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.loginSubscreenPanelManager,
			LocalizationManager.Instance.GetStringByTag("XBOX LIVE SIGN IN FAILED"),
			LocalizationManager.Instance.GetStringByTag("OK"), XBLAutoSignInFail);
		SetXBLButtonState(false);
	}

	public void XBLAutoSignInFail()
	{
		BackgroundUILogic.Instance.UseInitialBgImg();
		BackgroundUILogic.Instance.ShowBackground();
		loginSubscreenPanelManager.BringIn("XBLSignInPanel");
		SetXBLButtonState(false);
	}
	
	/// <summary>
	/// Clears the login subscreen and any dialog, sets the toggle to ACTIVE (disconnect text), and
	/// shows the main UI.
	/// </summary>
	public void XBConnectSuccess(bool allowArmAnimation)
	{
		loginSubscreenPanelManager.DismissImmediate();
		dialogPanelManager.Dismiss();			
		SetXBButtonState(toggleXBConnectionState.ACTIVE);
		ShowMainUI();
	}

	/// <summary>
	/// Sets the flag, then brings in the main flow panel at once and the live root subscreen, with
	/// neutral backgrounds and the arm on.
	/// </summary>
	void ShowMainUI()
	{
		m_isMainUIShowing = true;
		mainPanelManager.BringInImmediate("MainFlowPanel");
		mainSubscreenPanelManager.BringIn("LiveRootPanel");
		BackgroundUILogic.Instance.ShowBackground();
		BackgroundUILogic.Instance.UseNeutralBgs(false, true);
		UIPilotTitanHudLogic.Instance.EnsureArmIsOn();
	}

	/// <summary>
	/// showArm keeps or removes the arm. showBgImg chooses the initial background image over hiding
	/// the background.
	/// </summary>
	void HideMainUI(bool showBgImg, bool showArm)
	{
		m_isMainUIShowing = false;
		if (!showArm) {
			UIPilotTitanHudLogic.Instance.RemoveArm();
		}
		else {
			UIPilotTitanHudLogic.Instance.EnsureArmIsOn();
		}
		mainPanelManager.Dismiss();
		// Passing a null texture hides the map background and description, and destroys the old
		// bundle reference child.
		if (m_currentMapBgGO != null) {
			setMapBgTexture(null, null, false);
		}
		if (showBgImg) {
			BackgroundUILogic.Instance.UseInitialBgImg();
		} else {
			BackgroundUILogic.Instance.HideBackground();
		}
	}
	
	/// <summary>
	/// OK returns to the connect panel. The toggle goes back to AVAILABLE and pending reconnection
	/// is cleared so no retry runs against the forgotten console.
	/// </summary>
	public void XBConnectFail(string error)
	{
		UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.loginSubscreenPanelManager, LocalizationManager.Instance.GetStringByTag("XBOX ONE CONNECTION FAILED"), 
			LocalizationManager.Instance.GetStringByTag("OK"), 
			BringInConnectPanel);
		SetXBButtonState(toggleXBConnectionState.AVAILABLE);
		m_lastConnectedConsole = null;
		XboxConnectionManager.Instance.ClearReconnection();
	}

	public void XboxSignInCancel()
	{
		SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.DEBUG, "XboxSignInCancel");
		LoginManager.Instance.CancelLoginAction();
	}

	public void XboxConnectCancel()
	{
	}

	/// <summary>
	/// Leaves console connection available (AVAILABLE), unlike XBLoginSkipAll, which greys it. Both
	/// show the main UI after the arm animation.
	/// </summary>
	public void XBLoginSkip(){
		SetXBButtonState(toggleXBConnectionState.AVAILABLE);
		UIPilotTitanHudLogic.Instance.RunArmAnimation(ShowMainUI);
	}
	
	public void XBLoginSkipAll(){
		SetXBButtonState(toggleXBConnectionState.DISABLED);
		UIPilotTitanHudLogic.Instance.RunArmAnimation(ShowMainUI);
	}
	
	public void XBLoginCancel(){
		dialogPanelManager.Dismiss();
	}
	
	public void BringInConnectPanel()
	{
		loginSubscreenPanelManager.BringIn("XBConnectPanel");
	}

	/// <summary>
	/// The console's _name fills the {0} placeholder in the localized text.
	/// </summary>
	public void BringInConnectAttemptPanel(SmartGlassConsole xboxConsole)
	{
		UIGenericDialog.Instance.ShowSpinnerDialog(UIGenericDialog.Instance.loginSubscreenPanelManager,
			LocalizationManager.Instance.GetStringByTag("CONNECTING TO XBOX ONE\n{0}", (object)xboxConsole._name));
	}

	public void BringInDiscoveringXboxesPanel()
	{
		UIGenericDialog.Instance.ShowSpinnerDialog(UIGenericDialog.Instance.loginSubscreenPanelManager,
			LocalizationManager.Instance.GetStringByTag("SEARCHING FOR XBOX ONES"));
	}
	
	public void TriggerXBLAutoSignIn()
	{
		StartUpController.Instance.attemptAutoSignin();
	}

	/// <summary>
	/// The CANCEL button starts a fresh discovery through XBConnectionLostOkButtonTouched. RETRY
	/// reconnects to the console remembered here.
	/// </summary>
	public void TriggerXBConnectionLost(SmartGlassConsole lastConnectedConsole, bool didNetworkDie, string error)
	{
		HideMainUI(false, true);
		m_lastConnectedConsole = lastConnectedConsole;
		UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.uiDialogPanelManager,
			LocalizationManager.Instance.GetStringByTag(didNetworkDie ? "Lost Connection Network Died" : "Lost Connection Reconnect Failed"),
			LocalizationManager.Instance.GetStringByTag("CANCEL").ToUpper(), 
			XBConnectionLostOkButtonTouched,
			LocalizationManager.Instance.GetStringByTag("Button RETRY"), RetryConnectionToLastConsole,
			null);
	}

	/// <summary>
	/// Does nothing when no console is remembered.
	/// </summary>
	void RetryConnectionToLastConsole()
	{
		if (m_lastConnectedConsole != null)
		{
			UILoginFlowLogic.Instance.TriggerXBConnect(m_lastConnectedConsole);
			BringInConnectAttemptPanel(m_lastConnectedConsole);
		}
	}

	void XBConnectionLostOkButtonTouched()
	{
		SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.VERBOSE, this.GetType() + ".TriggerXBDiscoverAndConnect()");
		BringInDiscoveringXboxesPanel();
		StartUpController.Instance.discoverXboxes();
	}

	/// <summary>
	/// allowAutoConnect is passed through to the startup controller. DisconnectedFromXbox passes
	/// false, and sign-in passes true.
	/// </summary>
	public void TriggerXBDiscoverAndConnect(bool allowAutoConnect)
	{
		BringInDiscoveringXboxesPanel();

		SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.VERBOSE, "Xbox Discovery!");
		StartUpController.Instance.discoverAndConnectToXbox(allowAutoConnect);
	}
	
	void TriggerXBLWebSignIn()
	{
		SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.VERBOSE, "Trigger the Xbox Live Sign In Web View!");
		StartUpController.Instance.doLogin();
	}
	
	/// <summary>
	/// A single-button dialog whose button opens the update URL. The remaining arguments are passed
	/// as shown.
	/// </summary>
	public void TriggerAppUpdateUI()
	{
		UIGenericDialog.Instance.ShowDialog(
			UIGenericDialog.Instance.uiDialogPanelManager,
			UIGenericDialog.DialogLayout.SingleTextSingleButton, 
			LocalizationManager.Instance.GetStringByTag("APP UPDATE REQUIRED"), 
			true,
			LocalizationManager.Instance.GetStringByTag("UPDATE"), DelegateAppUpdate,
			null, null, null, true, false, "ERROR", "ERROR");
	}
	
	/// <summary>
	/// The caller supplies the CANCEL callback that stops the retries. DismissConnectionLostDialog
	/// closes this dialog.
	/// </summary>
	public void TriggerConnectionLostDialog(UIGenericDialog.ButtonCallbackDelegate CancelConnectionRetriesCallback)
	{
		SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.VERBOSE, "TriggerConnectionLostDialog");
		UIGenericDialog.Instance.ShowDialog (
			UIGenericDialog.Instance.uiDialogPanelManager,
			UIGenericDialog.DialogLayout.SingleTextSingleButtonSpinner,
            LocalizationManager.Instance.GetStringByTag("Retrying - Connection Lost Dialog Msg"),
			true,
			LocalizationManager.Instance.GetStringByTag("CANCEL"),
			CancelConnectionRetriesCallback);
	}
	
	public void DismissConnectionLostDialog()
	{
		UIGenericDialog.Instance.Dismiss();		
	}

	/// <summary>
	/// The menu tree is redrawn first: repositioned on tablet builds and redrawn as a non-branching
	/// menu otherwise. States not matched by the switch leave the title panel unchanged.
	/// </summary>
	public void SetMainMenuGameState(GameState.State state)
	{
		if (BuildInfo.IsTabletBuild()) {
			GetComponent<MainMenuTree>().repositionMenuTree();
		} else {
			GetComponent<MainMenuTree>().redrawNonBranchingMenu();
		}

		switch (state) {
		case GameState.State.Offline:
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.DEBUG, "Set State to Offline!");
				mainTitleStatePanelManager.BringIn("OfflinePanel");
				HideTeamIcon();
				break;
			}
		case GameState.State.MainMenu:
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.DEBUG, "Set State to Main (Idle)!");
				mainTitleStatePanelManager.BringIn("OnlineMainPanel");
				break;
			}
		case GameState.State.Lobby:
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.DEBUG, "Set State to Lobby (Waiting for game to start)!");
				mainTitleStatePanelManager.BringIn("OnlineLobbyPanel");
				DisplayCountdownTime();
				break;
			}
		case GameState.State.Loading:
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.DEBUG, "Set State to Loading (Show map information)!");
				mainTitleStatePanelManager.BringIn("OnlineLoadingPanel");
				DisplayTeamIcon();
				break;
			}
		case GameState.State.Playing:
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.DEBUG, "Set State to In-Game (Show map information, current scoreboard)!");
				mainTitleStatePanelManager.BringIn("OnlineInGamePanel");
				DisplayTeamIcon();
				break;
			}
		case GameState.State.PostGame:
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.DEBUG, "Set State to Post-Game (Bring In the Summary)!");
				mainTitleStatePanelManager.BringIn("OnlineMainPanel");

				// Post-game reuses the main panel and adds the end-of-game scoreboard.
				DisplayEndOfGame();

				break;
			}
		}

		// Runs for every state, so a state change also shows or hides the map description.
		if (GameState.Instance.ShouldShowCurrentLevelOnMainMenu()) {
			ShowMainMenuMapDescription();
		}
		else {
			HideMainMenuMapDescription();
		}
	}

	public void DisplayEndOfGame()
	{
		UIScoreboardPanelLogic.Instance.DisplayEndOfGameScoreboard();
	}

	/// <summary>
	/// The icon is hidden first. It is shown only in Loading or Playing with a known team. For
	/// example, team None while Playing gives a null texture, so the icon stays hidden.
	/// </summary>
	public void DisplayTeamIcon()
	{
		Transform teamIconT = mainSubscreenPanelManager.transform.FindChild("LiveRootPanel/TeamIcon");
		teamIconT.gameObject.SetActive(false);
		
		Texture2D teamTexture = null;
		switch (GameState.Instance.CurrentTeam) {
		case GameState.Team.IMC:
			teamTexture = Resources.Load("Textures/Factions/imc_logo") as Texture2D;
			break;
		case GameState.Team.Militia:
			teamTexture = Resources.Load("Textures/Factions/mcor_logo") as Texture2D;
			break;
		case GameState.Team.None:
		default:
			teamTexture = null;
			break;
		}
		
		switch (GameState.Instance.CurrentState) {
		case GameState.State.Loading:
		case GameState.State.Playing:
			break;
		default:
			teamIconT = null;
			break;
		}
		
		if (teamIconT != null && teamIconT.gameObject != null && teamTexture != null)
		{
			teamIconT.gameObject.renderer.material.mainTexture = teamTexture;
			teamIconT.gameObject.SetActive(true);
		}

		// Asks Unity to unload assets no longer referenced after the texture swap.
		Resources.UnloadUnusedAssets();
	}
	
	void HideTeamIcon()
	{
		Transform teamIconT = mainSubscreenPanelManager.transform.FindChild("LiveRootPanel/TeamIcon");
		teamIconT.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stores the value so a later switch into Lobby can redraw it.
	/// </summary>
	public void UpdateCountdownTimer(int secsRemaining)
	{
		countdownTimerRemaining = secsRemaining;
		DisplayCountdownTime();
	}

	public void DisplayCountdownTime()
	{
		if (countdownTimerRemaining > -1)
		{
			countdownTimerLabel.SetActive(true);
			startsInLabel.SetActive(true);

			// Minutes are taken modulo 60, so hours are dropped. For example, 125 gives "02:05",
			// and 3725 also gives "02:05".
			string countdown_str = string.Format("{0:00}:{1:00}",  ((countdownTimerRemaining / 60) % 60), (countdownTimerRemaining % 60) );
			// Searches inactive children too, and writes the text to every label named
			// CountdownTimer in the lobby panel.
			SpriteText[] labels = onlineLobbyPanel.GetComponentsInChildren<SpriteText>(true);
			foreach(SpriteText child in labels) {
				if (child.name.Equals("CountdownTimer")) {
					child.Text = countdown_str;
				}
			}
		}
		else
		{
			countdownTimerLabel.SetActive(false);
			startsInLabel.SetActive(false);
		}
	}

	public void ShowMainMenuMapDescription()
	{
		// Needs a current level id and the game state's permission to show the level. Otherwise
		// the description is hidden.
		if (!string.IsNullOrEmpty(GameState.Instance.CurrentLevelId) && GameState.Instance.ShouldShowCurrentLevelOnMainMenu())
		{
			// The next level is shown whenever NextLevelId is non-null, and the current level
			// otherwise.
			var currentLevel =
				UniverseDataManager.Instance.GetMapByDataId(GameState.Instance.NextLevelId == null
					? GameState.Instance.CurrentLevelId
					: GameState.Instance.NextLevelId);
			if(currentLevel == null)
				currentLevel = UniverseDataManager.Instance.GetMapByDataId("unknown_map");
			var currentGameModeObj = UniverseDataManager.Instance.GetGameMode(GameState.Instance.CurrentGameMode);
   			// Mode text is the mode's name if it is found. If an id is set but not found, it is
   			// "UNKNOWN". With no id, it stays empty.
   			var currentGameMode = string.Empty;
   			if(currentGameModeObj != null) {
	    		currentGameMode = currentGameModeObj.name; 
			} else if(!String.IsNullOrEmpty(GameState.Instance.CurrentGameMode)) {
				currentGameMode = "UNKNOWN";
			}
            
            LocalizedSpriteText[] childrenWithUpdates = m_currentMapDescriptionGO.GetComponentsInChildren<LocalizedSpriteText>(true);
            foreach (LocalizedSpriteText child in childrenWithUpdates)
            {
                // Campaign and Private types win. Otherwise an unresolved map gets an empty label
                // and a known map gets classic.
                if (child.name.Equals("GameType"))
                {
                    if(GameState.Instance.CurrentGameType == GameState.GameType.Campaign)
                    {
                        child.SetLocalizedTextAndTag("CAMPAIGN MULTIPLAYER");
                    }
                    else if(GameState.Instance.CurrentGameType == GameState.GameType.Private)
                    {
                        child.SetLocalizedTextAndTag("PRIVATE MULTIPLAYER");
                    }
                    else if (currentLevel.dataId.Equals("unknown_map"))
                    {
                        child.SetLocalizedTextAndTag(string.Empty);
                    }
                    else
                    {
                        child.SetLocalizedTextAndTag("CLASSIC MULTIPLAYER");
                    }
                }
                else if (child.name.Equals("MapDescription"))
                {
                    // Campaign with team IMC uses the IMC description, campaign with any other
                    // team uses the MCOR one, and other types use the classic one.
                    string description =
                        GameState.Instance.CurrentGameType == GameState.GameType.Campaign
                            ? (GameState.Instance.CurrentTeam == GameState.Team.IMC
                                ? currentLevel.campaignDescriptionIMC
                                : currentLevel.campaignDescriptionMCOR)
                            : currentLevel.classicDescription;
                    child.SetLocalizedTextAndTag(description);
                }
                else if (child.name.Equals("MapName"))
                {
                    string mapName = GameState.Instance.CurrentGameType == GameState.GameType.Campaign ? currentLevel.loreCampaignName : currentLevel.name;
                    child.SetLocalizedTextAndTag(mapName);
                }
                else if (child.name.Equals("ModeName"))
                {
                    child.SetLocalizedTextAndTag(currentGameMode);
                }
            }

			// The image loads asynchronously. Both callbacks resolve the level again from the
			// GameState at that moment rather than keeping this one.
			if (!string.IsNullOrEmpty(currentLevel.image)) {
				FFBundleManager.Instance.LoadBundle(TFConfig.ASSETBUNDLE_URL, 
				"UniverseTexturesLevel_" + currentLevel.image,
				new FFBundleManager.BundleLoaderCallback(OnLoadMapImageBgSuccess),
				new FFBundleManager.BundleLoaderCallback(OnLoadMapImageBgFail));
			}
		}
		else {
			HideMainMenuMapDescription();
		}
	}
	
	void OnLoadMapImageBgSuccess(string bundleName, AssetBundle bundle)
	{
		try {
			// The level is resolved again when the bundle arrives, an id with no map data as
			// "unknown_map". Any exception here falls through to the fail handler.
			var currentLevel = UniverseDataManager.Instance.GetMapByDataId(GameState.Instance.NextLevelId == null ? GameState.Instance.CurrentLevelId : GameState.Instance.NextLevelId) ?? UniverseDataManager.Instance.GetMapByDataId("unknown_map");
			// If the loaded asset is not a Texture2D, the as cast gives null, and setMapBgTexture
			// then hides the background while showing the description.
			Texture2D texture = bundle.Load(currentLevel.image) as Texture2D;
			if (m_currentMapBgGO != null) {
				setMapBgTexture(texture, bundleName, true);
			}
		} catch(Exception exc) {
			SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, this.GetType() + " Exception " + exc);
			// Passes a null bundle, since the fail handler only uses the name for logging.
			OnLoadMapImageBgFail(bundleName, null);
		} finally {
		}
	}
	
	void OnLoadMapImageBgFail(string bundleName, AssetBundle bundle)
	{
		// The level requested, resolved as the success handler does.
		var currentLevel = UniverseDataManager.Instance.GetMapByDataId(GameState.Instance.NextLevelId == null ? GameState.Instance.CurrentLevelId : GameState.Instance.NextLevelId) ?? UniverseDataManager.Instance.GetMapByDataId("unknown_map");
		SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, 
			"Loading LiveRootPanel/MapBG for " + currentLevel.image + " in bundle " + bundleName + " failed");
		// The text description stays visible even though no image is available.
		m_currentMapDescriptionGO.SetActive(true);
		m_currentMapBgGO.SetActive(false);
	}
	
	/// <summary>
	/// Sets the texture, shows or hides the description, and shows the background only when the
	/// texture is non-null. It then swaps the bundle reference child.
	/// </summary>
	void setMapBgTexture(Texture2D texture, string bundleName, bool showMapDescription)
	{
		m_currentMapBgGO.renderer.material.mainTexture = texture;
		m_currentMapDescriptionGO.SetActive(showMapDescription);
		m_currentMapBgGO.SetActive(texture != null);
		GameObject prevGO = null;
		if (m_currentMapBgGO.transform.childCount > 0) {
			// The old child is captured before the new one is added, so GetChild(0) still refers
			// to the previous reference.
			prevGO = m_currentMapBgGO.transform.GetChild(0).gameObject;
		}
		if (bundleName != null) {
			GameObject go = new GameObject("ref count");
			go.transform.parent = m_currentMapBgGO.transform;
			// Registers bundleName on the new child, which stays parented under the background
			// object.
			FFBundleReferenceTracker.AddReference(go, bundleName);
		}
		if (prevGO != null) {
			// The old reference is removed only after the new one exists, so a change of texture
			// never drops to zero references in between.
			Destroy(prevGO);
		}
	}

	void HideMainMenuMapDescription()
	{
		m_currentMapDescriptionGO.SetActive(false);
		m_currentMapBgGO.SetActive(false);
	}

	void TriggerXBLLoginCheck()
	{
		// A missing key reads as "F", and a null result is also treated as "F".
		string result = TelneTroPersistentDataManager.Instance.GetString("XBOXLIVE_AUTO_SIGNIN", "F");
		if (result == null)
		{
			result = "F";
		}
		
		// Only the exact value "T" triggers auto sign-in. Any other stored value shows the manual
		// sign-in panel.
		if (result.Equals("T"))
		{
			TriggerXBLAutoSignIn();
			loginSubscreenPanelManager.BringIn("XBLAutoLoggingInPanel");
		}
		else {
			loginSubscreenPanelManager.BringIn("XBLSignInPanel");
		}
		// The toggle shows sign-in text until a sign-in success changes it.
		SetXBLButtonState(false);
	}

	/// <summary>
	/// The console toggle follows sign-in. It is greyed when signed out and Normal when signed in,
	/// and only its look changes here, not its text.
	/// </summary>
	void SetXBLButtonState(bool connectionState)
	{
		if (connectionState == true) {
			toggleXBLConnection.transform.Find("control_text").GetComponent<LocalizedSpriteText>().SetLocalizedTextAndTag(
				xblSignOutText);
			toggleXBConnection.SetToggleState("Normal");
		} else {
			toggleXBLConnection.transform.Find("control_text").GetComponent<LocalizedSpriteText>().SetLocalizedTextAndTag(
				xblSignInText);
			toggleXBConnection.SetToggleState("Grey");
		}
	}

	void SetXBButtonState(toggleXBConnectionState connectionState)
	{
		if (connectionState == toggleXBConnectionState.ACTIVE) {
			toggleXBConnection.transform.Find("control_text").GetComponent<LocalizedSpriteText>().SetLocalizedTextAndTag(
				xbDisconnectText);
			toggleXBConnection.SetToggleState("Normal");
		} else if (connectionState == toggleXBConnectionState.AVAILABLE) {
			toggleXBConnection.transform.Find("control_text").GetComponent<LocalizedSpriteText>().SetLocalizedTextAndTag(
				xbConnectText);
			toggleXBConnection.SetToggleState("Normal");
		} else {
			toggleXBConnection.transform.Find("control_text").GetComponent<LocalizedSpriteText>().SetLocalizedTextAndTag(
				xbConnectText);
			toggleXBConnection.SetToggleState("Grey");
		}
	}

	private void SetPilotWeaponStats()
	{
		// Cast throws InvalidCastException if any returned item is not a TelneTroWeapon or
		// TelneTroOrdnance.
		List<TelneTroWeapon> weaponList = UniverseDataManager.Instance.GetAllPilotWeapons().Cast<TelneTroWeapon>().ToList();
		List<TelneTroOrdnance> ordnanceList = UniverseDataManager.Instance.GetAllPilotOrdnance().Cast<TelneTroOrdnance>().ToList();
		UIStatsWeaponsLogic.Instance.SetWeaponList(weaponList, ordnanceList, (int)WEAPON_TYPE.PILOT);
	}

	private void SetTitanWeaponStats()
	{
		List<TelneTroWeapon> weaponList = UniverseDataManager.Instance.GetAllTitanWeapons().Cast<TelneTroWeapon>().ToList();
		List<TelneTroOrdnance> ordnanceList = UniverseDataManager.Instance.GetAllTitanOrdnance().Cast<TelneTroOrdnance>().ToList();
		// Same as the pilot version, but with titan weapons and the TITAN type.
		UIStatsWeaponsLogic.Instance.SetWeaponList(weaponList, ordnanceList, (int)WEAPON_TYPE.TITAN);
	}

	public void ShowYouAreDead()
	{
		// Does nothing unless the live map dialog manager exists and is active in the hierarchy.
		if ((m_liveMapDialogPanelManager == null) || (!m_liveMapDialogPanelManager.gameObject.activeInHierarchy)) {
			return;
		} else {
			m_liveMapDialogPanelManager.BringIn("YouAreDeadPanel");
		}
	}

	public void DismissYouAreDead()
	{
		if ((m_liveMapDialogPanelManager == null) || (!m_liveMapDialogPanelManager.gameObject.activeInHierarchy)) {
			return;
		} else {
			UIPanel youAreDeadPanel = m_liveMapDialogPanelManager.transform.Find("YouAreDeadPanel").GetComponent<UIPanel>();
			// Dismisses only when the current panel is the dead panel, so other live map dialogs
			// stay open.
			if (m_liveMapDialogPanelManager.CurrentPanel == youAreDeadPanel) {
				m_liveMapDialogPanelManager.Dismiss();
			}
		}
	}
	
	public void OnSetEOGScreenScoreboardPanel()
	{
		// These EOG hooks each forward to the matching panel logic's refresh.
		UIScoreboardPanelLogic.Instance.UpdateScoreData();
	}

	public void OnSetEOGScreenXPEarnedPanel()
	{
		UISummaryXpEarnedPanelLogic.Instance.UpdateStatData();
	}
	
	public void OnSetEOGScreenUnlockPanel()
	{
	}
	
	public void OnSetEOGScreenChallengesPanel()
	{
		UISummaryChallengesLogic.Instance.UpdateStatData();
	}

	
	public void DelegateButtonTestLocalizeLoop(IUIObject obj)
	{
		Language nextLanguage = LocalizationManager.Instance.CurrentLanguage;
		// Steps to the next enum value and wraps at MAX_VALUE. For example, the value just before
		// MAX_VALUE becomes ENGLISH.
		nextLanguage++;
		if (nextLanguage == Language.MAX_VALUE) {
			nextLanguage = Language.ENGLISH;
		}
		LocalizationManager.Instance.ChangeLanguage(nextLanguage);
	}
	
	public void DelegateButtonTestPlayerClass(IUIObject obj)
	{
		Debug.LogWarning("DelegateButtonTestPlayerClass");
		GameState.PlayerClass nextPlayerClass = GameState.Instance.CurrentPlayerClass;
		// Same stepping: the value just before MAX_VALUE wraps to Pilot.
		nextPlayerClass++;
		if (nextPlayerClass == GameState.PlayerClass.MAX_VALUE) {
			nextPlayerClass = GameState.PlayerClass.Pilot;
		}
		GameState.Instance.setPlayerClass(nextPlayerClass);
	}
	
	public void DelegateButtonTestTestEndGame(IUIObject obj)
	{
		// The test only displays the end-of-game scoreboard while the main UI is showing.
		if (m_isMainUIShowing) {
			Debug.LogWarning("DelegateButtonTestTestEndGame");
			DisplayEndOfGame();
		}
	}
}
