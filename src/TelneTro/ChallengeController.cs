/*
 * Builds a tree of challenge categories and leaf challenges from a JSON text asset in the
 * "Challenges" asset bundle, and answers progress and completion queries over that tree. The first
 * access to Instance constructs the controller, which starts the bundle load. On success the tree
 * is built, the progress variable names are registered with the message controller, and queued
 * callbacks run. On failure a dialog offers a remote retry or a local load. Player progress lives
 * in persistent data under keys of the form challenges[ID].progress and
 * challenges[ID].previousprogress, which the recursive helpers read and write.
 */
using BrimeVo;
using System;
using System.Collections.Generic;

namespace TelneTro
{
  public class ChallengeController
  {
    private const string CHALLENGE_DATA_PREFIX = "challenges[";
    private const string CHALLENGE_DATA_SUFFIX = "].progress";
    private const string CHALLENGE_PREV_DATA_SUFFIX = "].previousprogress";
    public static uint[] CHALLENGE_XP_REWARDS_FOR_TIERS = { 500, 1000, 2500, 5000, 10000 };

    public delegate void ChallengesLoadedCallbackDelegate();

    private ChallengeCategory m_rootChallengeCategory;
    /// <summary>
    /// Starts true and is cleared only by a successful load, so callbacks registered before that
    /// are queued instead of run.
    /// </summary>
    private bool m_isLoadingBundle = true;
    private List<ChallengesLoadedCallbackDelegate> m_challengesLoadedCallbacks = new List<ChallengesLoadedCallbackDelegate>();

    /// <summary>
    /// Loading begins as soon as the singleton is created, so the first read of Instance triggers
    /// the bundle request.
    /// </summary>
    private ChallengeController()
    {
      LoadChallenges(true);
    }

    private void LoadChallenges(bool checkForRemoteUpdate)
    {
      // A fresh unnamed root is made on every load, so a retry after a failure rebuilds the tree
      // from empty rather than appending to a partial one.
      m_rootChallengeCategory = new ChallengeCategory(null, null, null, null);
        FFBundleManager.Instance.LoadBundle(checkForRemoteUpdate ? TFConfig.ASSETBUNDLE_URL : null, "Challenges" + (checkForRemoteUpdate ? String.Empty : String.Empty), OnLoadSuccess, OnLoadFail);
    }

    private void OnLoadSuccess(string bundleName, UnityEngine.AssetBundle bundle)
    {
      try
      {
        UnityEngine.TextAsset challengesTextAsset = (UnityEngine.TextAsset)bundle.Load("challenges");
        SimpleJSON.JSONNode rootJSONArray = SimpleJSON.JSON.Parse(challengesTextAsset.text);

        if (rootJSONArray != null)
        {
          this.BuildChallengesObjects(this.m_rootChallengeCategory, rootJSONArray as SimpleJSON.JSONArray);
        }

        // The flag is cleared before the variable names are gathered, so ChallengeVarNames does
        // not log its not-loaded error here.
        this.m_isLoadingBundle = false;
        TelneTroMessageController.Instance.AddVariableNames(this.ChallengeVarNames());
        // Each queued callback is removed before it runs, so it runs only once.
        while (this.m_challengesLoadedCallbacks.Count > 0)
        {
          ChallengesLoadedCallbackDelegate callback = this.m_challengesLoadedCallbacks[0];
          this.m_challengesLoadedCallbacks.RemoveAt(0);
          callback();
        }
      }
      catch (Exception e)
      {
        // Any failure while reading or parsing the asset is routed to the same retry dialog as a
        // failed download.
        UnityEngine.Debug.LogException(e);
        this.OnLoadFail(bundleName, null);
      }
      finally
      {
        // The bundle is unloaded whether parsing succeeded or threw, because the parsed tree no
        // longer depends on it.
        FFBundleManager.Instance.UnloadBundle(bundleName, true);
      }
    }

    private void OnLoadFail(string bundleName, UnityEngine.AssetBundle bundle)
    {
      UnityEngine.Debug.LogError("Loading Challenges Failed");
      StartUpController.Instance.ShowBundleLoadFailed(RetryBundleLoadCallback, UseLocalBundleLoadCallback);
    }

    private void RetryBundleLoadCallback()
    {
      this.LoadChallenges(true);
    }

    private void UseLocalBundleLoadCallback()
    {
      this.LoadChallenges(false);
    }

    /// <summary>
    /// Callers get the callback exactly once: queued while the bundle is loading, or run at once if
    /// loading has already finished.
    /// </summary>
    public void RegisterChallengesLoadedCallback(ChallengesLoadedCallbackDelegate callback)
    {
      if (this.m_isLoadingBundle)
      {
        this.m_challengesLoadedCallbacks.Add(callback);
      }
      else
      {
        callback();
      }
    }

