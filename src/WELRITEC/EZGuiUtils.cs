namespace WELRITEC
{
	public static class EZGuiUtils
	{
		/// <summary>
		/// Makes the list place and clip its items now, at its current scroll position, so code in
		/// the same frame sees the final item positions.
		/// </summary>
		public static void ForceScrollListUpdate( UIScrollList list )
		{
			list.RepositionItems();
			list.ScrollPosition = list.ScrollPosition;
		}
	}
}
