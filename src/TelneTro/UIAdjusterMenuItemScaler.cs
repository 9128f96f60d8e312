/*
 * On a matching platform, sets the local x and y scale to a fixed 1.24 and keeps z. The base class
 * then moves the object and may remove itself.
 */
using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjusterMenuItemScaler : UIAdjuster
	{
		private float xScale = 1.24f;
		
		private float yScale = 1.24f;
		
		protected override void runAdjustment()
		{
			if (this.shouldDoAdjustment())
			{
				Vector3 vector = base.gameObject.transform.localScale;
				vector.x = this.xScale;
				vector.y = this.yScale;
				base.transform.localScale = vector;
			}
			base.runAdjustment();
		}
	}
}