    private List<string> ChallengeVarNames()
    {
      if (this.m_isLoadingBundle)
      {
        UnityEngine.Debug.LogError(this.GetType() + ".ChallengeVarNames() - Bundle not loaded yet.");
      }

      return ChallengeVarNamesHelper(new List<string>(), this.m_rootChallengeCategory);
    }

    /// <summary>
    /// Walks the tree depth-first; for a leaf with id X it adds "challenges[X].progress" followed
    /// by "challenges[X].previousprogress", and for a category it recurses into the same list.
    /// </summary>
    private List<string> ChallengeVarNamesHelper(List<string> varsList, ChallengeCategory challengeCategory)
    {
      foreach (ChallengeBase child in challengeCategory.Children)
      {
        if (child.IsLeaf())
        {
          string varToLookup = CHALLENGE_DATA_PREFIX + child.ChallengeVarId + CHALLENGE_DATA_SUFFIX;
          string varPrevToLookup = CHALLENGE_DATA_PREFIX + child.ChallengeVarId + CHALLENGE_PREV_DATA_SUFFIX;
          varsList.Add(varToLookup);
          varsList.Add(varPrevToLookup);
        }
        else
        {
          ChallengeVarNamesHelper(varsList, child.AsChallengeCategory());
        }
      }
      return varsList;
    }

    /// <summary>
    /// Counts the challenge tiers the player has completed and the total number of challenge tiers.
    /// </summary>
    /// <returns>Always true</returns>
    public bool GetChallengeCompleteStatistics(out int challengesCompleted, out int challengeCount, bool ignoreRegen = true)
    {
      challengesCompleted = 0;
      challengeCount = 0;
      return ChallengeCompleteStatisticsHelper(ref challengesCompleted, ref challengeCount, m_rootChallengeCategory, ignoreRegen);
    }

    /// <summary>
    /// Sums, over all leaf challenges, the tiers the player has completed and the tiers that exist;
    /// a challenge with 5 tiers and 2 completed adds 2 and 5. Categories whose id is
    /// REGEN_REQUIREMENTS are skipped when ignoreRegen is true.
    /// </summary>
    private bool ChallengeCompleteStatisticsHelper(ref int challengesCompleted, ref int challengeCount, ChallengeCategory challengeCategory, bool ignoreRegen)
    {
      foreach (ChallengeBase child in challengeCategory.Children)
      {
        if (child.IsLeaf())
        {
          if (child.AsChallenge() != null)
          {
            Challenge challenge = child.AsChallenge();
            challengesCompleted += challenge.playersCompletedTeirForChallenge();
            challengeCount += challenge.TeirValues.Length;
          }
        }
        else if (!ignoreRegen || child.ChallengeVarId != "REGEN_REQUIREMENTS")
        {
          ChallengeCompleteStatisticsHelper(ref challengesCompleted, ref challengeCount, child.AsChallengeCategory(), ignoreRegen);
        }
      }
      return true;
    }

    /// <summary>
    /// A JSON node that has a "children" array becomes a category and is recursed into; any other
    /// node becomes a leaf challenge.
    /// </summary>
    private void BuildChallengesObjects(ChallengeCategory parentCategory, SimpleJSON.JSONArray challenges)
    {
      foreach (SimpleJSON.JSONNode challenge in challenges)
      {
        string challengeVarId = challenge["challengeVarId"];
        SimpleJSON.JSONArray children = challenge["children"] as SimpleJSON.JSONArray;
        if (children != null)
        {
          ChallengeCategory challengeCategory = new ChallengeCategory(challengeVarId, challenge["locNameKey"], challenge["locDescKey"], challenge["weaponId"]);
          parentCategory.Add(challengeCategory);
          this.BuildChallengesObjects(challengeCategory, children);
        }
        else
        {
          SimpleJSON.JSONArray teirsArray = challenge["teirs"] as SimpleJSON.JSONArray;
          // A challenge without a "teirs" array keeps an empty tier list, which the completion
          // helpers then treat as having no tiers.
          float[] teirValues = new float[0];
          if (teirsArray != null)
          {
            teirValues = new float[teirsArray.Count];
            for (int i = 0; i < teirsArray.Count; i++)
            {
              teirValues[i] = teirsArray[i].AsFloat;
            }
          }

          string useDecimalStr = challenge["useDecimal"];
          // Only the exact text "true" turns decimal display on; any other value or a missing key
          // leaves it off.
          bool useDecimal = (useDecimalStr != null) && useDecimalStr.Equals("true");

          Challenge c = new Challenge(challengeVarId, challenge["iconName"], challenge["weaponId"], teirValues, challenge["locNameKey"], challenge["locDescKey"], challenge["regenLevel"], useDecimal);
          parentCategory.Add(c);
        }
      }
    }

