/*
 * Drives a two-team scoreboard panel that shows either live match standings or an end-of-match
 * summary. Start builds two team groups from one prefab, caches their lists, icons and header
 * texts, and hooks three back buttons, so it must run before any Display call. Each Display method
 * records the display type, brings in panels, sets the background and calls UpdateScoreData.
 * UpdateScoreData clears both lists, picks the scoreboard, puts the local player's team in the
 * first group, adds one row per entry, then refreshes the headers, summary text, title and nav
 * path. The display type, current scoreboard and IMC/MCOR-to-group mapping are shared state that
 * UpdateScoreData rewrites on every call.
 */
using UnityEngine;
using TelneTro;

public class UIScoreboardPanelLogic : MonoBehaviour
{
    /// <summary>
    /// Chooses where UpdateScoreData gets its data: LAST_GAME reloads from the end-of-game stats,
    /// while IN_GAME keeps whatever m_CurrentScoreboard already holds.
    /// </summary>
    public enum SCOREBOARD_DISPLAY_TYPE
    {
        IN_GAME = 0,
        LAST_GAME,
    }

    /// <summary>
    /// Local Y position given to the hidden group when only one team is shown; the visible group
    /// sits at local zero.
    /// </summary>
    private const float DISMISSED_SCOREBOARD_Y_OFFSET = 20f;
    private SCOREBOARD_DISPLAY_TYPE m_CurrentDisplayType;

    /// <summary>
    /// Color is a struct, so these take a copy of the config colours when the class is first used;
    /// the player's team uses the first, every other team the second.
    /// </summary>
    public static Color MY_TEAM_TEXT_COLOR = TFConfig.IMC_TEXT_COLOR;
    public static Color OTHER_TEAM_TEXT_COLOR = TFConfig.MCOR_TEXT_COLOR;

    public GameObject m_ScoreboardPlayerRowPrefab;
    public GameObject m_ScoreboardTeamGroupPrefab;

    /// <summary>
    /// Read in Start and UpdateTeamVisibility; when false, Start also needs a "TeamNameText" child
    /// and only one group sits at its slot's origin.
    /// </summary>
    public bool m_DisplayingBothTeams = true;

    private GameObject m_Group1Parent; // Scoreboard!w_GRP_Scoreboard > Background > TeamGroupImcPosition > TeamGroup1(Clone)
    private GameObject m_Group2Parent; // Scoreboard!w_GRP_Scoreboard > Background > TeamGroupMcorPosition > TeamGroup2(Clone)
    /// <summary>
    /// Starts as Group1 and Group2 in Start, but UpdateScoreData may swap these two, so they name
    /// which group holds each team's rows, not a fixed screen slot.
    /// </summary>
    private GameObject m_GroupParentIMC; // Scoreboard!w_GRP_Scoreboard > Background > TeamGroupImcPosition > TeamGroup
    private GameObject m_GroupParentMCOR; // Scoreboard!w_GRP_Scoreboard > Background > TeamGroupMcorPosition > TeamGroup

    private UIScrollList m_Group1PlayerScrollList;
    private UIScrollList m_Group2PlayerScrollList;
    private GameObject m_Group1OrangeLines;
    private GameObject m_Group2BlueLines;
    private GameObject m_Group1ImcIcon;
    private GameObject m_Group1McorIcon;
    private GameObject m_Group2ImcIcon;
    private GameObject m_Group2McorIcon;
    /// <summary>
    /// Which team single-team mode shows at origin; UpdateScoreData sets it to the player's team.
    /// </summary>
    private GameState.Team m_CurrentlyDisplayedTeam;

    /// <summary>
    /// Data shown by UpdateScoreData; for LAST_GAME it is replaced from the end-of-game stats, and
    /// if those are null the previous value stays.
    /// </summary>
    private Scoreboard m_CurrentScoreboard;

    // Dynamically updated headings
    private LocalizedSpriteText m_StatColumn1Section1Text;
    /// <summary>
    /// Section1 fields belong to Group1's header and Section2 fields to Group2's; column N follows
    /// the game mode's scoreboardColumnNName.
    /// </summary>
    private LocalizedSpriteText m_StatColumn1Section2Text;
    private LocalizedSpriteText m_StatColumn2Section1Text;
    private LocalizedSpriteText m_StatColumn2Section2Text;
    private LocalizedSpriteText m_StatColumn3Section1Text;
    private LocalizedSpriteText m_StatColumn3Section2Text;
    private LocalizedSpriteText m_StatColumn4Section1Text;
    private LocalizedSpriteText m_StatColumn4Section2Text;
    private LocalizedSpriteText m_StatColumn5Section1Text;
    private LocalizedSpriteText m_StatColumn5Section2Text;
    private LocalizedSpriteText m_TeamNameText;
    private LocalizedSpriteText m_GameTypeText;
    private LocalizedSpriteText m_Group1TeamNameAndCountText;
    private LocalizedSpriteText m_Group2TeamNameAndCountText;

