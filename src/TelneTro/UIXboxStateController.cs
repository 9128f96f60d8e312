using System;
using UnityEngine;

namespace TelneTro
{
	/// <summary>
	/// Shows the console connection and game state as a localized, upper-case label, worked out
	/// again every frame.
	/// </summary>
	public class UIXboxStateController : MonoBehaviour
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static UIXboxStateController sUIXboxStateController = null;

		/// <summary>
		/// The text widget.
		/// </summary>
		public LocalizedSpriteText	text;



		/// <summary>
		/// Registers this object as the singleton instance.
		/// </summary>
		private UIXboxStateController ()
		{
			sUIXboxStateController = this;
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance reference.</value>
		public static UIXboxStateController Instance
		{
			get
			{
				return sUIXboxStateController;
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
			SetText("DISCONNECTED");
		}

		/// <summary>
		/// Sets the text.
		/// </summary>
		/// <param name="localizeTag">Localize tag.</param>
		private void SetText
		(
			string			localizeTag
		)
		{
			SetText(localizeTag, null);
		}

		/// <summary>
		/// Sets the text.
		/// </summary>
		/// <param name="localizeTag">Localize tag.</param>
		/// <param name="formatArg">Format arg.</param>
		private void SetText
		(
			string			localizeTag,
			object			formatArg
		)
		{
			// Set the text!
			text.Tag = localizeTag;
			// A null argument selects the lookup with no format argument.
			if (formatArg == null)
			{
				text.Text = LocalizationManager.Instance.GetStringByTag(localizeTag).ToUpper();
			}
			else
			{
				text.Text = LocalizationManager.Instance.GetStringByTag(localizeTag, formatArg).ToUpper();
			}
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update
		(
		)
		{
			// This runs every frame and looks the string up each time, so the label follows
			// language changes without a callback.
			if (XboxConnectionManager.Instance.isConnectedToGameTitle)
			{
				switch(GameState.Instance.CurrentState)
				{
					case GameState.State.Lobby:
						SetText("LOBBY");
						break;
					case GameState.State.Loading:
						SetText("LOADING");
						break;
					case GameState.State.Playing:
						// The game mode's name is itself a localization tag. An unknown or empty
						// mode falls back to plain PLAYING.
						if (!string.IsNullOrEmpty(GameState.Instance.CurrentGameMode))
						{
							GameMode gameMode = UniverseDataManager.Instance.GetGameMode(GameState.Instance.CurrentGameMode);
							if (gameMode != null)
							{
								SetText("PLAYING GAME MODE", LocalizationManager.Instance.GetStringByTag(gameMode.name));
							}
							else
							{
								SetText("PLAYING");
							}
						}
						else
						{
							SetText("PLAYING");
						}
						break;
					case GameState.State.Offline:
						// Offline has three cases: the title is running with this device as the
						// secondary device, the title is not running, or neither of these.
						if (XboxConnectionManager.Instance.IsConnectedToRunningTitle && GameState.Instance.CurrentDeviceState == GameState.XboxDeviceState.SecondaryDevice)
						{
							SetText("SECONDARY DEVICE");
						}
						else if (!XboxConnectionManager.Instance.IsConnectedToRunningTitle)
						{
							SetText("TELNETRO NOT RUNNING");
						}
						else
						{
							SetText("DISCONNECTED");
						}
						break;
					case GameState.State.MainMenu:
						SetText("MAIN MENU");
						break;
					default:
						SetText("DISCONNECTED");
						break;
				}
			}
			else
			{
				SetText("DISCONNECTED");
			}
		}
	}
}
