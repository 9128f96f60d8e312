using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjusterScrollList : UIAdjuster
	{
		/// <summary>
		/// The viewable-area values are added to the current area; spacing values replace the
		/// current ones.
		/// </summary>
		public bool useScrollListViewableAreaOffset;
		
		public float scrollListViewableAreaXOffset;
		
		public float scrollListViewableAreaYOffset;
		
		public bool setItemSpacing;
		
		public float itemSpacing;
		
		public bool setSpacingAtEnds;
		
		public float extraEndSpacing;
		
		protected override void runAdjustment()
		{
			bool flag = this.shouldDoAdjustment();
			if (flag)
			{
				UIScrollList uIScrollList = base.gameObject.GetComponent<UIScrollList>();
				if (uIScrollList == null)
				{
					// Even with no list, the base call still moves the object and may remove this
					// adjuster.
					UnityEngine.Debug.LogError(string.Concat(new object[] { base.GetType(), " - UIScrollList not found in ", base.gameObject.name, "." }));
				}
				else
				{
					if (this.useScrollListViewableAreaOffset)
					{
						Vector2 vector2 = uIScrollList.viewableArea;
						vector2.x += this.scrollListViewableAreaXOffset;
						vector2.y += this.scrollListViewableAreaYOffset;
						uIScrollList.viewableArea = vector2;
					}
					if (this.setItemSpacing)
					{
						uIScrollList.itemSpacing = this.itemSpacing;
					}
					if (this.setSpacingAtEnds)
					{
						uIScrollList.extraEndSpacing = this.extraEndSpacing;
					}
				}
			}
			// Runs last, after the list changes.
			base.runAdjustment();
		}
	}
}
