/*
 * Blinks a block beside the localized you-are-dead text. Start sets the text and character size
 * and positions the block. Update toggles the block every 0.5 s, and language changes re-position
 * it with the same sizing the match dialog uses.
 */
using WELRITEC;
using UnityEngine;

namespace TelneTro
{
	public class QuadBlockAnimation : MonoBehaviour
	{
		public GameObject quadBlockGO;
		
		public string youAreDeadString;
		public SpriteText youAreDeadPanelText;
		
		public float BLINK_PERIOD = 0.5f;
		float m_initialTextSize = 0.6f;
		bool m_quadState = true;
		float m_lastTime;
		float m_initialQuadWidth = 0.25f;
		float m_initialQuadHeight = 0.5f;
		
		// Use this for initialization
		public void Start () {
			// The text is fetched only here; a later language change moves the block but does not
			// refetch this string.
			youAreDeadPanelText.Text = LocalizationManager.Instance.GetStringByTag(youAreDeadString);

			youAreDeadPanelText.SetCharacterSize(m_initialTextSize);

			SetupQuadBlock();
		}
		
		void OnEnable()
		{
			LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
		}
		
		void OnDisable()
		{
			LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
		}
		
		private void LocalizationLanguageChanged(Language lang)
		{
			SetupQuadBlock();
		}
		
		public void Update() {
			// Create a cursor
			float currentTime = Time.time;
			if(currentTime - m_lastTime >= 0.5f)
			{
				toggleQuadBlock();
				m_lastTime = currentTime;
			}
		}
		
		void SetupQuadBlock()
		{
			// Block size follows the ratio of current to initial character size, which is 0.6
			// after Start, so at that size the block is 0.25 by 0.5.
			float scale = (youAreDeadPanelText.characterSize / m_initialTextSize);
			Vector3 newScale = new Vector3(m_initialQuadWidth * scale, m_initialQuadHeight * scale, 1);
			Vector3 textPosition = youAreDeadPanelText.GetInsertionPointPos(0);
			Vector3 newQuadBlockPosition = new Vector3( textPosition.x - newScale.x, textPosition.y + youAreDeadPanelText.characterSize*0.635f, textPosition.z );
			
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