    /// <summary>
    /// Last instance to run Awake wins; Instance stays null until some Awake has run.
    /// </summary>
    private static UIScoreboardPanelLogic sUIScoreboardPanelLogic = null;
    public static UIScoreboardPanelLogic Instance
    {
        get { return sUIScoreboardPanelLogic; }
    }

    void Awake()
    {
        sUIScoreboardPanelLogic = this;
    }

	/// <summary>
	/// Both groups come from the same prefab, so every child lookup below runs on each copy by the
	/// same relative path; a renamed child in the prefab makes that Find return null.
	/// </summary>
	void Start ()
    {
        // Scoreboard!w_GRP_Scoreboard > Background > TeamGroupImcPosition > TeamGroup1(Clone)
        m_Group1Parent = Instantiate(m_ScoreboardTeamGroupPrefab) as GameObject;
        Transform teamGroupParentPositionT1 = transform.Find("TeamGroupImcPosition").transform;
        m_Group1Parent.name = "TeamGroup1";
        m_Group1Parent.transform.parent = teamGroupParentPositionT1;
        m_Group1Parent.transform.localPosition = Vector3.zero;
        m_Group1PlayerScrollList = m_Group1Parent.transform.Find("TeamScrollList").GetComponent<UIScrollList>();

        // Initial mapping: IMC rows go to Group1 and MCOR rows to Group2 until UpdateScoreData
        // remaps them.
        m_GroupParentIMC = m_Group1Parent;

        // Scoreboard!w_GRP_Scoreboard > Background > TeamGroupMcorPosition > TeamGroup2(Clone)
        m_Group2Parent = Instantiate(m_ScoreboardTeamGroupPrefab) as GameObject;
        Transform teamGroupParentPositionT2 = transform.Find("TeamGroupMcorPosition").transform;
        m_Group2Parent.name = "TeamGroup2";
        m_Group2Parent.transform.parent = teamGroupParentPositionT2;
        m_Group2Parent.transform.localPosition = Vector3.zero;
        m_Group2PlayerScrollList = m_Group2Parent.transform.Find("TeamScrollList").GetComponent<UIScrollList>();

        m_GroupParentMCOR = m_Group2Parent;

        m_Group1OrangeLines = m_Group1Parent.transform.Find("LineMiddleMcor").gameObject;
        m_Group2BlueLines = m_Group2Parent.transform.Find("LineMiddleImc").gameObject;

        // Both middle-line objects start hidden.
        m_Group1OrangeLines.SetActive(false);
        m_Group2BlueLines.SetActive(false);

        // Controls to control which logo should be visible
        m_Group1ImcIcon = m_Group1Parent.transform.Find("ImcIcon").gameObject;
        m_Group1McorIcon = m_Group1Parent.transform.Find("McorIcon").gameObject;

        m_Group2ImcIcon = m_Group2Parent.transform.Find("ImcIcon").gameObject;
        m_Group2McorIcon = m_Group2Parent.transform.Find("McorIcon").gameObject;

        // Only show one team, then we need to swap the column.


        if(!m_DisplayingBothTeams)
        {
            // This must come after the group parents are assigned above, because
            // UpdateTeamVisibility moves them and sets m_TeamNameText.
            m_CurrentlyDisplayedTeam = GameState.Team.IMC;
            m_TeamNameText = transform.FindChild("TeamNameText").GetComponent<LocalizedSpriteText>();
            UpdateTeamVisibility();
        }

        // Header Columns (for now we have two sets of data, they'll be for each team)
        m_StatColumn1Section1Text = m_Group1Parent.transform.Find("TeamHeader/ScoreHeaderText").GetComponent<LocalizedSpriteText>(); ;
        m_StatColumn1Section2Text = m_Group2Parent.transform.Find("TeamHeader/ScoreHeaderText").GetComponent<LocalizedSpriteText>(); ;

        m_StatColumn2Section1Text = m_Group1Parent.transform.Find("TeamHeader/KillsHeaderText").GetComponent<LocalizedSpriteText>(); ;
        m_StatColumn2Section2Text = m_Group2Parent.transform.Find("TeamHeader/KillsHeaderText").GetComponent<LocalizedSpriteText>(); ;

        m_StatColumn3Section1Text = m_Group1Parent.transform.Find("TeamHeader/DeathsHeaderText").GetComponent<LocalizedSpriteText>(); ;
        m_StatColumn3Section2Text = m_Group2Parent.transform.Find("TeamHeader/DeathsHeaderText").GetComponent<LocalizedSpriteText>(); ;

        m_StatColumn4Section1Text = m_Group1Parent.transform.Find("TeamHeader/RatioHeaderText").GetComponent<LocalizedSpriteText>(); ;
        m_StatColumn4Section2Text = m_Group2Parent.transform.Find("TeamHeader/RatioHeaderText").GetComponent<LocalizedSpriteText>(); ;

        m_StatColumn5Section1Text = m_Group1Parent.transform.Find("TeamHeader/AssistsHeaderText").GetComponent<LocalizedSpriteText>();
        m_StatColumn5Section2Text = m_Group2Parent.transform.Find("TeamHeader/AssistsHeaderText").GetComponent<LocalizedSpriteText>();

        // gametype text
        m_GameTypeText = transform.Find("GametypeHeaderText").GetComponent<LocalizedSpriteText>();

        // TeamNameAndCount Text
        m_Group1TeamNameAndCountText = m_Group1Parent.transform.Find("TeamHeader/TeamNameHeaderText").GetComponent<LocalizedSpriteText>();
        m_Group2TeamNameAndCountText = m_Group2Parent.transform.Find("TeamHeader/TeamNameHeaderText").GetComponent<LocalizedSpriteText>();

        // hook up button callbacks
        transform.parent.Find("UISummaryButtonsPanelManager/ScoreboardBasicBackgroundPanel/ButtonBack").GetComponent<UIBtnBack>().AddValueChangedDelegate(DismissScoreboardDelegate);
        transform.parent.Find("UISummaryButtonsPanelManager/ScoreboardLayoutPanel/ButtonBack").GetComponent<UIBtnBack>().AddValueChangedDelegate(DismissScoreboardDelegate);
        transform.parent.Find("UISummaryButtonsPanelManager/SummaryLayoutPanel/ButtonBack").GetComponent<UIBtnBack>().AddValueChangedDelegate(DismissScoreboardDelegate);
	}

