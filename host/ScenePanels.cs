// The start (the engine host's part): the main subscreen panels (lore, stats, armory, help) and their prefabs.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TelneTro;
using UnityEngine;
using static SceneKit;

static partial class SceneBuilder
{
	static void BuildSubscreens(GameObject sub, UILogic logic)
	{
		// StatsMiscPanel is created here as a panel; BuildStatsPanels later finds it by name to
		// fill its texts and title rather than making a new one.
		Es(sub, "LiveRootPanel:P", "LiveRootPanel/CurrentMapDescription/GameType:L", "LiveRootPanel/CurrentMapDescription/MapName:L",
			"LiveRootPanel/CurrentMapDescription/ModeName:L", "LiveRootPanel/CurrentMapDescription/MapDescription:L",
			"LiveRootPanel/MapBG:r", "LiveRootPanel/TeamIcon:r", "StatsMiscPanel:P");
		// The overview panel gets its UIPanel and logic now, before BuildStatsPanels adds its stat
		// texts beneath it.
		Add<UIStatsOverviewLogic>(E(sub, "StatsOverviewPanel:P"));
		BuildLorePanels(sub);
		BuildStatsPanels(sub);
		BuildArmory(sub);
		BuildHelp(sub);
		// The challenges logic is a sibling of sub, under sub's parent; if sub is a scene root,
		// transform.parent is null and this line throws.
		GameObject challenges = Go("UIChallengesLogic", sub.transform.parent.gameObject);
		UIChallengesLogic ch = Add<UIChallengesLogic>(challenges);
		// One spec list is used three times: the prefab root and both of its panels each get a
		// back button and the three scroll lists.
		string[] lists = { "ButtonBack:K", "ScrollListGroupL1/ChallengeCategoryList:Q", "ScrollListGroupL2/ChallengeCategoryList:Q",
			"ScrollListGroupLDetails/ChallengeCategoryList:Q" };
		GameObject prefab = Es(Prefab("ChallengesPanelPrefab"), lists);
		Add<FFSUIPanel>(prefab);
		foreach (string p in new string[] { "ChallengesPanelManager/ChallengesCategorysPanel", "ChallengesPanelManager/ChallengesDetailsPanel" })
		{
			Es(E(prefab, p + ":P"), lists);
		}
		// A fourth scroll list sits directly under the details panel, beside the three in the
		// scroll-list groups.
		E(prefab, "ChallengesPanelManager/ChallengesDetailsPanel/ChallengeCategoryList:Q");
		// The manager gets its UIPanelManager only after its two panels exist, and it starts on
		// the categories panel.
		C<UIPanelManager>(prefab, "ChallengesPanelManager:M").initialPanel = C<UIPanel>(prefab, "ChallengesPanelManager/ChallengesCategorysPanel");
		ch.challengeCategoriesPrefab = prefab;
		ch.challengeCategoryButtonPrefab = Prefab("ChallengeCategoryButton", ":U", "control_text:L", "LockedIcon:U", "RadioButton:O");
		ch.challengeDetailPrefab = Prefab("ChallengeDetail", ":U", "NameAndTeirText:L", "DescriptionText:L", "ProgressText:L",
			"XPText:L", "Progress/ProgressBarFill:T", "Image:T");
		ch.greyTextMaterial = Mat();
	}

