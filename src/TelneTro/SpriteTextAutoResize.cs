using UnityEngine;

namespace TelneTro
{
	public class SpriteTextAutoResize : MonoBehaviour
	{
		
		private SpriteText spriteText;
		float m_initialTextSize;
		
		// Use this for initialization
		public void Start () {

			
			spriteText = gameObject.GetComponent<SpriteText>();
			// The inspector size is the largest size tried.
			m_initialTextSize = spriteText.characterSize;
			
			SetupSpriteTextSize();
		}
		
		void SetupSpriteTextSize()
		{
			float newScale = m_initialTextSize;
			
			spriteText.SetCharacterSize(newScale);
			
			int lineCount = spriteText.GetDisplayLineCount();
			
			// Shrinks by 0.05 per step, keeping the size above zero, until the text displays on one line.
			while (lineCount > 1 && newScale > 0.05f)
			{
				newScale -= 0.05f;
			
				spriteText.SetCharacterSize(newScale);
			
				lineCount = spriteText.GetDisplayLineCount();
			}
		}
	}
}
