/*
 * On a matching platform, sets only the local y scale and leaves x and z untouched. It then runs
 * the base adjustment.
 */
using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjusterYScale : UIAdjuster
	{
		public float yScale = 1f;
		
		protected override void runAdjustment()
		{
			if (this.shouldDoAdjustment())
			{
				Vector3 scale = base.gameObject.transform.localScale;
				scale.y = this.yScale;
				base.transform.localScale = scale;
			}
			base.runAdjustment();
		}
	}
}
