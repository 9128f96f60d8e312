/*
 * On a matching platform, retunes the UIScrollList on the same GameObject. Separate flags shift
 * the viewable area by offsets and overwrite item spacing and end spacing with fixed values. A
 * missing list only logs an error, and the base position adjustment and self-removal run either
 * way.
 */
using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjusterScrollList : UIAdjuster
	{
		public bool useScrollListViewableAreaOffset;
		
		public float scrollListViewableAreaXOffset;
		
		public float scrollListViewableAreaYOffset;
		
		public bool setItemSpacing;
		
		public float itemSpacing;
		
		public bool setSpacingAtEnds;
		
		public float extraEndSpacing;
		
		protected override void runAdjustment()
		{
			if (this.shouldDoAdjustment())
			{
				UIScrollList scrollList = base.gameObject.GetComponent<UIScrollList>();
				if (scrollList == null)
				{
					UnityEngine.Debug.LogError(string.Concat(new object[] { base.GetType(), " - UIScrollList not found in ", base.gameObject.name, "." }));
				}
				else
				{
					if (this.useScrollListViewableAreaOffset)
					{
						// The viewable area is read into a local vector, shifted, and assigned
						// back whole. With offsets 10 and -5, an area of 300x200 becomes 310x195.
						Vector2 viewableArea = scrollList.viewableArea;
						viewableArea.x += this.scrollListViewableAreaXOffset;
						viewableArea.y += this.scrollListViewableAreaYOffset;
						scrollList.viewableArea = viewableArea;
					}
					if (this.setItemSpacing)
					{
						scrollList.itemSpacing = this.itemSpacing;
					}
					if (this.setSpacingAtEnds)
					{
						scrollList.extraEndSpacing = this.extraEndSpacing;
					}
				}
			}
			base.runAdjustment();
		}
	}
}
