using System;
using UnityEngine;

namespace TelneTro
{
	/// <summary>
	/// UI Title controller.
	/// 
	/// Provides visual context to what else exists in the current navigation area/group.
	/// </summary>
	public class UITitleController : MonoBehaviour
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static UITitleController sUITitleController = null;

		/// <summary>
		/// The text widget.
		/// </summary>
		public LocalizedSpriteText	text;



		/// <summary>
		/// Registers this object as the singleton instance.
		/// </summary>
		private UITitleController ()
		{
			// Instance returns whichever controller was constructed last, and is null until one
			// has been.
			sUITitleController = this;
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance reference.</value>
		public static UITitleController Instance
		{
			get
			{
				return sUITitleController;
			}
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake
		(
		)
		{
			// initialise
			SetTitle("MAIN MENU");
		}

		/// <summary>
		/// Shows the title.
		/// </summary>
		/// <param name="show"><c>true</c> if the title should be shown.</param>
		public void ShowTitle
		(
			bool		show
		)
		{
			gameObject.SetActive(show);
		}

		/// <summary>
		/// Sets the title.
		/// </summary>
		/// <param name="localizeTag">Localize tag.</param>
		private void SetTitle
		(
			string			localizeTag
		)
		{
			// The lookup is skipped when the tag is unchanged. The title is then not refreshed,
			// even if the language changed since it was set. The null check makes the first
			// assignment always set the text.
			if (text.Tag == null || !localizeTag.Equals(text.Tag))
			{
				// Set the text!
				text.Tag = localizeTag;
				// The stored text is upper-case, whatever the localized string's case.
				text.Text = LocalizationManager.Instance.GetStringByTag(localizeTag).ToUpper();
			}
		}

		/// <summary>
		/// Sets the title and show.
		/// </summary>
		/// <param name="localizeTag">Localize tag.</param>
		/// <param name="show">Show.</param>
		public void SetTitleAndShow
		(
			string			localizeTag,
			bool			show = true
		)
		{
			SetTitle(localizeTag);
			ShowTitle(show);
		}
	}
}
