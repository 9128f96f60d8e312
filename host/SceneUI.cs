// The start (the engine host's part): the UI tree under "UIManager" (panel managers, login, dialogs, main flow).
using System.Collections.Generic;
using TelneTro;
using UnityEngine;
using static SceneKit;

static partial class SceneBuilder
{
	/// <summary>
	/// Names of the five panels BuildMainFlow places under MainTitleStatePanelManager, each with
	/// ":P" appended, created in this order.
	/// </summary>
	static readonly string[] s_titleStatePanels = { "OfflinePanel", "OnlineMainPanel", "OnlineLobbyPanel", "OnlineLoadingPanel", "OnlineInGamePanel" };

	/// <summary>
	/// Makes the "UIManager" root with UILogic and MainMenuTree, fills the tree's prefab lists,
	/// then builds login, dialogs and main flow. The order matters: BuildDialogs looks up
	/// "LoginSubscreenPanelManager" under ui, which BuildLogin creates. The UILogic instance is
	/// passed on so the summary tabs can name methods on it.
	/// </summary>
	static GameObject BuildUIManager()
	{
		GameObject ui = Go("UIManager", null);
		UILogic logic = Add<UILogic>(ui);
		MainMenuTree tree = Add<MainMenuTree>(ui);
		// Six menu item prefabs, MenuItem0 through MenuItem5, each given a control_text child
		// path.
		for (int i = 0; i < 6; i++)
		{
			tree.menuItemPrefabs.Add(Prefab("MenuItem" + i, ":B", "control_text:L"));
		}
		// Four radio item prefabs, RadioItem0 through RadioItem3.
		for (int i = 0; i < 4; i++)
		{
			tree.radioItemPrefabs.Add(Prefab("RadioItem" + i, ":R", "control_text:L"));
		}
		tree.lineRendererPrefab = Prefab("MenuLine", ":l");
		tree.dropdownIndicatorPrefab = Prefab("DropdownArrow", ":r");

		BuildLogin(ui);
		BuildDialogs(ui);
		BuildMainFlow(ui, logic);
		return ui;
	}

	static void BuildLogin(GameObject ui)
	{
		GameObject m = E(ui, "LoginSubscreenPanelManager:M");
		// The UIPanelManager is read from the ":M" object, so that object must carry one.
		UIPanelManager pm = m.GetComponent<UIPanelManager>();
		Es(m, "SplashPanel:P", "SplashPanel/DownloadProgressGO", "SplashPanel/DownloadProgressGO/DownloadingText:L",
			"SplashPanel/DownloadProgressGO/SpinnerParent:r",
			"XBLAutoLoggingInPanel:P", "XBLAutoLoggingInPanel/SigningInText:L",
			"XBLSignInPanel:P", "XBLSignInPanel/ButtonXBLSignIn:B", "XBLSignInPanel/ButtonXBLSignIn/control_text:L",
			"XBLSignInPanel/ButtonXBLSkip:B", "XBLSignInPanel/ButtonXBLSkip/control_text:L",
			"XBConnectPanel:P", "XBConnectPanel/XBScrollList:Q", "XBConnectPanel/ButtonXBSkip:B",
			"XBConnectPanel/ButtonXBSkip/control_text:L", "XBConnectPanel/ButtonXBRediscover:B",
			"XBConnectPanel/ButtonXBRediscover/control_text:L", "XBConnectPanel/ConnectToIpTile",
			"XBConnectPanel/ConnectToIpTile/ButtonXBConnectIP:U", "XBConnectPanel/ConnectToIpTile/ButtonXBConnectIP/control_text:L",
			"XBConnectPanel/ConnectIPTextField:F", "XBConnectPanel/ConnectIPTextField/control_text:S",
			"XBConnectPanel/ButtonClearConnectIP:U");
		// SplashPanel becomes the login manager's first panel; this comes after Es, whose path
		// list includes SplashPanel.
		pm.initialPanel = C<UIPanel>(m, "SplashPanel");
		Label(m, "XBLSignInPanel/ButtonXBLSignIn/control_text", "SIGN IN");
		Label(m, "XBLSignInPanel/ButtonXBLSkip/control_text", "SKIP");
		Label(m, "XBConnectPanel/ButtonXBSkip/control_text", "SKIP");
		Label(m, "XBConnectPanel/ButtonXBRediscover/control_text", "SEARCH AGAIN");
		Label(m, "XBConnectPanel/ConnectToIpTile/ButtonXBConnectIP/control_text", "CONNECT TO IP ADDRESS");
		Label(m, "SplashPanel/DownloadProgressGO/DownloadingText", "DOWNLOADING");
		Label(m, "XBLAutoLoggingInPanel/SigningInText", "SIGNING IN TO XBOX LIVE");

		// XBConnectPanel carries both UILoginFlowLogic and UIConnectController. Each button hands
		// its click to flow through a method named in a string, so renaming
		// ConnectToIPButtonClicked or ClearConnectIPTextButtonClicked in UILoginFlowLogic is not
		// caught at compile time.
		GameObject connect = E(m, "XBConnectPanel");
		UILoginFlowLogic flow = Add<UILoginFlowLogic>(connect);
		flow.loginFlowPanel = connect.GetComponent<UIPanel>();
		flow.connectIPBtn = C<UIButton>(connect, "ConnectToIpTile/ButtonXBConnectIP");
		flow.connectIPBtn.scriptWithMethodToInvoke = flow;
		flow.connectIPBtn.methodToInvoke = "ConnectToIPButtonClicked";
		flow.connectIPTextField = C<UITextField>(connect, "ConnectIPTextField");
		flow.clearConnectIPTextBtn = C<UIButton>(connect, "ButtonClearConnectIP");
		flow.clearConnectIPTextBtn.scriptWithMethodToInvoke = flow;
		flow.clearConnectIPTextBtn.methodToInvoke = "ClearConnectIPTextButtonClicked";
		flow.rediscoverConsolesBtn = C<UIBtnChangePanel>(connect, "ButtonXBRediscover");
		UIConnectController consoles = Add<UIConnectController>(connect);
		// Five console button prefabs, ConsoleButton0 through ConsoleButton4, are added to the
		// connect controller.
		for (int i = 0; i < 5; i++)
		{
			consoles.connectButtonPrefabs.Add(Prefab("ConsoleButton" + i, ":B", "control_text:L"));
		}
	}

