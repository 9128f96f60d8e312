// One test for each thing the app does for the person using it, on the shared app or on a fresh start.
using System.IO;
using System.Linq;
using TelneTro;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the "app" collection share one running app, so xUnit runs them one at a time and never
/// alongside each other.
/// </summary>
[Collection("app")]
public class JobTests : System.IDisposable
{
	/// <summary>
	/// Picks the recorded HeartBeat line at index k from App.Lines; the asserts below show that
	/// HB(2) puts the title into the online lobby and HB(7) into loading.
	/// </summary>
	static string HB(int k) { return App.Lines("HeartBeat")[k]; }

	/// <summary>
	/// Both armory tests start here: a heartbeat is sent first, then the menu is tapped through
	/// INTEL, ARMORY and PILOTS.
	/// </summary>
	static void OpenPilotArmory()
	{
		App.Send(HB(1));
		App.Tap("ButtonINTEL");
		App.Tap("ButtonARMORY");
		App.Tap("ButtonPILOTS");
		// The assert fails the test if the pilots panel never becomes current, so a test cannot go
		// on from the wrong screen.
		Assert.True(App.StepUntil(() => App.Current("UIMainSubscreenPanelManager") == "PilotsPanelRT"));
	}

	/// <summary>
	/// xUnit builds a new instance for every test, so App.Ready runs before each of them.
	/// </summary>
	public JobTests()
	{
		App.Ready();
	}

	// An exception logged by the engine while the job ran fails it too.
	public void Dispose()
	{
		Assert.Empty(App.Exceptions);
	}

	[Fact]
	public void StartUpPicksTheLayoutLoadsTheDataAndLeavesTheSplash()
	{
		// The job is run by class and method name instead of being called directly, so it gets its
		// own start-up and leaves the shared app alone; the other fresh-start tests follow the
		// same pattern.
		Isolated.Run("FreshStarts", "StartUp");
	}

	[Fact] // on a device the quality list names Low: the _low bundles
	public void LowQualityDeviceStartsOnTheLowBundles()
	{
		Isolated.Run("FreshStarts", "LowQualityDevice");
	}

	[Fact]
	public void NewerStoreVersionForcesTheUpdate()
	{
		// The test CDN serves a store version of 1.2.0, which is newer than the installed 1.0.0
		// that the rule tests restore.
		Isolated.Run("FreshStarts", "VersionCheck");
	}

	[Fact]
	public void NewerRemoteBundleIsDownloadedOnConfirmation()
	{
		Isolated.Run("FreshStarts", "DownloadConfirmation");
	}

	[Fact]
	public void FailedBundleOffersRetryAndSkipToTheLocalCopy()
	{
		Isolated.Run("FreshStarts", "BundleFailure");
	}