    public float PlayersPreviousProgressForChallenge(string challengeVarId)
    {
      string varToLookup = CHALLENGE_DATA_PREFIX + challengeVarId + CHALLENGE_PREV_DATA_SUFFIX;
      return this.ProgressForChallenge(varToLookup);
    }

    public float PlayersProgressForChallenge(string challengeVarId)
    {
      string varToLookup = CHALLENGE_DATA_PREFIX + challengeVarId + CHALLENGE_DATA_SUFFIX;
      return this.ProgressForChallenge(varToLookup);
    }

    /// <summary>
    /// Returns 0 both when no value is stored under the key and when the stored text cannot be
    /// parsed as a float; only the parse failure is logged.
    /// </summary>
    private float ProgressForChallenge(string varToLookup)
    {

      string progressStr = TelneTroPersistentDataManager.Instance.GetString(varToLookup, null);
      if (progressStr == null)
      {
        return 0;
      }

      float progress = 0.0f;
      if (WELRITECConvert.StringToFloat(progressStr, out progress, true))
      {
        return progress;
      }

      UnityEngine.Debug.LogError("PlayersProgressForChallenge FormatException " + varToLookup + "=" + progressStr);
      return 0;
    }

    /// <summary>
    /// Finds the (first) challenge var id wee pass in (there may be multiple challenges with the same id, so first is purposely arbitrary\subject to change)
    /// </summary>
    /// <param name="challengeVarId"> The Challenge Var Id, ie FIRST_TO_CAPTURE </param>
    /// <returns> A populated struct with extra challenge information </returns>
    public Challenge GetChallengeForChallengeId(string challengeVarId)
    {
      Challenge challenge = null;
      GetChallengeForChallengeIdHelper(challengeVarId, ref challenge, m_rootChallengeCategory);
      return challenge;
    }

    /// <summary>
    /// Searches depth-first with a case-insensitive id comparison; the check at the top makes
    /// nested calls return at once after a match has been stored through the ref parameter.
    /// </summary>
    private void GetChallengeForChallengeIdHelper(string challengeVarId, ref Challenge challenge, ChallengeCategory challengeCategory)
    {
      if (challenge != null)
      {
        return;
      }

      foreach (ChallengeBase child in challengeCategory.Children)
      {
        if (child.IsLeaf())
        {
          if (string.Compare(child.ChallengeVarId, challengeVarId, StringComparison.OrdinalIgnoreCase) == 0)
          {
            challenge = child.AsChallenge();
            return;
          }
        }
        else
        {
          GetChallengeForChallengeIdHelper(challengeVarId, ref challenge, child.AsChallengeCategory());
        }
      }
    }

    public void SetAllChallengesComplete()
    {
      this.SetAllChallengesCompleteHelper(this.m_rootChallengeCategory);
    }

    /// <summary>
    /// Stores each challenge's last tier value as its progress, which marks every tier as reached.
    /// Challenges with an empty tier list are skipped so the last-index read cannot go out of
    /// range.
    /// </summary>
    private void SetAllChallengesCompleteHelper(ChallengeCategory challengeCategory)
    {
      foreach (ChallengeBase child in challengeCategory.Children)
      {
        if (child.IsLeaf())
        {
          if (child.AsChallenge() != null)
          {
            Challenge challenge = child.AsChallenge();
            float[] teirValues = challenge.TeirValues;
            if (teirValues.Length == 0)
            {
              continue;
            }
            float teirValue = teirValues[teirValues.Length - 1];
            string varToLookup = CHALLENGE_DATA_PREFIX + challenge.ChallengeVarId + CHALLENGE_DATA_SUFFIX;
            TelneTroPersistentDataManager.Instance.Put(varToLookup, teirValue.ToString());
          }
        }
        else
        {
          this.SetAllChallengesCompleteHelper(child.AsChallengeCategory());
        }
      }
      TelneTroPersistentDataManager.Instance.Put("gen", "9");
    }

    public ChallengeCategory RootCategory
    {
      get
      {
        return this.m_rootChallengeCategory;
      }
    }

    public bool IsLoadingChallengeBundle
    {
      get
      {
        return this.m_isLoadingBundle;
      }
    }

    private static ChallengeController sChallengeController = null;
    /// <summary>
    /// Lazily created on first access; creation also starts the challenge bundle load.
    /// </summary>
    public static ChallengeController Instance
    {
      get
      {
        if (ChallengeController.sChallengeController == null)
        {
          sChallengeController = new ChallengeController();
        }
        return ChallengeController.sChallengeController;
      }
    }
  }
}