	/// <summary>
	/// Gives Tag and Text the same string on the LocalizedSpriteText found at path; Label(m,
	/// "XBLSignInPanel/ButtonXBLSignIn/control_text", "SIGN IN") sets both to "SIGN IN".
	/// </summary>
	static void Label(GameObject parent, string path, string tag)
	{
		C<LocalizedSpriteText>(parent, path).Tag = tag;
		C<LocalizedSpriteText>(parent, path).Text = tag;
	}

	// UIDialogPanelManager holds the generic dialog (UIGenericDialog sits on its own object) and the
	// challenge unlock dialog.
	static void BuildDialogs(GameObject ui)
	{
		GameObject m = E(ui, "UIDialogPanelManager:M");
		// The dialog logic and the components below share this one UIPanelManager read from the
		// ":M" object.
		Add<UIDialogPanelManagerLogic>(m).m_PanelManager = m.GetComponent<UIPanelManager>();
		Es(m, "ChallengeUnlockDialog:P", "ChallengeUnlockDialog/AttachmentTypeText:L", "ChallengeUnlockDialog/ChallengeTypeText:L",
			"ChallengeUnlockDialog/ChallengeDescriptionText:L", "ChallengeUnlockDialog/Image:T", "ChallengeUnlockDialog/ButtonCloseDialog:C",
			"GenericDialog:P", "GenericDialog/PrimaryText:L", "GenericDialog/SecondaryText:L", "GenericDialog/TertiaryText:L",
			"GenericDialog/SingleButton/Button:B", "GenericDialog/SingleButton/Button/control_text:L",
			"GenericDialog/DualButton/ButtonLeft:B", "GenericDialog/DualButton/ButtonLeft/control_text:L",
			"GenericDialog/DualButton/ButtonRight:B", "GenericDialog/DualButton/ButtonRight/control_text:L",
			"GenericDialog/CloseButton:Bx", "GenericDialog/SpinnerParent:r", "GenericDialog/QuadBlock:r", "GenericDialog/XboxIcon:r");
		// The challenge dialog's close button is set to Dismiss on the dialog panel manager.
		UIBtnCloseDialog close = C<UIBtnCloseDialog>(m, "ChallengeUnlockDialog/ButtonCloseDialog");
		close.panelManager = m.GetComponent<UIPanelManager>();
		close.changeType = UIBtnChangePanel.ChangeType.Dismiss;
		GameObject d = E(m, "GenericDialog");
		UIGenericDialog dialog = Add<UIGenericDialog>(Go("UIGenericDialog", ui));
		dialog.uiDialogPanelManager = m.GetComponent<UIPanelManager>();
		// Depends on BuildLogin having already run, since this path is created there.
		dialog.loginSubscreenPanelManager = C<UIPanelManager>(ui, "LoginSubscreenPanelManager");
		dialog.genericDialog = d.GetComponent<UIPanel>();
		dialog.primaryText = C<WELRITECSpriteText>(d, "PrimaryText");
		dialog.secondaryText = C<WELRITECSpriteText>(d, "SecondaryText");
		dialog.tertiaryText = C<WELRITECSpriteText>(d, "TertiaryText");
		// The button groups and overlays go to the dialog as plain GameObjects, the children of
		// GenericDialog listed in Es above.
		dialog.singleButtonGO = E(d, "SingleButton");
		dialog.dualButtonGO = E(d, "DualButton");
		dialog.closeButtonGO = E(d, "CloseButton");
		dialog.spinnerParentGO = E(d, "SpinnerParent");
		dialog.quadBlockGO = E(d, "QuadBlock");
		dialog.xboxIconGO = E(d, "XboxIcon");
	}

