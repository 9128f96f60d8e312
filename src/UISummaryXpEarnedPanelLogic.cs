/*
 * Builds the end-of-game XP summary panel from the end-of-game stats. Each time the panel is
 * brought in forward, or the language changes, it rebuilds a scroll list of category headers and
 * per-type XP rows. It then fills in the total XP, the new level and the progress bar. Category
 * order and membership come from the static list and dictionary filled in the static constructor.
 * Start caches the child components that UpdateStatData writes to, so the update relies on Start
 * having run. Rows are first collected in a flat list, then added one per row, or packed two per
 * container when m_IsDoubleWide is set.
 */
using System;
using System.Collections.Generic;
using TelneTro;
using UnityEngine;

public class UISummaryXpEarnedPanelLogic : MonoBehaviour
{
  public GameObject m_XpEarnedEntryPrefab;
  public GameObject m_XpEarnedSeparatorPrefab;
  private UIScrollList m_EarningEntryScrollList;
  private LocalizedSpriteText m_TotalXPEarnedText;
  private LocalizedSpriteText m_NewLevelText;
  private WELRITECSpriteText m_XPProgressToNextLevelText;
  private Transform m_XPProgressToNextLevelBarFill;
  private WELRITECSpriteText m_NoXPEarnedText;
  private GameObject m_CenterGroupGO;
  public bool m_IsDoubleWide;
  public GameObject m_XpEarnedEntryDoubleWideContainer;
  /// <summary>
  /// Display order of the categories; each string is also a localization tag shown as the category
  /// header.
  /// </summary>
  private static List<string> g_eogXPCategoryList;
  /// <summary>
  /// Maps each category tag to the XP types summed under it; every entry of g_eogXPCategoryList
  /// must be a key here, or the lookup in UpdateStatData throws KeyNotFoundException.
  /// </summary>
  private static Dictionary<string, List<EOGStats.XP_TYPE>> g_eogXPCategoryDict;
  /// <summary>
  /// The three tags mark rows in the flat list so the double-wide packing can tell headers and
  /// separators from detail rows.
  /// </summary>
  private const string ENTRY_TAG = "ListEntryContent";
  private const string CATEGORY_TAG = "ListEntryCategory";
  private const string SEPARATOR_TAG = "ListEntrySeparator";
  /// <summary>
  /// Set in Awake, so Instance returns the most recently awakened panel and is null before any
  /// Awake runs.
  /// </summary>
  private static UISummaryXpEarnedPanelLogic sUISummaryXpEarnedPanelLogic;
  /// <summary>
  /// Applied only to the generation bonus row, setting it apart from the yellow detail rows.
  /// </summary>
  public Material orangeFontMaterial;

