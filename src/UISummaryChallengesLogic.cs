/*
 * Fills a scroll list with up to six challenge progress rows from the end-of-game stats each time
 * its panel is brought in. Awake stores the instance behind a static accessor, and Start registers
 * the transition callbacks and finds child components by name, so Start must run before the first
 * bring-in. On bring-in, UIChallengesLogic loads its icon cache and calls back into
 * UpdateStatData, which builds the rows. On dismiss, that cache is unloaded.
 */
using UnityEngine;
using TelneTro;

//=========================================================================================================
//Responsible for handling the Challenges screen logic
//=========================================================================================================
public class UISummaryChallengesLogic : MonoBehaviour {
    /// <summary>
    /// Cap on the rows built; entries past the sixth are ignored, while the empty-message check
    /// still uses the full entry count.
    /// </summary>
    public const int MAX_SUMMARY_CHALLENGES_ENTRIES = 6;

    UIScrollList        m_ScrollList;
    public GameObject   m_ScrollListContainerPrefab;
	WELRITECSpriteText m_NoChallengeProgressText;

    private UISummaryChallengesLogic() {}
    private static UISummaryChallengesLogic sUISummaryChallengesLogic = null;
    public static UISummaryChallengesLogic Instance {
        get { return sUISummaryChallengesLogic; }
    }

    void Awake() {
        sUISummaryChallengesLogic = this;
    }

    // Use this for initialization
    void Start () {

        UIPanel panel = this.gameObject.GetComponent<UIPanel>();
        panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(BringinDelegate);
        panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionEndDelegate(DismissDelegate);

        m_ScrollList = this.transform.Find("SummaryChallengesScrollList").GetComponent<UIScrollList>();
		m_NoChallengeProgressText = this.transform.Find("NoChallengeProgressText").GetComponent<WELRITECSpriteText>();
    }

    void BringinDelegate(EZTransition transition) {
        // UpdateStatData is passed as the completion callback, so rows are built only once the
        // icon cache has loaded.
        UIChallengesLogic.Instance.LoadIconCache(UpdateStatData);
    }

    void DismissDelegate(EZTransition transition) {
        UIChallengesLogic.Instance.UnloadIconCache();
    }

    public void UpdateStatData() {
        // The list is cleared before the stats check, so missing stats leave an empty list rather
        // than stale rows.
        m_ScrollList.ClearList(true);

        EOGStats stats = EndOfGameDataManager.Instance.EndOfGameStats;
        if (stats == null)
        {
            return;
        }

        for (int i = 0; i < stats.ChallengeEntries.Count && i < MAX_SUMMARY_CHALLENGES_ENTRIES; i++)
        {
            Challenge challenge = ChallengeController.Instance.GetChallengeForChallengeId(stats.ChallengeEntries[i].challengeId);
            if (challenge == null)
            {
                Debug.LogError("Error: challenge " + stats.ChallengeEntries[i].challengeId + " does not exist");
                continue;
            }

            int cur_tier = 0;
            float cur_point = 0;
            float cur_point_max = 0;
            // First case, the final tier is completed: the row shows a full bar at the last tier
            // value. For example, with three tier values, currentTier 3 and progress at or above
            // the goal give tier 3 and point TeirValues[2] over TeirValues[2].
            if (stats.ChallengeEntries[i].currentTier == challenge.TeirValues.Length &&
                stats.ChallengeEntries[i].currentProgress >= stats.ChallengeEntries[i].currentGoal)
            {
                cur_tier = challenge.TeirValues.Length;
                cur_point = challenge.TeirValues[challenge.TeirValues.Length - 1];
                cur_point_max = cur_point;
            }
            else if (stats.ChallengeEntries[i].currentTier > stats.ChallengeEntries[i].previousTier)
            {
                // Second case, the tier rose this game: the row shows a full bar one tier back.
                // For example, currentTier 3 over previousTier 2 gives tier 2 and point
                // TeirValues[1].
                cur_tier = stats.ChallengeEntries[i].currentTier - 1;
                cur_point = challenge.TeirValues[cur_tier - 1];
                cur_point_max = cur_point;
            }
            else
            {
                // Otherwise the row shows raw progress against the current goal.
                cur_tier = stats.ChallengeEntries[i].currentTier;
                cur_point = stats.ChallengeEntries[i].currentProgress;
                cur_point_max = stats.ChallengeEntries[i].currentGoal;
            }

            UIChallengesLogic.Instance.CreateNewListItemWithChallenge(challenge, m_ScrollList, cur_point, cur_tier, cur_point_max, true);
        }

		// Entries skipped because their challenge is unknown still count, so the message shows
		// only when there are no entries at all.
		m_NoChallengeProgressText.gameObject.SetActive( stats.ChallengeEntries.Count == 0 );
    }
}
