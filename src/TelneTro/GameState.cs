/*
 * Holds the app's view of the game as one lazily created instance: state, team, class, level,
 * mode, countdown, controls, hardpoints and connected players. Internal setters feed it updates;
 * most compare with the stored value, then log, store and notify AppController only on change.
 * setGameState also clears per-match flags and player liveness when leaving Playing.
 * CountDownTimer forwards the timer to MapController and UILogic. The current player is found
 * through the static Player.CurrentPlayerIndex, so per-player updates do nothing until that index
 * matches a connected entry.
 */
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TelneTro
{
	public class GameState
	{
		public enum State
		{
			Offline,
			MainMenu,
			Lobby,
			Loading,
			Playing,
			PostGame
		}
		
		public enum GameType
		{
			Campaign,
			Classic,
			Private,
			/// <summary>
			/// MAX_VALUE follows the real members and equals their count, 3.
			/// </summary>
			MAX_VALUE
		}
		
		public enum XboxDeviceState
		{
			SecondaryDevice,
			/// <summary>
			/// AlternateDevice shares SecondaryDevice's value, so the two cannot be told apart at
			/// runtime.
			/// </summary>
			AlternateDevice = SecondaryDevice,
			PrimaryDevice
		}
		
		public class Hardpoint
		{
			public string State { get; set; }
			public string OwningTeam { get; set; }
			public string CappingTeam { get; set; }
		}
		
		public enum Team
		{
			None,
			/// <summary>
			/// Nobody has the same value as None.
			/// </summary>
			Nobody = None,
			IMC,
			Militia
		}
		
		public enum PlayerClass
		{
			Pilot,
			None = Pilot, // no titan class: the HUD's None checks mean "not in a titan"
			Titan_Stryder,
			Titan_Atlas,
			Titan_Ogre,
			/// <summary>
			/// With None sharing Pilot's value, MAX_VALUE is 4, the count of distinct classes.
			/// </summary>
			MAX_VALUE
		}

		public class Player
		{
			public Player() { }

			/// <summary>
			/// Static, so shared by every Player. It defaults to 0 and is set to -1 when the state
			/// becomes Offline. GetCurrentPlayer, SetIsAlive and SetIsInTitan look players up by
			/// it.
			/// </summary>
			public static int CurrentPlayerIndex { get; set; }

			public string CurrentName { get; set; }
			public Team CurrentTeam { get; set; }
			public int XP { get; set; }
			public int Level { get; set; }
			public int Gen { get; set; }
			public bool IsAlive { get; set; }
			public bool InTitan { get; set; }

			public override string ToString()
			{
				return "Name:" + CurrentName
					+ ", Team:" + CurrentTeam
					+ ", XP:" + XP
					+ ", Level:" + Level
					+ ", Gen:" + Gen
					+ ", IsAlive:" + IsAlive
					+ ", InTitan:" + InTitan;
			}
		}

		GameState() {}
		static GameState sGameState = null;
		
		public  static GameState Instance
		{
			get
			{
				if (sGameState == null)
				{
					sGameState = new GameState();
				}
				return sGameState;
			}
		}
		
		GameType m_gameType = GameType.Classic;

		State m_state = State.Offline;
		Team m_team = Team.None;
		/// <summary>
		/// Mirrors the current player's alive flag as changed by SetIsPlayerAlive; CountDownTimer
		/// needs it true before it marks a round active.
		/// </summary>
		bool m_playerIsAlive = false;
		PlayerClass m_playerClass = PlayerClass.Pilot;
		public bool IsPlayerClassTransitioning = false;
		string m_levelId = null;
		string m_NextLevelId = null;
		string m_gameMode = null;
		bool m_gameSummaryEvent = false;
		bool m_inLobbyAfterPlaying = false;
		/// <summary>
		/// Three control values; SetControls compares them by index and replaces the whole array.
		/// </summary>
		int[] m_controls = new int[3];

		XboxDeviceState m_XboxDeviceState = XboxDeviceState.SecondaryDevice;
		Dictionary<string, Hardpoint> m_hardPoints = new Dictionary<string, Hardpoint>();
		Dictionary<int, Player> m_connectedPlayers = new Dictionary<int, Player>();

		int m_countdownTimer = 0;

		public State CurrentState { get { return m_state; } }
		public Team CurrentTeam { get { return m_team; } }
		public PlayerClass CurrentPlayerClass { get { return m_playerClass; } }
		public string CurrentLevelId { get { return m_levelId; } }
		public string NextLevelId { get { return m_NextLevelId; } }
		/// <summary>
		/// Reports null in Offline and MainMenu even when a mode is still stored.
		/// </summary>
		public string CurrentGameMode { get { if (m_state == State.Offline || m_state == State.MainMenu) return null; return m_gameMode; } }
		public bool GameSummaryEvent { get { return m_gameSummaryEvent; } set { m_gameSummaryEvent = value; } }
		public bool LobbyAfterPlaying { get { return m_inLobbyAfterPlaying; } set { m_inLobbyAfterPlaying = value; } }
		public GameType CurrentGameType { get { return m_gameType; } set { m_gameType = value; } }
		public int[] Controls { get { return m_controls; } }
		
		public bool RoundActive { get; set; }
		public bool MatchActive { get; set; }
		
		public XboxDeviceState CurrentDeviceState { get { return m_XboxDeviceState; } }
		
		/// <summary>
		/// Outside Playing, or before a level is known, the value is stored as given and only
		/// forwarded to UILogic. In Playing, a drop to a non-negative value during an active match
		/// is sent to MapController; any other change sends 0 there. A value of 0 is stored as -1.
		/// Trace: 10 then 9 sends 9 and starts the round if the player is alive; 1 then 0 sends 0
		/// to MapController and stores -1; a later 0 after -1 is not counting, so MapController
		/// gets 0 again.
		/// </summary>
		public int CountDownTimer
		{
			set
			{
				int oldTimerValue = m_countdownTimer;
				m_countdownTimer = value;
				if (CurrentState == State.Playing  && CurrentLevelId != null)
				{
					bool counting = m_countdownTimer < oldTimerValue && m_countdownTimer >= 0;
					if (counting && MatchActive)
					{
						MapController.Instance.RoundTimeUpdate(m_countdownTimer);
						
						// First time past 0 in this match is the round starting
						if (!RoundActive && m_countdownTimer > 0 && m_playerIsAlive)
						{
							RoundActive = true;
						}
					}
					else
					{
						MapController.Instance.RoundTimeUpdate(0);
					}
					
					if (m_countdownTimer == 0)
					{
						m_countdownTimer = -1;
					}
				}
				
				UILogic.getInstance().UpdateCountdownTimer(m_countdownTimer);
			}
			
			get
			{
				return m_countdownTimer;
			}
		}
		
		/// <summary>
		/// Leaves the connected players, game mode, game type, alive flag and
		/// Player.CurrentPlayerIndex untouched, and sends no change notifications.
		/// </summary>
		public void Reset()
		{
			m_state = State.Offline;
			m_playerClass = PlayerClass.Pilot;
			m_team = Team.None;
			m_levelId = null;
			m_NextLevelId = null;
			m_countdownTimer = 0;
			RoundActive = false;
			MatchActive = false;
			m_hardPoints.Clear();
			m_XboxDeviceState = XboxDeviceState.SecondaryDevice;
		}

		/// <summary>
		/// Keys are built from the hardpoint name, so name "A" reads A_state, A_team and
		/// A_cappingteam. The entry is created on first sight and reused afterwards, so
		/// MapController gets the same object on each update.
		/// </summary>
		public void setHardPointState(string name, JSONNode gameStateProperties)
		{
			if (!m_hardPoints.ContainsKey(name)) m_hardPoints.Add(name, new Hardpoint());
			Hardpoint hp = m_hardPoints[name];
			hp.State = (string)gameStateProperties[name + "_state"];
			hp.OwningTeam = (string)gameStateProperties[name + "_team"];
			hp.CappingTeam = (string)gameStateProperties[name + "_cappingteam"];
			MapController.Instance.HardpointUpdate(name, hp);
		}

		public Player GetPlayerWithId(int id)
		{
			if (m_connectedPlayers.ContainsKey(id))
				return m_connectedPlayers[id];
			return null;
		}

		public Player GetCurrentPlayer()
		{
			// Returns null when the index has no entry, including the -1 set on going Offline.
			if (!m_connectedPlayers.ContainsKey(Player.CurrentPlayerIndex))
			{
				return null;
			}

			return m_connectedPlayers[Player.CurrentPlayerIndex];
		}

		internal void SetCurrentPlayerIndex(int newPlayerIndex)
		{
			if (newPlayerIndex != Player.CurrentPlayerIndex)
			{
				Player.CurrentPlayerIndex = newPlayerIndex;
			}
		}

		/// <summary>
		/// Mark-and-sweep sync: every known index starts marked for removal, each valid entry in
		/// the update unmarks or adds its player, and the marked ones are removed at the end. A
		/// null update changes nothing. Entries that are not valid, including previously known
		/// ones, end up removed.
		/// </summary>
		internal void ConnectedPlayersUpdate(JSONClass connected)
		{
			if (connected != null)
			{
				List<int> playersToRemove = new List<int>();
				foreach (KeyValuePair<int, Player> kvp in m_connectedPlayers)
				{
					playersToRemove.Add(kvp.Key);

				}

				foreach (KeyValuePair<string, JSONNode> kvp in connected)
				{
					int index;

					// An entry is valid only if it has exactly seven values and a key that parses
					// as an integer.
					if (kvp.Value.Count == 7 && int.TryParse(kvp.Key, NumberStyles.Any, new NumberFormatInfo(), out index))
					{
						if (!m_connectedPlayers.ContainsKey(index))
						{
							m_connectedPlayers.Add(index, new Player());
						}
						else
						{
							//stays connected, so remove from playersToRemove
							playersToRemove.Remove(index);
						}
						JSONArray data = kvp.Value.AsArray;
						Player player = m_connectedPlayers[index];
						player.CurrentName = (string)data[0];
						// A team value of 0 maps to IMC and anything else to Militia, so connected
						// players never get None. Value 5 is not read, and IsAlive is not taken
						// from this data.
						player.CurrentTeam = (data[1].AsInt == 0) ? Team.IMC : Team.Militia;
						player.XP = data[2].AsInt;
						player.Level = data[3].AsInt;
						player.Gen = data[4].AsInt;
						player.InTitan = data[6].AsInt != 0;
					}
				}
				foreach (int index in playersToRemove)
				{
					m_connectedPlayers.Remove(index);
				}


			}
		}

		/// <summary>
		/// Steps are ordered: LobbyAfterPlaying needs the old state, m_state must be stored before
		/// AppController hears of it, and the lobby transition runs last.
		/// </summary>
		internal void setGameState(State newState)
		{
			if (m_state != newState)
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.INFO, this.GetType() + "-newGameState: " + newState);
				
				// True only for a direct Playing-to-Lobby change; every other change clears it.
				LobbyAfterPlaying = (m_state == State.Playing) && (newState == State.Lobby);
				
				if ( newState == State.Playing )
				{
					GameSummaryEvent = false;
					MatchActive = true;
				}
				
				m_state = newState;
				
				if (newState == State.Offline)
				{
					Player.CurrentPlayerIndex = -1;
				}
				
				if (newState != State.Playing)
				{
					RoundActive = false;
					MatchActive = false;
					
					foreach (KeyValuePair<int, Player> kvp in m_connectedPlayers)
					{
						Player player = kvp.Value;
						player.IsAlive = false;
						player.InTitan = false;
					}
					
					m_playerIsAlive = false;
					
					// setPlayerClass only switches when a current player exists, so without one
					// the class can stay a titan after leaving Playing.
					if ( m_playerClass != PlayerClass.Pilot )
					{
						setPlayerClass( PlayerClass.Pilot );
					}
				}
				
				AppController.Instance.GameStateChanged( m_state );
				
				// Needs a main camera carrying HolocameraTrigger.
				Camera.main.GetComponent<HolocameraTrigger>().triggerFullScreenDistortion();
				
				if ( LobbyAfterPlaying )
				{
					AppController.Instance.PlayingToLobbyTransition();
				}
			}
		}

		internal void setTeam(Team newTeam)
		{
			if (m_team != newTeam)
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.DEBUG, this.GetType() + "-newTeam: " + newTeam);
				m_team = newTeam;
				AppController.Instance.TeamChanged(m_team);
			}
		}

		internal void ConnectionStateChanged()
		{
			UILogic.getInstance().PrimaryDeviceStateChanged();
		
			// Keeps the screen awake only while this device is the primary one.
			if (GameState.Instance.CurrentDeviceState == XboxDeviceState.PrimaryDevice)
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
			}
			else
			{
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			}
		}
		
		internal void onXboxActivationReceived()
		{
			SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.DEBUG, this.GetType() + ".onXboxActivationReceived()");
			m_XboxDeviceState = XboxDeviceState.PrimaryDevice;
			ConnectionStateChanged();
		}
		
		internal void onXboxDeactivationReceived()
		{
			SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.INFO, this.GetType() + ".onXboxDeactivationReceived()");
			m_XboxDeviceState = XboxDeviceState.SecondaryDevice;
			ConnectionStateChanged();
		}
		
		/// <summary>
		/// Connecting always starts as a secondary device; only an activation makes it primary.
		/// </summary>
		internal void onXboxConnected()
		{
			m_XboxDeviceState = XboxDeviceState.SecondaryDevice;
			ConnectionStateChanged();
		}

		internal void setPlayerClass(PlayerClass newClass)
		{
			// Requires a current player; any class other than Pilot also sets that player's
			// InTitan.
			if (newClass != m_playerClass && GetCurrentPlayer() != null)
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.INFO, this.GetType() + "-newClass: " + newClass);
				m_playerClass = newClass;
				SetIsInTitan(newClass != PlayerClass.Pilot);
				AppController.Instance.PlayerClassChanged(m_playerClass);
			}
		}

		internal void setLevelId(string newLevelId)
		{
			// Null-safe inequality: both null counts as equal, and one null counts as a change.
			if ((m_levelId == null) ? newLevelId != null : !(m_levelId.Equals(newLevelId)))
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.INFO, this.GetType() + "-newLevelId: " + newLevelId);
				m_levelId = newLevelId;
				AppController.Instance.LevelIdChanged(m_levelId);
			}
		}

		internal void setNextLevelId(string nextLevelId)
		{
			// Clearing to null first makes the following check see both as null, so a clear is
			// neither logged nor announced.
			if (nextLevelId == null)
			{
				m_NextLevelId = null;
			}
			if ((m_NextLevelId == null) ? nextLevelId != null : !(m_NextLevelId.Equals(nextLevelId)))
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.INFO, this.GetType() + "-nextLevelId: " + nextLevelId);
				m_NextLevelId = nextLevelId;
				// The next level is announced through the same LevelIdChanged call as the current
				// level.
				AppController.Instance.LevelIdChanged(m_NextLevelId);
			}
		}

		internal void setGameMode(string newGameMode)
		{
			if ((m_gameMode == null) ? newGameMode != null : !(m_gameMode.Equals(newGameMode)))
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.INFO, this.GetType() + "-newGameMode: " + newGameMode);
				m_gameMode = newGameMode;
				AppController.Instance.GameModeChanged(m_gameMode);
			}
		}

		public bool CurrentPlayerIsAlive()
		{
			Player player = GetCurrentPlayer();
			return (player != null) ? player.IsAlive : false;
		}

		internal void SetIsPlayerAlive(bool newIsAlive)
		{
			// Changes only when a current player exists; it updates both the mirror flag and that
			// player's IsAlive before notifying.
			if (newIsAlive != m_playerIsAlive && GetCurrentPlayer() != null)
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.INFO, this.GetType() + "-newIsAlive: " + newIsAlive);
				m_playerIsAlive = newIsAlive;
				
				SetIsAlive(newIsAlive);
				
				AppController.Instance.IsPlayerAliveChanged(newIsAlive);
			}
		}
		
		/// <summary>
		/// Sets the current player's flag only, with no notification and no change to
		/// m_playerIsAlive.
		/// </summary>
		internal void SetIsAlive(bool newIsAlive)
		{
			if (!m_connectedPlayers.ContainsKey(Player.CurrentPlayerIndex))
			{
				return;
			}
			m_connectedPlayers[Player.CurrentPlayerIndex].IsAlive = newIsAlive;
		}
		
		internal void SetIsInTitan(bool newInTitan)
		{
			if (!m_connectedPlayers.ContainsKey(Player.CurrentPlayerIndex))
			{
				return;
			}
			m_connectedPlayers[Player.CurrentPlayerIndex].InTitan = newInTitan;
		}

		internal void SetControls(int[] controls)
		{
			// Expects at least three elements. Because arrays are references, the caller's array
			// itself is kept rather than a copy.
			if (controls[0] != m_controls[0] || controls[1] != m_controls[1] || controls[2] != m_controls[2])
			{
				SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.INFO, this.GetType() + "-SetControls " + controls[0] + " " + controls[1] + " " + controls[2]);
				m_controls = controls;
				AppController.Instance.ControlsChanged(controls);
			}
		}

		public bool ShouldShowCurrentLevelOnMainMenu()
		{
			// Lobby shows the level only once a next level is known; Loading and Playing always
			// show it.
			switch (m_state)
			{
				case State.Lobby:
					// Once we receive the map that we are about to play ON the play tab, that is what
					// should be shown. This, however, doesn't mean that the map is fully loaded yet
					if (string.IsNullOrEmpty(m_NextLevelId))
						return false;
					return true;
				case State.Playing:
				case State.Loading:
					return true;

				case State.Offline:
				case State.MainMenu:
				case State.PostGame:
				default:
					return false;
			}
		}

		internal void ClearPlayerNames()
		{
			foreach (KeyValuePair<int, Player> kvp in m_connectedPlayers)
			{
				kvp.Value.CurrentName = string.Empty;
			}

			SmartGlassController.Instance.NativeLog( SmartGlassController.LogLevel.DEBUG, "Clear player names" );
		}

		internal string GetMaxPlayerIndex()
		{
			int max = -1;
			foreach (KeyValuePair<int, Player> kvp in m_connectedPlayers)
			{
				if (kvp.Key > max)
				{
					max = kvp.Key;
				}
			}
			// Returns "-1" when no players are connected.
			return max.ToString();
		}

		internal string GetPlayerName(string index)
		{
			int playerIndex;
			// Parses with a new NumberFormatInfo, which is culture-independent; unparseable or
			// unknown indexes return null.
			if (int.TryParse(index, NumberStyles.Any, new NumberFormatInfo(), out playerIndex))
			{
				Player player = GetPlayerWithId(playerIndex);
				if (player != null)
				{
					return player.CurrentName;
				}
			}
			return null;
		}

		internal void SetPlayerName(string index, string name)
		{
			int playerIndex;
			// Unparseable or unknown indexes are ignored.
			if (int.TryParse(index, NumberStyles.Any, new NumberFormatInfo(), out playerIndex))
			{
				Player player = GetPlayerWithId(playerIndex);
				if (player != null)
				{
					player.CurrentName = name;
				}
			}
		}
	}
}
