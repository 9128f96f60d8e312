/*
 * Abstract node of the challenge tree, holding the id, localization keys and weapon id shared by
 * categories and leaf challenges. The As* methods return null here and are overridden to return
 * this, so callers can branch on the node kind without casts.
 */
using UnityEngine;

namespace TelneTro {
public abstract class ChallengeBase {
    /// <summary>
    /// Internal so that ChallengeCategory.Add can set it. It stays null for a root node.
    /// </summary>
    internal ChallengeBase m_parent;

    protected string   m_challengeVarId;
    protected string   m_locNameKey;
    protected string   m_locDescKey;
    protected string   m_weaponId;
    
    public ChallengeBase(string challengeVarId, string locNameKey, string locDescKey, string weaponId) {
        m_challengeVarId = challengeVarId;
        m_locNameKey = locNameKey;
        m_locDescKey = locDescKey;
        m_weaponId = weaponId;
    }

    public abstract bool IsLeaf();
    public abstract bool HasOnlyLeafChildren();
    public abstract void DebugLog(string prefix);

    public string ChallengeVarId {
        get { return m_challengeVarId; }
    }

    public string WeaponId {
        get { return m_weaponId; }
    }

    public virtual Challenge AsChallenge() {
        return null;
    }

    public virtual ChallengeCategory AsChallengeCategory() {
        return null;
    }

    public string LocalizedName() {
        return LocalizationManager.Instance.GetStringByTag(m_locNameKey, "NoLocalize:" + m_challengeVarId);
    }

    public string LocalizedNameTag() {
        return m_locNameKey;
    }

    /// <summary>
    /// The description is fetched by key, with a NoLocalize fallback. %s1 is replaced with param1
    /// verbatim. param2 is itself looked up as a tag, falling back to its own text, before it
    /// replaces %s2. A null parameter leaves its placeholder in the text.
    /// </summary>
    public string LocalizedDescription(string param1, string param2) {
        string result = LocalizationManager.Instance.GetStringByTag(m_locDescKey, 
                                                                   "NoLocalize:" + m_challengeVarId + " Desciption");
        if (param1 != null) result = result.Replace("%s1", param1);
        if (param2 != null) result = result.Replace("%s2", LocalizationManager.Instance.GetStringByTag(param2, param2));

        return result;
    }

    /// <summary>
    /// Counts parent links up to the root by recursion: a root gives 0, and a child of a category
    /// inside a root gives 2.
    /// </summary>
    public uint Depth() {
        if (m_parent == null)
            return 0;
        else
            return 1 + m_parent.Depth();
    }
}
}