  static UISummaryXpEarnedPanelLogic()
  {
    g_eogXPCategoryList = new List<string>() { "EOG_XPTYPE_CATEGORY_KILLS",
                           "EOG_XPTYPE_CATEGORY_ASSISTS",
                           "EOG_XPTYPE_CATEGORY_EPILOGUE",
                           "EOG_XPTYPE_CATEGORY_GAMEMODE",
                           "EOG_XPTYPE_CATEGORY_CHALLENGES",
                           "EOG_XPTYPE_CATEGORY_SPECIAL",
                           "EOG_XPTYPE_CATEGORY_BURNCARDS" };

    g_eogXPCategoryDict = new Dictionary<string, List<EOGStats.XP_TYPE>>
    {
      {"EOG_XPTYPE_CATEGORY_KILLS", new List<EOGStats.XP_TYPE>(){
                                      EOGStats.XP_TYPE.EOG_XPTYPE_PILOT_KILLS,
                                      EOGStats.XP_TYPE.EOG_XPTYPE_NPC_KILLS,
                                      EOGStats.XP_TYPE.EOG_XPTYPE_AUTO_TITAN_KILLS,
                                      EOGStats.XP_TYPE.EOG_XPTYPE_TITAN_KILLS,
                                      EOGStats.XP_TYPE.EOG_XPTYPE_DROPSHIP_KILL,
                                      EOGStats.XP_TYPE.EOG_XPTYPE_REVENGE,
                                      EOGStats.XP_TYPE.EOG_XPTYPE_NEMESIS}},

      {"EOG_XPTYPE_CATEGORY_ASSISTS", new List<EOGStats.XP_TYPE>(){
                                        EOGStats.XP_TYPE.EOG_XPTYPE_PILOT_ASSISTS,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_TITAN_ASSISTS}},

      {"EOG_XPTYPE_CATEGORY_EPILOGUE", new List<EOGStats.XP_TYPE>(){
                                         EOGStats.XP_TYPE.EOG_XPTYPE_EPILOGUE_GET_TO_CHOPPER,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_EPILOGUE_EVAC,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_EPILOGUE_SOLE_SURVIVOR,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_EPILOGUE_FULL_TEAM_EVAC,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_EPILOGUE_KILL,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_EPILOGUE_KILL_ALL,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_EPILOGUE_KILL_SHIP }},

      {"EOG_XPTYPE_CATEGORY_GAMEMODE", new List<EOGStats.XP_TYPE>(){
                                         EOGStats.XP_TYPE.EOG_XPTYPE_MATCH_VICTORY,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_MATCH_COMPLETED,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_ROUND_WIN,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_ROUND_COMPLETED,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_HARDPOINT_CAPTURE,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_HARDPOINT_ASSIST,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_HARDPOINT_NEUTRALIZE,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_HARDPOINT_KILL,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_HARDPOINT_DEFEND,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_HARDPOINT_DEFEND_KILL,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_CTF_FLAG_CAPTURE,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_CTF_FLAG_RETURN,
                                         EOGStats.XP_TYPE.EOG_XPTYPE_CTF_FLAG_CARRIER_KILL }},

      {"EOG_XPTYPE_CATEGORY_CHALLENGES", new List<EOGStats.XP_TYPE>(){
                                           EOGStats.XP_TYPE.EOG_XPTYPE_CHALLENGES }},

      {"EOG_XPTYPE_CATEGORY_SPECIAL", new List<EOGStats.XP_TYPE>(){
                                        EOGStats.XP_TYPE.EOG_XPTYPE_SPECIAL,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_ACCURACY,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_NEW_PLAYER_BONUS,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_HACKING,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_FIRST_STRIKE,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_KILL_STREAK,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_SHOWSTOPPER,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_EJECT_KILL,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_VICTORY_KILL,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_COMEBACK_KILL,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_RODEO_RAKE,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_RODEO_RIDE,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_TELNETRO,
                                        EOGStats.XP_TYPE.EOG_XPTYPE_DESTROYED_EXPLOSIVES  }},

      {"EOG_XPTYPE_CATEGORY_BURNCARDS", new List<EOGStats.XP_TYPE>(){
                                          EOGStats.XP_TYPE.EOG_XPTYPE_BURNCARD_USED,
                                          EOGStats.XP_TYPE.EOG_XPTYPE_BURNCARD_STOPPED,
                                          EOGStats.XP_TYPE.EOG_XPTYPE_BURNCARD_XP,
                                          EOGStats.XP_TYPE.EOG_XPTYPE_BURNCARD_EARNED }}
    };
  }

  public static UISummaryXpEarnedPanelLogic Instance
  {
    get { return UISummaryXpEarnedPanelLogic.sUISummaryXpEarnedPanelLogic; }
  }

  private UISummaryXpEarnedPanelLogic()
  {
  }

  private void Awake()
  {
    UISummaryXpEarnedPanelLogic.sUISummaryXpEarnedPanelLogic = this;
  }

  private void Start()
  {
    UIPanel panel = gameObject.GetComponent<UIPanel>();
    // Rebuilding on each bring-in-forward transition keeps the list in step with the latest
    // end-of-game stats whenever the panel is shown.
    panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(new EZTransition.OnTransitionStartDelegate(this.bringinDelegate));

    // Paths are relative to this panel's transform; if a child is renamed, Find returns null and
    // the GetComponent call throws.
    m_EarningEntryScrollList = transform.Find("CenterGroup/XpDataScrollList").GetComponent<UIScrollList>();
    m_TotalXPEarnedText = transform.Find("CenterGroup/TotalXPGainedDataText").GetComponent<LocalizedSpriteText>();
    m_NewLevelText = transform.Find("CenterGroup/CurrentLevelDataText").GetComponent<LocalizedSpriteText>();
    m_XPProgressToNextLevelText = transform.Find("CenterGroup/LevelProgressionDataText").GetComponent<WELRITECSpriteText>();
    m_XPProgressToNextLevelBarFill = transform.Find("CenterGroup/LevelProgressBarGroup/ProgressBarFill");
    m_NoXPEarnedText = transform.Find("NoXPEarnedText").GetComponent<WELRITECSpriteText>();
    m_CenterGroupGO = transform.Find("CenterGroup").gameObject;
  }