	static void BuildLorePanels(GameObject sub)
	{
		// The specs make the back button, the two arrow buttons and the name text; Back then wires
		// the back button to sub's panel manager.
		GameObject lore = Es(E(sub, "LoreInfoPanel"), "ButtonBack:K", "GameModeGroup", "StoryTextGroup", "CharacterTextGroup",
			"TitanTextGroup", "LoreImage:T", "CharacterImage:T", "GradientBottom:r", "NameAndButtons/ButtonPreviousLore:B",
			"NameAndButtons/ButtonNextLore:B", "NameAndButtons/LoreName:L", "SpinnerParent:r", "SpinnerParentCharacter:r");
		LoreInfoPanel lp = Add<LoreInfoPanel>(lore);
		Back(lore);
		// The phone and tablet fields point at one prefab object, so both variants instantiate the
		// same template.
		lp.m_GameModePrefabTablet = lp.m_GameModePrefabPhone = Prefab("GameModeGroupPrefab", "GameModeScrollList:Q", "GameModeIcon:T",
			"GameModeScrollList/Mover/GameModeName:L", "GameModeScrollList/Mover/GameModeDescription:L");
		lp.m_StoryPrefabTablet = lp.m_StoryPrefabPhone = Prefab("StoryTextPrefab", "LoreScrollList:Q", "LoreScrollList/Mover/ScrollingLoreImage:T",
			"LoreScrollList/Mover/Description:L");
		lp.m_CharacterPrefabTablet = lp.m_CharacterPrefabPhone = Prefab("CharacterTextPrefab", "LoreScrollList:Q", "LoreScrollList/Mover/Description:L");
		lp.m_TitanPrefabTablet = lp.m_TitanPrefabPhone = Prefab("TitanTextPrefab", "LoreScrollList:Q", "LoreScrollList/Mover/Description:L");

		AboutPanel about = Add<AboutPanel>(Es(E(sub, "AboutPanel"), "StoryTextGroup", "SpinnerParent:r"));
		about.m_StoryPrefabTablet = about.m_StoryPrefabPhone = Prefab("AboutStoryPrefab", "LoreScrollList:Q",
			"LoreScrollList/Mover/AboutText:L", "LoreScrollList/Mover/TechSupportListItem/TechSupportText:L",
			"LoreScrollList/Mover/TechSupportListItem/HyperLink:A", "ScrollingLoreImage:T");
		// Labelling the phone field is enough, because the tablet field holds the same prefab.
		Label(about.m_StoryPrefabPhone, "LoreScrollList/Mover/TechSupportListItem/TechSupportText", "TECH_SUPPORT_TEXT");
		MakingOfPanel making = Add<MakingOfPanel>(Es(E(sub, "MakingOfPanel"), "DescriptionTextGroup", "FinalHoursAppIcon:T",
			"FinalHoursTitleImage:T", "SpinnerParent:r"));
		// E splits only on '/', so "(Clone)" is part of an object's name here, not a marker.
		making.m_DescriptionPrefabTablet = making.m_DescriptionPrefabPhone = Prefab("MakingOfDescriptionPrefab", "LoreScrollList:Q",
			"LoreScrollList/Mover/MakingOfScrollListItemPrefab(Clone)/Description:L",
			"LoreScrollList/Mover/MakingOfScrollListItemPrefab(Clone)/HyperLink:A");
	}

	// A StatisticViewText showing through the text on its object; one with a stat id shows it each time it shows.
	static StatisticViewText Stat(GameObject parent, string path, string id = "")
	{
		// ":LV" adds a LocalizedSpriteText and then the StatisticViewText, in that order; a path
		// that already holds them gets nothing new, since Add returns a component of the exact
		// type when one is present.
		StatisticViewText v = C<StatisticViewText>(parent, path + ":LV");
		v.spriteText = C<WELRITECSpriteText>(parent, path);
		v.m_Statistic1Id = id;
		// An empty id, as StatPrefab passes, turns m_UpdateOnBecameVisible off; for example,
		// Stats(p, "killstats.", "total") gives the id "killstats.total" and turns it on.
		v.m_UpdateOnBecameVisible = id.Length > 0;
		return v;
	}

	// Texts named by the stat each shows (prefix + name).
	static GameObject Stats(GameObject parent, string prefix, params string[] names)
	{
		foreach (string n in names)
		{
			// Each name is both the object's name and its stat id, so a name containing '/' or ':'
			// would be read by E as a nested path or as component codes.
			Stat(parent, prefix + n, prefix + n);
		}
		return parent;
	}

	// The stat names the console may send that match pattern, '*' any text; the filter holding them is made with the
	// message controller.
	static List<string> StatNames(string pattern)
	{
		// From pattern to regex: Regex.Escape turns '*' into "\*", which the Replace turns into
		// ".*"; for example, "miscstats.*" becomes "^miscstats\..*$", which matches every name
		// that starts with "miscstats.".
		Regex r = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$");
		_ = TelneTroMessageController.Instance;
		// FindAll returns a new list, empty when nothing matches; an overview text then gets an
		// empty aggregate, and Stats makes no misc texts.
		return TelneTroVariableNameFilter.GetAllActiveVariableNames().FindAll(r.IsMatch);
	}

