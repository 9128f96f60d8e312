/*
 * Shows a timed banner for match and round results. ShowDialog picks a localized tag and colour
 * for each event, tints the text, the edges and a cursor block, and starts a timer. Update blinks
 * the block and hides the dialog after m_DisplayTimeInSecs, and clicking the background mask hides
 * it sooner. The live instance is reached through Instance, which is set in Awake.
 */
using WELRITEC;
using UnityEngine;

namespace TelneTro
{
	public class MatchEventDialog : MonoBehaviour
	{
		public enum MatchEvent
		{
			MATCH_WIN,
			MATCH_LOSS,
			MATCH_DRAW,
			ROUND_WIN,
			ROUND_LOSS,
			ROUND_DRAW,
			HALFTIME,
		};
		
		bool m_IsCurrentlyVisible = false;
	
		public GameObject quadBlockGO;
		public LocalizedSpriteText descriptionText;
		
		public float m_DisplayTimeInSecs;
		
		public Color m_VictoryColour;
		public Color m_NeutralColour;
		public Color m_DrawColour;
		public Color m_LossColour;
		
		UIStateToggleBtn middleEdge;
		UIStateToggleBtn bottomEdge;
		UIStateToggleBtn topEdge;
		
		GameObject m_BackgroundMask;
		
		public float BLINK_PERIOD = 0.5f;
		float m_initialTextSize = 0.6f;
		bool m_quadState = true;
		float m_lastTime;
		float m_initialQuadWidth = 0.25f;
		float m_initialQuadHeight = 0.5f;
		
		float initialDisplayTime = -1;
		
		private MatchEventDialog() {
		}
		
		/// <summary>
		/// Set in Awake, so the most recently awoken dialog wins; it is null before any Awake.
		/// </summary>
		private static MatchEventDialog	sMatchEventDialog = null;
		static public MatchEventDialog Instance
		{
			get
			{
				return sMatchEventDialog;
			}
		}
		
		public bool IsCurrentlyVisible 
		{
			get
			{
				return m_IsCurrentlyVisible;
			}
		}
		
		void Awake() {
			sMatchEventDialog = this;
			
			middleEdge = transform.Find("BGMiddle").GetComponent<UIStateToggleBtn>();
			bottomEdge = transform.Find("BGMiddle/BGBottom").GetComponent<UIStateToggleBtn>();
			topEdge = transform.Find("BGMiddle/BGTop").GetComponent<UIStateToggleBtn>();
			m_BackgroundMask = transform.Find("BGMask").gameObject;
			m_BackgroundMask.GetComponent<UIStateToggleBtn>().AddButtonActionDelegate(DismissWindow);
		}
		
		// Use this for initialization
		public void Start () {
			// Deactivating here keeps the dialog hidden until ShowDialog activates it, and
			// OnEnable and OnDisable then tie the language callback to visibility.
			gameObject.SetActive(false);
			
			descriptionText.SetCharacterSize(m_initialTextSize);
		}
		
		void OnEnable()
		{
			LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
		}
		
		void OnDisable()
		{
			LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
		}
		
		public void ShowDialog( MatchEvent matchEvent) 
		{
			UILogic.getInstance().DismissYouAreDead();
			initialDisplayTime = Time.time;
			gameObject.SetActive(true);
			m_IsCurrentlyVisible = true;

			descriptionText.SetLocalizedTextAndTag(GetLocalizationTag(matchEvent));
			
			Color buttonColour = GetColourForEvent(matchEvent);
			
			descriptionText.SetColor(buttonColour);
			
			middleEdge.SetColor(buttonColour);
			bottomEdge.SetColor(buttonColour);
			topEdge.SetColor(buttonColour);
			
			quadBlockGO.renderer.material.color = buttonColour;
			
			SetupQuadBlock();
		}
		
		void DismissWindow(IUIObject obj)
		{
			m_IsCurrentlyVisible = false;
			gameObject.SetActive(false);
			// -1 marks that no timer is running, so Update stops checking for auto-dismiss. Update
			// passes null here, so obj must not be used.
			initialDisplayTime = -1;
		}
		
		string GetLocalizationTag(MatchEvent matchEvent)
		{
			switch (matchEvent)
			{
			case MatchEvent.HALFTIME:
				return "GAMESTATE_HALFTIME";
			case MatchEvent.ROUND_WIN:
				return "GAMEMODE_ROUND_WIN";
			case MatchEvent.ROUND_LOSS:
				return "GAMEMODE_ROUND_LOSS";
			case MatchEvent.ROUND_DRAW:
				return "GAMEMODE_ROUND_DRAW";
			case MatchEvent.MATCH_WIN:
				return "GAMEMODE_VICTORY";
			case MatchEvent.MATCH_LOSS:
				return "GAMEMODE_DEFEATED";
			case MatchEvent.MATCH_DRAW:
			// Any value not listed falls back to the draw text, matching the colour fallback
			// below.
			default:
				return "GAMEMODE_DRAW";
			}
		}
		
		Color GetColourForEvent(MatchEvent matchEvent)
		{
			switch (matchEvent)
			{
			case MatchEvent.HALFTIME:
				return m_NeutralColour;
			case MatchEvent.ROUND_WIN:
				return m_VictoryColour;
			case MatchEvent.ROUND_LOSS:
				return m_LossColour;
			case MatchEvent.ROUND_DRAW:
				return m_DrawColour;
			case MatchEvent.MATCH_WIN:
				return m_VictoryColour;
			case MatchEvent.MATCH_LOSS:
				return m_LossColour;
			case MatchEvent.MATCH_DRAW:
			default:
				return m_DrawColour;
			}
		}
		
		private void LocalizationLanguageChanged(Language lang)
		{
			// Re-places the block against the newly laid out text.
			SetupQuadBlock();
		}
		
		public void Update()
		{
			float currentTime = Time.time;
			// Blinks every 0.5 s while active. m_lastTime starts at 0, so the first frame usually
			// toggles at once.
			if(currentTime - m_lastTime >= 0.5f)
			{
				toggleQuadBlock();
				m_lastTime = currentTime;
			}
			
			if (initialDisplayTime != -1 && currentTime - initialDisplayTime >= m_DisplayTimeInSecs)
			{
				DismissWindow(null);
			}
		}
		
		void SetupQuadBlock()
		{
			// Example: a character size of 0.9 gives scale 1.5 and a 0.375 by 0.75 block, placed
			// one block width left of the first character and raised in proportion to the
			// character size.
			float scale = (descriptionText.characterSize / m_initialTextSize);
			Vector3 newScale = new Vector3(m_initialQuadWidth * scale, m_initialQuadHeight * scale, 1);
			Vector3 textPosition = descriptionText.GetInsertionPointPos(0);
			Vector3 newQuadBlockPosition = new Vector3( textPosition.x - newScale.x, textPosition.y + descriptionText.characterSize*0.635f, textPosition.z );
			
			quadBlockGO.transform.localScale = newScale;
			quadBlockGO.transform.position = newQuadBlockPosition;
		}
		
		void toggleQuadBlock()
		{
			m_quadState = !m_quadState;
			quadBlockGO.SetActive(m_quadState);
		}
	}
}