  private void OnEnable()
  {
    // Paired with OnDisable, so a language change rebuilds the list, with its localized texts,
    // only while the panel is enabled.
    LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(new LocalizationManager.LocalizationLanguageChangedCallbackDelegate(this.LocalizationLanguageChanged));
  }

  private void OnDisable()
  {
    LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback(new LocalizationManager.LocalizationLanguageChangedCallbackDelegate(this.LocalizationLanguageChanged));
  }

  private void LocalizationLanguageChanged(Language lang)
  {
    this.UpdateStatData();
  }

  private void bringinDelegate(EZTransition transition)
  {
    this.UpdateStatData();
  }

  public void UpdateStatData()
  {
    // The list is cleared only when it already holds at least one item, so every rebuild starts
    // from an empty list.
    if (m_EarningEntryScrollList.GetItem(0) != null)
    {
      m_EarningEntryScrollList.ClearList(true);
    }

    uint playerGenNumber = (uint)TelneTroPersistentDataManager.Instance.GetInt("gen", 0);
    Generation generation = UniverseDataManager.Instance.GetGeneration(playerGenNumber);
    EOGStats eogStats = EndOfGameDataManager.Instance.EndOfGameStats;

    // With no stats or no generation, the method returns after clearing. The no-XP text, centre
    // group, totals and bar are left as they were.
    if ((eogStats == null) || (generation == null))
    {
      return;
    }

    m_NoXPEarnedText.gameObject.SetActive(false);
    m_CenterGroupGO.SetActive(true);

    List<GameObject> xpEntryItemList = new List<GameObject>();

    // Collects the re-scaled category totals that become the total XP text.
    int numXPearned = 0;
    foreach (string xpCategoryEntry in g_eogXPCategoryList)
    {
      int totalCategoryXP = 0;

      List<GameObject> categoryEntries = new List<GameObject>();
      // XP types missing from the stats, or with zero XP, get no row. Their category header is
      // still created, showing 0 XP.
      foreach (EOGStats.XP_TYPE xpTypeEntry in g_eogXPCategoryDict[xpCategoryEntry])
      {
        var foundXPEarnedEntry = eogStats.GetXpEarnedEntryByType(xpTypeEntry);

        if (!foundXPEarnedEntry.HasValue)
        {
          continue;
        }

        if (foundXPEarnedEntry.Value.xpEarned == 0)
        {
          continue;
        }

        GameObject xpEntry = GameObject.Instantiate(m_XpEarnedEntryPrefab) as GameObject;

        LocalizedSpriteText earnedXpText = xpEntry.transform.Find("XPText").GetComponent<LocalizedSpriteText>();
        earnedXpText.Color = Color.yellow;

        LocalizedSpriteText earnedXpValueText = xpEntry.transform.Find("XPDataText").GetComponent<LocalizedSpriteText>();
        earnedXpValueText.Color = Color.yellow;

        earnedXpText.SetLocalizedTextAndTag(foundXPEarnedEntry.Value.name);

        // Shows XP without the generation multiplier: with a multiplier of 2, an entry of 300
        // earned displays 150 XP. The rounded base value also feeds the category total.
        int unscaledXp = Mathf.RoundToInt(foundXPEarnedEntry.Value.xpEarned / generation.getMultiplier());
        earnedXpValueText.SetLocalizedTextAndTag("{0} XP", unscaledXp);
        categoryEntries.Add(xpEntry);
        totalCategoryXP += unscaledXp;

        // Shifts the type name 0.4 to the right, indenting it under its category header.
        Vector3 textfieldPos = earnedXpText.transform.localPosition;
        textfieldPos.x += 0.4f;
        earnedXpText.transform.localPosition = textfieldPos;

        xpEntry.tag = ENTRY_TAG;
      }

      // One header per category is built from the same entry prefab. It keeps the prefab's colour
      // and shows the category's base XP sum.
      GameObject categoryEntry = GameObject.Instantiate(m_XpEarnedEntryPrefab) as GameObject;
      LocalizedSpriteText categoryXpText = categoryEntry.transform.Find("XPText").GetComponent<LocalizedSpriteText>();
      LocalizedSpriteText categoryXpValueText = categoryEntry.transform.Find("XPDataText").GetComponent<LocalizedSpriteText>();
      categoryXpText.SetLocalizedTextAndTag(xpCategoryEntry);
      categoryXpValueText.SetLocalizedTextAndTag("{0} XP", totalCategoryXP);

      categoryEntry.tag = CATEGORY_TAG;

      // Gives the header a taller list slot (1.1) and lowers both texts to -0.15 within it.
      UIListItem categoryListItem = categoryEntry.AddComponent<UIListItem>();
      categoryListItem.height = 1.1f;

      Vector3 textPos = categoryXpText.transform.localPosition;
      Vector3 valuePos = categoryXpValueText.transform.localPosition;
      textPos.y = -0.15f;
      valuePos.y = -0.15f;

      categoryXpText.transform.localPosition = textPos;
      categoryXpValueText.transform.localPosition = valuePos;

      xpEntryItemList.Add(categoryEntry);
      // Re-applies the multiplier to the rounded base sum: 150 with a multiplier of 2 adds 300.
      // Because each row was rounded first, the total can differ slightly from the raw earned sum.
      numXPearned += Mathf.RoundToInt(totalCategoryXP * generation.getMultiplier());

      GameObject separator = GameObject.Instantiate(m_XpEarnedSeparatorPrefab) as GameObject;
      separator.tag = SEPARATOR_TAG;

      xpEntryItemList.Add(separator);

      // For each category the flat order is header, separator, then its detail rows; the packing
      // below relies on this order.
      xpEntryItemList.AddRange(categoryEntries);
    }

    // Add the generation XP bonus
    GameObject bonusEntry = GameObject.Instantiate(m_XpEarnedEntryPrefab) as GameObject;
    LocalizedSpriteText bonusXpText = bonusEntry.transform.Find("XPText").GetComponent<LocalizedSpriteText>();
    LocalizedSpriteText bonusXPValueText = bonusEntry.transform.Find("XPDataText").GetComponent<LocalizedSpriteText>();

    // The bonus row appears once, after all categories, showing the generation number and its
    // multiplier.
    bonusXpText.renderer.material = this.orangeFontMaterial;
    bonusXPValueText.renderer.material = this.orangeFontMaterial;

    // The localized "%s1" placeholder is turned into "{0}" for String.Format. Any other braces in
    // the localized string would make String.Format throw FormatException.
    string xpBonusDesc = LocalizationManager.Instance.GetStringByTag("EOG_XP_GEN_BONUS_DESC");
    xpBonusDesc = xpBonusDesc.Replace("%s1", "{0}");
    xpBonusDesc = String.Format(xpBonusDesc, generation.getGenerationDisplayNumber());
    bonusXpText.Text = xpBonusDesc;

    string xpBonusVal = LocalizationManager.Instance.GetStringByTag("EOG_XP_GEN_BONUS_VAL");
    xpBonusVal = xpBonusVal.Replace("%s1", "{0}");
    xpBonusVal = String.Format(xpBonusVal, generation.getMultiplier());
    bonusXPValueText.Text = xpBonusVal;

    // Tagged as a category so that, in double-wide mode, it flushes any half-filled container and
    // takes a row of its own.
    bonusEntry.tag = CATEGORY_TAG;

    UIListItem bonusListItem = bonusEntry.AddComponent<UIListItem>();
    bonusListItem.height = 2.0f;

    xpEntryItemList.Add(bonusEntry);

    // Packs detail rows two per container, into Entry1Transform and then Entry2Transform. Trace
    // for header, separator, E1, E2, E3, next header: the header goes alone into a new container
    // and is added at once. The separator replaces the container and is added as its own row. E1
    // and E2 share one container. E3 starts another container, which is flushed with one slot
    // filled when the next header arrives.
    if (m_IsDoubleWide)
    {
      GameObject doubleWideListEntryItem = null;

      int entryCount = 0;
      foreach (GameObject entryItem in xpEntryItemList)
      {
        bool addToScrollList = false;

        if (doubleWideListEntryItem != null)
        {
          // A header or separator arriving while a container holds one entry sends that container
          // on half filled before starting anew.
          if (string.Equals(entryItem.tag, CATEGORY_TAG) || string.Equals(entryItem.tag, SEPARATOR_TAG))
          {
            m_EarningEntryScrollList.AddItem(doubleWideListEntryItem);
            entryCount = 0;
            doubleWideListEntryItem = null;
          }
        }

        if (doubleWideListEntryItem == null)
        {
          doubleWideListEntryItem = GameObject.Instantiate(m_XpEarnedEntryDoubleWideContainer) as GameObject;
        }

        Transform entrySpot = null;

        if (entryCount == 0)
        {
          // Separators are added directly as list items rather than parented into a container
          // slot.
          if (string.Equals(entryItem.tag, SEPARATOR_TAG))
          {
            doubleWideListEntryItem = entryItem;
          }
          else
          {
            entrySpot = doubleWideListEntryItem.transform.Find("Entry1Transform");
            entryItem.transform.parent = entrySpot;
            entryItem.transform.localPosition = Vector3.zero;
            ++entryCount;
          }

          if (string.Equals(entryItem.tag, CATEGORY_TAG) || string.Equals(entryItem.tag, SEPARATOR_TAG))
          {
            addToScrollList = true;
          }
        }
        else
        {
          entrySpot = doubleWideListEntryItem.transform.Find("Entry2Transform");

          entryItem.transform.parent = entrySpot;
          entryItem.transform.localPosition = Vector3.zero;

          addToScrollList = true;
        }

        if (addToScrollList)
        {
          m_EarningEntryScrollList.AddItem(doubleWideListEntryItem);
          entryCount = 0;

          doubleWideListEntryItem = null;
        }
      }

      // Flushes a container still holding a single detail row once the loop ends.
      if (doubleWideListEntryItem != null)
      {
        m_EarningEntryScrollList.AddItem(doubleWideListEntryItem);
        doubleWideListEntryItem = null;
      }
    }
    else
    {
      // Single-wide mode adds every row as is. Separators are then moved to x = -5.2 and narrowed
      // to 0.75 of their width to fit this layout.
      foreach (GameObject entryItem in xpEntryItemList)
      {
        m_EarningEntryScrollList.AddItem(entryItem);

        if (string.Equals(entryItem.tag, SEPARATOR_TAG))
        {
          var separatorPos = entryItem.transform.localPosition;
          var separatorScale = entryItem.transform.localScale;

          separatorPos.x = -5.2f;
          separatorScale.x = 0.75f;

          entryItem.transform.localPosition = separatorPos;
          entryItem.transform.localScale = separatorScale;
        }
      }
    }

    // The total shows the re-scaled sum built above, not eogStats.NewXP.
    m_TotalXPEarnedText.SetLocalizedTextAndTag("{0} XP", numXPearned);
    // The level comes from the post-game XP total, not from the XP earned in this match.
    int level = TelneTroPlayerLevel.Instance.GetPlayerLevelFromXP(eogStats.NewXP);
    m_NewLevelText.SetLocalizedTextAndTag("LEVEL {0}", level);

    float barFilled = 0f;

    // At the maximum level the bar is full and a fixed maxed-out message replaces the remaining-XP
    // count.
    if (level == TelneTroPlayerLevel.Instance.MaxLevel())
    {
      barFilled = 1f;
      m_XPProgressToNextLevelText.Text = LocalizationManager.Instance.GetStringByTag("EOG_XP_BAR_XPCOUNT_MAXED");
    }
    else
    {
      int xpToNextLevel = TelneTroPlayerLevel.Instance.GetXPDifferenceForNextLevel(level);
      int progressToNextLevel = TelneTroPlayerLevel.Instance.GetXPProgressToNextLevel(eogStats.NewXP);

      // Fraction of the current level completed: 250 progress of a 1000 XP step gives 0.25. The
      // text then shows 750 in place of "%s1".
      barFilled = (float)progressToNextLevel / (float)xpToNextLevel;

      m_XPProgressToNextLevelText.Text = LocalizationManager.Instance.GetStringByTag("EOG_XP_BAR_XPCOUNT").Replace("%s1", (xpToNextLevel - progressToNextLevel).ToString());
    }

    // Only the x scale of the fill changes, so the bar grows from its pivot in proportion to
    // barFilled.
    m_XPProgressToNextLevelBarFill.localScale = new Vector3(barFilled, 1f, 1f);

    // Forces the scroll list to lay out the items added above.
    m_EarningEntryScrollList.ForceRefreshDisplay(0.1f);
  }
}
