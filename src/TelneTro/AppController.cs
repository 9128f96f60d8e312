using UnityEngine;
using System;
using BrimeVo;

namespace TelneTro
{
	/// <summary>
	/// App Controller.
	/// </summary>
	public class AppController : MonoBehaviour
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		public static AppController sAppController = null;

		/// <summary>
		/// The app's version identifier.
		/// </summary>
		public string	AppVersion			= "-1";



		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance reference.</value>
		public static AppController Instance
		{
			get
			{
				return sAppController;
			}
		}

		private bool _isPaused;
		public bool isPaused
		{
			get { return _isPaused; }
		}

		private bool m_cancelConnectionRetries;
		/// <summary>
		/// When the app starts this may be false, after resources (textures) are loaded it will be true.
		/// </summary>
		public bool isAppControllerStarted;

		/// <summary>
		/// True if the Xbox connection should be restored when the app resumes.
		/// </summary>
		private bool m_reconnectOnResume;

		void Awake()
		{
			// Instance stays null until this Awake runs.
			sAppController = this;
			Application.targetFrameRate = 60;

			// display the Xbox Sandbox ID
			if (!string.IsNullOrEmpty(TFConfig.SANDBOX_ID))
			{
				// Needs AppBackground with the child TelnetroLogo/SandBoxIdText in the scene
				// whenever a sandbox ID is configured.
				GUIText SandBoxIdText = GameObject.Find("AppBackground").transform.Find("TelnetroLogo/SandBoxIdText").GetComponent<GUIText>();
				SandBoxIdText.text = "Xbox Sandbox:" + TFConfig.SANDBOX_ID;
				SandBoxIdText.gameObject.SetActive(true);
			}

			// display the CDN url above the Version number
			if (!string.IsNullOrEmpty(TFConfig.CDN_URL) && TFConfig.CDN_URL != TFConfig.DEFAULT_CDN_URL)
			{
				GUIText CdnUrlText = GameObject.Find("AppBackground").transform.Find("TelnetroLogo/CdnUrlText").GetComponent<GUIText>();
				CdnUrlText.text = "CDN URL:" + TFConfig.CDN_URL;
				CdnUrlText.gameObject.SetActive(true);
			}

			FFBundleManager.IsLoggingTurnOn = false;

			SmartGlassController.Instance.NativeStartup();
			SmartGlassController.Instance.SetMessageReceivedCallback(TelneTroMessageController.Instance.messageReceived);
			SmartGlassController.Instance.NativeVersion();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.DEBUG, "Unity Screen SleepTimeout:" + Screen.sleepTimeout + " (NeverSleep:" + SleepTimeout.NeverSleep + ")");

			TelneTroPersistentDataManager.Instance.LoadPreviouslySavedData();
			TelneTroPersistentDataManager.Instance.RegisterForDataChanges();
			XboxConnectionManager.Instance.AddConnectionLostCallback(ConnectionWasLostCallback);
			XboxConnectionManager.Instance.SetupNetworkConnectionCheck(null);