	/// <summary>
	/// Builds MainPanelManager and its MainFlowPanel: the three status texts, the title state
	/// panels and console dropdown, then the subscreens, end-of-game summary, live map and match
	/// event dialog, all under the flow panel.
	/// </summary>
	static void BuildMainFlow(GameObject ui, UILogic logic)
	{
		GameObject main = E(ui, "MainPanelManager:M");
		GameObject flow = E(main, "MainFlowPanel:P");
		Es(flow, "UILines", "MainMenuItemsTransform", "ButtonBackMainMenu:K", "TheOneBackButton:B", "BackButtonTransform");

		// Titles, nav path and console state (their controllers are set in the constructor).
		Add<UITitleController>(E(flow, "TitleText:L")).text = C<LocalizedSpriteText>(flow, "TitleText");
		// The nav path uses SpriteText where the title and console state texts use
		// LocalizedSpriteText.
		Add<UINavigationPathController>(E(flow, "NavPathText:L")).text = C<SpriteText>(flow, "NavPathText");
		Add<UIXboxStateController>(E(flow, "XboxStateText:L")).text = C<LocalizedSpriteText>(flow, "XboxStateText");

		// Title state panels and the console dropdown.
		GameObject states = E(flow, "MainTitleStatePanelManager:M");
		// Creates OfflinePanel through OnlineInGamePanel from s_titleStatePanels.
		foreach (string p in s_titleStatePanels)
		{
			E(states, p + ":P");
		}
		// The lobby labels go under OnlineLobbyPanel, one of the panels the loop above just made.
		Es(states, "OnlineLobbyPanel/StartsInLabel:L", "OnlineLobbyPanel/CountdownTimer:L");
		Label(states, "OnlineLobbyPanel/StartsInLabel", "STARTS IN");
		GameObject drop = E(states, "ConnectionDropdown/XBConnectionDropdownPanelManager:M");
		UIPanelManager dropPm = drop.GetComponent<UIPanelManager>();
		foreach (string b in new string[] { "ButtonXBDropdownLarge", "ButtonXBDropdownNotConnected", "ButtonXBDropdownPrimary", "ButtonXBDropdownNormal" })
		{
			// Each of the four dropdown buttons sits under states but is passed dropPm and the
			// same target, XBConnectionDropdownPanel.
			Btn(states, "ConnectionDropdown/" + b + ":B", dropPm, "XBConnectionDropdownPanel");
		}
		Es(drop, "XBConnectionDropdownPanel:P", "XBConnectionDropdownPanel/ButtonXBLConnection:B",
			"XBConnectionDropdownPanel/ButtonXBConnection:B", "XBConnectionDropdownPanel/ToggleXBLConnection:T",
			"XBConnectionDropdownPanel/ToggleXBLConnection/control_text:L", "XBConnectionDropdownPanel/ToggleXBConnection:T",
			"XBConnectionDropdownPanel/ToggleXBConnection/control_text:L");
		// Both connection toggles get the state names "Normal" and "Grey".
		States(drop, "XBConnectionDropdownPanel/ToggleXBLConnection", "Normal", "Grey");
		States(drop, "XBConnectionDropdownPanel/ToggleXBConnection", "Normal", "Grey");

		BuildSubscreens(E(flow, "UIMainSubscreenPanelManager:M"), logic);
		BuildScoreboard(flow, logic);
		BuildLiveMapPanels(flow);
		BuildMatchEventDialog(flow);
	}