    /// <summary>
    /// The nav path is handed over as a method, not a built string; the flag is true for IN_GAME
    /// and false for LAST_GAME.
    /// </summary>
    private void SetTitleAndNavPath(Scoreboard scoreboard)
    {
        UINavigationPathController.Instance.SetNavPathAndShow(NavPathForCurrentLanguage, m_CurrentDisplayType != SCOREBOARD_DISPLAY_TYPE.LAST_GAME);
        
        // First try to fill in the title with the game mode, then fall back to an empty string
        GameMode gameModeForScoreboard = scoreboard != null ? UniverseDataManager.Instance.GetGameModeByIndex(scoreboard.GameModeId) : null;
        // With no scoreboard, or an id that matches no game mode, the title uses the game mode
        // found under the key "0".
        if (gameModeForScoreboard == null)
        {
            gameModeForScoreboard = UniverseDataManager.Instance.GetGameMode("0");
        }
        
        UITitleController.Instance.SetTitleAndShow(gameModeForScoreboard.name, true);
    }

    /// <summary>
    /// Builds "MAIN MENU &gt; STATS &gt; GAME_SUMMARY" from the three localized strings at the
    /// moment it is called.
    /// </summary>
    private string NavPathForCurrentLanguage()
    {
        return string.Format("{0} > {1} > {2}", LocalizationManager.Instance.GetStringByTag("MAIN MENU"), LocalizationManager.Instance.GetStringByTag("STATS"), LocalizationManager.Instance.GetStringByTag("GAME_SUMMARY"));
    }

    /// <summary>
    /// Shows the live scoreboard from the current m_CurrentScoreboard; the type is set first
    /// because UpdateScoreData branches on it.
    /// </summary>
    public void DisplayInGameScoreboard()
    {
        m_CurrentDisplayType = SCOREBOARD_DISPLAY_TYPE.IN_GAME;
        UIPanelManager summaryButtonsPanelManager = GameObject.Find("UISummaryButtonsPanelManager").GetComponent<UIPanelManager>();
        UIPanelManager scoreboardPanelManager = GameObject.Find("UIScoreboardPanelManager").GetComponent<UIPanelManager>();

        scoreboardPanelManager.BringIn("ScoreboardPanel", UIPanelManager.MENU_DIRECTION.Forwards);
        summaryButtonsPanelManager.BringIn("ScoreboardBasicBackgroundPanel", UIPanelManager.MENU_DIRECTION.Forwards);

        // SetupBackgroundImage reads m_CurrentScoreboard before UpdateScoreData refreshes it, so
        // the map comes from the data held at this point.
        SetupBackgroundImage();
        UpdateScoreData();
        UILogic.getInstance().getMainSubscreenObject().SetActive(false);
    }

