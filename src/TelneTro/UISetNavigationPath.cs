using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace TelneTro
{
	/// <summary>
	/// UI set navigation path.
	/// 
	/// Set the navigation path from the inspector with a list of strings.
	/// </summary>
	public class UISetNavigationPath : MonoBehaviour
	{
		/// <summary>
		/// The path components.
		/// </summary>
		public List<string>	pathComponents;

		/// <summary>
		/// True if the last path component should be used as a title.
		/// </summary>
		public bool			useLastPathComponentAsTitle;

		/// <summary>
		/// The should show on enable flag.
		/// </summary>
		public bool			showOnEnable			= true;

		/// <summary>
		/// The ignore initial enable. This is so the navigation path will not
		/// try to put up the nav path when backing out from playing.
		/// </summary>
		public bool			ignoreInitialEnable		= true;

		/// <summary>
		/// Determines whether this instance is first enabled.
		/// </summary>
		private bool		m_isFirstEnable			= true;

		/// <summary>
		/// Raises the enable event.
		/// </summary>
		private void OnEnable
		(
		)
		{
			// Do we ignore the initial enable?
			if (ignoreInitialEnable && m_isFirstEnable)
			{
				// Only the very first enable is skipped. Every later enable updates the path.
				m_isFirstEnable = false;
				return;
			}

			// Set the path
			UpdatePath();
		}

		/// <summary>
		/// Updates the path.
		/// </summary>
		internal void UpdatePath
		(
		)
		{
			// A null or empty list leaves the current path text in place and only changes its
			// visibility.
			if (pathComponents != null && pathComponents.Count > 0)
			{
				// The method is passed rather than its result, so the controller can rebuild the
				// path when the language changes.
				UINavigationPathController.Instance.SetNavPathAndShow(NavPathForCurrentLanguage, showOnEnable);
				if (useLastPathComponentAsTitle)
				{
					// The raw last component is passed as a localization tag, and the title
					// controller looks up its text.
					UITitleController.Instance.SetTitleAndShow(pathComponents[pathComponents.Count-1], showOnEnable);
				}
			}
			else
			{
				UINavigationPathController.Instance.ShowNavPath(showOnEnable);
			}
		}

		/// <summary>
		/// Gets the nav path for current language.
		/// </summary>
		/// <returns>The nav path for current language.</returns>
		private string NavPathForCurrentLanguage
		(
		)
		{
			string			pathComponent				= string.Empty;
			StringBuilder	navigationPathText			= new StringBuilder();
			for (int i=0; i<pathComponents.Count; i++)
			{
				// Build each.
				pathComponent = pathComponents[i];
				navigationPathText.Append(LocalizationManager.Instance.GetStringByTag(pathComponent));
				// The separator goes only between components, so three tags give "A > B > C" in
				// localized text.
				if (i != pathComponents.Count - 1)
				{
					navigationPathText.Append(UINavigationPathController.NAV_PATH_SEP);
				}
			}

			return navigationPathText.ToString();
		}
	}
}