			// Heartbeat checks start after 10 s and repeat every 10 s. InvokeRepeating finds the
			// method by name, so renaming MonitorHeartBeat stops the checks without any error.
			InvokeRepeating("MonitorHeartBeat", 10.0f, 10.0f);
		}

		void Start()
		{
			// Startup the bundle manager
			FFBundleManager.Instance.LoadAssetManifest(TFConfig.ASSETBUNDLE_URL, OnAssetManifestLoaded, OnAssetManifestLoaded);

			// load up all those Localization file views if localization system is initialized and ready
			LocalizationManager.Instance.AddRootGameObject(GameObject.Find("UIManager"));
			// LocalizeViews covers only objects under these two roots.
			LocalizationManager.Instance.AddRootGameObject(GameObject.Find("AppController"));
			LocalizationManager.Instance.LocalizeViews();

			EndOfGameDataManager.Instance.Init();
			BackButtonController.Instance.Init();
		}

		/// <summary>
		/// Raises the asset manifest loaded event.
		/// </summary>
		private void OnAssetManifestLoaded()
		{
			// This handler is passed for both success and failure, so quality and localization
			// setup run whether or not the manifest loads.
			DeviceQualityController.Instance.OnAssetManifestLoaded();
			LocalizationManager.Instance.OnAssetManifestLoaded();
		}

		/// <summary>
		/// Raises the application pause event.
		/// </summary>
		/// <remarks>
		/// handles the scenario where our app loses focus (focus, unity terms)
		/// or the app's background state changes (aka occluded)
		/// 
		/// Prior to minimizing the app we will disconnect from Xbox:
		/// I know the documentation on ApplicationPause says that
		/// the pause happens at the end of the frame but we did test it,
		/// and the pause occured after we had a snapshot of the statestate
		/// </remarks>
		void OnApplicationPause(bool pauseStatus)
		{
			SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.VERBOSE, GetType() + " OnApplicationPause("+pauseStatus+")");
			_isPaused = pauseStatus;
			if (pauseStatus)
			{
				// app kill, minimize, back, home
				m_reconnectOnResume = XboxConnectionManager.Instance.isConnectedToXbox;
				// Offline is not set for this deliberate disconnect. On resume, the 8 s check
				// decides whether the game goes offline.
				XboxConnectionManager.Instance.DoNotSetOfflineOnDiscconect();
				XboxConnectionManager.Instance.disconnectConnection(null, m_reconnectOnResume);
				// Preferences are flushed here because the app may be killed after pausing without
				// any further callback.
				WELRITEC.PlayerPrefs.Flush();
			}
			else
			{
				// started
				BrimeVo.Invoker.Instance.PurgeMessages();
				// 8 s after resume the game goes offline unless the running title is reachable.
				// This happens whether or not a reconnect was attempted.
				BrimeVo.Invoker.Instance.AddForInvokeLater(8f, () => {
					if (!XboxConnectionManager.Instance.IsConnectedToRunningTitle)
					{
						GameState.Instance.setGameState(GameState.State.Offline);
						SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.INFO, "Did not reconnect to Xbox before timeout.");
					}
					else
					{
						SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.VERBOSE, "Reconnected to Xbox before timeout.");
					}
				});
				if (m_reconnectOnResume)
				{
					XboxConnectionManager.Instance.ReconnectConnection(ReConnectedFromPauseCallback);
				}
			}
		}

		/// <summary>
		/// Update is called once per frame.
		/// </summary>
		void Update ()
		{
		}

		/// <summary>
		/// Connection Was Lost callback. 
		/// This function is called when we lost TCP connections to Xbox and will
		/// attempt to try to reconnect using exponential backoff.
		/// </summary>
		/// <param name="errorStr">Error string.</param>
		private void ConnectionWasLostCallback(string errorStr)
		{
			// Each loss starts a fresh retry sequence that the dialog can cancel.
			m_cancelConnectionRetries = false;
			UILogic.getInstance().TriggerConnectionLostDialog(CancelConnectionRetriesTouched);
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				// when we have internet gone we don't get network notifications all exactly,
				// so with a longer delay reconnecting will get the right intenret state
				RetryConnection(4);
			}
			else
			{
				// With internet reachable the backoff starts at 1 s. Without it, it starts at 4 s.
				RetryConnection(1);
			}
		}

		/// <summary>
		/// Retries the connect to the Xbox.
		/// </summary>
		/// <param name="timeout">timeout in seconds</param>
		private void RetryConnection(float timeout)
		{
			SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.INFO, "Retry connection: " + timeout);
			// Captured before any retry, so the final failure dialog names the console used before
			// the loss.
			SmartGlassConsole lastConnectedConsole = SmartGlassController.Instance.GetLastConnectedConsole();
			BrimeVo.Invoker.Instance.AddForInvokeLater(timeout, () =>
				{
					XboxConnectionManager.Instance.ReconnectConnection((isConnected, error) => {
						SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.VERBOSE, GetType() + ".ReconnectConnection(" + isConnected + "," + error + ")");
						if(isConnected)
						{
							UILogic.getInstance().DismissConnectionLostDialog();
							UILogic.getInstance().XBConnectSuccess(false);
						}
						else
						{
							// Delays double until a failed attempt made at 8 s. From 1 s, attempts
							// come after 1, 2, 4 and 8 s, four in all over about 15 s. From 4 s
							// there are two, after 4 and 8 s. Cancelling is checked only after a
							// failed attempt.
							if (timeout < 8 && !m_cancelConnectionRetries)
							{
								RetryConnection(timeout*2);
							}
							else
							{
								XboxConnectionManager.Instance.ClearReconnection();
								UILogic.getInstance().DismissConnectionLostDialog();
								UILogic.getInstance().TriggerXBConnectionLost(lastConnectedConsole, Application.internetReachability == NetworkReachability.NotReachable, error);
							}
						}
					});
				});
		}

		private void CancelConnectionRetriesTouched()
		{
			// Takes effect at the next failed attempt. An attempt already queued still runs, and
			// if it succeeds it still dismisses the dialog.
			m_cancelConnectionRetries = true;
		}

		/// <summary>
		/// Re connected from pause.
		/// </summary>
		/// <param name="isConnected">If set to <c>true</c> is connected.</param>
		/// <param name="error">Error.</param>
		private void ReConnectedFromPauseCallback(bool isConnected, string error)
		{
			SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.VERBOSE, GetType() + ".ReConnectedFromPauseCallback(" + isConnected + "," + error + ")");
		}

		/// <summary>
		/// Games the state changed.
		/// </summary>
		/// <param name="newGameState">New state.</param>
		public void GameStateChanged(GameState.State newGameState)
		{
			UILogic.getInstance().SetMainMenuGameState(newGameState);
			// The map is brought in only in Playing. Every other state dismisses it.
			if (newGameState == GameState.State.Playing)
			{
				MapController.Instance.BringInMap();
			}
			else
			{
				MapController.Instance.DismissMap();
			}
		}

		/// <summary>
		/// Teams the changed.
		/// </summary>
		/// <param name="team">Team.</param>
		public void TeamChanged(GameState.Team team)
		{
			UILogic.getInstance().DisplayTeamIcon();
		}

		/// <summary>
		/// Players the class changed.
		/// </summary>
		/// <param name="newClass">New class.</param>
		public void PlayerClassChanged(GameState.PlayerClass newClass)
		{
			if (newClass == GameState.PlayerClass.Pilot)
			{
				UIPilotTitanHudLogic.Instance.TransitionToPilot();
			}
			else
			{
				UIPilotTitanHudLogic.Instance.PlayerClassChanged(newClass);
				UIPilotTitanHudLogic.Instance.TransitionToTitan();
			}
		}

		/// <summary>
		/// Is a level or a game mode change is scheduled.
		/// </summary>
		private bool m_isLevelOrGameModeChangeScheduled = false;

		public void ScheduleLevelOrGameModeChange()
		{
			// Changes that arrive before the queued request runs share a single update.
			if (m_isLevelOrGameModeChangeScheduled == false)
			{
				m_isLevelOrGameModeChangeScheduled = true;
				BrimeVo.Invoker.Instance.Add(new BrimeVo.Invoker.InvokeRequest(() =>
				{
					// The flag is cleared before the check, so a change made during this update
					// schedules another one.
					m_isLevelOrGameModeChangeScheduled = false;
					if (GameState.Instance.ShouldShowCurrentLevelOnMainMenu())
					{
						UILogic.getInstance().ShowMainMenuMapDescription();
					}
				}));
			}
		}

		public void LevelIdChanged(string levelId)
		{
			BackgroundUILogic.Instance.LevelIdChanged(levelId);
			ScheduleLevelOrGameModeChange();

			// In the event that a level change notification is sent after a game mode has changed, we want to make sure that the UI state still accurately represents the current game state.
			// Example scenario:
			// In CTF we start game -> leave to lobby and it shows "Mode changed to Attrition"
			// Go to a map select view = background image changes, but no text is displayed because in Attrition, we don't display the map description.
			// If user visits MapSelect from the navpath (versus Play Now -> MapSelect), there would be no level description.  This is because both a level change and game mode change happen.
			// The code above will swallow both of those notifications and only fire once.
			UILogic.getInstance().SetMainMenuGameState(GameState.Instance.CurrentState);
		}

		public void GameModeChanged(string gameMode)
		{
			ScheduleLevelOrGameModeChange();
		}

		public void IsPlayerAliveChanged(bool isPlayerAlive)
		{
			if (isPlayerAlive)
			{
				UILogic.getInstance().DismissYouAreDead();
			}
			else if (!MatchEventDialog.Instance.IsCurrentlyVisible)
			{
				// The death screen is not shown over a visible match event dialog.
				UILogic.getInstance().ShowYouAreDead();
			}
		}

		public void ControlsChanged(int[] controls)
		{
			TelneTroHelpControls.Instance.ControlsChanged(controls);
		}

		public void OnDestroy(){
			// Preferences are also flushed when this object is destroyed.
			WELRITEC.PlayerPrefs.Flush();
		}

		/// <summary>
		/// Monitors the heart beat.
		/// </summary>
		private void MonitorHeartBeat()
		{
			TelneTroMessageController.Instance.MonitorHeartBeat();
		}
		
		/// <summary>
		/// The notify startup textures loaded.
		/// </summary>
		public void NotifyStartupTexturesLoaded()
		{
			// The flag is set before the listeners are notified.
			isAppControllerStarted = true;
			UIWeaponsArmoryLogic.Instance.SetUICoreTextureReferences();
			ConfirmRemoteAssetBundleDownloadController.Instance.StartupTextureLoaded();
		}

		/// <summary>
		/// Ends the of game stats updated.
		/// </summary>
		/// <remarks>
		/// If the players score end of game summary is broken
		/// recover by showing summary after assets have been
		/// downloaded for them.
		/// </remarks>
		public void EndOfGameStatsUpdated()
		{
			// Recovery needs both a summary event and a lobby entry after playing. Showing the
			// panel then clears both.
			if (GameState.Instance.GameSummaryEvent && GameState.Instance.LobbyAfterPlaying)
			{
				ShowEOGStatsPanel();
			}
		}

		/// <summary>
		/// Games the summary event.
		/// </summary>
		/// <remarks>
		/// Assumes that if we end up at this event
		/// the Players score End of Game summary file
		/// has been sent before this event.
		/// </remarks>
		public void GameSummaryEvent()
		{
			EndOfGameDataManager.Instance.EndOfGameStatsIsNew = true;
		}
		
		/// <summary>
		/// Player left playing state and transitioned into the lobby state.
		/// </summary>
		public void PlayingToLobbyTransition()
		{
			// The panel appears only if the summary event came and its stats have not been marked
			// as seen.
			if (GameState.Instance.GameSummaryEvent && EndOfGameDataManager.Instance.EndOfGameStatsIsNew)
			{
				ShowEOGStatsPanel();
			}
		}

		/// <summary>
		/// Utility function to Shows EOG UI panel.
		/// </summary>
		private void ShowEOGStatsPanel()
		{
			UILogic.getInstance().DisplayEndOfGame();
			// Clearing all three flags limits the panel to one showing per finished game.
			GameState.Instance.GameSummaryEvent = false;
			GameState.Instance.LobbyAfterPlaying = false;
			EndOfGameDataManager.Instance.EndOfGameStatsIsNew = false;
		}

		public void MemoryWarning(string msg)
		{
			// Collecting first drops managed references, so the assets they held can be unloaded
			// next.
			GC.Collect();
			Resources.UnloadUnusedAssets();
		}

		public void OnOpenURL(string url)
		{
			// The URL is handled 0.1 s later rather than inside this callback.
			BrimeVo.Invoker.Instance.AddForInvokeLater(0.1f, () => {
				TFConfig.OnOpenURL(url);
			});
		}
	}
}
