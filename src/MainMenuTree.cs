/*
 * Builds a two-branch cascading main menu (INTEL and STATS) from prefabs when the component wakes,
 * then drives how it expands, collapses and navigates. Awake looks up scene objects and calls
 * InitializeMainMenuItems, which creates every button through createMenuItem or createRadioItem,
 * wires click delegates, links parents to children through subItems, and nests each level under
 * its own grouping GameObject. On phone builds only one level is shown at a time: menuItems is
 * swapped for the clicked item's children and redrawn, and the back button climbs one grouping
 * parent. Other builds draw the whole tree with connector lines and lay out rows through
 * expandCascade, collapseCascade and repositionMenuTree.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using TelneTro;

public class MainMenuTree : MonoBehaviour
{
    // Prefabs
    public List<GameObject> menuItemPrefabs = new List<GameObject>();

    /// <summary>
    /// Indexed by the imageIndex argument of createRadioItem; the calls below use indices 0 to 3,
    /// so the list needs at least four entries.
    /// </summary>
    public List<GameObject> radioItemPrefabs = new List<GameObject>();

    /// <summary>
    /// Instantiated by newLineRenderer for every connector and must carry a LineRenderer; it is
    /// only used when the build is not a phone build.
    /// </summary>
    public GameObject lineRendererPrefab;

    /// <summary>
    /// Optional: when null, radio items get no arrow, and the FindChild lookups in collapseCascade
    /// and expandCascade find nothing and skip the rotation.
    /// </summary>
    public GameObject dropdownIndicatorPrefab;

    /// <summary>
    /// The same name is given to each arrow instance and later passed to FindChild, so the two uses
    /// must stay equal or arrows stop rotating.
    /// </summary>
    private const string DROPDOWN_ARROW_NAME = "DropdownIndicator";
    /// <summary>
    /// After init this holds INTEL then STATS, and the final collapse calls rely on that order; on
    /// phones it is replaced by whatever level is currently shown.
    /// </summary>
    public List<CascadeMenuItem> menuItems = new List<CascadeMenuItem>();
    
    /// <summary>
    /// Incremented before each assignment, so the first button gets id 1 and ids are unique per
    /// instance of this component.
    /// </summary>
    private int currentId;
    /// <summary>
    /// Top-level buttons, IntelRoot and StatsRoot are parented here; IsAtTopNavigationLevel
    /// compares parent names against this object's name.
    /// </summary>
    private Transform rootMenuTransform;
    private UIPanelManager mainSubscreenPanelManager;
    private UIPanelManager summaryButtonsPanelManager;
    /// <summary>
    /// Only assigned on phone builds.
    /// </summary>
    private UIBtnBack backButton;
    /// <summary>
    /// Local position of each dropdown arrow relative to its radio button.
    /// </summary>
    public Vector3 DropdownArrowOffset = Vector3.zero;
    
    /// <summary>
    /// Horizontal indent per menu depth: on tablets, first-level children sit at x 1 and
    /// second-level children at x 2; elsewhere every column shares x 0.
    /// </summary>
    private float buttonXOffset = BuildInfo.IsTabletBuild() ? 1.0f : 0.0f; // 1 if tablet build
    
    /// <summary>
    /// GameObject.Find only returns active objects, so both named objects must exist and be active
    /// here or the member access throws.
    /// </summary>
    private void Awake()
    {
        rootMenuTransform = GameObject.Find("MainMenuItemsTransform").transform;
        mainSubscreenPanelManager = GameObject.Find("UIMainSubscreenPanelManager").GetComponent<UIPanelManager>();
        
        // The back button exists only in the phone layout, and its delegate sends presses to
        // OnMainMenuBackPressed.
        if ( BuildInfo.IsPhoneBuild() ) // only objects on Phone UI
        {
            backButton = GameObject.Find("ButtonBackMainMenu").GetComponent< UIBtnBack >();
            backButton.AddButtonActionDelegate(OnMainMenuBackPressed);
        }

        // Must run after the lookups above, because building the tree parents items under
        // rootMenuTransform and hands mainSubscreenPanelManager to many buttons.
        InitializeMainMenuItems();
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    // functions for creating the button tree

    private void InitializeMainMenuItems()
    {
        // A UILogic must sit on the same GameObject: it receives the INTEL button and is the
        // reflection target of the two weapon-stats buttons.
        UILogic thisUL = this.gameObject.GetComponent<UILogic>();

        // start off-screen
        float stackCurrentY = 0.0f;
        float stackDistance = -2.0f;
        
        // item list - info, stats
        CascadeMenuItem intelButton = createRadioItem("INTEL", 0, 0);
        
        // The image index picks the prefab; the order index is only used to sort a level rebuilt
        // by back navigation on phones.
        CascadeMenuItem statsButton = createRadioItem("STATS", 2, 1);

        // specific assignments
        AddNavPathSetterForMenuItem(intelButton, new string[] { "MAIN MENU" });
        // INTEL toggles its branch directly, while STATS goes through statsButtonToggle, which
        // refuses to open until stat data is loaded.
        intelButton.gameObject.GetComponent<UIRadioBtnChangePanel>().AddButtonActionDelegate(cascadeButtonToggle);
        statsButton.gameObject.GetComponent<UIRadioBtnChangePanel>().AddButtonActionDelegate(statsButtonToggle);

        thisUL.mainMenuIntelButton = intelButton.gameObject;

        // Adding order matters: the collapse calls at the end of this method read menuItems[0] and
        // menuItems[1], and initLineRenderers walks the tree from this list.
        menuItems.Add(intelButton);
        menuItems.Add(statsButton);

        // set the transform relationship
        foreach (CascadeMenuItem item in menuItems)
        {
            stackCurrentY += stackDistance;
            // Setting transform.parent keeps the world position, so the local position is reset
            // right after; real rows are assigned later by repositionMenuTree or
            // redrawNonBranchingMenu.
            item.transform.parent = rootMenuTransform;
            item.transform.localPosition = Vector3.zero;
        }

        //-------------------
        GameObject intelRoot = new GameObject("IntelRoot");
        // Each menu level gets its own grouping parent because phone navigation finds a level's
        // siblings through transform.parent and climbs back through the parent's parent.
        intelRoot.transform.parent = rootMenuTransform;
        intelRoot.transform.localPosition = Vector3.zero;

        // necessary for intel menu branching
        CascadeMenuItem subIntelButton_universe = createRadioItem("UNIVERSE", 1, 0);
        CascadeMenuItem subIntelButton_levels = createRadioItem("LEVELS", 2, 1);
        CascadeMenuItem subIntelButton_armory = createRadioItem("ARMORY", 0, 2);
        // GAME MODES and ADVANCED COMBAT TIPS are leaf items with no subItems: on phones
        // cascadeButtonToggle returns early for them, and on tablets clicking them collapses their
        // siblings.
        CascadeMenuItem subIntelButton_gameModes = createMenuItem("GAME MODES", 3, 3);
        CascadeMenuItem subIntelButton_tips = createMenuItem("ADVANCED COMBAT TIPS", 4, 4);
        CascadeMenuItem subIntelButton_help = createRadioItem("HELP & CONTROLS", 3, 5);

        // specific tags
        AddNavPathSetterForMenuItem(subIntelButton_universe, new string[] { "MAIN MENU", "INTEL" });
        

        // Every intel child routes clicks through cascadeButtonToggle so selecting one collapses
        // the branch previously open at the same depth.
        subIntelButton_universe.gameObject.GetComponent<UIRadioBtnChangePanel>().AddButtonActionDelegate(cascadeButtonToggle);
        subIntelButton_levels.gameObject.GetComponent<UIRadioBtnChangePanel>().AddButtonActionDelegate(cascadeButtonToggle);
        subIntelButton_armory.gameObject.GetComponent<UIRadioBtnChangePanel>().AddButtonActionDelegate(cascadeButtonToggle);

        // Menu-item prefabs are expected to carry UIBtnChangePanel and radio prefabs
        // UIRadioBtnChangePanel; a missing component gives a null reference at these calls.
        subIntelButton_gameModes.gameObject.GetComponent<UIBtnChangePanel>().AddButtonActionDelegate(cascadeButtonToggle);
        subIntelButton_tips.gameObject.GetComponent<UIBtnChangePanel>().AddButtonActionDelegate(cascadeButtonToggle);
        subIntelButton_help.gameObject.GetComponent<UIRadioBtnChangePanel>().AddButtonActionDelegate(cascadeButtonToggle);

        // Besides switching to LoreInfoPanel, the extra delegate fills that panel with the first
        // game-mode entry.
        UIBtnChangePanel gameModesButton = subIntelButton_gameModes.gameObject.GetComponent<UIBtnChangePanel>();
        gameModesButton.panelManager = mainSubscreenPanelManager;
        gameModesButton.panel = "LoreInfoPanel";
        gameModesButton.AddButtonActionDelegate(DelegateShowGameModes);

        UIBtnChangePanel tipsButton = subIntelButton_tips.gameObject.GetComponent<UIBtnChangePanel>();
        tipsButton.panelManager = mainSubscreenPanelManager;
        tipsButton.panel = "LoreInfoPanel";
        tipsButton.AddButtonActionDelegate(DelegateShowGameplayTips);

        // The order of subItems sets the vertical order in repositionMenuTree and the order of
        // menuItems when a phone level opens.
        intelButton.subItems.Add(subIntelButton_universe);
        intelButton.subItems.Add(subIntelButton_levels);
        intelButton.subItems.Add(subIntelButton_armory);
        intelButton.subItems.Add(subIntelButton_gameModes);
        intelButton.subItems.Add(subIntelButton_tips);
        intelButton.subItems.Add(subIntelButton_help);

        // set the transform relationship
        stackCurrentY = 0.0f;
        // First-level children are indented by buttonXOffset; on phones they start hidden and
        // appear only when their parent is clicked.
        foreach (CascadeMenuItem item in intelButton.subItems)
        {
            stackCurrentY += stackDistance;
            item.transform.parent = intelRoot.transform;
            item.transform.localPosition = new Vector3(buttonXOffset, 0.0f, 0.0f);
            if (BuildInfo.IsPhoneBuild())
            {
                item.gameObject.SetActive(false);
            }
        }

        //-------------------
        GameObject universeRoot = new GameObject("UniverseRoot");
        // UniverseRoot sits under IntelRoot, so back navigation from the universe level climbs to
        // IntelRoot and restores the six intel buttons.
        universeRoot.transform.parent = intelRoot.transform;
        universeRoot.transform.localPosition = Vector3.zero;

        // Order indices here run 1 to 5, while the subItems list below places CHARACTERS (order 4)
        // before FACTIONS (order 3); display follows subItems.
        CascadeMenuItem universeMenu_frontier = createMenuItem("THE FRONTIER", 5, 1); // specific assignment
        CascadeMenuItem universeMenu_history = createMenuItem("HISTORY OF THE CONFLICT", 1, 2);
        CascadeMenuItem universeMenu_factions = createMenuItem("FACTIONS", 2, 3);
        CascadeMenuItem universeMenu_characters = createMenuItem("CHARACTERS", 3, 4);
        CascadeMenuItem universeMenu_tech = createMenuItem("TECH", 4, 5);

        // specific tags
        AddNavPathSetterForMenuItem(universeMenu_frontier, new string[] { "MAIN MENU", "INTEL", "UNIVERSE" });
        
        // Every universe entry opens the shared LoreInfoPanel, and its delegate chooses which data
        // set and texture prefix fill it.
        UIBtnChangePanel button_universeFrontier = universeMenu_frontier.gameObject.GetComponent<UIBtnChangePanel>();
        button_universeFrontier.panelManager = mainSubscreenPanelManager;
        button_universeFrontier.panel = "LoreInfoPanel";
        button_universeFrontier.AddButtonActionDelegate(DelegateShowFrontiers);

        UIBtnChangePanel button_universeHistory = universeMenu_history.gameObject.GetComponent<UIBtnChangePanel>();
        button_universeHistory.panelManager = mainSubscreenPanelManager;
        button_universeHistory.panel = "LoreInfoPanel";
        button_universeHistory.AddButtonActionDelegate(DelegateShowHistories);
    
        UIBtnChangePanel button_universeCharacters = universeMenu_characters.gameObject.GetComponent<UIBtnChangePanel>();
        button_universeCharacters.panelManager = mainSubscreenPanelManager;
        button_universeCharacters.panel = "LoreInfoPanel";
        button_universeCharacters.AddButtonActionDelegate(DelegateShowCharacters);

        UIBtnChangePanel button_universeFactions = universeMenu_factions.gameObject.GetComponent<UIBtnChangePanel>();
        button_universeFactions.panelManager = mainSubscreenPanelManager;
        button_universeFactions.panel = "LoreInfoPanel";
        button_universeFactions.AddButtonActionDelegate(DelegateShowFactions);

        UIBtnChangePanel button_universeTechnology = universeMenu_tech.gameObject.GetComponent<UIBtnChangePanel>();
        button_universeTechnology.panelManager = mainSubscreenPanelManager;
        button_universeTechnology.panel = "LoreInfoPanel";
        button_universeTechnology.AddButtonActionDelegate(DelegateShowTech);


        // Display order of the universe level.
        subIntelButton_universe.subItems.Add(universeMenu_frontier);
        subIntelButton_universe.subItems.Add(universeMenu_history);
        subIntelButton_universe.subItems.Add(universeMenu_characters);
        subIntelButton_universe.subItems.Add(universeMenu_factions);
        subIntelButton_universe.subItems.Add(universeMenu_tech);

        // set the transform relationship
        stackCurrentY = 0.0f;
        foreach (CascadeMenuItem item in subIntelButton_universe.subItems)
        {
            stackCurrentY += stackDistance;
            item.transform.parent = universeRoot.transform;
            // Second-level items use double the indent, so on tablets x is 2.
            item.transform.localPosition = new Vector3(buttonXOffset * (2.0f), 0.0f, 0.0f);
            if (BuildInfo.IsPhoneBuild())
            {
                item.gameObject.SetActive(false);
            }
        }

        //-------------------
        GameObject levelsRoot = new GameObject("LevelsRoot");
        levelsRoot.transform.parent = intelRoot.transform;
        levelsRoot.transform.localPosition = Vector3.zero;

        // The CLASSIC entry is wired to DelegateShowTactics, which loads maps with the false flag.
        CascadeMenuItem levelsMenu_campaign = createMenuItem("CAMPAIGN", 3, 0); // specific assignment
        CascadeMenuItem levelsMenu_classic = createMenuItem("CLASSIC", 5, 1);

        AddNavPathSetterForMenuItem(levelsMenu_campaign, new string[] { "MAIN MENU", "INTEL", "LEVELS" });
        
        UIBtnChangePanel button_levelInfoCampaign = levelsMenu_campaign.gameObject.GetComponent<UIBtnChangePanel>();
        button_levelInfoCampaign.panelManager = mainSubscreenPanelManager;
        button_levelInfoCampaign.panel = "LoreInfoPanel";
        button_levelInfoCampaign.AddButtonActionDelegate(DelegateShowCampaign);

        UIBtnChangePanel button_levelInfoClassic = levelsMenu_classic.gameObject.GetComponent<UIBtnChangePanel>();
        button_levelInfoClassic.panelManager = mainSubscreenPanelManager;
        button_levelInfoClassic.panel = "LoreInfoPanel";
        button_levelInfoClassic.AddButtonActionDelegate(DelegateShowTactics);

        subIntelButton_levels.subItems.Add(levelsMenu_campaign);
        subIntelButton_levels.subItems.Add(levelsMenu_classic);

        // set the transform relationship
        stackCurrentY = 0.0f;
        foreach (CascadeMenuItem item in subIntelButton_levels.subItems)
        {
            stackCurrentY += stackDistance;
            item.transform.parent = levelsRoot.transform;
            item.transform.localPosition = new Vector3(buttonXOffset * (2.0f), 0.0f, 0.0f);
            if (BuildInfo.IsPhoneBuild())
            {
                item.gameObject.SetActive(false);
            }
        }

        //-------------------
        GameObject armoryRoot = new GameObject("ArmoryRoot");
        armoryRoot.transform.parent = intelRoot.transform;
        armoryRoot.transform.localPosition = Vector3.zero;

        CascadeMenuItem armoryMenu_pilot = createMenuItem("PILOTS", 1, 0);
        CascadeMenuItem armoryMenu_titan = createMenuItem("TITANS", 4, 1);
        CascadeMenuItem armoryMenu_burnCards = createMenuItem("BURN CARDS", 5, 2);

        AddNavPathSetterForMenuItem(armoryMenu_pilot, new string[] { "MAIN MENU", "INTEL", "ARMORY" });
        
        // Pilot and titan entries only switch panels; their panel names are read from armory logic
        // components that must exist on the panel manager's GameObject.
        UIBtnChangePanel button_armoryPilot = armoryMenu_pilot.gameObject.GetComponent<UIBtnChangePanel>();
        button_armoryPilot.panelManager = mainSubscreenPanelManager;

        UIBtnChangePanel button_armoryTitan = armoryMenu_titan.gameObject.GetComponent<UIBtnChangePanel>();
        button_armoryTitan.panelManager = mainSubscreenPanelManager;

        // A missing UIPilotArmoryLogic or UITitanArmoryLogic there makes the field access below
        // throw.
        UIPilotArmoryLogic pilotArmoryLogic = mainSubscreenPanelManager.GetComponent<UIPilotArmoryLogic>();
        UIPanel pilotArmoryPanel = pilotArmoryLogic.m_PilotTypePanel;
        button_armoryPilot.panel = pilotArmoryPanel.name;

        UITitanArmoryLogic titanArmoryLogic = mainSubscreenPanelManager.GetComponent<UITitanArmoryLogic>();
        UIPanel titanArmoryPanel = titanArmoryLogic.m_TitansPanel;
        button_armoryTitan.panel = titanArmoryPanel.name;

        UIBtnChangePanel button_armoryBurnCards = armoryMenu_burnCards.gameObject.GetComponent<UIBtnChangePanel>();
        button_armoryBurnCards.panelManager = mainSubscreenPanelManager;
        // Burn cards switch to BurnCardsPanel and also register DelegateInitBurnCards.
        button_armoryBurnCards.panel = "BurnCardsPanel";
        button_armoryBurnCards.AddButtonActionDelegate(DelegateInitBurnCards);

        subIntelButton_armory.subItems.Add(armoryMenu_pilot);
        subIntelButton_armory.subItems.Add(armoryMenu_titan);
        subIntelButton_armory.subItems.Add(armoryMenu_burnCards);

        // set the transform relationship
        stackCurrentY = 0.0f;
        foreach (CascadeMenuItem item in subIntelButton_armory.subItems)
        {
            stackCurrentY += stackDistance;
            item.transform.parent = armoryRoot.transform;
            item.transform.localPosition = new Vector3(buttonXOffset * (2.0f), 0.0f, 0.0f);
            if (BuildInfo.IsPhoneBuild())
            {
                item.gameObject.SetActive(false);
            }
        }

        //-------------------
        GameObject helpRoot = new GameObject("HelpRoot");
        helpRoot.transform.parent = intelRoot.transform;
        helpRoot.transform.localPosition = Vector3.zero;

        CascadeMenuItem helpMenu_controls = createMenuItem("CONTROLS", 1, 0);
        CascadeMenuItem helpMenu_about = createMenuItem("ABOUT", 3, 1);
        CascadeMenuItem helpMenu_theFinalHours = createMenuItem("THE FINAL HOURS", 2, 2);

        AddNavPathSetterForMenuItem(helpMenu_controls, new string[] { "MAIN MENU", "INTEL", "HELP & CONTROLS" });

        // Help entries only switch panels and register no extra delegate.
        UIBtnChangePanel button_helpControls = helpMenu_controls.gameObject.GetComponent<UIBtnChangePanel>();
        button_helpControls.panelManager = mainSubscreenPanelManager;
        button_helpControls.panel = "ControlsPanel";

        UIBtnChangePanel button_helpAbout = helpMenu_about.gameObject.GetComponent<UIBtnChangePanel>();
        button_helpAbout.panelManager = mainSubscreenPanelManager;
        button_helpAbout.panel = "AboutPanel";

        UIBtnChangePanel button_helpTFH = helpMenu_theFinalHours.gameObject.GetComponent<UIBtnChangePanel>();
        button_helpTFH.panelManager = mainSubscreenPanelManager;
        button_helpTFH.panel = "MakingOfPanel";

        subIntelButton_help.subItems.Add(helpMenu_controls);
        subIntelButton_help.subItems.Add(helpMenu_about);
        subIntelButton_help.subItems.Add(helpMenu_theFinalHours);

        // set the transform relationship
        stackCurrentY = 0.0f;
        foreach (CascadeMenuItem item in subIntelButton_help.subItems)
        {
            stackCurrentY += stackDistance;
            item.transform.parent = helpRoot.transform;
            item.transform.localPosition = new Vector3(buttonXOffset * (2.0f), 0.0f, 0.0f);
            if (BuildInfo.IsPhoneBuild())
            {
                item.gameObject.SetActive(false);
            }
        }

        //-------------------
        // stats summary
        GameObject statsRoot = new GameObject("StatsRoot");
        // StatsRoot is a sibling of IntelRoot under the root transform, so back navigation from
        // the stats children returns to INTEL and STATS.
        statsRoot.transform.parent = rootMenuTransform;
        statsRoot.transform.localPosition = Vector3.zero;

        // GAME_SUMMARY is a leaf whose click first opens the end-of-game scoreboard,
        // PERSONAL_STATS is a radio item that branches into seven stat pages, and CHALLENGES
        // rebuilds its panel.
        CascadeMenuItem summaryMenu_gameSummary = createMenuItem("GAME_SUMMARY", 4, 0); // summary
        CascadeMenuItem summaryMenu_personalStats = createRadioItem("PERSONAL_STATS", 2, 1); // detailed personal stats
        CascadeMenuItem summaryMenu_challenges = createMenuItem("CHALLENGES", 0, 2);

        AddNavPathSetterForMenuItem(summaryMenu_gameSummary, new string[] { "MAIN MENU", "STATS" });
        
        UIBtnChangePanel button_summaryCareerSummary = summaryMenu_gameSummary.gameObject.GetComponent<UIBtnChangePanel>();
        button_summaryCareerSummary.AddButtonActionDelegate(scoreboardButtonToggle); // enable branching + stats panel init

        // PERSONAL_STATS branches like the intel radios, using cascadeButtonToggle.
        UIRadioBtnChangePanel button_summaryPersonalStats = summaryMenu_personalStats.gameObject.GetComponent<UIRadioBtnChangePanel>();
        button_summaryPersonalStats.AddButtonActionDelegate(cascadeButtonToggle);

        // DelegateChallenges calls cascadeButtonToggle itself, so no separate toggle delegate is
        // registered for this button.
        UIBtnChangePanel button_challenges = summaryMenu_challenges.gameObject.GetComponent<UIBtnChangePanel>();
        button_challenges.AddButtonActionDelegate(DelegateChallenges);

        button_challenges.panelManager = mainSubscreenPanelManager;
        button_challenges.panel = "ChallengesPanel";

        statsButton.subItems.Add(summaryMenu_gameSummary);
        statsButton.subItems.Add(summaryMenu_personalStats);
        statsButton.subItems.Add(summaryMenu_challenges);

        // set the transform relationship
        stackCurrentY = 0.0f;
        // Stats children get the first-level indent, the same as the intel children.
        foreach (CascadeMenuItem item in statsButton.subItems)
        {
            stackCurrentY += stackDistance;
            item.transform.parent = statsRoot.transform;
            item.transform.localPosition = new Vector3(buttonXOffset, 0.0f, 0.0f);
            if (BuildInfo.IsPhoneBuild())
            {
                item.gameObject.SetActive(false);
            }
        }

        //--- 
        GameObject statsCareerRoot = new GameObject("CareerStatsRoot");
        // CareerStatsRoot nests under StatsRoot so phone back navigation from the seven stat pages
        // returns to the three stats entries.
        statsCareerRoot.transform.parent = statsRoot.transform;
        statsCareerRoot.transform.localPosition = Vector3.zero;

        // other stats
        CascadeMenuItem statsMenu_overview = createMenuItem("OVERVIEW", 1, 0); // GENERAL INFORMATION
        // Each stat page is a leaf that opens its own panel on the subscreen manager and still
        // routes through cascadeButtonToggle to collapse sibling branches.
        CascadeMenuItem statsMenu_killRecords = createMenuItem("KILL RECORDS", 2, 1); // KILL RECORDS
        CascadeMenuItem statsMenu_time = createMenuItem("TIME", 0, 2); // TIME
        CascadeMenuItem statsMenu_stats_distance = createMenuItem("STATS_DISTANCE", 4, 3); // STATS_DISTANCE
        CascadeMenuItem statsMenu_pilotWeapons = createMenuItem("PILOT WEAPONS", 3, 4);
        CascadeMenuItem statsMenu_titanWeapons = createMenuItem("TITAN WEAPONS", 4, 5);
        CascadeMenuItem statsMenu_misc = createMenuItem("MISC", 5, 6); // MISCELLANEOUS

        // assign
        AddNavPathSetterForMenuItem(statsMenu_overview, new string[] { "MAIN MENU", "STATS", "PERSONAL_STATS" });
        
        UIBtnChangePanel button_overview = statsMenu_overview.gameObject.GetComponent<UIBtnChangePanel>();
        button_overview.AddButtonActionDelegate(cascadeButtonToggle);
        button_overview.panelManager = mainSubscreenPanelManager;
        button_overview.panel = "StatsOverviewPanel";

        UIBtnChangePanel button_killRecords = statsMenu_killRecords.gameObject.GetComponent<UIBtnChangePanel>();
        button_killRecords.AddButtonActionDelegate(cascadeButtonToggle);
        button_killRecords.panelManager = mainSubscreenPanelManager;
        button_killRecords.panel = "StatsKillRecordsPanel";

        UIBtnChangePanel buttonTime = statsMenu_time.gameObject.GetComponent<UIBtnChangePanel>();
        buttonTime.AddButtonActionDelegate(cascadeButtonToggle);
        buttonTime.panelManager = mainSubscreenPanelManager;
        buttonTime.panel = "StatsTimePanel";

        UIBtnChangePanel buttonDistance = statsMenu_stats_distance.gameObject.GetComponent<UIBtnChangePanel>();
        buttonDistance.AddButtonActionDelegate(cascadeButtonToggle);
        buttonDistance.panelManager = mainSubscreenPanelManager;
        buttonDistance.panel = "StatsDistancePanel";

        // special functions
        UIBtnChangePanel buttonWeaponsPilot = statsMenu_pilotWeapons.gameObject.GetComponent<UIBtnChangePanel>();
        // Both weapon buttons open the same StatsWeaponsPanel; which data fills it is chosen by
        // the UILogic method named in methodToInvoke.
        buttonWeaponsPilot.AddButtonActionDelegate(cascadeButtonToggle);
        buttonWeaponsPilot.panelManager = mainSubscreenPanelManager;
        buttonWeaponsPilot.panel = "StatsWeaponsPanel"; // type not specified
        buttonWeaponsPilot.scriptWithMethodToInvoke = thisUL;
        // The method is named by a string, so renaming SetPilotWeaponStats or SetTitanWeaponStats
        // in UILogic breaks this button without a compile error.
        buttonWeaponsPilot.methodToInvoke = "SetPilotWeaponStats";

        UIBtnChangePanel buttonWeaponsTitan = statsMenu_titanWeapons.gameObject.GetComponent<UIBtnChangePanel>();
        buttonWeaponsTitan.AddButtonActionDelegate(cascadeButtonToggle);
        buttonWeaponsTitan.panelManager = mainSubscreenPanelManager;
        buttonWeaponsTitan.panel = "StatsWeaponsPanel"; // type not specified
        buttonWeaponsTitan.scriptWithMethodToInvoke = thisUL;
        buttonWeaponsTitan.methodToInvoke = "SetTitanWeaponStats";

        UIBtnChangePanel buttonMisc = statsMenu_misc.gameObject.GetComponent<UIBtnChangePanel>();
        buttonMisc.AddButtonActionDelegate(cascadeButtonToggle);
        buttonMisc.panelManager = mainSubscreenPanelManager;
        buttonMisc.panel = "StatsMiscPanel";

        summaryMenu_personalStats.subItems.Add(statsMenu_overview);
        summaryMenu_personalStats.subItems.Add(statsMenu_killRecords);
        summaryMenu_personalStats.subItems.Add(statsMenu_time);
        summaryMenu_personalStats.subItems.Add(statsMenu_stats_distance);
        summaryMenu_personalStats.subItems.Add(statsMenu_pilotWeapons);
        summaryMenu_personalStats.subItems.Add(statsMenu_titanWeapons);
        summaryMenu_personalStats.subItems.Add(statsMenu_misc);

        // set the transform relationship
        stackCurrentY = 0.0f;
        foreach (CascadeMenuItem item in summaryMenu_personalStats.subItems)
        {
            stackCurrentY += stackDistance;
            item.transform.parent = statsCareerRoot.transform;
            // Placed with the first-level indent here; repositionMenuTree later targets
            // buttonXOffset times two for third-level rows.
            item.transform.localPosition = new Vector3(buttonXOffset, 0.0f, 0.0f);
            if (BuildInfo.IsPhoneBuild())
            {
                item.gameObject.SetActive(false);
            }
        }

        // Connector lines exist only on non-phone builds and must be created after every subItems
        // list is filled, since the walk reads three levels.
        if (!BuildInfo.IsPhoneBuild())
        {
            initLineRenderers();
        }

        // default collapse intel, stats branch
        collapseCascade(menuItems[0]);
        // Collapsing STATS clears the active flag and radio selection of its children and
        // grandchildren; on tablets it also starts the arrow rotation.
        collapseCascade(menuItems[1]);
    }

    //--------------------------------------------------

    // functions for manipulating the button tree
    private CascadeMenuItem createMenuItem(String nameParam, int imageIndex, int orderIndex)
    {
        // A null name falls back to the image index, for example imageIndex 3 gives "MenuItem3";
        // every call in this file passes a name.
        if (nameParam == null) nameParam = "MenuItem" + imageIndex; // defauts
        currentId++;
        // The index must be below menuItemPrefabs.Count; calls here use 0 to 5, so that list needs
        // at least six entries.
        GameObject newButtonFab = Instantiate(menuItemPrefabs[imageIndex]) as GameObject;
        // Only spaces are removed: "ADVANCED COMBAT TIPS" becomes "ButtonADVANCEDCOMBATTIPS" and
        // "HELP & CONTROLS" becomes "ButtonHELP&CONTROLS".
        newButtonFab.name = "Button" + nameParam.Replace(" ", string.Empty);
        // CascadeMenuItem is added at runtime, so the prefabs need not contain it.
        CascadeMenuItem newButtonEnd = newButtonFab.AddComponent<CascadeMenuItem>();
        newButtonEnd.itemName = nameParam;
        newButtonEnd.id = currentId;
        newButtonEnd.orderIndex = orderIndex;

        // apply the text - overrides whatever was set in instantiate, going through GetComponentInChldren narrows the scope
        LocalizedSpriteText myText = newButtonFab.transform.Find("control_text").GetComponent<LocalizedSpriteText>();

        // process
		myText.SetLocalizedTextAndTag(nameParam);
        // Transform.Find searches by name, so the prefab needs a child named exactly control_text
        // holding a LocalizedSpriteText, or the text call above throws.
        myText.PrintInAnimation = true; // this one is used for the MainMenu

        return newButtonEnd;
    }

    // There are two types of branching menu items:: 1) CascadeMenuItem.cs 2) UIRadioBtnChangePanel.cs
    private CascadeMenuItem createRadioItem(String nameParam, int imageIndex, int orderIndex)
    {
        if (nameParam == null) nameParam = "RadioItem" + imageIndex; // defauts
        currentId++;
        // Radio prefabs are indexed 0 to 3 by the calls in this file.
        GameObject newButtonFab = Instantiate(radioItemPrefabs[imageIndex]) as GameObject;
        newButtonFab.name = "Button" + nameParam.Replace(" ", string.Empty);
        CascadeMenuItem newButtonEnd = newButtonFab.AddComponent<CascadeMenuItem>();
        newButtonEnd.itemName = nameParam;
        newButtonEnd.id = currentId;
        newButtonEnd.orderIndex = orderIndex;

        // apply the text - overrides whatever was set in instantiate, going through GetComponentInChldren narrows the scope
        LocalizedSpriteText myText = newButtonFab.transform.Find("control_text").GetComponent<LocalizedSpriteText>();

        // process
		myText.SetLocalizedTextAndTag(nameParam);
        myText.PrintInAnimation = true;
        // render the branching indicator
        if (dropdownIndicatorPrefab != null)
        {
            // The arrow becomes a named child of the button so collapseCascade and expandCascade
            // can find it with FindChild.
            GameObject newIndicatorInstance = Instantiate(dropdownIndicatorPrefab) as GameObject;
            newIndicatorInstance.name = DROPDOWN_ARROW_NAME;
            newIndicatorInstance.transform.parent = newButtonFab.transform;
            newIndicatorInstance.transform.localPosition = DropdownArrowOffset;

            // On phones the arrow is reset to unit scale and turned 90 degrees about z.
            if (BuildInfo.IsPhoneBuild())
            {
                newIndicatorInstance.transform.localScale = Vector3.one;
                newIndicatorInstance.transform.Rotate(new Vector3(0.0f, 0.0f, 90.0f));
            }
        }

        return newButtonEnd;
    }

    /// <summary>
    /// Only acts on phones: it adds a UISetNavigationPath to the first item of a level, filled with
    /// the tag path leading to that level, whose last tag is shown as the title.
    /// </summary>
    private void AddNavPathSetterForMenuItem(CascadeMenuItem menuItem, string[] navPathTags)
    {
        if (BuildInfo.IsPhoneBuild())
        {
            UISetNavigationPath setter = menuItem.gameObject.AddComponent<UISetNavigationPath>();
            if (BuildInfo.IsPhoneBuild()) setter.useLastPathComponentAsTitle = true;

            // apply the nav path using passed in tags
            List<String> pathComponents = new List<String>();
            // The tags are copied into a new list, so the setter does not share the caller's
            // array.
            foreach (string tag in navPathTags) pathComponents.Add(tag);
            setter.pathComponents = pathComponents;
        }
    }

    // Added for Controller functionality
    public bool IsAtTopNavigationLevel()
    {
		// On phones the top level means menuItems[0] still sits directly under
		// MainMenuItemsTransform; after clicking INTEL, menuItems[0] is UNIVERSE under IntelRoot,
		// so this returns false. Non-phone builds and an empty list return true.
		if (BuildInfo.IsPhoneBuild() && menuItems.Count > 0)
		{
	        CascadeMenuItem menuItem = this.menuItems[0];
	        return !(menuItem != null && !menuItem.transform.parent.name.Equals("MainMenuItemsTransform"));
		}

        return true;
    }

    /// <summary>
    /// Hides the current phone level and rebuilds menuItems from the level above; it does nothing
    /// at the top level.
    /// </summary>
    public void OnMainMenuBackPressed(IUIObject obj)
    {
        if (!IsAtTopNavigationLevel())
        {
            CascadeMenuItem item = this.menuItems[0];

            // The grouping root of the current level, such as UniverseRoot while the universe
            // entries are shown.
            Transform ancestor = item.transform.parent;
            foreach (Transform child in ancestor)
            {
                if (child.GetComponent<CascadeMenuItem>() != null)
                {
                    {
                        CascadeMenuItem citem = child.GetComponent<CascadeMenuItem>();
                        citem.isButtonActive = false;
                        citem.isButtonExpanded = false;
                        citem.gameObject.SetActive(false);
                        // The radio selection is cleared so the button does not show as selected
                        // when this level is opened again.
                        if (citem.GetComponent<UIRadioBtnChangePanel>())
                        {
                            citem.GetComponent<UIRadioBtnChangePanel>().Value = false;
                        }
                    }
                }
            }

            this.menuItems.Clear();

            // One level up: from UniverseRoot this is IntelRoot, whose CascadeMenuItem children
            // are the six intel buttons; grouping roots without that component are skipped.
            Transform parentAncestor = ancestor.parent;
            // GetChild also returns inactive children, which matters because the previous level
            // was deactivated when this one opened.
            for (int i = 0; i < parentAncestor.childCount; i++)
            {
                Transform child = parentAncestor.GetChild(i);
                CascadeMenuItem c = child.GetComponent<CascadeMenuItem>();
                if (c != null)
                {
                    // Marked active so redrawNonBranchingMenu shows it.
                    c.isButtonActive = true;
                    this.menuItems.Add(c);
                }
            }

            // sort by order index
            menuItems.Sort(delegate(CascadeMenuItem lhs, CascadeMenuItem rhs)
            {
                // Ascending by orderIndex, so intel entries come back as UNIVERSE 0, LEVELS 1,
                // ARMORY 2, GAME MODES 3, TIPS 4, HELP 5; List.Sort is unstable, so equal indices
                // may swap.
                if (lhs.orderIndex < rhs.orderIndex) return -1;
                if (lhs.orderIndex == rhs.orderIndex) return 0;
                return 1;
            }
            );

            this.redrawNonBranchingMenu();
        }
    }

    // move the first menu items on the list
    public void redrawNonBranchingMenu() // also used on back

    {
        // Stacks only active items at x 0 one unit apart: the third active item lands at y -2, and
        // inactive items are hidden without taking a row.
        int displayIndex = 0;
        float stackDistance = -1.0f;

        foreach (CascadeMenuItem item in menuItems)
        {
            if (item.isButtonActive)
            {
                item.gameObject.SetActive(true);
                item.moveTo(new Vector3(0.0f, displayIndex * stackDistance, 0.0f));
                displayIndex++;
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Walks three levels from menuItems, gives every item with children a vertical line and every
    /// item below the top a horizontal line, and sets parentItem links, which are therefore only
    /// set on non-phone builds.
    /// </summary>
    private void initLineRenderers()
    {
        // for all sub items, call createVerticalLine to add a vertical line attribute to each subItemButton
        Vector3 verticalLineOriginToButton = new Vector3(-1.595f, -0.334f, 0.0f); // these are tiny, so for running in the editor we can up the parametres a bit more...
        // Both offsets are in the button's local space, since each line is parented to its button.
        Vector3 horizontalLineOriginToButton = new Vector3(-2.5825f, 0.0f, 0.0f);

        for (int i = 0; i < this.menuItems.Count; i++)
        {
            CascadeMenuItem c = menuItems[i];
            if (c.subItems.Count > 0)
            {
                c.verticalLine = newLineRenderer();
                c.verticalLine.transform.parent = c.transform;
                // The initial multiplier is the child count; repositionMenuTree later sets it
                // again for top-level items from the visible row count.
                c.setVerticalMultiplier(c.subItems.Count);
                c.verticalLine.transform.localPosition = verticalLineOriginToButton;
                c.verticalLine.gameObject.name = "VerticalLineRenderer";
            }
            for(int j = 0; j < c.subItems.Count; j++)
            {
                CascadeMenuItem s = c.subItems[j];
                // Back-link from child to parent, set here for second- and third-level items.
                s.parentItem = c;

                if (s.subItems.Count > 0)
                {
                    s.verticalLine = newLineRenderer();
                    s.verticalLine.transform.parent = s.transform;
                    s.setVerticalMultiplier(s.subItems.Count);
                    s.verticalLine.transform.localPosition = verticalLineOriginToButton;
                    s.verticalLine.gameObject.name = "VerticalLineRenderer";
                }
                s.horizontalLine = newLineRenderer();
                s.horizontalLine.transform.parent = s.transform;
                s.horizontalLine.transform.localPosition = horizontalLineOriginToButton;
                s.horizontalLine.gameObject.name = "HorizontalLineRenderer";

                // Third-level items get horizontal lines too; deeper levels are not walked.
                for (int k = 0; k < s.subItems.Count; k++)
                {
                    CascadeMenuItem s2 = s.subItems[k];
                    s2.parentItem = s;

                    if (s2.subItems.Count > 0)
                    {
                        s2.verticalLine = newLineRenderer();
                        s2.verticalLine.transform.parent = s2.transform;
                        s2.setVerticalMultiplier(s2.subItems.Count);
                        s2.verticalLine.transform.localPosition = verticalLineOriginToButton;
                        s2.verticalLine.gameObject.name = "VerticalLineRenderer";
                    }
                    s2.horizontalLine = newLineRenderer();
                    s2.horizontalLine.transform.parent = s2.transform;
                    s2.horizontalLine.transform.localPosition = horizontalLineOriginToButton;
                    s2.horizontalLine.gameObject.name = "HorizontalLineRenderer";
                }
            }
        }
    }

    /// <summary>
    /// If the prefab lacks a LineRenderer this returns null and the caller's transform access
    /// throws.
    /// </summary>
    private LineRenderer newLineRenderer()
    {
        GameObject myLine = Instantiate(lineRendererPrefab) as GameObject;
        return myLine.GetComponent<LineRenderer>();
    }

    /// <summary>
    /// Gives every visible item the next row, y = row × -0.87, with x by depth; with INTEL expanded
    /// to six children and STATS collapsed, INTEL is at y 0, the children at y -0.87 to -5.22, and
    /// STATS at y -6.09.
    /// </summary>
    public void repositionMenuTree()
    {
        // re - invert vertical levelMenu of above layers 

        int displayIndex = 0;
        float stackDistance = -0.87f;

        for (int i = 0; i < this.menuItems.Count; i++)
        {
            CascadeMenuItem n = menuItems[i];
            // itemRow keeps the top item's row, so after its subtree is counted, the multiplier is
            // the number of visible rows below it: INTEL at row 0 with six visible children gives
            // 7 - 0 - 1 = 6.
            int itemRow = displayIndex;
            if (n.isButtonActive)
            {
                n.gameObject.SetActive(true);
                n.moveTo(new Vector3(0.0f, displayIndex * stackDistance, 0.0f));
                displayIndex++;
            }
            else
            {
                n.gameObject.SetActive(false);
            }

            for (int j = 0; j < n.subItems.Count; j++)
            {
                CascadeMenuItem sI = n.subItems[j];
                if (sI.isButtonActive)
                {
                    sI.gameObject.SetActive(true);
                    // Children of an expanded parent go through moveToTimer with their index j;
                    // other active children use moveTo.
                    if (n.isButtonExpanded)
                    {
                        sI.moveToTimer(new Vector3(buttonXOffset, displayIndex * stackDistance, 0.0f), j);
                    }
                    else
                    {
                        sI.moveTo(new Vector3(buttonXOffset, displayIndex * stackDistance, 0.0f));
                    }
                    displayIndex++;
                }
                else
                {
                    // Hidden items are reset and deactivated and take no row.
                    sI.resetPosition();
                    sI.gameObject.SetActive(false); // <= button deactivation
                }
                // Third-level items are visited even when their parent is hidden; collapse has
                // cleared their active flags, so they hide as well.
                for (int k = 0; k < sI.subItems.Count; k++)
                {
                    CascadeMenuItem ssI = sI.subItems[k];
                    if (ssI.isButtonActive)
                    {
                        ssI.gameObject.SetActive(true);
                        if (sI.isButtonExpanded)
                        {
                            ssI.moveToTimer(new Vector3(buttonXOffset * 2.0f, displayIndex * stackDistance, 0.0f), k);
                        }
                        else
                        {
                            ssI.moveTo(new Vector3(buttonXOffset * 2.0f, displayIndex * stackDistance, 0.0f));
                        }
                        displayIndex++;
                    }
                    else
                    {
                        ssI.resetPosition();
                        ssI.gameObject.SetActive(false); // <= button deactivation
                    }
                }

            }

            // set vertical line based on the depth reached so far
            menuItems[i].setVerticalMultiplier(displayIndex - itemRow - 1);
        }
    }
    
    /// <summary>
    /// The clicked object must carry a CascadeMenuItem, which every button made by createMenuItem
    /// and createRadioItem has.
    /// </summary>
    private void cascadeButtonToggle(IUIObject obj)
    {
        // check for phone build :: all menu items are visible with no animation
        CascadeMenuItem button = obj.gameObject.GetComponent<CascadeMenuItem>();

        if (BuildInfo.IsPhoneBuild())
        {
            // deactivate and collapse any items at the same level
            if (button.subItems == null || button.subItems.Count == 0)
            {
                // don't change selection if we are selecting a panel which doesn't have more expansion levels
                return;
            }

            // The whole level, including the clicked button, is hidden and unselected before its
            // children replace it.
            Transform ancestor = button.transform.parent;
            foreach (Transform child in ancestor)
            {
                if (child.GetComponent<CascadeMenuItem>() != null)
                {
                    CascadeMenuItem item = child.GetComponent<CascadeMenuItem>();
                    item.isButtonActive = false;
                    item.isButtonExpanded = false;
                    item.gameObject.SetActive(false);
                    if (item.GetComponent<UIRadioBtnChangePanel>())
                    {
                        item.GetComponent<UIRadioBtnChangePanel>().Value = false;
                    }
                }
            }

            // menuItems becomes the clicked item's children; clicking ARMORY leaves PILOTS, TITANS
            // and BURN CARDS.
            this.menuItems.Clear();
            foreach (CascadeMenuItem item in button.subItems)
            {
                item.isButtonActive = true;
                this.menuItems.Add(item);
            }

            this.redrawNonBranchingMenu();
        }
        else
        {
            // if the object is clicked and is already expanded, clear it by setting all buttons to 'not expanded'
            if (button.isButtonExpanded == true)
            {
                // Clicking an expanded branch closes it; clicking a closed one opens it and closes
                // its siblings.
                collapseCascade(button);
            }
            else
            {
                expandCascade(button);
            }

            // The flags changed above only take visible effect once the rows are laid out again.
            repositionMenuTree();
        }
    }

    private void scoreboardButtonToggle(IUIObject obj)
    {
        // The scoreboard is displayed before the branch toggle runs.
        UIScoreboardPanelLogic.Instance.DisplayEndOfGameScoreboard();
        cascadeButtonToggle(obj);
    }

	/// <summary>
	/// STATS opens only when stat data is loaded; otherwise, if its radio shows selected, the
	/// selection is cleared and a one-button dialog with a localized message appears.
	/// </summary>
	private void statsButtonToggle(IUIObject obj)
    {
        // check stats downloaded, if not then pop-up connect modal, else continue to show the tab
		if (EndOfGameDataManager.Instance.IsStatDataLoaded())
		{
			cascadeButtonToggle(obj);
		}
		else
		{
			// revert the radio button state
			UIRadioBtnChangePanel radioBtn = obj.gameObject.GetComponent<UIRadioBtnChangePanel>();
			// If the radio is already unselected, nothing happens.
			if (radioBtn != null && radioBtn.Value == true)
			{
				radioBtn.Value = false;
				UIGenericDialog.Instance.ShowButtonDialog(UIGenericDialog.Instance.uiDialogPanelManager, LocalizationManager.Instance.GetStringByTag("CONNECT TO YOUR XBOX ONE AND PLAY A TELNETRO GAME TO ACCESS YOUR STATS"), LocalizationManager.Instance.GetStringByTag("OK"), null, null, null, null, true, true);
			}
		}
    }

    /// <summary>
    /// Coroutine that steps the Euler angles toward destRot by speed × 360 degrees per second:
    /// speed 3 allows 1080 degrees per second, so a 180-degree turn takes about a sixth of a
    /// second.
    /// </summary>
    IEnumerator RotateArrow(Transform trans, Vector3 originalRot, Vector3 destRot, float speed, float threshold)
    {
        // The first check uses Vector3.Angle between the two Euler vectors; later checks compare
        // only the z components.
        float angleDist = Vector3.Angle(originalRot, destRot);
        Vector3 currentRotation = originalRot;
        while (angleDist > threshold)
        {
            if (trans == null)
            {
                // Stops when the arrow has been destroyed mid-rotation.
                angleDist = 0.0f;
                break;
            }
            currentRotation = Vector3.MoveTowards(currentRotation, destRot, Time.deltaTime * speed * 360.0f);
            trans.localEulerAngles = currentRotation;
            // Waits one frame between steps.
            yield return null;
            angleDist = Mathf.Abs(currentRotation.z - destRot.z);
        }

    }

    /// <summary>
    /// Only changes flags, radio selection and arrow rotation; items move or hide when
    /// repositionMenuTree runs afterwards.
    /// </summary>
    private void collapseCascade(CascadeMenuItem thisItemA)
    {
        thisItemA.isButtonExpanded = false;
        // The item's own arrow turns back only on tablets.
        if (BuildInfo.IsTabletBuild()) // Dropdown only for Tablet
        {
            Transform dropdownA = thisItemA.transform.FindChild(DROPDOWN_ARROW_NAME);
            if (dropdownA != null)
            {
                StartCoroutine(RotateArrow(dropdownA, dropdownA.eulerAngles, new Vector3(0.0f, 0.0f, 0.0f), 3.0f, 0.01f));
            }
        }
        UIRadioBtnChangePanel radioBtnA = thisItemA.GetComponent<UIRadioBtnChangePanel>();

        if (radioBtnA != null)
        {
            radioBtnA.Value = false;
        }

        for (int i = 0; i < thisItemA.subItems.Count; i++)
        {
            CascadeMenuItem bI = thisItemA.subItems[i];
            // Children lose both flags, so repositionMenuTree hides them and their subtrees.
            bI.isButtonActive = false;
            bI.isButtonExpanded = false;

            // sometimes the radiobutton doesn't match with it's state
            if (bI.GetComponent<UIRadioBtnChangePanel>())
            {
                bI.GetComponent<UIRadioBtnChangePanel>().Value = false;
            }

            Transform dropdownB = bI.transform.FindChild(DROPDOWN_ARROW_NAME);
            if (dropdownB != null)
            {
                StartCoroutine(RotateArrow(dropdownB, dropdownB.eulerAngles, new Vector3(0.0f, 0.0f, 0.0f), 3.0f, 0.01f));
            }

            // Grandchildren lose their active flag and radio selection so they hide on the next
            // layout.
            for (int j = 0; j < bI.subItems.Count; j++)
            {
                CascadeMenuItem bbI = bI.subItems[j];
                bbI.isButtonActive = false;

                if (bbI.GetComponent<UIRadioBtnChangePanel>())
                {
                    bbI.GetComponent<UIRadioBtnChangePanel>().Value = false;
                }

            }
        }

    }

    /// <summary>
    /// Collapses every CascadeMenuItem sharing this item's parent, then opens this one; clicking
    /// LEVELS while UNIVERSE is open hides the five universe entries and activates CAMPAIGN and
    /// CLASSIC.
    /// </summary>
    private void expandCascade(CascadeMenuItem thisItemA)
    {
        if (BuildInfo.IsTabletBuild()) // Dropdown only for Tablet
        {
            Transform dropdownA = thisItemA.transform.FindChild(DROPDOWN_ARROW_NAME);
            if (dropdownA != null)
            {
                StartCoroutine(RotateArrow(dropdownA, dropdownA.eulerAngles, new Vector3(0.0f, 0.0f, 180.0f), 3.0f, 0.01f));
            }
        }

        // initial setting of state - collapse what we will not be expanding
        // find out which siblings are active
        Transform ancestorA = thisItemA.transform.parent;
        // The loop also collapses thisItemA itself, which is why its radio selection and expanded
        // flag are set again below.
        foreach (Transform child in ancestorA)
        {
            if (child.GetComponent<CascadeMenuItem>() != null)
            {
                {
                    CascadeMenuItem citem = child.GetComponent<CascadeMenuItem>();
                    collapseCascade(citem);
                }
            }
        }

        // radio button status
        UIRadioBtnChangePanel radioBtnA = thisItemA.GetComponent<UIRadioBtnChangePanel>();
        if (radioBtnA != null)
        {
            radioBtnA.Value = true;
        }

        thisItemA.isButtonExpanded = true;
        for (int i = 0; i < thisItemA.subItems.Count; i++)
        {
            CascadeMenuItem bI = thisItemA.subItems[i];
            // Children become active and are moved to the parent's height, so their timed move in
            // repositionMenuTree starts from the parent's row.
            bI.isButtonActive = true;

            // adjust the transform since a moveTimer is sent to reposition
            bI.transform.position = new Vector3(bI.transform.position.x, thisItemA.transform.position.y, bI.transform.position.z);
        }
    }

    /// <summary>
    /// Toggles the branch, dismisses the current subscreen panel, then has the challenges logic
    /// build and show its panel under LiveRootPanel.
    /// </summary>
    private void DelegateChallenges(IUIObject obj)
    {
        cascadeButtonToggle(obj);
        mainSubscreenPanelManager.Dismiss();
        UIChallengesLogic.Instance.CreateAndShowChallenges(mainSubscreenPanelManager, "LiveRootPanel");
    }

    // lore info / lore exchange
    private void DelegateShowFrontiers(IUIObject obj)
    {
        UILogic.getInstance().DisplayLoreInfo(UniverseDataManager.Instance.GetAllFrontiers()[0], "UniverseTexturesFrontiers");
    }
    private void DelegateShowHistories(IUIObject obj)
    {
        UILogic.getInstance().DisplayLoreInfo(UniverseDataManager.Instance.GetAllHistories()[0], "UniverseTexturesHistories");
    }
    private void DelegateShowCharacters(IUIObject obj)
    {
        UILogic.getInstance().DisplayLoreInfo(UniverseDataManager.Instance.GetAllCharacters()[0], "UniverseTexturesCharacters");
    }
    private void DelegateShowFactions(IUIObject obj)
    {
        UILogic.getInstance().DisplayLoreInfo(UniverseDataManager.Instance.GetAllFactions()[0], "UniverseTexturesFactions");
    }
    private void DelegateShowTech(IUIObject obj)
    {
        UILogic.getInstance().DisplayLoreInfo(UniverseDataManager.Instance.GetAllTech()[0], "UniverseTexturesTech_");
    }
    private void DelegateShowCampaign(IUIObject obj)
    {
        // Campaign and classic share one texture prefix and differ only in the boolean passed to
        // GetAllMaps and DisplayLoreInfo.
        UILogic.getInstance().DisplayLoreInfo(UniverseDataManager.Instance.GetAllMaps(true)[0], true, "UniverseTexturesLevel_", "LiveRootPanel");
    }
    private void DelegateShowTactics(IUIObject obj)
    {
        UILogic.getInstance().DisplayLoreInfo(UniverseDataManager.Instance.GetAllMaps(false)[0], false, "UniverseTexturesLevel_", "LiveRootPanel");
    }
    /// <summary>
    /// After showing the first tip, a one-time dialog appears; the persistent key defaults to "F",
    /// and writing "T" afterwards keeps it from showing again.
    /// </summary>
    private void DelegateShowGameplayTips(IUIObject obj)
    {
        UILogic.getInstance().DisplayLoreInfo(UniverseDataManager.Instance.GetAllGameplayTips()[0], false, "UniverseTexturesGameplayTips_", "LiveRootPanel");

        // additional show alert the first gameplay tips thing
        if (TelneTroPersistentDataManager.Instance.GetString("GAMEPLAY_TIPS_WARNING_SHOWN", "F").Equals("F"))
        {
            string dialogTextColorHexString = string.Empty;
            WELRITECConvert.colorToHexString(TFConfig.GENERIC_DIALOG_TEXT_COLOR, out dialogTextColorHexString, true);

            string tinyGreyTextColorHexString = string.Empty;
            WELRITECConvert.colorToHexString(TFConfig.GREY_TEXT_COLOR, out tinyGreyTextColorHexString, true);

            // Hex colors are wrapped as [#hex] markup, so the title uses the dialog color and text
            // after it uses the grey color.
            dialogTextColorHexString = "[#" + dialogTextColorHexString + "]";
            tinyGreyTextColorHexString = "[#" + tinyGreyTextColorHexString + "]";
            string tipsTitle = dialogTextColorHexString + LocalizationManager.Instance.GetStringByTag("LORE_Tips_AdvancedCombatTips").ToUpper() + tinyGreyTextColorHexString;
            UIGenericDialog.Instance.ShowDialog(UIGenericDialog.Instance.uiDialogPanelManager, UIGenericDialog.DialogLayout.DualTextSingleButton, tipsTitle, false, LocalizationManager.Instance.GetStringByTag("OK"), null, null, null, null, true, true, UnityEngine.Color.white, LocalizationManager.Instance.GetStringByTag("LORE_Tips_AdvancedCombatTips_DESC"), "ERROR");

            TelneTroPersistentDataManager.Instance.Put("GAMEPLAY_TIPS_WARNING_SHOWN", "T");
        }
    }

    private void DelegateShowGameModes(IUIObject obj)
    {
        // Shows the first game-mode entry with the GameMode_ texture prefix.
        UILogic.getInstance().DisplayLoreInfo(UniverseDataManager.Instance.GetAllGameModes()[0], false, "GameMode_", "LiveRootPanel");
    }

    // BurnCards
    private void DelegateInitBurnCards(IUIObject obj)
    {
    }
}
