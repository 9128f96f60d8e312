/*
 * When the platform matches and useScale is set, replaces all three local scale values with the
 * configured ones. It then runs the base class position adjustment and self-removal.
 */
using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjusterScale : UIAdjuster
	{
		public bool useScale = true;
		
		public float xScale = 1f;
		
		public float yScale = 1f;
		
		public float zScale = 1f;
		
		protected override void runAdjustment()
		{
			if (this.shouldDoAdjustment() && this.useScale)
			{
				Vector3 scale = base.gameObject.transform.localScale;
				scale.x = this.xScale;
				scale.y = this.yScale;
				scale.z = this.zScale;
				base.transform.localScale = scale;
			}
			base.runAdjustment();
		}
	}
}
