/*
 * Shows an unlock dialog describing the challenge tied to a mod or attachment. Start caches the
 * dialog's text and image components by path, and BringInChallengeDialog looks up the challenge
 * and weapon, brings the panel in, fills the texts and borrows the icon from the UIChallengesLogic
 * cache.
 */
using UnityEngine;
using TelneTro;

public class UIDialogPanelManagerLogic : MonoBehaviour 
{
	/// <summary>
	/// Panel manager that must contain a panel named "ChallengeUnlockDialog".
	/// </summary>
	public UIPanelManager m_PanelManager;

	private LocalizedSpriteText m_ChallengeUnlockAttachmentNameText;
	private LocalizedSpriteText m_ChallengeUnlockChallengeNameText;
	private WELRITECSpriteText m_ChallengeUnlockChallengeDescriptionText;
	private UIStateToggleBtn m_ChallengeUnlockChallengeImage;

	//==========================================================================================================
	// SINGLETON
	private static UIDialogPanelManagerLogic sUIDialogPanelManagerLogic = null;
	
	public static UIDialogPanelManagerLogic Instance
	{
		get { return sUIDialogPanelManagerLogic; }
	}
	
	void Awake()
	{
		// Each Awake overwrites the static, so the last instance awakened is the one Instance
		// returns.
		sUIDialogPanelManagerLogic = this;
	}

	void Start()
	{
		// GameObject.Find returns only active objects, so these dialog children must be active
		// when Start runs.
		m_ChallengeUnlockAttachmentNameText = GameObject.Find("ChallengeUnlockDialog/AttachmentTypeText").GetComponent<LocalizedSpriteText>();
		m_ChallengeUnlockChallengeNameText = GameObject.Find("ChallengeUnlockDialog/ChallengeTypeText").GetComponent<LocalizedSpriteText>();
		m_ChallengeUnlockChallengeDescriptionText = GameObject.Find("ChallengeUnlockDialog/ChallengeDescriptionText").GetComponent<WELRITECSpriteText>();
		m_ChallengeUnlockChallengeImage = GameObject.Find("ChallengeUnlockDialog/Image").GetComponent<UIStateToggleBtn>();
	}

	public void BringInChallengeDialog(TelneTroModOrAttachment mod, TelneTroModOrAttachmentChallenge challengeInstance)
	{
		Challenge challenge = ChallengeController.Instance.GetChallengeForChallengeId(challengeInstance.challenge);
		// The weapon is looked up as a pilot weapon first, then as a titan weapon; if both fail,
		// the description uses "?".
		TelneTroWeapon weapon = UniverseDataManager.Instance.GetPilotWeapon(challengeInstance.name);
		if (weapon == null)
		{
			weapon = UniverseDataManager.Instance.GetTitanWeapon(challengeInstance.name);
		}
		int goalIndex = 0;
		// The parsed index selects a tier and is then replaced by that tier's threshold truncated
		// to int; for example, "1" with TeirValues {10, 50} gives 50.
		WELRITECConvert.StringToInt(challengeInstance.goalIndex, out goalIndex, true);
		goalIndex = (int)challenge.TeirValues[goalIndex];

		m_PanelManager.BringIn("ChallengeUnlockDialog");
		m_ChallengeUnlockAttachmentNameText.SetLocalizedTextAndTag(mod.name);
		m_ChallengeUnlockChallengeNameText.SetLocalizedTextAndTag(challenge.LocalizedNameTag());
		m_ChallengeUnlockChallengeDescriptionText.Text = challenge.LocalizedDescription(""+goalIndex, weapon == null ? "?" : weapon.name);

		// The icon is set only if the UIChallengesLogic icon cache is loaded at this moment.
		UIChallengesLogic.Instance.LoadChallengeIcon(challenge, m_ChallengeUnlockChallengeImage);
	}
}
