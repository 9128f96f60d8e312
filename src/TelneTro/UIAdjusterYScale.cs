using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjusterYScale : UIAdjuster
	{
		public float yScale = 1f;
		
		/// <summary>
		/// Changes only y; x and z keep their values.
		/// </summary>
		protected override void runAdjustment()
		{
			bool flag = this.shouldDoAdjustment();
			if (flag)
			{
				Vector3 vector = base.gameObject.transform.localScale;
				vector.y = this.yScale;
				base.transform.localScale = vector;
			}
			base.runAdjustment();
		}
	}
}