	static void BuildLiveMapPanels(GameObject flow)
	{
		GameObject m = E(flow, "LiveMapPanelManager:M");
		Es(m, "LiveMapPanel:P", "LiveMapPanel/Quad:r", "LiveMapPanel/RightButtonClusterGroup/LocateToggle:T",
			"LiveMapPanel/RightButtonClusterGroup/NameToggle:T", "LiveMapPanel/TopScoreClusterGroup/ZoneAIcon:T",
			"LiveMapPanel/TopScoreClusterGroup/ZoneBIcon:T", "LiveMapPanel/TopScoreClusterGroup/ZoneCIcon:T",
			"LiveMapPanel/TopScoreClusterGroup/RoundTimerText:L");
		foreach (string t in new string[] { "LocateToggle", "NameToggle" })
		{
			// The locate and name toggles get the state names "False" and "True".
			States(m, "LiveMapPanel/RightButtonClusterGroup/" + t, "False", "True");
		}
		foreach (string t in new string[] { "ZoneAIcon", "ZoneBIcon", "ZoneCIcon" })
		{
			// Each zone icon gets three state names: "Normal", "IMC" and "MCOR".
			States(m, "LiveMapPanel/TopScoreClusterGroup/" + t, "Normal", "IMC", "MCOR");
		}
		// Unlike the dropdown buttons, ButtonLiveMap is passed null for the panel name.
		Btn(m, "ButtonLiveMap:B", m.GetComponent<UIPanelManager>(), null);

		// Inside the live map, so YOU ARE DEAD shows only with it.
		GameObject dead = E(m, "LiveMapPanel/UILiveMapDialogPanelManager:M");
		Es(dead, "YouAreDeadPanel:P", "YouAreDeadPanel/YouAreDeadText:L", "YouAreDeadPanel/QuadBlock:r");
		// QuadBlockAnimation gets the quad, the text and the string "YOU ARE DEAD" to drive the
		// panel.
		QuadBlockAnimation q = Add<QuadBlockAnimation>(E(dead, "YouAreDeadPanel"));
		q.quadBlockGO = E(dead, "YouAreDeadPanel/QuadBlock");
		q.youAreDeadPanelText = C<SpriteText>(dead, "YouAreDeadPanel/YouAreDeadText");
		q.youAreDeadString = "YOU ARE DEAD";
	}

	static void BuildMatchEventDialog(GameObject flow)
	{
		GameObject d = Es(E(flow, "MatchEventDialog"), "BGMiddle:T", "BGMiddle/BGBottom:T", "BGMiddle/BGTop:T", "BGMask:T",
			"QuadBlock:r", "DescriptionText:L");
		MatchEventDialog m = Add<MatchEventDialog>(d);
		m.quadBlockGO = E(d, "QuadBlock");
		m.descriptionText = C<LocalizedSpriteText>(d, "DescriptionText");
		// The dialog's display time is 3 seconds, with one colour per outcome: green (0,1,0,1) for
		// victory, yellow for draw, red (1,0,0,1) for loss and white for neutral.
		m.m_DisplayTimeInSecs = 3f;
		m.m_VictoryColour = new Color(0f, 1f, 0f, 1f);
		m.m_NeutralColour = Color.white;
		m.m_DrawColour = Color.yellow;
		m.m_LossColour = new Color(1f, 0f, 0f, 1f);
	}

