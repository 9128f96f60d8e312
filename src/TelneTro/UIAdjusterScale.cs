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
			bool flag = this.shouldDoAdjustment();
			// With useScale false, only the base position step runs.
			if (flag && this.useScale)
			{
				Vector3 vector = base.gameObject.transform.localScale;
				vector.x = this.xScale;
				vector.y = this.yScale;
				vector.z = this.zScale;
				base.transform.localScale = vector;
			}
			base.runAdjustment();
		}
	}
}