	static GameObject StatPrefab(string name, params string[] statPaths)
	{
		// Each path gets a Stat with no id, so m_UpdateOnBecameVisible is false on all of them.
		GameObject p = Prefab(name);
		foreach (string s in statPaths)
		{
			Stat(p, s);
		}
		return p;
	}

	static void BuildStatsPanels(GameObject sub)
	{
		// OVERVIEW sums the stats its debug setter fills, over the maps and modes or the weapons.
		string[] overview = { "GamesJoined", "mapstats[*].gamesjoined[*]", "GamesCompleted", "mapstats[*].gamescompleted[*]",
			"GamesWon", "mapstats[*].gameswon[*]", "GamesLost", "mapstats[*].gameslost[*]", "HoursPlayed", "mapstats[*].hoursplayed[*]",
			"ShotsFired", "weaponstats[*].shotsfired", "ShotsHit", "weaponstats[*].shotshit", "Headshots", "weaponstats[*].headshots",
			"Kills", "weaponkillstats[*].total", "PilotKills", "weaponkillstats[*].pilots", "TitanKills", "weaponkillstats[*].titanstotal" };
		// The array holds pairs of text name and stat pattern, stepped by two: i = 0 makes
		// GamesJoined, summing mapstats[*].gamesjoined[*]. There are eleven pairs, and an odd
		// length would throw on overview[i + 1].
		for (int i = 0; i < overview.Length; i += 2)
		{
			// Stat gets no id here, so the text's name alone comes from the pair and the stats
			// come from the aggregate set below.
			StatisticViewText v = Stat(E(sub, "StatsOverviewPanel"), overview[i]);
			v.m_aggregatedStatistics = StatNames(overview[i + 1]);
			// This composite format reads argument 2 and shows at most one decimal: 3.14 shows as
			// 3.1 and 5 as 5.
			v.m_FormatString = "{2:0.#}";
			// Set after Stat, which turned it off for the empty id.
			v.m_UpdateOnBecameVisible = true;
		}
		// The prefix is empty, so each misc stat name becomes both the text's name and its id.
		Stats(E(sub, "StatsMiscPanel"), "", StatNames("miscstats.*").ToArray());
		// Each page shows its menu item's title when it comes in.
		string[] titles = { "StatsOverviewPanel", "OVERVIEW", "StatsKillRecordsPanel", "KILL RECORDS", "StatsTimePanel", "TIME",
			"StatsDistancePanel", "STATS_DISTANCE", "StatsMiscPanel", "MISC" };
		for (int i = 0; i < titles.Length; i += 2)
		{
			// E finds or creates each page by name; StatsTimePanel, StatsDistancePanel and
			// StatsKillRecordsPanel get their UIPanel only later, when their ':P' specs run below.
			Add<UISetTitle>(E(sub, titles[i])).localizationKey = titles[i + 1];
		}

		// Both the time and the distance pages use these specs; each gets two pie chart groups,
		// previous and next buttons and a section title.
		string[] pieGroups = { "ClassPieChartGroup/ClassPieChart", "ClassPieChartGroup/ClassPieLegend", "ChassisPieChartGroup/ChassisPieChart",
			"ChassisPieChartGroup/ChassisPieLegend", "ButtonPrevious:B", "ButtonNext:B", "SectionTitle:L" };
		// These four templates form one set that the time logic and the distance logic both use,
		// not a copy for each.
		GameObject classPie = Prefab("ClassPieChart", "PieChart1:rc", "PieChart2:rc");
		GameObject chassisPie = Prefab("ChassisPieChart", "PieChart1:rc", "PieChart2:rc", "PieChart3:rc");
		GameObject classLegend = Prefab("ClassLegend", "Legend1Text:L", "Legend2Text:L", "QuadBlueBlip:r", "QuadGreenBlip:r",
			"TimeByClassText:L", "DistanceByClassText:L");
		GameObject chassisLegend = Prefab("ChassisLegend", "Legend1Text:L", "Legend2Text:L", "Legend3Text:L",
			"TimeByChassisText:L", "DistanceByChassisText:L");

		GameObject time = Es(E(sub, "StatsTimePanel:P"), pieGroups);
		Es(time, "MidPanelGroup/TimePlayedGroup", "MidPanelGroup/TimeInAirGroup", "MidPanelGroup/TimeWallRunningGroup", "MidPanelGroup/TimeWallhangingGroup");
		UIStatsTimeLogic tl = Add<UIStatsTimeLogic>(time);
		tl.m_classPieChartPrefab = classPie;
		tl.m_chassisPieChartPrefab = chassisPie;
		tl.m_classLegendPrefab = classLegend;
		tl.m_chassisLegendPrefab = chassisLegend;
		tl.m_timePlayedPrefab = Prefab("TimePlayed", "TimePlayedDataText:L");
		tl.m_timeInAirPrefab = Prefab("TimeInAir", "InAirDataText:L");
		tl.m_timeRunningPrefab = Prefab("TimeRunning", "WallRunningDataText:L");
		tl.m_timeHangingPrefab = Prefab("TimeHanging", "WallhangingDataText:L");

		// The distance page reuses the pie group specs, then adds six mid-panel groups where the
		// time page has four.
		GameObject dist = Es(E(sub, "StatsDistancePanel:P"), pieGroups);
		Es(dist, "MidPanelGroup/DistanceTotalGroup", "MidPanelGroup/DistanceInAirGroup", "MidPanelGroup/DistanceWallRunningGroup",
			"MidPanelGroup/DistanceZiplinesGroup", "MidPanelGroup/DistanceEnemyTitanGroup", "MidPanelGroup/DistanceFriendlyTitanGroup");
		UIStatsDistanceLogic dl = Add<UIStatsDistanceLogic>(dist);
		dl.m_classPieChartPrefab = classPie;
		dl.m_chassisPieChartPrefab = chassisPie;
		dl.m_classLegendPrefab = classLegend;
		dl.m_chassisLegendPrefab = chassisLegend;
		dl.m_distanceTotalPrefab = Prefab("DistanceTotal", "DistanceTotalDataText:L");
		dl.m_distanceInAirPrefab = Prefab("DistanceInAir", "InAirDataText:L");
		dl.m_distanceRunningPrefab = Prefab("DistanceRunning", "WallRunningDataText:L");
		dl.m_distanceZiplinesPrefab = Prefab("DistanceZiplines", "ZipliningDataText:L");
		dl.m_distanceEnemyTitanPrefab = Prefab("DistanceEnemyTitan", "EnemyTitanDataText:L");
		dl.m_distanceFriendlyTitanPrefab = Prefab("DistanceFriendlyTitan", "FriendlyTitanDataText:L");

		GameObject kills = Es(E(sub, "StatsKillRecordsPanel:P"), "KillDeathRatioGroup/Part1", "KillDeathRatioGroup/Part2",
			"KillsAsPilotGroup/Part1", "KillsAsPilotGroup/Part2", "KillsAsTitanGroup", "KillsGroup", "ButtonPreviousKillRecord:B",
			"ButtonNextKillRecord:B", "SectionTitle:L");
		UIStatsKillRecordsLogic kl = Add<UIStatsKillRecordsLogic>(kills);
		// "lk" gives each placeholder line a LineRenderer and then a KillDeathRatioLineRenderer.
		kl.m_KillDeathGraphPrefab = Prefab("KillDeathGraph", "KillDeathRatioGraph/PlaceholderLine:lk", "KillDeathRatioGraph/GraphBacking:T",
			"Last10AverageDataText:L");
		kl.m_KillDeathPVPGraphPrefab = Prefab("KillDeathPvpGraph", "PvpRatioGraph/PlaceholderLine:lk", "PvpLast10AverageDataText:L");
		// Stats returns the prefab it filled, so the field gets the prefab; the split yields six
		// texts, for example killstats.aspilot.
		kl.m_KillsAsPilotPart1Prefab = Stats(Prefab("KillsAsPilotPart1"), "killstats.",
			"aspilot ejectingpilots cloakedpilots wallrunningpilots wallhangingpilots rodeo_total".Split(' '));
		kl.m_KillsAsPilotPart2Prefab = Stats(Prefab("KillsAsPilotPart2"), "killstats.", ("whileejecting whilecloaked whilewallrunning " +
			"whilewallhanging pilotexecution pilotexecutepilot pilotkickmelee pilotkickmeleepilot").Split(' '));
		// Names with brackets, such as killstats.astitan[titan_atlas], are plain object names to
		// E.
		kl.m_KillsAsTitanPrefab = Stats(Prefab("KillsAsTitan"), "killstats.", ("astitan[titan_atlas] astitan[titan_ogre] astitan[titan_stryder] " +
			"titanmelee titanmeleepilot titanstepcrush titanstepcrushpilot titanexocutionatlas titanexocutionogre titanexocutionstryder " +
			"pettitankillsfollowmode pettitankillsguardmode").Split(' '));
		kl.m_KillsPrefab = Stats(Prefab("Kills"), "killstats.", "total totalpilots totaltitans firststrikes telnetrokill".Split(' '));

		GameObject weapons = Es(E(sub, "StatsWeaponsPanel:P"), "WeaponTransform", "InputSurfaceQuad:r", "MainWeaponWindow/LockedOverlayBG:U",
			"MainWeaponWindow/LockedOverlayText:L", "MainWeaponWindow/TopRowGroup", "MainWeaponWindow/TotalKillsGroup",
			"MainWeaponWindow/TitanKillsGroup", "MainWeaponWindow/NpcKillsGroup", "MainWeaponWindow/WindowTitleText:L",
			"MainWeaponWindow/RenderSurface:rh", "RenderSurface:rh", "RenderCamera:m", "WeaponSelectGroup/WeaponName:L",
			"WeaponSelectGroup/ButtonPrevious:B", "WeaponSelectGroup/ButtonNext:B", "StatSelectGroup/ButtonPrevious:B",
			"StatSelectGroup/ButtonNext:B", "StatSelectGroup/StatName:L", "ScrollListGroup/WeaponScrollList:Q");
		// Both render surfaces draw from the one RenderCamera under the panel.
		Surface(weapons, "MainWeaponWindow/RenderSurface", "RenderCamera");
		Surface(weapons, "RenderSurface", "RenderCamera");
		UIStatsWeaponsLogic wl = Add<UIStatsWeaponsLogic>(weapons);
		wl.m_StatsWeaponsPanel = weapons.GetComponent<UIPanel>();
		// StatPrefab gives all of these texts an empty stat id.
		wl.m_generalElement = StatPrefab("WeaponGeneralStats", "ShotsFiredGroup/ShotsFiredDataText", "AccuracyGroup/AccuracyDataText",
			"HeadshotsGroup/HeadshotsDataText", "HeadshotAccuracyGroup/HeadshotAccuracyDataText", "CriticalHitsGroup/CriticalHitsDataText",
			"CriticalHitAccuracyGroup/CriticalHitAccuracyDataText", "TimeUsedGroup/TimeUsedDataText");
		// Accuracies show as a percentage, at most 100 %.
		foreach (string a in new string[] { "AccuracyGroup/AccuracyDataText", "HeadshotAccuracyGroup/HeadshotAccuracyDataText",
			"CriticalHitAccuracyGroup/CriticalHitAccuracyDataText" })
		{
			// C finds the StatisticViewText that StatPrefab added at that path rather than
			// creating one.
			StatisticViewText v = C<StatisticViewText>(wl.m_generalElement, a);
			// The chained assignment sets both flags to true.
			v.m_IsPercentage = v.m_CapPercentageAt100 = true;
		}
		wl.m_totalKillsElement = StatPrefab("WeaponTotalKills", "TotalKillsGroup/TotalKillsDataText", "PilotKillsGroup/PilotKillsDataText",
			"GruntKillsGroup/GruntKillsDataText", "SpectreKillsGroup/SpectreKillsDataText", "MarvinKillsGroup/MarvinKillsDataText");
		string[] titanKills = { "TotalGroup/TotalTitanKillsDataText", "StryderGroup/StryderTitanKillsDataText",
			"AtlasGroup/AtlasTitanKillsDataText", "OgreGroup/OgreTitanKillsDataText" };
		// The same path list makes two separate prefabs, one for m_titanKillsElement and one for
		// m_npcTitanKillsElement.
		wl.m_titanKillsElement = StatPrefab("WeaponTitanKills", titanKills);
		wl.m_npcTitanKillsElement = StatPrefab("WeaponNpcTitanKills", titanKills);
		wl.m_WeaponsListItemPrefab = Prefab("WeaponsListItem", ":U", "WeaponRadioButton:O", "WeaponLockedIcon:r", "WeaponTransform");

		GameObject burn = Es(E(sub, "BurnCardsPanel:P"), "UnlocksScrollList:Q", "NoBurnCardsUnlockedText:L", "ScrollListIndexText:L");
		UIBurnCardsLogic bl = Add<UIBurnCardsLogic>(burn);
		bl.m_ListItemPrefab = Prefab("BurnCardListItem", ":U");
		bl.m_BurnCardPrefab = Prefab("BurnCard", "IconBG:T", "BurnCardNameText:L", "BurnCardDescriptionText:L", "BurnCardFlavorText:L",
			"BurnCardFlavorSpeakerText:L", "CardTypeIcon:T", "Image:T");
		// Shader.Find looks the shader up by name and returns null when no shader is loaded under
		// that name.
		bl.m_BurnCardMaterialShader = Shader.Find("Custom/HologramShader");
	}

