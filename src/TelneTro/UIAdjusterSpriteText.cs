/*
 * On a matching platform, updates the SpriteText on this GameObject. It can set the character size
 * and the maximum text width to the configured values. Without the component it logs an error, and
 * either way the base class then applies its position change and may remove itself.
 */
using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjusterSpriteText : UIAdjuster
	{
		public bool usePlatformTextSize;
		
		public float platformCharacterSize;
		
		public bool usePlatformMaxTextWidth;
		
		public float platformMaxTextWidth;
		
		protected override void runAdjustment()
		{
			if (this.shouldDoAdjustment())
			{
				SpriteText spriteText = base.transform.GetComponent<SpriteText>();
				if (spriteText == null)
				{
					UnityEngine.Debug.LogError(string.Concat(new object[] { base.GetType(), " - SpriteText not found in ", base.gameObject.name, "." }));
				}
				else
				{
					if (this.usePlatformTextSize)
					{
						spriteText.SetCharacterSize(this.platformCharacterSize);
					}
					if (this.usePlatformMaxTextWidth)
					{
						spriteText.SetMaxWidth(this.platformMaxTextWidth);
					}
				}
			}
			base.runAdjustment();
		}
	}
}
