using System;
using UnityEngine;

namespace TelneTro
{
	/// <summary>
	/// UI navigation path controller.
	/// 
	/// Provides visual context to where the player has navigated in the frontend.
	/// </summary>
	public class UINavigationPathController : TextAnimation
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static UINavigationPathController sUINavigationPathController = null;

		/// <summary>
		/// The navigation path separator.
		/// </summary>
		public const string NAV_PATH_SEP = " > ";


		/// <summary>
		/// The text widget.
		/// </summary>
		public SpriteText text;



		/// <summary>
		/// The nav path for current lanugage delegate.
		/// </summary>
		private NavPathForCurrentLanguageDelegate	m_currentNavPathDel;



		/// <summary>
		/// Registers this object as the singleton instance.
		/// </summary>
		private UINavigationPathController ()
		{
			// Instance returns whichever controller was constructed last, and is null until one
			// has been.
			sUINavigationPathController = this;
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance reference.</value>
		public static UINavigationPathController Instance
		{
			get
			{
				return sUINavigationPathController;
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
			SetNavPath(LocalizationManager.Instance.GetStringByTag("MAIN MENU"), true);
			// The initial path is set without a delegate, so this callback leaves it as it is when
			// the language changes.
			LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LanguageChanged);
		}

		/// <summary>
		/// Shows the nav path.
		/// </summary>
		/// <param name="show">If set to <c>true</c> show.</param>
		public void ShowNavPath
		(
			bool	show
		)
		{
			gameObject.SetActive(show);
		}

		/// <summary>
		/// Sets the nav path.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="animate">If set to <c>true</c> animate.</param>
		private void SetNavPath
		(
			string	path,
			bool	animate
		)
		{
			// Set the text!
			text.Text = path.ToUpper();

			// animate?
			if (animate)
			{
				// Set the string and flip!
				StringToAnimate = text.Text;
				// StringToAnimate is assigned before Reset, so the restarted animation runs on the
				// new upper-cased text.
				Reset();
			}
		}

		/// <summary>
		/// Sets the nav path.
		/// </summary>
		/// <param name="path">Path.</param>
		public void SetNavPathAndShow
		(
			string	path,
			bool	show
		)
		{
			// Clearing the delegate stops LanguageChanged from replacing this fixed string with an
			// earlier screen's path. A fixed path keeps the language it was set in.
			m_currentNavPathDel = null;
			SetNavPath(path, true);
			ShowNavPath(show);
		}

		/// <summary>
		/// Sets the nav path.
		/// </summary>
		/// <param name="pathDel">Path delegate.</param>
		/// <param name="show">If set to <c>true</c> show.</param>
		public void SetNavPathAndShow
		(
			NavPathForCurrentLanguageDelegate	pathDel,
			bool								show = true
		)
		{
			// A null delegate is stored as well. That turns off re-localization and leaves the
			// current text unchanged, so only visibility changes.
			m_currentNavPathDel = pathDel;
			if (m_currentNavPathDel != null)
			{
				// Set our path
				SetNavPath(m_currentNavPathDel(), true);
			}
			ShowNavPath(show);
		}

		/// <summary>
		/// Languages the changed.
		/// </summary>
		/// <param name="lang">Lang.</param>
		private void LanguageChanged
		(
			Language	lang
		)
		{
			// On a language change the text is rebuilt but not animated.
			if (m_currentNavPathDel != null)
			{
				// Set our path
				SetNavPath(m_currentNavPathDel(), false);
			}
		}

		/// <summary>
		/// Builds the nav path for the current language.
		/// </summary>
		public delegate string NavPathForCurrentLanguageDelegate();
	}
}
