/*
 * Inner node of the challenge tree that owns an ordered child list. Children are attached through
 * Add, which also sets their parent link so that Depth works.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelneTro {
public class ChallengeCategory : ChallengeBase {
    private List<ChallengeBase> children = new List<ChallengeBase>();
    
    public ChallengeCategory(string challengeVarId,
                             string locNameKey, string locDescKey, string weaponId)
        : base(challengeVarId, locNameKey, locDescKey, weaponId) {
    }

    public List<ChallengeBase> Children {
        get { return children; }
    }

    public override ChallengeCategory AsChallengeCategory() {
        return this;
    }

    /// <summary>
    /// Sets the parent before storing the child. Adding the same node to a second category moves
    /// its parent link there, but it stays in both lists.
    /// </summary>
    public void Add(ChallengeBase challenge) {
        challenge.m_parent = this;
        children.Add(challenge);
    }

    public override bool IsLeaf() {
        return false;
    }

    /// <summary>
    /// A category with no children returns true.
    /// </summary>
    public override bool HasOnlyLeafChildren() {
        foreach (ChallengeBase child in children) {
            if (!child.IsLeaf()) return false;
        }
        return true;
    }

    /// <summary>
    /// Logs this node and then each child, adding two spaces of indent per level.
    /// </summary>
    public override void DebugLog(string prefix) {
        Debug.Log(prefix + GetType() + " " + m_challengeVarId);
        foreach (ChallengeBase child in children) {
            child.DebugLog(prefix + "  ");
        }
    }
}

}
