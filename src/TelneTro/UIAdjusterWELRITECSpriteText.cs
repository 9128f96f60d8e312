/*
 * On a matching platform, updates the WELRITECSpriteText on this GameObject. The character size
 * goes through AdjustInitialCharacterSize, and the maximum width can also be set, each behind its
 * own flag. A missing component only logs an error, and the base class then moves the object and
 * may destroy this adjuster.
 */
using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjusterWELRITECSpriteText : UIAdjuster
	{
		public bool usePlatformTextSize;
		
		public float platformCharacterSize;
		
		public bool usePlatformMaxTextWidth;
		
		public float platformMaxTextWidth;
		
		protected override void runAdjustment()
		{
			if (this.shouldDoAdjustment())
			{
				WELRITECSpriteText welriTecSpriteText = base.transform.GetComponent<WELRITECSpriteText>();
				if (welriTecSpriteText == null)
				{
					UnityEngine.Debug.LogError(string.Concat(new object[] { base.GetType(), " - SpriteText not found in ", base.gameObject.name, "." }));
				}
				else
				{
					if (this.usePlatformTextSize)
					{
						welriTecSpriteText.AdjustInitialCharacterSize(this.platformCharacterSize);
					}
					if (this.usePlatformMaxTextWidth)
					{
						welriTecSpriteText.SetMaxWidth(this.platformMaxTextWidth);
					}
				}
			}
			base.runAdjustment();
		}
	}
}
