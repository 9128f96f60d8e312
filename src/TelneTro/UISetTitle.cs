using UnityEngine;

namespace TelneTro
{
	/// <summary>
	/// UI set title.
	/// 
	/// Set the title from the inspector with a localization key.
	/// </summary>
	public class UISetTitle : MonoBehaviour
	{
		/// <summary>
		/// The localization key.
		/// </summary>
		public string	localizationKey;

		/// <summary>
		/// The should show on enable flag.
		/// </summary>
		public bool		showOnEnable	= true;

		/// <summary>
		/// Raises the enable event.
		/// </summary>
		private void OnEnable
		(
		)
		{
			// A null key keeps the current title and only changes its visibility.
			if (localizationKey != null)
			{
				UITitleController.Instance.SetTitleAndShow(localizationKey, showOnEnable);
			}
			else
			{
				UITitleController.Instance.ShowTitle(showOnEnable);
			}
		}
	}
}