	[Fact]
	public void SignOutThenSignInAgain()
	{
		App.Tap("ButtonXBDropdownLarge");
		App.Tap("ButtonXBLConnection");
		// App.Dialog holds the open dialog's text in upper case, so every expected tag is
		// upper-cased before it is compared.
		Assert.Equal(App.Tag("ARE YOU SURE YOU WANT TO SIGN OUT FROM XBOX LIVE?").ToUpper(), App.Dialog);
		App.TapDialog("SIGN OUT");
		Assert.True(App.StepUntil(() => App.Current("LoginSubscreenPanelManager") == "XBLSignInPanel"));
		// The PlayerPrefs file on disk is read directly, so this passes only if signing out wrote
		// the F flag to the file and not just to memory.
		Assert.Contains("XBOXLIVE_AUTO_SIGNIN=F", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
		App.Tap("ButtonXBLSignIn");
		// The wait ends only when the connection is up and the main flow panel shows; neither
		// condition alone is enough.
		Assert.True(App.StepUntil(() => XboxConnectionManager.Instance.isConnectedToXbox && App.Current("MainPanelManager") == "MainFlowPanel"));
		// After signing in again, the same flag reads back as T.
		Assert.Equal("T", App.Pref("XBOXLIVE_AUTO_SIGNIN"));
	}

	[Fact]
	public void DisconnectThenPickTheConsoleFromTheList()
	{
		App.Tap("ButtonXBDropdownLarge");
		App.Tap("ButtonXBConnection");
		App.TapDialog("DISCONNECT");
		// The wait also requires that no dialog is open, so the console list is read only once the
		// disconnect has fully finished.
		Assert.True(App.StepUntil(() => App.Current("LoginSubscreenPanelManager") == "XBConnectPanel" && App.Dialog == null));
		Assert.False(XboxConnectionManager.Instance.isConnectedToXbox);
		// Single fails unless exactly one button in the list carries a SmartGlassConsole; buttons
		// whose data has another type are filtered out first.
		UIBtnChangePanel console = App.Find("XBConnectPanel/XBScrollList").GetComponentsInChildren<UIBtnChangePanel>().Single(b => b.Data is SmartGlassConsole);
		Assert.Equal("Local console", ((SmartGlassConsole)console.Data)._name);
		App.Tap(console);
		Assert.True(App.StepUntil(() => XboxConnectionManager.Instance.isConnectedToXbox && App.Current("MainPanelManager") == "MainFlowPanel"));
	}

	[Fact]
	public void ActivateMakesThisThePrimaryDevice()
	{
		App.Send("{\"messageType\":\"Activate\"}");
		Assert.True(App.Active("ButtonXBDropdownPrimary") && !App.Active("ButtonXBDropdownNormal"));
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		App.Send("{\"messageType\":\"Deactivate\"}");
		Assert.True(App.Active("ButtonXBDropdownNormal") && !App.Active("ButtonXBDropdownPrimary"));
		Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
	}

	[Fact]
	public void MissingHeartbeatsLoseTheTitleAndTheRetryReconnects()
	{
		App.Send(HB(1));
		// Beating false stops the test console's repeated heartbeat, which the app then has to
		// notice as a lost connection.
		App.Console.Beating = false;
		// The wait gets 25 seconds of engine time, because the loss only shows after heartbeats
		// have been missing for some time.
		Assert.True(App.StepUntil(() => App.Dialog == App.Tag("Retrying - Connection Lost Dialog Msg").ToUpper(), 25f));
		// Accepted counts the connections the test console has taken; keeping the count here lets
		// the final check prove that the retry opened exactly one new connection.
		int accepted = App.Console.Accepted;
		App.Console.Beating = true;
		Assert.True(App.StepUntil(() => App.Dialog == null && XboxConnectionManager.Instance.isConnectedToXbox, 20f));
		Assert.Equal(accepted + 1, App.Console.Accepted);
	}

	[Fact]
	public void LobbyAndLoadingStatesDriveTheMainMenu()
	{
		App.Send(HB(2));
		// The lobby heartbeat switches the title-state panel to the online lobby, and its
		// countdown reads 00:10.
		Assert.Equal("OnlineLobbyPanel", App.Current("MainTitleStatePanelManager"));
		Assert.Equal("00:10", App.Text("OnlineLobbyPanel/CountdownTimer"));
		App.Send(HB(7));
		Assert.Equal("OnlineLoadingPanel", App.Current("MainTitleStatePanelManager"));
		// The map named is mp_relic, the next level given in the lobby heartbeat; the name is
		// compared as a localized tag, so the check holds in any language.
		Assert.Equal(App.Tag(UniverseDataManager.Instance.GetMapByDataId("mp_relic").name), App.Text("CurrentMapDescription/MapName"));
		Assert.True(App.Find("LiveRootPanel/TeamIcon").activeSelf);
	}

	[Fact]
	public void PlayingBringsInTheLiveMapWithIcons()
	{
		// App.Send routes several lines in the order given: loading, HB(8), the first recorded
		// GameData line, then HB(9).
		App.Send(HB(7), HB(8), App.Lines("GameData")[1], HB(9));
		Assert.True(App.StepUntil(() => App.Current("LiveMapPanelManager") == "LiveMapPanel"));
		App.Send(App.Lines("PlayerMapData")[0]);
		// The icon count is checked as a lower bound, so icons already placed before the player
		// data do not break it.
		Assert.True(App.Find("MapController/Icons").transform.childCount >= 8);
	}

	[Fact]
	public void DoubleTapOnTheLiveMapTogglesTheZoom()
	{
		App.Send(HB(7), HB(8), App.Lines("GameData")[1], HB(9));
		Assert.True(App.StepUntil(() => App.Current("LiveMapPanelManager") == "LiveMapPanel" && MapController.Instance.Enabled));
		MapCameraController cam = MapController.Instance.GetComponentInChildren<MapCameraController>();
		// OrthoSize is the orthographic camera's zoom; a double tap must leave it different from
		// this value.
		float before = cam.OrthoSize;
		// The tap point is the centre of the map's input surface, taken into viewport space (0 to
		// 1) and then scaled to pixels; for example, a viewport x of 0.5 on a 2048-pixel-wide
		// screen becomes 1024.
		Vector3 c = Camera.main.WorldToViewportPoint(MapController.Instance.inputSurface.GetComponent<MeshRenderer>().bounds.center);
		Touch down = new Touch { phase = TouchPhase.Began, position = new Vector2(c.x * Screen.width, c.y * Screen.height) };
		for (int i = 0; i < 4; i++) // down, up, down, up within the double-tap window
		{
			// Even steps hold one Began touch and odd steps hold none; at 0.02 s per step the four
			// steps span 0.08 s.
			Input.touches = i % 2 == 0 ? new[] { down } : new Touch[0];
			EngineHost.Step(0.02f);
		}
		// A second of engine time runs before the zoom is compared, so the change has time to take
		// effect.
		App.Run(1f);
		Assert.NotEqual(before, cam.OrthoSize);
	}

	[Fact]
	public void EmbarkShowsTheTitanHudAndDisembarkThePilotHud()
	{
		// The titanEmbark event comes after HB(8) and the game data, and its arg0 atlas names the
		// titan.
		App.Send(HB(8), App.Lines("GameData")[1], "{\"messageType\":\"Event\",\"eventName\":\"titanEmbark\",\"arg0\":\"atlas\"}");
		Assert.True(App.Active("TitanHud") && !App.Active("PilotArmCamera/PilotArm"));
		// The label is the localized format string filled with the localized titan name, so the
		// check holds in any language.
		Assert.Equal(string.Format(App.Tag("TITAN SPEC V6.3"), App.Tag("Titan_Atlas")), App.Text("PlayerClassLabel"));
		Assert.True(App.Active("PlayerClassLabel"));
		App.Send("{\"messageType\":\"Event\",\"eventName\":\"titanDisembark\"}");
		Assert.True(App.Active("PilotArmCamera/PilotArm") && !App.Active("TitanHud"));
	}

	[Fact]
	public void MatchResultShowsATimedPopup()
	{
		App.Send("{\"messageType\":\"Event\",\"eventName\":\"MatchVictory\"}");
		Assert.Equal(App.Tag("GAMEMODE_VICTORY"), App.Text("MatchEventDialog/DescriptionText"));
		Assert.True(App.Active("MatchEventDialog"));
		// After four seconds of engine time the popup must have closed by itself.
		App.Run(4f);
		Assert.False(App.Active("MatchEventDialog"));
	}

	[Fact]
	public void BaselineIsSavedAndDeltasUpdateIt()
	{
		// xp starts at 0, so the value checked afterwards can only have come from the baseline,
		// which carries 13100.
		WELRITEC.PlayerPrefs.SetString("xp", "0");
		App.Send(App.Baseline());
		App.Run(1f);
		// Both newlines are included in the search, so only a whole line reading xp=13100 matches,
		// and not a longer key or value.
		Assert.Contains("\nxp=13100\n", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
		// A delta names a variable by its baseline id; the baseline pairs 1456 with xp, so this
		// sets xp to 13200.
		App.Send("{\"messageType\":\"PersistentDataDeltaVars\",\"vars\":[[\"1456\",\"13200\"]]}");
		Assert.Equal("13200", App.Pref("xp"));
	}

	[Fact] // from a fresh start: what is saved in memory reaches the file when the app quits
	public void QuitSavesTheDeltas()
	{
		Isolated.Run("FreshStarts", "Quit");
	}

	[Fact]
	public void EndOfGameShowsTheSummaryAndCachesIt()
	{
		App.Send(HB(8));
		App.Send(App.Baseline());
		App.Run(1f);
		// The GameSummary event comes before HB(17), and the summary panel must appear once both
		// have been handled.
		App.Send("{\"messageType\":\"Event\",\"eventName\":\"GameSummary\"}", HB(17));
		Assert.True(App.StepUntil(() => App.Current("UISummaryButtonsPanelManager") == "SummaryLayoutPanel"));
		// The level is filled into the localized format string, and the summary shows 6 for this
		// baseline.
		Assert.Equal(string.Format(App.Tag("LEVEL {0}"), 6), App.Text("CenterGroup/CurrentLevelDataText"));
		// Showing the summary also caches it, under version number 5, which the start-up restore
		// rule in EndOfGameStats accepts.
		Assert.Equal("5", App.Pref("EndOfGameCachedStatsVersionNumber"));
		App.Tap("SummaryLayoutPanel/ButtonBack");
		Assert.True(App.StepUntil(() => App.Active("UIMainSubscreenPanelManager")));
		// A game that goes back to the lobby: the stats came before the event
		App.Send(HB(8));
		App.Send(App.Baseline());
		App.Run(1f);
		// This time the heartbeat after the event is the lobby one, HB(2), and the summary must
		// still appear.
		App.Send("{\"messageType\":\"Event\",\"eventName\":\"GameSummary\"}", HB(2));
		Assert.True(App.StepUntil(() => App.Current("UISummaryButtonsPanelManager") == "SummaryLayoutPanel"));
		App.Tap("SummaryLayoutPanel/ButtonBack");
	}

	[Fact]
	public void TimeStatsShowTheSavedHours()
	{
		App.EnsureStats();
		App.Tap("ButtonSTATS");
		App.Tap("ButtonPERSONAL_STATS");
		App.Tap("ButtonTIME");
		Assert.True(App.StepUntil(() => App.Current("UIMainSubscreenPanelManager") == "StatsTimePanel"));
		// The baseline's timestats.total is 13.79 hours: 0.79 × 60 is 47.4 minutes, shown as 47.
		Assert.True(App.StepUntil(() => App.Text("TimePlayedDataText") == "13H 47M"));
		App.Tap("ButtonOVERVIEW");
		Assert.True(App.StepUntil(() => App.Text("StatsOverviewPanel/GamesWon") == "54"));
		App.Tap("ButtonMISC");
		Assert.True(App.StepUntil(() => App.Text("StatsMiscPanel/miscstats.rodeos") == "174"));
		App.Tap("ButtonKILLRECORDS");
		Assert.True(App.StepUntil(() => App.Text("killstats.total") == "383"));
		App.Tap("ButtonPILOTWEAPONS");
		// The value is awaited until it is shown and starts with 40; the percent sign is checked
		// on its own, so the exact decimals do not matter.
		Assert.True(App.StepUntil(() => App.Active("AccuracyDataText") && App.Text("AccuracyDataText").StartsWith("40")));
		Assert.EndsWith("%", App.Text("AccuracyDataText"));
		// Each page shows its own title, also after the weapons page has set its own.
		foreach (string page in new string[] { "TIME", "OVERVIEW", "KILL RECORDS", "STATS_DISTANCE", "MISC" })
		{
			App.Tap("ButtonPILOTWEAPONS");
			// Button names are page names with their spaces removed; for example, KILL RECORDS
			// becomes ButtonKILLRECORDS.
			App.Tap("Button" + page.Replace(" ", ""));
			// The page name is passed as the assert's message, so a failure names the page whose
			// title was wrong.
			Assert.True(App.StepUntil(() => App.Text("TitleText") == App.Tag(page)), page);
		}
	}

	[Fact]
	public void ChallengesBrowserListsTheCategories()
	{
		App.EnsureStats();
		App.Tap("ButtonSTATS");
		App.Tap("ButtonCHALLENGES");
		Assert.True(App.StepUntil(() => App.Current("UIMainSubscreenPanelManager") == "ChallengesPanel"));
		// The first-level list holds one row per child of the root challenge category.
		Assert.Equal(ChallengeController.Instance.RootCategory.Children.Count, App.Find("ChallengesCategoryPanel/ScrollListGroupL1/ChallengeCategoryList").GetComponent<UIScrollList>().Count);
		// These taps open a top category and then a subcategory; the count below expects both to
		// be the first child at their level.
		App.Tap("ScrollListGroupL1/ChallengeCategoryList/Mover/ChallengeCategoryButton(Clone)/RadioButton");
		App.Tap("ScrollListGroupL2/ChallengeCategoryList/Mover/ChallengeCategoryButton(Clone)/RadioButton");
		Assert.True(App.StepUntil(() => App.Current("ChallengesPanelManager") == "ChallengesDetailsPanel"));
		ChallengeCategory first = ChallengeController.Instance.RootCategory.Children[0].AsChallengeCategory().Children[0].AsChallengeCategory();
		Assert.Equal(first.Children.Count, App.Find("ChallengesDetailsPanel/ChallengeCategoryList").GetComponent<UIScrollList>().Count);
	}

	[Fact]
	public void PilotArmoryLoadsThePilotModel()
	{
		OpenPilotArmory();
		// Find returns null until a clone of the pilot model exists under the pilot transform,
		// which is why the test waits instead of checking once.
		Assert.True(App.StepUntil(() => App.Find("PilotsPanelRT/PilotTransform/pilot_IMC_Male(Clone)") != null));
		App.Tap("ButtonPilotWeapons");
		Assert.True(App.StepUntil(() => App.Find("ArmoryWeaponsPanelRT/WeaponTransform/w_carbine(Clone)") != null));
		App.Tap("ButtonShowModWindow");
		App.Tap("ButtonNextModification");
		App.Tap("ModificationWindow/ButtonLearnMore");
		Assert.Equal("ChallengeUnlockDialog", App.Current("UIDialogPanelManager"));
		App.Tap("ChallengeUnlockDialog/ButtonCloseDialog");
		// The dialog manager reports null as its current panel once no dialog is open.
		Assert.True(App.StepUntil(() => App.Current("UIDialogPanelManager") == null));
	}

	[Fact] // the pilot's own weapon window: its preset mod and its locked Red Dot Sight
	public void PilotWeaponWindowShowsTheLockedPresetAttachment()
	{
		OpenPilotArmory();
		App.Tap("PilotsPanelRT/WindowButtonGroup/ButtonMainWeapon");
		App.Tap("ButtonPrimaryWeaponWindow");
		Assert.True(App.StepUntil(() => App.Find("ArmoryWeaponsPanelRT/WeaponTransform/w_carbine(Clone)") != null));
		// Only the label prefix is checked, so the clip size number itself is free to vary.
		Assert.StartsWith(App.Tag("CLIP SIZE: "), App.Text("WeaponClipSizeText"));
		Assert.Equal(App.Tag("LOCKED"), App.Text("AttachmentWindow/AttachmentTypeText"));
	}

	[Fact]
	public void TitanLoreShowsTheTitanOnScreen()
	{
		App.Tap("ButtonINTEL");
		App.Tap("ButtonARMORY");
		App.Tap("ButtonTITANS");
		Assert.True(App.StepUntil(() => App.Current("UIMainSubscreenPanelManager") == "TitansPanelRT"));
		App.Tap("ButtonNextTitan");
		App.Tap("ButtonTitanChassis");
		Assert.True(App.StepUntil(() => App.Current("UIMainSubscreenPanelManager") == "LoreInfoPanel"));
		// Index 1 is the second chassis, the one reached after a single tap on next titan.
		Assert.Equal(App.Tag(UniverseDataManager.Instance.GetAllTitanChassis(false)[1].name), App.Text("LoreName"));
	}

	[Fact]
	public void BurnCardsListEveryCard()
	{
		App.Tap("ButtonINTEL");
		App.Tap("ButtonARMORY");
		App.Tap("ButtonBURNCARDS");
		Assert.True(App.StepUntil(() => App.Current("UIMainSubscreenPanelManager") == "BurnCardsPanel"));
		// Every burn card in the universe data must get exactly one row in the list.
		Assert.Equal(UniverseDataManager.Instance.GetAllBurnCards().Count, App.Find("BurnCardsPanel/UnlocksScrollList").GetComponent<UIScrollList>().Count);
	}

	[Fact]
	public void FrontierLoreShowsTheFirstEntry()
	{
		App.Tap("ButtonINTEL");
		App.Tap("ButtonUNIVERSE");
		App.Tap("ButtonTHEFRONTIER");
		Assert.True(App.StepUntil(() => App.Current("UIMainSubscreenPanelManager") == "LoreInfoPanel"));
		Assert.Equal(App.Tag(UniverseDataManager.Instance.GetAllFrontiers()[0].name), App.Text("LoreName"));
	}

	[Fact]
	public void ConsoleControlsPickTheControllerLayout()
	{
		App.Tap("ButtonINTEL");
		App.Tap("ButtonHELP&CONTROLS");
		App.Tap("ButtonCONTROLS");
		Assert.True(App.StepUntil(() => App.Current("UIMainSubscreenPanelManager") == "ControlsPanel"));
		// The title must contain the Controls_Evolved tag; both sides are upper-cased, so letter
		// case in the label does not matter.
		App.Send("{\"messageType\":\"GameData\",\"playerIndex\":3,\"controls\":[3,0,0]}");
		Assert.Contains(App.Tag("Controls_Evolved").ToUpper(), App.Text("ControlsPanel/TransformGroup/ControllerTitle").ToUpper());
	}

	[Fact]
	public void MakingOfLinkOpensThePromoSite()
	{
		App.Tap("ButtonINTEL");
		App.Tap("ButtonHELP&CONTROLS");
		App.Tap("ButtonTHEFINALHOURS");
		Assert.True(App.StepUntil(() => App.Current("UIMainSubscreenPanelManager") == "MakingOfPanel"));
		App.Tap("MakingOfScrollListItemPrefab(Clone)/HyperLink");
		Assert.Equal("http://www.storypromo.example", EngineHost.LastOpenedUrl);
	}

	[Fact]
	public void HeartbeatLanguageRelocalizesTheViews()
	{
		// HB(0) is edited to name French instead of English, so the heartbeat alone switches the
		// language.
		App.Send(HB(0).Replace("\"language\":\"English\"", "\"language\":\"French\""));
		Assert.Equal(Language.FRENCH, LocalizationManager.Instance.CurrentLanguage);
		Assert.Equal(App.Tag("STARTS IN"), App.Text("OnlineLobbyPanel/StartsInLabel"));
		// This second check makes sure the French text really differs from the English words, so
		// untranslated strings cannot pass the first check.
		Assert.NotEqual("STARTS IN", App.Text("OnlineLobbyPanel/StartsInLabel"));
	}

	[Fact]
	public void BackButtonReturnsToTheTopMenu()
	{
		App.Tap("ButtonINTEL");
		// One engine step lets the menu react to the tap before the test checks that INTEL has
		// been hidden.
		App.Step();
		Assert.False(App.Active("ButtonINTEL"));
		App.Tap("TheOneBackButton");
		Assert.True(App.StepUntil(() => App.Active("ButtonINTEL")));
	}

	[Fact]
	public void BundleDebugHudListsTheLoadedBundles()
	{
		// The HUD is turned on at the origin, and its text is read only after two engine steps.
		FFBundleManager.Instance.TurnOnDebugHud(Vector3.zero);
		App.Step();
		App.Step();
		string text = App.Find("FFBundleManagerHud").GetComponent<GUIText>().text;
		// The HUD text starts with "bun in mem(" and lists each loaded bundle by name followed by
		// a comma, so MapIcons must appear in it.
		Assert.StartsWith("bun in mem(", text);
		Assert.True(FFBundleManager.Instance.IsBundleLoaded("MapIcons"));
		Assert.Contains("MapIcons,", text);
	}
}

// Jobs that need the app started anew; each runs in a fresh load context (see Isolated).
public static class FreshStarts
{
	/// <summary>
	/// Each read builds a localhost address on a fresh port from App.FreePort, so two uses in one
	/// Boot call may get different ports.
	/// </summary>
	static string Closed { get { return "http://127.0.0.1:" + App.FreePort() + "/"; } }

	public static void StartUp()
	{
		// Boot takes the bundle address, the version-check address and a hook that runs on the
		// data folder before start (null here); the three numbers set up the screen for this
		// start, which the asserts below expect to count as a tablet build.
		App.Boot(Closed, Closed, null, 2048, 1536, 264f);
		Assert.True(App.StepUntil(() => App.SplashGone));
		Assert.True(BuildInfo.IsTabletBuild());
		Assert.Equal("XBLSignInPanel", App.Current("LoginSubscreenPanelManager"));
		Assert.NotEmpty(UniverseDataManager.Instance.GetAllMaps());
		Assert.NotEmpty(ChallengeController.Instance.RootCategory.Children);
		Assert.True(AppController.Instance.isAppControllerStarted);
		// The tablet's menu opens INTEL in place; the line under STATS spans no rows
		App.Tap("ButtonXBLSkip");
		Assert.True(App.StepUntil(() => App.Active("ButtonINTEL")));
		App.Tap("ButtonINTEL");
		Assert.Equal(6f, App.Find("ButtonINTEL").GetComponent<CascadeMenuItem>().verticalMultiplier);
		Assert.Equal(0f, App.Find("ButtonSTATS").GetComponent<CascadeMenuItem>().verticalMultiplier);
	}

	public static void LowQualityDevice()
	{
		// The device model is set before Boot, so the quality check during start-up reads this
		// value.
		SystemInfo.deviceModel = "iPad2,5";
		App.Boot(Closed, Closed);
		Assert.True(App.StepUntil(() => App.SplashGone));
		Assert.Equal("_low", FFBundleManager.BundleQuality);
		Assert.Equal("XBLSignInPanel", App.Current("LoginSubscreenPanelManager"));
		Assert.NotEmpty(UniverseDataManager.Instance.GetAllMaps());
	}

	public static void Quit()
	{
		App.Boot(Closed, Closed);
		Assert.True(App.StepUntil(() => App.SplashGone));
		foreach (string line in App.Baseline()) App.Route(line);
		App.Run(1f);
		// The delta only changes xp to 13200 in memory; the file is read right after
		// EngineHost.Quit, so quitting must be what writes it.
		App.Route("{\"messageType\":\"PersistentDataDeltaVars\",\"vars\":[[\"1456\",\"13200\"]]}");
		EngineHost.Quit();
		Assert.Contains("\nxp=13200\n", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
	}

	public static void VersionCheck()
	{
		// The store version served here is 1.2.0, along with the store address that tapping UPDATE
		// is expected to open.
		using (TestCdn cdn = new TestCdn().Put("version.json", "{\"\":{\"appStoreURL\":\"https://store.example/app\",\"version\":\"1.2.0\"}}"))
		{
			App.Boot(Closed, cdn.Url + "version.json");
			Assert.True(App.StepUntil(() => App.Dialog != null));
			Assert.Equal(App.Tag("APP UPDATE REQUIRED").ToUpper(), App.Dialog);
			// Tapping UPDATE opens the store address, and start-up stays blocked: five seconds
			// later the splash is still up.
			App.TapDialog("UPDATE");
			Assert.Equal("https://store.example/app", EngineHost.LastOpenedUrl);
			App.Run(5f);
			Assert.False(App.SplashGone);
		}
	}

	public static void DownloadConfirmation()
	{
		using (TestCdn cdn = new TestCdn().StandIn())
		{
			App.Boot(cdn.Url, cdn.Url + "version.json");
			Assert.True(App.StepUntil(() => App.Dialog != null));
			Assert.Equal(string.Format(App.Tag("CONFIRM ASSET DOWNLOAD"), 1).ToUpper(), App.Dialog);
			App.TapDialog("Button DOWNLOAD");
			Assert.True(App.StepUntil(() => App.SplashGone));
			// The downloaded Background_BG01 bundle must be in the engine's cache under its CDN
			// address at version 2.
			Assert.True(Caching.IsVersionCached(cdn.Url + "Background_BG01.bun", 2));
		}
	}

	public static void BundleFailure()
	{
		// The manifest lists only the quality list, at version 9, and no DeviceQualityList.bun is
		// put on the CDN, so that download fails.
		using (TestCdn cdn = new TestCdn().Put("AssetManifest.txt", "[{\"name\":\"DeviceQualityList\",\"version\":9,\"size\":10,\"sizeLow\":10}]"))
		{
			App.Boot(cdn.Url, Closed);
			Assert.True(App.StepUntil(() => App.Dialog != null));
			Assert.Equal(App.Tag("ASSET BUNDLE FAILED").ToUpper(), App.Dialog);
			App.TapDialog("Button SKIP");
			// After the first SKIP a download confirmation follows; it is matched on its first
			// five upper-cased characters only, and the second SKIP declines it.
			Assert.True(App.StepUntil(() => App.Dialog != null && App.Dialog.StartsWith(App.Tag("CONFIRM ASSET DOWNLOAD").Substring(0, 5).ToUpper())));
			App.TapDialog("Button SKIP");
			Assert.True(App.StepUntil(() => App.SplashGone));
			// Once the splash is gone, the quality controller must no longer be loading a bundle.
			Assert.False(DeviceQualityController.Instance.IsLoadingBundle);
		}
	}
}