	// The code sets only the back button's panel: it backs out in the subscreen manager.
	static void Back(GameObject panel)
	{
		// The panel's parent must carry a UIPanelManager; without one, panelManager is set to
		// null.
		C<UIBtnBack>(panel, "ButtonBack").panelManager = panel.transform.parent.GetComponent<UIPanelManager>();
	}

	static void Surface(GameObject parent, string path, string cameraPath)
	{
		// The camera is looked up under the same parent as the surface.
		Add<RenderSurface>(E(parent, path)).renderCamera = C<Camera>(parent, cameraPath);
	}

	static void BuildArmory(GameObject sub)
	{
		// These specs are common to the pilot and titan armory panels; each panel then adds its
		// own.
		string[] common = { "RenderSurface:rh", "RenderCamera:m", "SpinnerParent:r", "InputSurfaceQuad:r", "LockedOverlayBG:U",
			"LockedOverlayText:L", "BGMask:T", "WindowGroup/MainWeaponWindow/WeaponPrefabTransform",
			"WindowGroup/MainWeaponWindow/WeaponNameText:L", "WindowGroup/MainWeaponWindow/DescriptionText:L",
			"WindowGroup/MainWeaponWindow/ModTypeText:L", "WindowGroup/MainWeaponWindow/WeaponModificationImage:T",
			"WindowGroup/OrdinanceWindow/OrdinanceTypeText:L", "WindowGroup/OrdinanceWindow/ButtonOrdnanceWindow:B",
			"WindowGroup/OrdinanceWindow/OrdnanceImage:T", "WindowGroup/SpecialAbilityWindow/SpecialAbilityTypeText:L",
			"WindowGroup/SpecialAbilityWindow/ButtonAbilityWindow:B", "WindowGroup/SpecialAbilityWindow/SpecialAbilityImage:T",
			"WindowGroup/GearWindow/Gear1TypeTect:L", "WindowGroup/GearWindow/Gear2TypeText:L", "WindowGroup/GearWindow/ButtonGearSlot1Window:B",
			"WindowGroup/GearWindow/ButtonGearSlot2Window:B", "WindowGroup/GearWindow/Gear1Image:T", "WindowGroup/GearWindow/Gear2Image:T",
			"WindowButtonGroup/ButtonGear:B", "WindowButtonGroup/ButtonMainWeapon:B", "WindowButtonGroup/ButtonOrdinance:B",
			"WindowButtonGroup/ButtonSpecialAbility:B" };
		GameObject pilots = Es(E(sub, "PilotsPanelRT:P"), common);
		Es(pilots, "PilotTransform", "ButtonPilotWeapons:B", "ButtonPilotSidearm:B", "ButtonPilotAntiTitan:B", "ButtonPilotAbilities:B",
			"WindowGroup/MainWeaponWindow/AttachmentTypeText:L", "WindowGroup/MainWeaponWindow/ButtonPrimaryWeaponWindow:B",
			"WindowGroup/MainWeaponWindow/WeaponAttachmentImage:T", "WindowGroup/AntiTitanWeaponWindow/WeaponPrefabTransform",
			"WindowGroup/AntiTitanWeaponWindow/WeaponNameText:L", "WindowGroup/AntiTitanWeaponWindow/DescriptionText:L",
			"WindowGroup/AntiTitanWeaponWindow/ButtonAntiTitanWeaponWindow:B", "WindowGroup/SidearmWindow/WeaponPrefabTransform",
			"WindowGroup/SidearmWindow/WeaponNameText:L", "WindowGroup/SidearmWindow/DescriptionText:L",
			"WindowGroup/SidearmWindow/ButtonSidearmWindow:B", "ButtonPreviousPilot:U", "ButtonNextPilot:U", "PilotNameText:L",
			"PilotNameBG:r", "WindowButtonGroup/ButtonAntiTitanWeapon:B", "WindowButtonGroup/ButtonSidearm:B");
		GameObject titans = Es(E(sub, "TitansPanelRT:P"), common);
		Es(titans, "TitanTransform", "ButtonTitanWeapons:B", "ButtonTitanAbilities:B", "ButtonTitanChassis:B",
			"WindowGroup/MainWeaponWindow/ButtonMainWeaponWindow:B", "WindowGroup/CoreAbilityWindow/CoreAbilityTypeText:L",
			"WindowGroup/CoreAbilityWindow/CoreAbilityImage:T", "ButtonPreviousTitan:U", "ButtonNextTitan:U", "TitanNameText:L",
			"TitanNameBG:r", "WindowButtonGroup/ButtonCoreAbility:B");
		// Each armory panel's surface is fed by that panel's own RenderCamera.
		Surface(pilots, "RenderSurface", "RenderCamera");
		Surface(titans, "RenderSurface", "RenderCamera");

		GameObject weapons = Es(E(sub, "ArmoryWeaponsPanelRT:P"), "SpinnerParent:r", "WeaponTransform", "InputSurfaceQuad:r",
			"WeaponDescriptionText:L", "ProgressBarGroup/WeaponClipSizeText:L", "LockedOverlayBG:U", "LockedOverlayText:L",
			"ButtonPreviousWeapon:U", "ButtonNextWeapon:U", "WeaponNameText:L", "ButtonShowAttachmentWindow:B", "ButtonShowModWindow:B",
			"ButtonPreviousPage:U", "ButtonNextPage:U", "WeaponPageNameText:L", "ButtonBack:K", "RenderSurface:rh", "RenderCamera:m");
		Surface(weapons, "RenderSurface", "RenderCamera");
		foreach (string g in new string[] { "Damage", "Accuracy", "Range", "FireRate" })
		{
			// Four stat bars, each with a plain, a green and a red fill, make twelve fill objects
			// in all.
			Es(E(weapons, "ProgressBarGroup/" + g + "ProgressGroup/FillSpaceGroup"), "ProgressBarFill", "ProgressBarFillGreen", "ProgressBarFillRed");
		}
		UIWeaponsArmoryLogic wl = Add<UIWeaponsArmoryLogic>(weapons);
		foreach (string w in new string[] { "AttachmentDialog/AttachmentWindow/", "ModificationDialog/ModificationWindow/" })
		{
			// kind is "Attachment" for the first prefix and "Modification" for the second, and it
			// picks the text names, the button names and the Learn More method.
			string kind = w.StartsWith("Attachment") ? "Attachment" : "Modification";
			// The close button goes on the dialog itself: w.Substring(0, w.IndexOf('/')) is
			// "AttachmentDialog" or "ModificationDialog".
			Es(weapons, w + "Image:T", w + kind + "TypeText:L", w + kind + "DescriptionText:L", w + "WindowTitleText:L",
				w + "ButtonPrevious" + kind + ":B", w + "ButtonNext" + kind + ":B", w + "ChallengeSection/ChallengeNameText:L",
				w + "ChallengeSection/ChallengeDescriptionText:L", w + "ChallengeSection/ChallengeImage:T",
				w.Substring(0, w.IndexOf('/')) + "/ButtonCloseDialog:C");
			// The window's frame pieces, and Learn More bringing in the challenge that unlocks the shown item.
			NineSliceOffsetTool frame = Add<NineSliceOffsetTool>(E(weapons, w.TrimEnd('/')));
			foreach (string piece in "NW N NE E SE S SW W".Split(' '))
			{
				// Each of the eight compass names is both the piece's object name and the tool's
				// public field name; GetField returns null for a name with no such field, and
				// SetValue then throws.
				typeof(NineSliceOffsetTool).GetField(piece).SetValue(frame, C<UIStateToggleBtn>(weapons, w + piece + ":T"));
			}
			UIBtnChangePanel more = C<UIBtnChangePanel>(weapons, w + "ButtonLearnMore:B");
			more.scriptWithMethodToInvoke = wl;
			// Both methods are named by string and run on wl, the weapons armory logic added
			// above.
			more.methodToInvoke = kind == "Attachment" ? "BringInLearnMoreForAttachment" : "BringInLearnMoreForMod";
		}
		// Back finds sub's UIPanelManager, because the weapons panel is a child of sub.
		Back(weapons);
		wl.m_WeaponsPanel = weapons.GetComponent<UIPanel>();
		wl.m_IsMultiScreen = true;
		wl.OrangeFontMaterial = Mat();
		wl.DarkOrangeFontMaterial = Mat();
		wl.BlueFontMaterial = Mat();
		wl.DarkGrayFontMaterial = Mat();

		// ":R" makes the three tab buttons UIRadioBtnChangePanel.
		GameObject abilities = Es(E(sub, "AbilitiesPanel:P"), "ButtonTactical:R", "ButtonOrdnance:R", "ButtonKit:R",
			"AbilitiesScrollList:Q", "ScrollListItemNumberText:L", "ButtonBack:K");
		UIAbilitiesLogic al = Add<UIAbilitiesLogic>(abilities);
		Back(abilities);
		al.m_ListItemPrefab = ListItemPrefab("AbilityListItem");
		al.m_ListItemOrdnancePrefab = ListItemPrefab("OrdnanceListItem");
		al.m_ListItemKitPrefab = ListItemPrefab("KitListItem");

		// Both armory logics sit on sub itself and share the one weapons panel and the one
		// abilities panel.
		UIPilotArmoryLogic pl = Add<UIPilotArmoryLogic>(sub);
		pl.m_PilotTypePanel = pilots.GetComponent<UIPanel>();
		pl.m_WeaponsPanel = wl.m_WeaponsPanel;
		pl.m_AbilitiesPanel = abilities.GetComponent<UIPanel>();
		UITitanArmoryLogic tl = Add<UITitanArmoryLogic>(sub);
		tl.m_TitansPanel = titans.GetComponent<UIPanel>();
		tl.m_WeaponsPanel = wl.m_WeaponsPanel;
		tl.m_AbilitiesPanel = pl.m_AbilitiesPanel;
	}

