/*
 * On a matching platform, resizes the SpriteRoot on this GameObject. It can grow the current width
 * and height by offsets and can also impose a fixed size. A missing component only logs an error
 * before the base class moves the object and may remove itself.
 */
using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjusterSpriteRoot : UIAdjuster
	{
		public bool usePlatformSize;
		
		public float sizeWidthOffset;
		
		public float sizeHeightOffset;
		
		public bool useSetSize;
		
		public float sizeWidth;
		
		public float sizeHeight;
		
		protected override void runAdjustment()
		{
			if (this.shouldDoAdjustment())
			{
				SpriteRoot spriteRoot = base.transform.GetComponent<SpriteRoot>();
				if (spriteRoot == null)
				{
					UnityEngine.Debug.LogError(string.Concat(new object[] { base.GetType(), " - SpriteText not found in ", base.gameObject.name, "." }));
				}
				else
				{
					if (this.usePlatformSize)
					{
						spriteRoot.SetSize(spriteRoot.width + this.sizeWidthOffset, spriteRoot.height + this.sizeHeightOffset);
					}
					// This runs after the offset step, so the fixed size wins when both flags are
					// set. For example, a 100x50 sprite with offsets 10,5 and a set size of 80x40
					// ends at 80x40.
					if (this.useSetSize)
					{
						spriteRoot.SetSize(this.sizeWidth, this.sizeHeight);
					}
				}
			}
			base.runAdjustment();
		}
	}
}