	// The end-of-game summary: buttons on UISummaryButtonsPanelManager, pages on UIScoreboardPanelManager.
	static void BuildScoreboard(GameObject flow, UILogic logic)
	{
		GameObject sm = E(flow, "UIScoreboardPanelManager:M");
		UIPanelManager pages = sm.GetComponent<UIPanelManager>();
		GameObject bm = E(sm, "UISummaryButtonsPanelManager:M");
		// Each of the three layout panels gets its own ButtonBack child.
		foreach (string p in new string[] { "SummaryLayoutPanel", "ScoreboardBasicBackgroundPanel", "ScoreboardLayoutPanel" })
		{
			E(bm, p + ":P");
			E(bm, p + "/ButtonBack:K");
		}
		// Each row holds a tab button, the page it shows on the pages manager and the UILogic
		// method it names. Row 0 puts SummaryButtonXpEarned under SummaryLayoutPanel, targets
		// SummaryXpEarnedPanel and names OnSetEOGScreenXPEarnedPanel. The page names must match
		// the panels built further down.
		string[,] tabs = { { "SummaryButtonXpEarned", "SummaryXpEarnedPanel", "OnSetEOGScreenXPEarnedPanel" },
			{ "SummaryButtonUnlocks", "SummaryUnlocksPanel", "OnSetEOGScreenUnlockPanel" },
			{ "SummaryButtonChallenges", "SummaryChallengesPanel", "OnSetEOGScreenChallengesPanel" },
			{ "SummaryButtonScoreboard", "ScoreboardPanel", "OnSetEOGScreenScoreboardPanel" } };
		// GetLength(0) is 4 here, one tab per row.
		for (int i = 0; i < tabs.GetLength(0); i++)
		{
			UIRadioBtnChangePanel tab = Radio(bm, "SummaryLayoutPanel/" + tabs[i, 0] + ":R", pages, tabs[i, 1]);
			tab.scriptWithMethodToInvoke = logic;
			tab.methodToInvoke = tabs[i, 2];
		}

		// The scoreboard page with one position object per team, IMC and MCOR.
		GameObject board = Es(E(sm, "ScoreboardPanel:P"), "TeamGroupImcPosition", "TeamGroupMcorPosition", "GametypeHeaderText:L", "TeamNameText:L");
		UIScoreboardPanelLogic sb = Add<UIScoreboardPanelLogic>(board);
		// Row prefab with a selection highlight per team and the level, name, score, kills,
		// deaths, ratio and assists texts.
		sb.m_ScoreboardPlayerRowPrefab = Prefab("ScoreboardPlayerRow", ":U", "SelectedRowImc:r", "SelectedRowMcor:r", "LevelText:L",
			"UsernameText:L", "ScoreText:L", "KillsText:L", "DeathsText:L", "RatioText:L", "AssistsText:L");
		sb.m_ScoreboardTeamGroupPrefab = Prefab("ScoreboardTeamGroup", "TeamScrollList:Q", "LineMiddleMcor:r", "LineMiddleImc:r",
			"ImcIcon:r", "McorIcon:r", "TeamHeader/ScoreHeaderText:L", "TeamHeader/KillsHeaderText:L", "TeamHeader/DeathsHeaderText:L",
			"TeamHeader/RatioHeaderText:L", "TeamHeader/AssistsHeaderText:L", "TeamHeader/TeamNameHeaderText:L",
			"TeamHeader/TeamPointsHeaderText:L");
		// The scoreboard is set to show both teams.
		sb.m_DisplayingBothTeams = true;

		GameObject xp = Es(E(sm, "SummaryXpEarnedPanel:P"), "CenterGroup/XpDataScrollList:Q", "CenterGroup/TotalXPGainedDataText:L",
			"CenterGroup/CurrentLevelDataText:L", "CenterGroup/LevelProgressionDataText:L", "CenterGroup/LevelProgressBarGroup/ProgressBarFill:r",
			"NoXPEarnedText:L");
		UISummaryXpEarnedPanelLogic xpl = Add<UISummaryXpEarnedPanelLogic>(xp);
		// The entry and separator prefabs have the same two text children; the double-wide
		// container holds two entry transforms.
		xpl.m_XpEarnedEntryPrefab = Prefab("XpEarnedEntry", ":U", "XPText:L", "XPDataText:L");
		xpl.m_XpEarnedSeparatorPrefab = Prefab("XpEarnedSeparator", ":U", "XPText:L", "XPDataText:L");
		xpl.m_XpEarnedEntryDoubleWideContainer = Prefab("XpEarnedDoubleWide", ":U", "Entry1Transform", "Entry2Transform");
		xpl.orangeFontMaterial = Mat();

		GameObject un = Es(E(sm, "SummaryUnlocksPanel:P"), "UnlocksScrollList:Q", "ScrollListItemNumberText:L", "NoUnlocksText:L");
		// The unlocks page fills its list with the shared ListItemPrefab layout.
		Add<UISummaryUnlockedLogic>(un).m_ListItemPrefab = ListItemPrefab("SummaryUnlockItem");
		GameObject ch = Es(E(sm, "SummaryChallengesPanel:P"), "SummaryChallengesScrollList:Q", "NoChallengeProgressText:L");
		Add<UISummaryChallengesLogic>(ch).m_ScrollListContainerPrefab = Prefab("SummaryChallengeContainer", ":U", "Image:T",
			"NameAndTeirText:L", "DescriptionText:L", "ProgressText:L", "XPText:L", "Progress/ProgressBarFill:T");
	}

	// A list entry as the unlock, ability and burn card lists fill it.
	static GameObject ListItemPrefab(string name)
	{
		// Its child layout has a window title, category name, description and image.
		return Prefab(name, ":U", "WindowTitleText:L", "CategoryNameText:L", "DescriptionText:L", "Image:T");
	}
}