	/// <summary>
	/// Twenty-two label names; BuildHelp makes a text for each one under TransformGroup.
	/// </summary>
	static readonly string[] s_controllerLabels = { "xbLT", "xbLB", "xbLeftStick", "xbDPad", "xbDPadUp", "xbDPadLeft", "xbDPadDown",
		"xbBack", "xbRT", "xbRB", "xbStart", "xbRightStick", "xbY", "xbX", "xbA", "xbB", "xbLeftStickUp", "xbLeftStickLeft",
		"xbRightStickRight", "xbRightStickDown", "ControllerTitle", "ButtonOrStickLayoutLabel" };

	static void BuildHelp(GameObject sub)
	{
		GameObject panel = E(sub, "ControlsPanel:P");
		GameObject group = Es(E(panel, "TransformGroup"), "ButtonNextControl:B", "ButtonPreviousControl:B", "ButtonNextStyle:B",
			"ButtonPreviousStyle:B", "ControllerQuadTransform", "DPadButtonsContainerTransform");
		foreach (string l in s_controllerLabels)
		{
			E(group, l + ":L");
		}
		// The controls logic goes on the panel, not on TransformGroup, where its buttons and
		// labels live.
		TelneTroHelpControls help = Add<TelneTroHelpControls>(panel);
		help.controllerQuad = Prefab("ControllerQuad", ":r");
		// A template with three renderer-only children named Up, Left and Down.
		help.dPadButtonContainer = Prefab("DPadButtons", "Up:r", "Left:r", "Down:r");
	}
}
