/*
 * Represents one leaf challenge that has tier thresholds, an icon, a regen level and a
 * decimal-display flag. Progress values come from ChallengeController, looked up by the challenge
 * variable id. The tier methods scan the thresholds in array order and stop at the first one that
 * the progress has not yet reached.
 */
using UnityEngine;

namespace TelneTro {
public class Challenge : ChallengeBase {
    private string m_iconName;
    /// <summary>
    /// Progress thresholds, one per tier. The tier methods assume that a later entry is reached
    /// only after the earlier ones, so the array is read in index order.
    /// </summary>
    private float[] m_teirValues;
    private string m_regenLevel;
    private bool m_useDecimal;

    public Challenge(string challengeVarId, string iconName, string weaponId, 
                     float[] teirValues, string  locNameKey, string  locDescKey, string regenLevel, bool useDecimal)
        : base(challengeVarId, locNameKey, locDescKey, weaponId) {

        m_iconName = iconName;
        m_teirValues = teirValues;
        m_regenLevel = regenLevel;
        m_useDecimal = useDecimal;
    }

    public string IconName {
        get { return m_iconName; }
    }

    public float[] TeirValues {
        get { return m_teirValues; }
    }

    public string RegenLevel {
        get { return m_regenLevel; }
    }

    public bool UseDecimal {
        get { return m_useDecimal; }
    }

    public override Challenge AsChallenge() {
        return this;
    }

    public override bool IsLeaf() {
        return true;
    }

    public override bool HasOnlyLeafChildren() {
        return true;
    }

    public float PlayersProgressForChallenge() {
        return ChallengeController.Instance.PlayersProgressForChallenge(m_challengeVarId);
    }

    public float PlayersPreviousProgressForChallenge() {
        return ChallengeController.Instance.PlayersPreviousProgressForChallenge(m_challengeVarId);
    }

    /// <summary>
    /// Counts the thresholds passed before the first unmet one. With thresholds {10, 50, 100}:
    /// progress 60 gives 2, progress 5 gives 0, and progress 150 passes all of them, giving 3.
    /// </summary>
    public int playersCompletedTeirForChallenge() {
        float playersProgress = PlayersProgressForChallenge();

        for (int i = 0; i < m_teirValues.Length; i++) {
            if (playersProgress < m_teirValues[i]) {
                return i;
            }
        }
        return m_teirValues.Length;
    }

    /// <summary>
    /// Gives the tier currently being worked on, which is one more than the completed count until
    /// every threshold is met. With {10, 50, 100}: progress 60 gives 3, progress 5 gives 1, and
    /// progress 150 gives 3, which matches the completed count.
    /// </summary>
    public int playersTeirForChallenge() {
        float playersProgress = PlayersProgressForChallenge();

        for (int i = 0; i < m_teirValues.Length; i++) {
            if (playersProgress < m_teirValues[i]) {
                return i + 1;
            }
        }
        return m_teirValues.Length;
    }
    /// <summary>
    /// Same scan as playersTeirForChallenge, but uses the previous progress value so that callers
    /// can compare the tier before and after.
    /// </summary>
    public int playersPreviousTeirForChallenge() {
        float playersPreviousProgress = PlayersPreviousProgressForChallenge();

        for (int i = 0; i < m_teirValues.Length; i++) {
            if (playersPreviousProgress < m_teirValues[i]) {
                return i + 1;
            }
        }
        return m_teirValues.Length;
    }

    /// <summary>
    /// Returns null when the challenge has no weapon. Otherwise the id is looked up as a weapon and
    /// then as ordnance. The found object's name is used as the localization tag, or the raw id if
    /// neither lookup finds it.
    /// </summary>
    public string LocalizedWeapon() {
        if (m_weaponId == null) return null;

        TelneTroUniverseObject weaponObj = UniverseDataManager.Instance.GetWeaponByDataId(m_weaponId);
        if (weaponObj == null)
            weaponObj = UniverseDataManager.Instance.GetOrdnanceByDataId(m_weaponId);

        return LocalizationManager.Instance.GetStringByTag(weaponObj == null ? m_weaponId : weaponObj.name,
                                                          "NoLocalize:" + m_weaponId);
    }
    

    public override void DebugLog(string prefix) {
        Debug.Log(prefix + GetType() + " " + m_challengeVarId);
    }
}
}