    /// <summary>
    /// Shows the summary layout with the XP-earned panel and loads fresh data from the end-of-game
    /// stats.
    /// </summary>
    public void DisplayEndOfGameScoreboard()
    {
        m_CurrentDisplayType = SCOREBOARD_DISPLAY_TYPE.LAST_GAME;

        UIPanelManager summaryButtonsPanelManager = GameObject.Find("UISummaryButtonsPanelManager").GetComponent<UIPanelManager>();
        UIPanelManager scoreboardPanelManager = GameObject.Find("UIScoreboardPanelManager").GetComponent<UIPanelManager>();

        summaryButtonsPanelManager.BringIn("SummaryLayoutPanel");
        scoreboardPanelManager.BringIn("SummaryXpEarnedPanel");
        SetupBackgroundImage();
        UpdateScoreData();
        UILogic.getInstance().getMainSubscreenObject().SetActive(false);

        // Setting the radio button marks the XP-earned tab as selected to match the panel brought
        // in above.
        UIRadioBtnChangePanel uiSummaryXpEarnedBtn = GameObject.Find("SummaryButtonXpEarned").GetComponent<UIRadioBtnChangePanel>();
        uiSummaryXpEarnedBtn.Value = true;
    }
    /// <summary>
    /// Dismisses both panel managers and turns the main subscreen back on; unlike the button
    /// delegate, it leaves the background images as they are.
    /// </summary>
    public void DismissScoreboard()
    {
        UIPanelManager summaryButtonsPanelManager = GameObject.Find("UISummaryButtonsPanelManager").GetComponent<UIPanelManager>();
        UIPanelManager scoreboardPanelManager = GameObject.Find("UIScoreboardPanelManager").GetComponent<UIPanelManager>();

        scoreboardPanelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
        summaryButtonsPanelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);

