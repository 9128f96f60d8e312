/*
 * Runs a one-shot boot sequence. Start types a localized message into bootText one character at a
 * time. Once typing ends and a delay passes, Update slides the text background down in fixed steps
 * while a mask uncovers the UI lines. It then fades the UI lines background and destroys the
 * object. A zero in m_revealUiLinesStartTime or m_fadeStartTime means that phase is idle. While
 * the object lives, the shared UI lines object sits at this object's depth, and it is put back on
 * destroy or Abort.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;

public class PilotToTitanTransition : MonoBehaviour {
	
	public SpriteText bootText;
	public GameObject textBG;
	public GameObject uiLinesBG;
	public GameObject teamIcon;
	public Animation centerGroupAnimation;
	public HoloDistortion teamIconDistortion;
	
	
	private GameObject m_uiLines;
	private StringBuilder m_stringToLoad;
	private float m_totalNumOfCharsToPrint;
	private float m_revealUiLinesStartTime;
	private float m_fadeStartTime;
	
	public float TEXT_PRINT_TOTAL_TIME = 2.0f;
	public float TEXT_DELAY_AFTER_PRINT_TIME = 0.5f;
	public float UILINES_REVEAL_TOTAL_TIME=1.0f;
	public float UILINES_REVEAL_STEP_SIZE = 0.1f;
	public float FADE_TOTAL_TIME = 0.5f;
	
	private bool UILinesRevealed;
	private float m_originalUiLinesZ = -25.79647f;
	
	// Use this for initialization
	void Start () 
	{
		emergencyTransitionCheck();
		Vector3 pos = transform.position;
		pos.x = 0;
		transform.position = pos;
		
		bootText.Text = string.Empty;
	
		object playerClassName = TelneTro.LocalizationManager.Instance.GetStringByTag(TelneTro.GameState.Instance.CurrentPlayerClass.ToString());
		m_stringToLoad = new StringBuilder(TelneTro.LocalizationManager.Instance.GetStringByTag("Boot Titan Text", playerClassName));
		// Captured before printing starts, so each character's delay stays the same while
		// m_stringToLoad shrinks.
		m_totalNumOfCharsToPrint = m_stringToLoad.Length;
	
		m_uiLines = GameObject.Find("UIManager/MainPanelManager/MainFlowPanel/UILines");
		if (m_uiLines == null)
		{
			Debug.LogError("m_uiLines is null");
		}
		else
		{
			pos = m_uiLines.transform.position;
			pos.z = transform.position.z;
			m_uiLines.transform.position = pos;
		}
		
	
		// Replaces any inspector value of teamIcon, so a child must exist at this path.
		teamIcon = transform.Find("CenterGroup/TeamIcon").gameObject;
		
		PrintBootText();
		DisplayTeamIcon();
		
	}
	
	void OnDestroy()
	{
		restoreUILinePosition();
	}
	
	void restoreUILinePosition()
	{
		if (m_uiLines != null)
		{
			Vector3 pos = m_uiLines.transform.position;
			pos.z = m_originalUiLinesZ;
			m_uiLines.transform.position = pos;
		}
	}
	
	public void Abort()
	{
		restoreUILinePosition();
		// Clearing the fade time stops Update's fade branch, and deactivating stops further frames
		// before Destroy takes effect.
		m_fadeStartTime = 0;
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
		if (m_revealUiLinesStartTime > 0 && Time.time > m_revealUiLinesStartTime)
		{
			// With localScale.y 2, a step of 0.1 and a 1 s reveal, y moves from 0 toward -2 in 0.1
			// jumps, about one every 0.05 s.
			float heightOfBgToCover = -textBG.transform.localScale.y;
			float timeElapsed = Time.time - m_revealUiLinesStartTime;
			
			Vector3 pos = textBG.transform.position;
			pos.y = (Mathf.Floor( (timeElapsed / UILINES_REVEAL_TOTAL_TIME) * heightOfBgToCover / UILINES_REVEAL_STEP_SIZE ) * UILINES_REVEAL_STEP_SIZE);
			textBG.transform.position = pos;
			
			// The flag makes the mask start uncovering only on the first reveal frame.
			if(!UILinesRevealed)
			{
				GetComponent<UILinesMaskScript>().StartUncover(UILINES_REVEAL_TOTAL_TIME);
				UILinesRevealed = true;
			}
			
			if (timeElapsed >= UILINES_REVEAL_TOTAL_TIME)
			{
				m_revealUiLinesStartTime = 0;
				textBG.SetActive(false);
				
				// Hands off to the fade phase on the same frame the reveal finishes.
				m_fadeStartTime = Time.time;
			}
		}
		
		if (m_fadeStartTime > 0)
		{
			centerGroupAnimation.Play();
			// distortion
			teamIconDistortion.distortionAmount = 0.1f;
			teamIconDistortion.triggerDistortionTimer();
			// uilines and descriptions
			float timeElapsed = Time.time - m_fadeStartTime;
			// Example: 0.25 s into a 0.5 s fade gives alpha 0.5, and the object is destroyed once
			// the full fade time has passed.
			float alpha = 1 - timeElapsed/FADE_TOTAL_TIME;
			
			Color c = uiLinesBG.gameObject.renderer.material.color;
			c.a = alpha;
			uiLinesBG.gameObject.renderer.material.color = c;
		
			// destroy
			if (timeElapsed >= FADE_TOTAL_TIME)
			{
				m_fadeStartTime = 0;
				gameObject.SetActive(false);
				Destroy(gameObject);
			}
		}
	}
	
	void PrintBootText()
	{
		// Needs at least one character left, because it reads index 0 unconditionally.
		bootText.Text += m_stringToLoad[0];
		m_stringToLoad.Remove(0,1);
		if (m_stringToLoad.Length > 0)
		{
			// Reschedules itself by method name, so renaming PrintBootText breaks the chain. With
			// 40 characters over 2 s, each step waits 0.05 s.
			Invoke("PrintBootText", TEXT_PRINT_TOTAL_TIME/m_totalNumOfCharsToPrint);	
		}
		else
		{
			m_revealUiLinesStartTime = Time.time + TEXT_DELAY_AFTER_PRINT_TIME;
		}
	}
	
	void DisplayTeamIcon()
	{	
		Texture2D logoTexture = null;
		
		switch (TelneTro.GameState.Instance.CurrentTeam)
		{
		case TelneTro.GameState.Team.IMC:
			logoTexture = 	(Texture2D)Resources.Load("Textures/Factions/imc_logo");
			break;
		case TelneTro.GameState.Team.Militia:
			logoTexture = 	(Texture2D)Resources.Load("Textures/Factions/mcor_logo");
			break;
		case TelneTro.GameState.Team.None:
		default:
			logoTexture = null;
			break;
		}
		
		if(teamIcon != null && logoTexture != null)
		{
			teamIcon.renderer.material.mainTexture = logoTexture;
		}

		Resources.UnloadUnusedAssets();
	}
	
	void emergencyTransitionCheck()
	{
		// Looks the object up by its clone name, so renaming that prefab stops this lookup from
		// matching.
		if (GameObject.Find("TitanToPilotTransitionObjectsPrefab(Clone)") != null)
		{
			Destroy(GameObject.Find("TitanToPilotTransitionObjectsPrefab(Clone)"));
		}
	}
}
