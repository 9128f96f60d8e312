/*
 * Builds and fills a kill-records stats panel. Start instantiates six prefabs into named slots
 * under "StatsKillRecordsPanel" and keeps references to two ratio graphs and their average labels.
 * It then hooks the panel's bring-in transition so that every time the panel is shown,
 * UpdateStatData reads the last ten per-match ratios from TelneTroPersistentDataManager, plots
 * them and writes their averages. On phone builds only one section is visible at a time, and the
 * previous/next buttons cycle through the sections in a fixed ring. SetDebugStatData writes sample
 * values under the same keys that UpdateStatData reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelneTro;

public class UIStatsKillRecordsLogic : MonoBehaviour {
    
    
    /// <summary>
    /// Keeps other code from creating the component with new; Unity still creates it when the
    /// component is attached.
    /// </summary>
    private UIStatsKillRecordsLogic() { }

    /// <summary>
    /// Set in Awake and null until then; if several copies wake, the last one to run Awake is the
    /// one kept.
    /// </summary>
    private static UIStatsKillRecordsLogic sUIStatsKillRecordsLogic = null;

    public static UIStatsKillRecordsLogic Instance {
        get { return sUIStatsKillRecordsLogic; }
    }

    /// <summary>
    /// Public so they can be assigned on the component; Start instantiates each one exactly once.
    /// </summary>
    public GameObject m_KillDeathGraphPrefab;
    public GameObject m_KillDeathPVPGraphPrefab;
    public GameObject m_KillsAsPilotPart1Prefab;
    public GameObject m_KillsAsPilotPart2Prefab;
    public GameObject m_KillsAsTitanPrefab;
    public GameObject m_KillsPrefab;

    /// <summary>
    /// Found inside the instantiated prefabs in Start, before the transition hook is registered, so
    /// UpdateStatData never runs while they are still unset.
    /// </summary>
    private KillDeathRatioLineRenderer m_kdGraph;
    private KillDeathRatioLineRenderer m_kdPvpGraph;
    private WELRITECSpriteText m_kdLastTenGamesText;
    private WELRITECSpriteText m_kdPvpLastTenGamesText;
    /// <summary>
    /// Assigned only on phone builds, where the page buttons change its text.
    /// </summary>
    private LocalizedSpriteText m_sectionTitle;
       
	private void Awake() {
        sUIStatsKillRecordsLogic = this;
	}

    private void Start() {
        GameObject kdGraphGameObject = Instantiate(m_KillDeathGraphPrefab) as GameObject;
        // Path lookups are relative to the prefab root, so renaming a child in the prefab makes
        // Find return null and the GetComponent call throw.
        m_kdGraph = kdGraphGameObject.transform.Find("KillDeathRatioGraph/PlaceholderLine").GetComponent<KillDeathRatioLineRenderer>();
        UIStateToggleBtn graphBacking = kdGraphGameObject.transform.Find("KillDeathRatioGraph/GraphBacking").GetComponent<UIStateToggleBtn>();
        // Gives the line renderer the backing's size as its drawing bounds.
        m_kdGraph.SetMaxWidthAndHeight(graphBacking.width, graphBacking.height);
        // Parenting happens after instantiation, so the local scale and position are reset next;
        // otherwise the copy would keep values that no longer fit inside the new parent.
        kdGraphGameObject.transform.parent = GameObject.Find("StatsKillRecordsPanel/KillDeathRatioGroup/Part1").transform;
        kdGraphGameObject.transform.localScale = Vector3.one;
        kdGraphGameObject.transform.localPosition = Vector3.zero;
        m_kdLastTenGamesText = kdGraphGameObject.transform.FindChild("Last10AverageDataText").GetComponent<WELRITECSpriteText>();
        GameObject killDeathPVPGraphGameObject = Instantiate(m_KillDeathPVPGraphPrefab) as GameObject;
        m_kdPvpGraph = killDeathPVPGraphGameObject.transform.Find("PvpRatioGraph/PlaceholderLine").GetComponent<KillDeathRatioLineRenderer>();
        // The PVP graph takes its bounds from the backing of the first graph; no backing is looked
        // up in the PVP prefab.
        m_kdPvpGraph.SetMaxWidthAndHeight(graphBacking.width, graphBacking.height);
        killDeathPVPGraphGameObject.transform.parent = GameObject.Find("StatsKillRecordsPanel/KillDeathRatioGroup/Part2").transform;
        killDeathPVPGraphGameObject.transform.localScale = Vector3.one;
        killDeathPVPGraphGameObject.transform.localPosition = Vector3.zero;
        m_kdPvpLastTenGamesText = killDeathPVPGraphGameObject.transform.FindChild("PvpLast10AverageDataText").GetComponent<WELRITECSpriteText>();
        // The remaining four prefabs hold no references in fields; they are only placed, and on
        // phone builds passed to the page handlers.
        GameObject killsAsPilotPart1GameObject = Instantiate(m_KillsAsPilotPart1Prefab) as GameObject;
        killsAsPilotPart1GameObject.transform.parent = GameObject.Find("StatsKillRecordsPanel/KillsAsPilotGroup/Part1").transform;
        killsAsPilotPart1GameObject.transform.localPosition = Vector3.zero;
        killsAsPilotPart1GameObject.transform.localScale = Vector3.one;
        GameObject killsAsPilotPart2GameObject = Instantiate(m_KillsAsPilotPart2Prefab) as GameObject;
        killsAsPilotPart2GameObject.transform.parent = GameObject.Find("StatsKillRecordsPanel/KillsAsPilotGroup/Part2").transform;
        killsAsPilotPart2GameObject.transform.localPosition = Vector3.zero;
        killsAsPilotPart2GameObject.transform.localScale = Vector3.one;
        GameObject killsAsTitanGameObject = Instantiate(m_KillsAsTitanPrefab) as GameObject;
        killsAsTitanGameObject.transform.parent = GameObject.Find("StatsKillRecordsPanel/KillsAsTitanGroup").transform;
        killsAsTitanGameObject.transform.localPosition = Vector3.zero;
        killsAsTitanGameObject.transform.localScale = Vector3.one;
        GameObject killsGameObject = Instantiate(m_KillsPrefab) as GameObject;
        killsGameObject.transform.parent = GameObject.Find("StatsKillRecordsPanel/KillsGroup").transform;
        killsGameObject.transform.localPosition = Vector3.zero;
        killsGameObject.transform.localScale = Vector3.one;
        // Registered on every build, so UpdateStatData runs each time the panel starts its
        // BringInForward transition, not only once.
        gameObject.GetComponent<UIPanel>().GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(bringinDelegate);
        // Starts on the kills page: of the six sections only killsGameObject stays active, which
        // the page handlers need because they act on whichever section is active.
        if (BuildInfo.IsPhoneBuild()) {
            kdGraphGameObject.gameObject.SetActive(false);
            killDeathPVPGraphGameObject.gameObject.SetActive(false);
            killsAsPilotPart1GameObject.gameObject.SetActive(false);
            killsAsPilotPart2GameObject.gameObject.SetActive(false);
            killsAsTitanGameObject.gameObject.SetActive(false);
            killsGameObject.gameObject.SetActive(true);
            UIBtnChangePanel btnPreviousKillingRecordPanel = GameObject.Find("StatsKillRecordsPanel/ButtonPreviousKillRecord").GetComponent<UIBtnChangePanel>();
            UIBtnChangePanel btnNextKillingRecordPanel = GameObject.Find("StatsKillRecordsPanel/ButtonNextKillRecord").GetComponent<UIBtnChangePanel>();
            m_sectionTitle = GameObject.Find("StatsKillRecordsPanel/SectionTitle").GetComponent<LocalizedSpriteText>();
            // The anonymous delegates capture the local GameObjects, so the handlers keep working
            // after Start returns; the IUIObject argument is ignored.
            btnPreviousKillingRecordPanel.SetValueChangedDelegate(delegate(IUIObject x) {
                ShowPreviousPage(m_sectionTitle, killsGameObject, killsAsPilotPart1GameObject, killsAsPilotPart2GameObject,
                    killsAsTitanGameObject, kdGraphGameObject, killDeathPVPGraphGameObject);
            });
            btnNextKillingRecordPanel.SetValueChangedDelegate(delegate(IUIObject x) {
                ShowNextPage(m_sectionTitle, killsGameObject, killsAsPilotPart1GameObject, killsAsPilotPart2GameObject,
                    killsAsTitanGameObject, kdGraphGameObject, killDeathPVPGraphGameObject);
            });
        }
    }

    /// <summary>
    /// Starts onBringIn by its name as a string, so renaming that method breaks this call without a
    /// compile error.
    /// </summary>
    private void bringinDelegate(EZTransition transition) {
        StartCoroutine("onBringIn");        
    }

    /// <summary>
    /// Has no yield, so it is an ordinary method: its body, and with it UpdateStatData, runs as
    /// soon as Unity calls it, at the start of the transition.
    /// </summary>
    IEnumerator onBringIn() {
        UpdateStatData();
		return null;
    }

    /// <summary>
    /// Steps one section backward in the ring kills, pilot part 1, pilot part 2, titan, ratio, PVP
    /// ratio; from kills it wraps to PVP ratio. The branches are tested in that order and only the
    /// first active section is switched, so exactly one section should be active; if none is,
    /// nothing changes.
    /// </summary>
    private void ShowPreviousPage(LocalizedSpriteText sectionTitle, GameObject first, GameObject secondPart1, GameObject secondPart2, GameObject third, GameObject fourth, GameObject fifth) {
        // activeInHierarchy is also false when a parent is inactive, so the handlers only have an
        // effect while the panel itself is active.
        if (first.gameObject.activeInHierarchy) {
            first.gameObject.SetActive(false);
            fifth.gameObject.SetActive(true);
            // Each branch sets the title of the section it just showed, so both pilot parts share
            // one title.
            sectionTitle.SetLocalizedTextAndTag("PVP KILL/DEATH RATIO");
        } else if (secondPart1.gameObject.activeInHierarchy) {
            secondPart1.gameObject.SetActive(false);
            first.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("KILLS");
        } else if (secondPart2.gameObject.activeInHierarchy) {
            secondPart1.gameObject.SetActive(true);
            secondPart2.gameObject.SetActive(false);
            sectionTitle.SetLocalizedTextAndTag("KILLS AS PILOT");
        } else if (third.gameObject.activeInHierarchy) {
            third.gameObject.SetActive(false);
            secondPart2.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("KILLS AS PILOT");
        } else if (fourth.gameObject.activeInHierarchy) {
            fourth.gameObject.SetActive(false);
            third.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("KILLS AS TITAN");
        } else if (fifth.gameObject.activeInHierarchy) {
            fifth.gameObject.SetActive(false);
            fourth.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("KILL/DEATH RATIO");
        }
    }

    /// <summary>
    /// The mirror of ShowPreviousPage over the same ring. For example, with the titan section
    /// active, next hides it, shows the kill/death graph and sets the title "KILL/DEATH RATIO";
    /// from PVP ratio it wraps back to kills.
    /// </summary>
    private void ShowNextPage(LocalizedSpriteText sectionTitle, GameObject first, GameObject secondPart1, GameObject secondPart2, GameObject third, GameObject fourth, GameObject fifth) {
        if (first.gameObject.activeInHierarchy) {
            first.gameObject.SetActive(false);
            secondPart1.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("KILLS AS PILOT");
        } else if (secondPart1.gameObject.activeInHierarchy) {
            secondPart1.gameObject.SetActive(false);
            secondPart2.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("KILLS AS PILOT");
        } else if (secondPart2.gameObject.activeInHierarchy) {
            secondPart2.gameObject.SetActive(false);
            third.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("KILLS AS TITAN");
        } else if (third.gameObject.activeInHierarchy) {
            third.gameObject.SetActive(false);
            fourth.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("KILL/DEATH RATIO");
        } else if (fourth.gameObject.activeInHierarchy) {
            fourth.gameObject.SetActive(false);
            fifth.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("PVP KILL/DEATH RATIO");
        } else if (fifth.gameObject.activeInHierarchy) {
            fifth.gameObject.SetActive(false);
            first.gameObject.SetActive(true);
            sectionTitle.SetLocalizedTextAndTag("KILLS");
        }
    }

    /// <summary>
    /// Reads ten per-match ratios for normal and PVP play, draws each series, and shows the mean of
    /// the matches that count.
    /// </summary>
    private void UpdateStatData() {
        List<float> killDeathData = new List<float>(10);
        List<float> killDeathPVPData = new List<float>(10);
        int count = 0;
        float killDeathLast10Total = 0;
        int countPvp = 0;
        float killDeathPVPLast10Total = 0;
        // Counts down, so list element 0 holds match[9] and element 9 holds match[0]; the graph
        // gets them in that order.
        for (int i = 9; i >= 0; --i) {
            // A missing key yields 0, which is still plotted but dropped from the average by the
            // check below.
            float fKD = TelneTroPersistentDataManager.Instance.GetFloat("kdratio_match[" + i + "]", 0.0f);
            float fKDpvp = TelneTroPersistentDataManager.Instance.GetFloat("kdratiopvp_match[" + i + "]", 0.0f);
            killDeathData.Add(fKD);
            killDeathPVPData.Add(fKDpvp);
            // Only ratios above 0.01 count toward the average. For example, stored values 1.5, 0.0
            // and 2.5 give count 2 and a total of 4.0, so the label reads "2.0".
            if (fKD > 0.01) {
                ++count;
                killDeathLast10Total = killDeathLast10Total + fKD;
            }
            if (fKDpvp > 0.01) {
                ++countPvp;
                killDeathPVPLast10Total = killDeathPVPLast10Total + fKDpvp;
            }
        }
        m_kdGraph.DrawGraph(killDeathData.ToArray());
        m_kdPvpGraph.DrawGraph(killDeathPVPData.ToArray());
        float avgKD = 0;
        float avgKDPvp = 0;
        // With no qualifying match the average stays 0 instead of dividing by zero, and the label
        // shows "0.0".
        if (count > 0) {
            avgKD = killDeathLast10Total / count;
        }
        if (countPvp > 0) {
            avgKDPvp = killDeathPVPLast10Total / countPvp;
        }
        // The format rounds to one decimal place, so 1.25 and 1.249 can show different digits.
        m_kdLastTenGamesText.Text = string.Format("{0:0.0}", avgKD);
        m_kdPvpLastTenGamesText.Text = string.Format("{0:0.0}", avgKDPvp);
    }

    /// <summary>
    /// Public and not called here. It overwrites the stored stats with sample data, so running it
    /// replaces whatever values the stats panel would otherwise show.
    /// </summary>
    public void SetDebugStatData() {
        System.Random randomGameGenerator = new System.Random();
        for (int i = 0; i < 10; i++) {
            // One random value in [0, 3) is stored as a string in both the normal and PVP slot for
            // each index, so the two graphs draw identical lines.
            string randomDouble = (randomGameGenerator.NextDouble() * 3.0).ToString();
            TelneTroPersistentDataManager.Instance.Put("kdratio_match[" + i + "]", randomDouble);
            TelneTroPersistentDataManager.Instance.Put("kdratiopvp_match[" + i + "]", randomDouble);
        }

        // The counters below are fixed sample totals written as strings; UpdateStatData reads none
        // of them.
        TelneTroPersistentDataManager.Instance.Put("killstats.total", "100000");
        TelneTroPersistentDataManager.Instance.Put("killstats.totaltitans", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.firststrikes", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.ejectingpilots", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.whileejecting", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.cloakedpilots", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.whilecloaked", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.wallrunningpilots", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.whilewallrunning", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.wallhangingpilots", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.whilewallhanging", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.pilotexecution", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.pilotexecutepilot", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.pilotkickmelee", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.pilotkickmeleepilot", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.titanmelee", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.titanmeleepilot", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.titanstepcrush", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.titanstepcrushpilot", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.titanexocutionstryder", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.titanexocutionatlas", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.titanexocutionogre", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.telnetrokill", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.pettitankillsfollowmode", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.pettitankillsguardmode", "1000");

        TelneTroPersistentDataManager.Instance.Put("deathstats.total", "1000");

        TelneTroPersistentDataManager.Instance.Put("kdratio_lifetime", "100");
        TelneTroPersistentDataManager.Instance.Put("kdratio_lifetime_pvp", "100");

        // Per-titan kill counts use the titan name inside brackets as part of the key.
        TelneTroPersistentDataManager.Instance.Put("killstats.astitan[titan_atlas]", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.astitan[titan_ogre]", "1000");
        TelneTroPersistentDataManager.Instance.Put("killstats.astitan[titan_stryder]", "1000");

        // Each misc counter gets a different number, so each value can be matched to its key when
        // shown.
        TelneTroPersistentDataManager.Instance.Put("miscstats.telnetros", "1001");
        TelneTroPersistentDataManager.Instance.Put("miscstats.rodeos", "1002");
        TelneTroPersistentDataManager.Instance.Put("miscstats.timesejected", "1003");
        TelneTroPersistentDataManager.Instance.Put("miscstats.burncardsearned", "1004");
        TelneTroPersistentDataManager.Instance.Put("miscstats.burncardsspent", "1005");
        TelneTroPersistentDataManager.Instance.Put("miscstats.spectreleeches", "1006");
        TelneTroPersistentDataManager.Instance.Put("miscstats.evacsattempted", "1007");
        TelneTroPersistentDataManager.Instance.Put("miscstats.evacssurvived", "1008");
        TelneTroPersistentDataManager.Instance.Put("miscstats.flagscaptured", "1009");
        TelneTroPersistentDataManager.Instance.Put("miscstats.flagsreturned", "1010");
    }
}