        UILogic.getInstance().getMainSubscreenObject().SetActive(true);
    }
    /// <summary>
    /// Back-button path: the background images are restored before the panels are dismissed.
    /// </summary>
    private void DismissScoreboardDelegate(IUIObject obj)
    {
        BackgroundUILogic.Instance.PopAndRestoreBgImages();
        DismissScoreboard();
    }

	/// <summary>
	/// Uses the background of the map whose index matches the scoreboard's MapId; with no
	/// scoreboard or no matching map it falls back to the neutral backgrounds.
	/// </summary>
	private void SetupBackgroundImage()
	{
		Map displayedMap = null;

		// If we have scoreboard data, we should populate it here with that
		if(m_CurrentScoreboard != null)
		{
			// get Map with Map.index corresponding to data.MapId value (lookup in UniverseDataManager.Maps)
			displayedMap = UniverseDataManager.Instance.GetMapByMapIndex(m_CurrentScoreboard.MapId);
		}

		if(displayedMap != null)
		{
			BackgroundUILogic.Instance.UseBgImage(displayedMap.bgImage, true, false, false, true);
		}
		else
		{
			BackgroundUILogic.Instance.UseNeutralBgs(true, true);
		}
	}

    /// <summary>
    /// Flips the shown team between IMC and Militia; any other value logs a warning, stays
    /// unchanged, and is still passed to UpdateTeamVisibility.
    /// </summary>
    private void ToggleVisibleTeam()
    {
        switch (m_CurrentlyDisplayedTeam)
        {
            case GameState.Team.IMC:
                {
                    m_CurrentlyDisplayedTeam = GameState.Team.Militia;
                    break;
                }
            case GameState.Team.Militia:
                {
                    m_CurrentlyDisplayedTeam = GameState.Team.IMC;
                    break;
                }
            default:
                {
                    Debug.LogWarning("Toggling from an unknown team!");
                    break;
                }
        }


        UpdateTeamVisibility();
    }
    /// <summary>
    /// Single-team mode only moves groups, so both stay active; the hidden one moves to local Y 20
    /// and the team name header shows the chosen team. Both-teams mode only activates both groups
    /// and leaves their positions alone.
    /// </summary>
    private void UpdateTeamVisibility()
    {
        // When displaying ONE Team
        if (!m_DisplayingBothTeams)
        {
            switch (m_CurrentlyDisplayedTeam)
            {
                case GameState.Team.IMC:
                    {
						// m_GroupParentIMC may be Group2 after a remap, so the group moved here is
						// whichever holds the IMC rows.
						m_GroupParentIMC.transform.localPosition = Vector3.zero;
                        m_GroupParentMCOR.transform.localPosition = new Vector3(0.0f, DISMISSED_SCOREBOARD_Y_OFFSET, 0.0f);
                        m_TeamNameText.SetLocalizedTextAndTag("TEAM_IMC");
                        break;
                    }
                case GameState.Team.Militia:
                    {
						m_GroupParentMCOR.transform.localPosition = Vector3.zero;
                        m_GroupParentIMC.transform.localPosition = new Vector3(0.0f, DISMISSED_SCOREBOARD_Y_OFFSET, 0.0f);
                        m_TeamNameText.SetLocalizedTextAndTag("TEAM_MCOR");
                        break;
                    }
                default:
                    {
                        Debug.LogWarning("Updating scoreboard with unexpected team!");
                        break;
                    }
            }
        }
        // When displaying BOTH Teams
        else
        {
            m_Group1Parent.SetActive(true);
            m_Group2Parent.SetActive(true);
        }
    }
    /// <summary>
    /// Rebuilds the whole scoreboard from m_CurrentScoreboard: clears rows, loads data by display
    /// type, remaps groups to the player's team, adds rows and sets headers, summary line, scroll
    /// positions, column names and title.
    /// </summary>
    public void UpdateScoreData()
    {
        // The IMC and MCOR parents are always Group1 and Group2 in some order, so this clears both
        // groups whichever mapping the last call left.
        UIScrollList imcPlayerScrollList = m_GroupParentIMC.transform.Find("TeamScrollList").GetComponent<UIScrollList>();
        UIScrollList mcorPlayerScrollList = m_GroupParentMCOR.transform.Find("TeamScrollList").GetComponent<UIScrollList>();
        imcPlayerScrollList.ClearList(true);
        mcorPlayerScrollList.ClearList(true);

        switch (m_CurrentDisplayType)
        {
            case SCOREBOARD_DISPLAY_TYPE.LAST_GAME:
                EOGStats endOfGameStats = EndOfGameDataManager.Instance.EndOfGameStats;
                // With null stats the previous scoreboard is kept; UpdateLayoutPanelTitles returns
                // at once on null.
                if (endOfGameStats != null)
                {
                    m_CurrentScoreboard = endOfGameStats.Scoreboard;
                }
                UpdateLayoutPanelTitles(endOfGameStats);
                break;
            case SCOREBOARD_DISPLAY_TYPE.IN_GAME:
                // This is being set from the GameState
                break;
        }
        
        if (m_CurrentScoreboard == null)
        {
            // With no data the lists stay empty, and the headers only get their colours reset
            // because no game mode can be found.
            Debug.LogWarning("Loading scoreboard UI without any data!");
            UpdateHeaderNamesForScoreboard(null);
            m_Group1TeamNameAndCountText.Text = string.Empty;
            m_Group2TeamNameAndCountText.Text = string.Empty;
            m_GameTypeText.Text = string.Empty;

            return;
        }

        // Repositions groups under the mapping left by the last call; it runs again after the
        // remap below.
        UpdateTeamVisibility();

		int scoreIMC = 0;
		// Each score starts at 0 so the header still shows a number when the string is not parsed;
		// the parsed values are written to the team score headers further down.
		WELRITECConvert.StringToInt(m_CurrentScoreboard.IMCScore, out scoreIMC, true);
		int scoreMcor = 0;
		WELRITECConvert.StringToInt(m_CurrentScoreboard.McorScore, out scoreMcor, true);

        // GameState scoreboard should have a safeguard for this!!
        string playerCurrentName;
        bool playerFound = false;
        // The player name stays null when GameState has no player for the current index; the row
        // loops below compare against it.
        if (GameState.Instance.GetPlayerWithId(GameState.Player.CurrentPlayerIndex) != null)
        {
            playerCurrentName = GameState.Instance.GetPlayerWithId(GameState.Player.CurrentPlayerIndex).CurrentName;
        }
        else
        {
            playerCurrentName = null;
        }

        GameMode matchedGameMode = m_CurrentScoreboard != null ? UniverseDataManager.Instance.GetGameModeByIndex(m_CurrentScoreboard.GameModeId) : null;
        if (matchedGameMode == null)
        {
            Debug.LogWarning("Could not match game mode from scoreboard to known game modes");
            // Leaves the lists cleared and the headers, summary text and title as they were.
            return;
        }

        // Stays IMC when no row matches the player. string.Equals treats two nulls as equal, so a
        // null current name matches a row whose PlayerName is null. With duplicate names, the
        // first match decides.
        GameState.Team playerTeam = GameState.Team.IMC;
		foreach (Scoreboard.ScoreboardEntry row in m_CurrentScoreboard.Scores)
        {
            if(string.Equals(row.PlayerName, playerCurrentName))
            {
                playerTeam = row.Team;
                break;
            }
        }

        // The player's team always goes into Group1. Example: a Militia player gives Group1 the
        // Mcor icon and the non-IMC rows, and Group2 the IMC icon and the IMC rows.
        if (playerTeam == GameState.Team.IMC)
        {
            m_Group1McorIcon.SetActive(false);
            m_Group1ImcIcon.SetActive(true);
            m_Group2ImcIcon.SetActive(false);
            m_Group2McorIcon.SetActive(true);

            // Group1 headers get the player colour here; UpdateHeaderNamesForScoreboard resets
            // header colours again at the end.
            UpdateHeaderTextColours(MY_TEAM_TEXT_COLOR, OTHER_TEAM_TEXT_COLOR);

			m_GroupParentIMC = m_Group1Parent;
			m_GroupParentMCOR = m_Group2Parent;
            
			m_CurrentlyDisplayedTeam = GameState.Team.IMC;
        }
        else
        {
            m_Group1ImcIcon.SetActive(false);
            m_Group1McorIcon.SetActive(true);
            m_Group2McorIcon.SetActive(false);
            m_Group2ImcIcon.SetActive(true);

            // Group1 headers get the other-team colour here, but UpdateHeaderNamesForScoreboard
            // later sets Section1 back to the player colour.
            UpdateHeaderTextColours(OTHER_TEAM_TEXT_COLOR, MY_TEAM_TEXT_COLOR);

            m_GroupParentIMC = m_Group2Parent;
			m_GroupParentMCOR = m_Group1Parent;

			m_CurrentlyDisplayedTeam = GameState.Team.Militia;
        }

        // Applies the new mapping; single-team mode now shows the player's team, since
        // m_CurrentlyDisplayedTeam was just set to it.
        UpdateTeamVisibility();
        // The rows go into the lists of the groups as remapped above.
        imcPlayerScrollList = m_GroupParentIMC.transform.Find("TeamScrollList").GetComponent<UIScrollList>();
        mcorPlayerScrollList = m_GroupParentMCOR.transform.Find("TeamScrollList").GetComponent<UIScrollList>();

        // Only IMC rows go to the IMC list; every other team value goes to the MCOR list, with the
        // matching highlight overlay for that side.
        foreach (Scoreboard.ScoreboardEntry row in m_CurrentScoreboard.Scores)
        {
            IUIListObject li = null;
            GameObject selectedRow = null;
            if (row.Team == GameState.Team.IMC)
            {
                li = imcPlayerScrollList.CreateItem(m_ScoreboardPlayerRowPrefab) as IUIListObject;
                selectedRow = li.transform.Find("SelectedRowImc").gameObject;
            }
            else
            {
                li = mcorPlayerScrollList.CreateItem(m_ScoreboardPlayerRowPrefab) as IUIListObject;
                selectedRow = li.transform.Find("SelectedRowMcor").gameObject;
            }

            SpriteText scoreRowRank = li.transform.Find("LevelText").GetComponent<SpriteText>();
            SpriteText scoreRowName = li.transform.Find("UsernameText").GetComponent<SpriteText>();
            SpriteText scoreRowCol1 = li.transform.Find("ScoreText").GetComponent<SpriteText>();
            SpriteText scoreRowCol2 = li.transform.Find("KillsText").GetComponent<SpriteText>();
            SpriteText scoreRowCol3 = li.transform.Find("DeathsText").GetComponent<SpriteText>();
            SpriteText scoreRowCol4 = li.transform.Find("RatioText").GetComponent<SpriteText>();
            SpriteText scoreRowCol5 = li.transform.Find("AssistsText").GetComponent<SpriteText>();

            scoreRowRank.Text = row.PlayerLevel.ToString();
            scoreRowName.Text = row.PlayerName;
            // A column stays blank when the game mode gives it an empty name. Example: an empty
            // scoreboardColumn4Name blanks RatioText on every row and the column 4 headers.
            scoreRowCol1.Text = matchedGameMode.scoreboardColumn1Name.Length > 0 ? row.Col1Value : string.Empty;
            scoreRowCol2.Text = matchedGameMode.scoreboardColumn2Name.Length > 0 ? row.Col2Value : string.Empty;
            scoreRowCol3.Text = matchedGameMode.scoreboardColumn3Name.Length > 0 ? row.Col3Value : string.Empty;
            scoreRowCol4.Text = matchedGameMode.scoreboardColumn4Name.Length > 0 ? row.Col4Value : string.Empty;
            scoreRowCol5.Text = matchedGameMode.scoreboardColumn5Name.Length > 0 ? row.Col5Value : string.Empty;

            // Row text colour compares the row's team with the player's team, not with the list it
            // went into.
            if (row.Team == playerTeam)
            {
                scoreRowRank.SetColor(MY_TEAM_TEXT_COLOR);
                scoreRowName.SetColor(MY_TEAM_TEXT_COLOR);
                scoreRowCol1.SetColor(MY_TEAM_TEXT_COLOR);
                scoreRowCol2.SetColor(MY_TEAM_TEXT_COLOR);
                scoreRowCol3.SetColor(MY_TEAM_TEXT_COLOR);
                scoreRowCol4.SetColor(MY_TEAM_TEXT_COLOR);
                scoreRowCol5.SetColor(MY_TEAM_TEXT_COLOR);
            }
            else
            {
                scoreRowRank.SetColor(OTHER_TEAM_TEXT_COLOR);
                scoreRowName.SetColor(OTHER_TEAM_TEXT_COLOR);
                scoreRowCol1.SetColor(OTHER_TEAM_TEXT_COLOR);
                scoreRowCol2.SetColor(OTHER_TEAM_TEXT_COLOR);
                scoreRowCol3.SetColor(OTHER_TEAM_TEXT_COLOR);
                scoreRowCol4.SetColor(OTHER_TEAM_TEXT_COLOR);
                scoreRowCol5.SetColor(OTHER_TEAM_TEXT_COLOR);
            }

            // Highlight the current player's row
            bool playerRow = string.Equals(row.PlayerName, playerCurrentName);
            selectedRow.SetActive(playerRow);
            if (playerRow && !playerFound)
            {
                playerFound = true;
            }
        }

        // Update Team Header Text
        LocalizedSpriteText sectionIMCHeaderTeamNameCountText = m_GroupParentIMC.transform.Find("TeamHeader/TeamNameHeaderText").GetComponent<LocalizedSpriteText>();
        LocalizedSpriteText sectionMcorHeaderTeamNameCountText = m_GroupParentMCOR.transform.Find("TeamHeader/TeamNameHeaderText").GetComponent<LocalizedSpriteText>();

        WELRITECSpriteText sectionIMCHeaderTeamScoreText = m_GroupParentIMC.transform.Find("TeamHeader/TeamPointsHeaderText").GetComponent<WELRITECSpriteText>();
        WELRITECSpriteText sectionMcorHeaderTeamScoreText = m_GroupParentMCOR.transform.Find("TeamHeader/TeamPointsHeaderText").GetComponent<WELRITECSpriteText>();
        
        // Localized as "IMC" and "M-COR" string names don't match the enums we're using in the data!
        sectionIMCHeaderTeamNameCountText.SetLocalizedTextAndTag("IMC [{0}]", m_GroupParentIMC.transform.Find("TeamScrollList").GetComponent<UIScrollList>().Count);
        sectionMcorHeaderTeamNameCountText.SetLocalizedTextAndTag("M-COR [{0}]", m_GroupParentMCOR.transform.Find("TeamScrollList").GetComponent<UIScrollList>().Count);

        sectionIMCHeaderTeamScoreText.Text = scoreIMC.ToString();
        sectionMcorHeaderTeamScoreText.Text = scoreMcor.ToString();

        // The player's team gets the player colour for both its name/count header and its score
        // header.
        sectionIMCHeaderTeamNameCountText.SetColor(playerTeam == GameState.Team.IMC ? MY_TEAM_TEXT_COLOR : OTHER_TEAM_TEXT_COLOR);
        sectionMcorHeaderTeamNameCountText.SetColor(playerTeam == GameState.Team.Militia ? MY_TEAM_TEXT_COLOR : OTHER_TEAM_TEXT_COLOR);
        sectionIMCHeaderTeamScoreText.SetColor(playerTeam == GameState.Team.IMC ? MY_TEAM_TEXT_COLOR : OTHER_TEAM_TEXT_COLOR);
        sectionMcorHeaderTeamScoreText.SetColor(playerTeam == GameState.Team.Militia ? MY_TEAM_TEXT_COLOR : OTHER_TEAM_TEXT_COLOR);

        // Update Game Summary Text
        Map matchedMap = null;
        string mapName = string.Empty;

		if(m_CurrentScoreboard != null)
		{
			matchedMap = UniverseDataManager.Instance.GetMapByMapIndex(m_CurrentScoreboard.MapId);
		}

        if (matchedMap != null)
        {
            mapName = matchedMap.name;
        }

        // The summary line for LAST_GAME depends on the map and on whether the player was found
        // among the rows; IN_GAME always clears it.
        switch (m_CurrentDisplayType)
        {
            case SCOREBOARD_DISPLAY_TYPE.LAST_GAME:
                EOGStats eogStats = EndOfGameDataManager.Instance.EndOfGameStats;
                if (matchedMap == null)
                {
                    m_GameTypeText.Text = string.Empty;
                    m_GameTypeText.Tag = string.Empty;
                }
                else if (playerCurrentName == null || !playerFound)
                {
                    m_GameTypeText.SetLocalizedTextAndTag("[ {0} ]", mapName);
                }
                else
                {
                    string stopGameTag = null;

                    // Nobody as winner means a draw; otherwise IsPlayerOnWinningTeam picks victory
                    // or defeat by the player's name.
                    if (eogStats.WinningTeam == GameState.Team.Nobody)
                    {
                        stopGameTag = "GAMEMODE_DRAW";
                    }
                    else
                    {
                        bool hasWon = eogStats.IsPlayerOnWinningTeam(playerCurrentName);
                        stopGameTag = hasWon ? "GAMEMODE_VICTORY" : "GAMEMODE_DEFEATED";
                    }
                    m_GameTypeText.SetLocalizedTextAndTag("[ {0} in {1} ]", stopGameTag, mapName);
                }
                break;

            case SCOREBOARD_DISPLAY_TYPE.IN_GAME:
                m_GameTypeText.Text = string.Empty;
                m_GameTypeText.Tag = string.Empty;
                break;
        }

        // These run last, so the header column names and colours below replace anything set
        // earlier in this method.
        ResetScrollListPosition();
        UpdateHeaderNamesForScoreboard(m_CurrentScoreboard);
        SetTitleAndNavPath(m_CurrentScoreboard);
    }

    /// <summary>
    /// Puts counts into the titles of the unlocks and challenges summary buttons; nothing changes
    /// when stats is null.
    /// </summary>
    private void UpdateLayoutPanelTitles(EOGStats stats)
    {
        if (stats == null)
        {
            return;
        }

        UIRadioBtnChangePanel unlocks =
            transform.parent.Find("UISummaryButtonsPanelManager/SummaryLayoutPanel/SummaryButtonUnlocks").GetComponent<UIRadioBtnChangePanel>();
        UIRadioBtnChangePanel challenges =
            transform.parent.Find("UISummaryButtonsPanelManager/SummaryLayoutPanel/SummaryButtonChallenges").GetComponent<UIRadioBtnChangePanel>();

        string unlocksText = LocalizationManager.Instance.GetStringByTag("EOG_BUTTON_TITLE_1");
        // Turns the localized "(%s1)" placeholder into a format slot. Example: "UNLOCKS (%s1)"
        // becomes "UNLOCKS [{0}]", then "UNLOCKS [3]" for three unlocked objects.
        unlocksText = unlocksText.Replace("(%s1)", "[{0}]");
        unlocksText = string.Format(unlocksText, UISummaryUnlockedLogic.GetUnlockedObjectsFromStats(stats).Count);
        unlocks.Text = unlocksText;

        string challengesText = LocalizationManager.Instance.GetStringByTag("EOG_BUTTON_TITLE_2");
        challengesText = challengesText.Replace("(%s1)", "[{0}]");
        // The challenge count is capped at the number of entries the challenges summary shows;
        // with a cap of 5 and 7 entries the title shows 5.
        challengesText = string.Format(challengesText, Mathf.Min(stats.ChallengeEntries.Count, UISummaryChallengesLogic.MAX_SUMMARY_CHALLENGES_ENTRIES));
        challenges.Text = challengesText;
    }

    #region UIHelpers
    /// <summary>
    /// Works on the two cached group lists, so both groups refresh whatever the IMC/MCOR mapping
    /// is.
    /// </summary>
    void ResetScrollListPosition()
    {
        m_Group1PlayerScrollList.ForceRefreshDisplay(0.1f);
        m_Group2PlayerScrollList.ForceRefreshDisplay(0.1f);
    }

    /// <summary>
    /// Both groups get the same column names from the scoreboard's game mode; with no scoreboard or
    /// unknown mode the names stay as they were and only colours change.
    /// </summary>
    void UpdateHeaderNamesForScoreboard(Scoreboard scoreboard)
    {
        GameMode game = scoreboard != null ? UniverseDataManager.Instance.GetGameModeByIndex(scoreboard.GameModeId) : null;
        if (game != null)
        {
            m_StatColumn1Section1Text.SetLocalizedTextAndTag(game.scoreboardColumn1Name);
            m_StatColumn1Section2Text.SetLocalizedTextAndTag(game.scoreboardColumn1Name);

            m_StatColumn2Section1Text.SetLocalizedTextAndTag(game.scoreboardColumn2Name);
            m_StatColumn2Section2Text.SetLocalizedTextAndTag(game.scoreboardColumn2Name);

            m_StatColumn3Section1Text.SetLocalizedTextAndTag(game.scoreboardColumn3Name);
            m_StatColumn3Section2Text.SetLocalizedTextAndTag(game.scoreboardColumn3Name);

            m_StatColumn4Section1Text.SetLocalizedTextAndTag(game.scoreboardColumn4Name);
            m_StatColumn4Section2Text.SetLocalizedTextAndTag(game.scoreboardColumn4Name);

            m_StatColumn5Section1Text.SetLocalizedTextAndTag(game.scoreboardColumn5Name);
            m_StatColumn5Section2Text.SetLocalizedTextAndTag(game.scoreboardColumn5Name);
        }

        // Always sets Group1 headers to the player colour and Group2 headers to the other colour,
        // which fits UpdateScoreData placing the player's team in Group1.
        UpdateHeaderTextColours(MY_TEAM_TEXT_COLOR, OTHER_TEAM_TEXT_COLOR);
    }

    /// <summary>
    /// Section1 colours Group1's five stat headers and Section2 colours Group2's.
    /// </summary>
    void UpdateHeaderTextColours(Color section1Color, Color section2Color)
    {
        m_StatColumn1Section1Text.SetColor(section1Color);
        m_StatColumn2Section1Text.SetColor(section1Color);
        m_StatColumn3Section1Text.SetColor(section1Color);
        m_StatColumn4Section1Text.SetColor(section1Color);
        m_StatColumn5Section1Text.SetColor(section1Color);

        m_StatColumn1Section2Text.SetColor(section2Color);
        m_StatColumn2Section2Text.SetColor(section2Color);
        m_StatColumn3Section2Text.SetColor(section2Color);
        m_StatColumn4Section2Text.SetColor(section2Color);
        m_StatColumn5Section2Text.SetColor(section2Color);
    }

    #endregion UIHelpers
}
