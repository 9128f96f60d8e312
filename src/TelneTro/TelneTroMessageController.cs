/*
 * Takes JSON messages from the game side, routes each by its "messageType" to update shared state
 * (GameState, MapController, MatchEventDialog, LocalizationManager), and keeps a named set of
 * persistent variables. That set arrives in three steps: a Start message begins a new set, Vars
 * messages fill it with only names that pass the variable name filter, and a Finish message hands
 * it to a half-second delayed check that replaces the current set only when its count matches the
 * expected total. Delta messages then find names by index in the current set, change values in
 * place and call the per-name callbacks. A heartbeat flag is raised by each HeartBeat message and
 * lowered by MonitorHeartBeat, which reports a lost connection when the flag is still down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using WELRITECNet;
using SimpleJSON;
using BrimeVo;

namespace TelneTro {
    /// <summary>
    /// One lazily created instance holds the filter, both baseline sets and all callback lists, so
    /// every caller goes through Instance and shares that state.
    /// </summary>
    public class TelneTroMessageController {

		//*** AppController ***
		public const int NUM_BASELINE_VARS_EXPECTED = 2005;


        //*** TelneTroMessageController ***
        public delegate void BaseLineDataChangedCallback(TelneTroBaseLineData newData);
        /// <summary>
        /// Gets the variable name and its new value; the value is null when a delta item carries
        /// only an index.
        /// </summary>
        public delegate void DataVarChangedCallback(string name, string value);

        /// <summary>
        /// Names pass only after AddVariableNames has added them, so names must be added before a
        /// baseline arrives or their items are dropped from both baseline and delta messages.
        /// </summary>
        private TelneTroVariableNameFilter varNameFilter = new TelneTroVariableNameFilter();

        /// <summary>
        /// Set being filled between Start and Finish; it is null when no transfer is in progress
        /// and after each Finish.
        /// </summary>
        private TelneTroBaseLineData _incomingBaseLineData;
        /// <summary>
        /// Starts empty and is replaced only by a baseline that passes the count check; delta
        /// messages change it in place.
        /// </summary>
        private TelneTroBaseLineData _currentBaseLineData = new TelneTroBaseLineData();

        /// <summary>
        /// Keyed by variable name; a list is created on the first registration for that name and
        /// stays in the map even after all its callbacks are removed.
        /// </summary>
        private Dictionary<string, List<DataVarChangedCallback>> _dataVarChangedCallbacks = new Dictionary<string, List<DataVarChangedCallback>>();
        /// <summary>
        /// Called in registration order with the newly accepted baseline.
        /// </summary>
        private List<BaseLineDataChangedCallback> _baseLineDataChangedCallbacks = new List<BaseLineDataChangedCallback>();

        //HEART BEAT MONITOR
        private Boolean m_heartbeatRecevied = true;

        //*** SINGLETON ***
        private TelneTroMessageController() {

        }

        private static TelneTroMessageController sTelneTroMessageController = null;
        public static TelneTroMessageController Instance {
            get {
                if (sTelneTroMessageController == null) {
                    sTelneTroMessageController = new TelneTroMessageController();
                }
                return sTelneTroMessageController;
            }
        }

        public TelneTroBaseLineData currentBaseLineData {
            get {
                return _currentBaseLineData;
            }
        }

        //***** VARIABLE NAME FILTER *****
        public void AddVariableNames(List<string> vars) {
            //filter pay attention to any variables from Xbox
            varNameFilter.AddVariableNames(vars);
        }

        //*** MESSAGES ***

        public void messageReceived(JSONNode msg) {
            // Any exception while handling a message is logged and the rest of that message is
            // skipped, but steps already applied stay in effect.
            try {
                // Types that match none of the branches below fall through and change nothing.
                string msgType = msg["messageType"].Value;
                SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.VERBOSE, this.GetType() + ".messageReceived(" + msg.ToString() + ")");
                SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.DEBUG, "msgType: " + msgType + " gameState: " + (string)msg["gameState"]);
                // A heartbeat carries a full snapshot of state; game state is set before the
                // countdown step because detectCountdowns reads the current state, and the level
                // step runs after the next-level step so a real level name in the message wins.
                if (msgType == "HeartBeat") {
                    // Lowered again by MonitorHeartBeat, so each check asks whether a heartbeat
                    // came since the previous check.
                    m_heartbeatRecevied = true;

                    JSONNode globalProperties = msg["globalProperties"];
                    JSONNode gameStateProperties = msg["gameStateProperties"];
                    JSONNode countdowns = msg["countdowns"];
                    //fire off notifications for any values that have changed since last heartbeat


                    detectTeamChange(globalProperties);
                    // The class in the snapshot is applied only while no embark or disembark
                    // transition is marked.
                    detectPlayerClassChangeFromProperties(gameStateProperties);
                    detectIsAliveChangeFromProperties(gameStateProperties);
                    detectIsCampaignMapChange(msg["gameType"]);
                    // Game mode is pushed before the hardpoint step, which reads GameState's
                    // current game mode.
                    detectGameModeChange(globalProperties);
                    detectNextLevelChange(gameStateProperties);
                    detectLevelChange(msg["levelName"]);
                    detectGamesStateChange(msg["gameState"]);
                    detectHardpointStateChangeFromProperties(gameStateProperties);
                    detectCountdowns(countdowns, gameStateProperties);

                    LocalizationManager.Instance.ChangeLanguage(msg["language"]);
                } else if (msgType == "GameData") {
                    // Only the first three entries are read, and an array with fewer than three
                    // leaves the controls unchanged.
                    JSONArray controlsArray = msg["controls"].AsArray;
                    detectGameControlsChanged(controlsArray);
                    GameState.Instance.SetCurrentPlayerIndex(msg["playerIndex"].AsInt);
                    JSONClass connectedPlayers = msg["connectedPlayers"] as JSONClass;
                    GameState.Instance.ConnectedPlayersUpdate(connectedPlayers);

				} else if(msgType == "PlayerMapData" || msgType == "TitanMapData" || msgType == "FriendlyAIMapData" || msgType == "HostileAIMapData" || msgType == "MiscMapData") {
					// All five map message types go to the same call, with the type passed along.
					MapController.Instance.MapUpdate(msgType, msg);
					
				} else if (msgType == "Event") {
                    // Events not matched below are ignored.
                    string eventName = msg["eventName"];
                    // Embark and disembark apply the new class at once from the event and mark a
                    // transition so heartbeat snapshots cannot override it until a
                    // playerClassChange event clears the mark.
                    if (eventName == "titanEmbark") {
                        // An empty titan class skips the class change, but the transition is still
                        // marked on the next line.
                        detectEmbark((string)msg["arg0"]);
                        GameState.Instance.IsPlayerClassTransitioning = true;
                    } else if (eventName == "titanDisembark") {
                        detectDisembark();
                        GameState.Instance.IsPlayerClassTransitioning = true;
                    } else if (eventName == "playerClassChange") {
                        GameState.Instance.IsPlayerClassTransitioning = false;
                        detectPlayerClassChange((string)msg["arg0"]);
                    } else if (eventName == "playerAlive") {
                        detectIsAliveChange(true);
                    } else if (eventName == "playerDead") {
                        detectIsAliveChange(false);
                    } else if (eventName == "GameSummary") {
                        detectGameSummaryEvent(true);
                    }

                    //** MATCH EVENTS ******
                    else if (eventName == "RoundVictory") {
                        // Round results clear RoundActive and match results clear MatchActive;
                        // SwitchingSides counts as a round end and shows the halftime dialog.
                        MatchEventDialog.Instance.ShowDialog(MatchEventDialog.MatchEvent.ROUND_WIN);
                        GameState.Instance.RoundActive = false;
                    } else if (eventName == "RoundDraw") {
                        MatchEventDialog.Instance.ShowDialog(MatchEventDialog.MatchEvent.ROUND_DRAW);
                        GameState.Instance.RoundActive = false;
                    } else if (eventName == "RoundDefeat") {
                        MatchEventDialog.Instance.ShowDialog(MatchEventDialog.MatchEvent.ROUND_LOSS);
                        GameState.Instance.RoundActive = false;
                    } else if (eventName == "MatchVictory") {
                        MatchEventDialog.Instance.ShowDialog(MatchEventDialog.MatchEvent.MATCH_WIN);
                        GameState.Instance.MatchActive = false;
                    } else if (eventName == "MatchDraw") {
                        MatchEventDialog.Instance.ShowDialog(MatchEventDialog.MatchEvent.MATCH_DRAW);
                        GameState.Instance.MatchActive = false;
                    } else if (eventName == "MatchDefeat") {
                        MatchEventDialog.Instance.ShowDialog(MatchEventDialog.MatchEvent.MATCH_LOSS);
                        GameState.Instance.MatchActive = false;
                    } else if (eventName == "SwitchingSides") {
                        MatchEventDialog.Instance.ShowDialog(MatchEventDialog.MatchEvent.HALFTIME);
                        GameState.Instance.RoundActive = false;
                    }
                }//end event messages

				else if(msgType == "PersistentDataBaselineStart") {
					// Any partly filled set from an earlier transfer is discarded here.
					_incomingBaseLineData = new TelneTroBaseLineData();
					GameState.Instance.IsPlayerClassTransitioning = false;		
				}
				else if(msgType == "PersistentDataBaselineVars") {
					// Vars with no Start before them create the set lazily.
					if(_incomingBaseLineData == null) {
						_incomingBaseLineData = new TelneTroBaseLineData();
					}
						JSONArray recvVars = msg["vars"].AsArray;

						if(recvVars != null) {
							// Each item is [index, name, value] or [index, name], the two-item
							// form leaving the value null; an item that is not an array fails the
							// cast and ends handling of this message.
							foreach(JSONArray nameIndexValue in recvVars) {
								if(nameIndexValue.Count == 3 || nameIndexValue.Count == 2) {
									string index = nameIndexValue[0];
									string name = nameIndexValue[1];
									string value = nameIndexValue.Count==3 ? nameIndexValue[2] : null;
									// Filtered-out names are not stored and so do not count toward
									// the expected total.
									if(varNameFilter.IsInFilter(name)) {
										_incomingBaseLineData.Add(index, name, value);
									}
								} else {
									// Items of any other size are logged and skipped, and the loop
									// continues.
									Debug.LogError("PersistentDataBaselineVars item is not 3 values: "+nameIndexValue.ToString());
								}
							}
						}

				}
				else if(msgType == "PersistentDataBaselineFinish") {
					// The set is taken now, so a Start during the wait begins a set of its own, and a
					// Finish with no set before it checks an empty one.
					TelneTroBaseLineData finishedBaseLineData = _incomingBaseLineData ?? new TelneTroBaseLineData();
					// Cleared before the delay, so Vars arriving during the wait create a fresh
					// set rather than touching the captured one.
					_incomingBaseLineData = null;

					//wait a half second so these two broadcasts don't unintentionally kick up a race condition
					Invoker.Instance.AddForInvokeLater(0.5f, new Invoker.InvokeRequest.FunxRequest(() => {
						//check the count, make sure we got all the baseline data expected
						if(finishedBaseLineData.Count != NUM_BASELINE_VARS_EXPECTED) {
							Debug.LogError("Baseline data count "+finishedBaseLineData.Count+"!="+NUM_BASELINE_VARS_EXPECTED);
							Debug.Log("Baseline data count "+finishedBaseLineData.Count+"!="+NUM_BASELINE_VARS_EXPECTED);
						} else {
							_currentBaseLineData = finishedBaseLineData;	//assumes names and indexes are unchanged since last transfer... which should be true since the vars didn't get cleared on a disconnect or app suspend
							// These callbacks run from the delayed request, outside
							// messageReceived, so its try block does not cover them.
							foreach(BaseLineDataChangedCallback callback in _baseLineDataChangedCallbacks) {
								callback(_currentBaseLineData);
							}
						}
					}));
				}
				else if(msgType == "PersistentDataDeltaVars") {

					// Each item is [index, value] or [index], the one-item form setting the value
					// to null.
					JSONArray recvVars = msg["vars"].AsArray;

					if(recvVars != null) {

						//prepare for callbacks
						Dictionary<string, string> changedVars = new Dictionary<string, string>();

						foreach(JSONArray indexAndValue in recvVars) {
							if(indexAndValue.Count == 2 || indexAndValue.Count == 1) {
								string index = indexAndValue[0];
								string value = indexAndValue.Count==2 ? indexAndValue[1] : null;
								// Names are resolved through the current baseline, so deltas
								// depend on an accepted baseline whose indexes match the ones the
								// sender uses.
								string name = _currentBaseLineData.getNameByIndex(index);
				
								// A name repeated within one message makes the dictionary Add
								// throw; earlier values stay changed in the baseline and no
								// callbacks fire for that message.
								if(varNameFilter.IsInFilter(name)) {
									_currentBaseLineData[name] = value;	//remember update the baseline data in place, do not create a new version
									
									//prepare for callbacks
									changedVars.Add(name, value);
								}
							} else {
								Debug.LogError("PersistentDataDeltaVars item is not 2 values: "+indexAndValue.ToString());
							}
						}

						//callbacks
						foreach(string name in changedVars.Keys) {
							// Callbacks run only after every item is applied, so each sees the
							// fully updated baseline; names with no registrations are skipped.
							List<DataVarChangedCallback> callbacks = getDataVarChangedCallbacks(name);
							if(callbacks != null) {
								foreach(DataVarChangedCallback callback in callbacks) {
									callback(name, changedVars[name]);
								}
							}
						}
					}
				}
				else if(msgType == "PlayerDataReset") {
					// Clears the names that later PlayerData messages fill per channel.
					GameState.Instance.ClearPlayerNames();
				}
				else if(msgType == "PlayerData") {
					JSONArray recvPlayers = msg["players"].AsArray;
					
					// Each item is [channel, name] or [channel], the latter setting a null name;
					// items of other sizes are skipped without a log.
					foreach(JSONArray channelName in recvPlayers) {
						if(channelName.Count == 2 || channelName.Count == 1) {
							string channel = channelName[0];
							string name = channelName.Count==2 ? channelName[1] : null;
							GameState.Instance.SetPlayerName(channel, name);
						}
					}
					
				}
				else if(msgType == "Activate") {
					// Notifies GameState of activation and ends any class transition.
					GameState.Instance.onXboxActivationReceived();
					GameState.Instance.IsPlayerClassTransitioning = false;		//end classTransition on foreground, transition will restart when store is idle
				}
				else if(msgType == "Deactivate") {
					GameState.Instance.onXboxDeactivationReceived();
				}


                
                return;

            } catch (Exception e) {
                // Failures are logged at error level and the message is dropped.
                SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.ERROR, this.GetType() + " Unexpected error: " + e);
            }
        }



        /// <summary>
        /// Sets the timer to -1 whenever no countdown applies. While Playing it reads "round";
        /// otherwise "lobby" is used only when a next level is present. For example, state Lobby
        /// with {"lobby":"15"} and a nextLevel gives 15, and with no nextLevel gives -1. A
        /// non-numeric value throws, which messageReceived catches, and the language step after it
        /// is skipped.
        /// </summary>
        private void detectCountdowns(JSONNode countdownNode, JSONNode gameStateProperties) {
            int countdown = -1;
            if(countdownNode != null && gameStateProperties != null) {
                if(GameState.Instance.CurrentState == GameState.State.Playing) {
                    string countStr = countdownNode["round"];
                    if(countStr != null) {
                        countdown = Convert.ToInt32(countStr);
                    }
                }
                else {
                    string countStr = countdownNode["lobby"];    //this is the countdown for the lobby countdown
                    if(countStr != null){
                        //make sure this is the current level countdown
                        string nextLevel = gameStateProperties["nextLevel"];
                        if(nextLevel != null) {
                            countdown = Convert.ToInt32(countStr);
                        }
                    }
                }
            }
            GameState.Instance.CountDownTimer = countdown;
        }

		/// <summary>
		/// "PartyLobby" maps to Lobby; unknown strings, including a missing value, are logged and
		/// map to MainMenu, so every branch overwrites the starting value.
		/// </summary>
		private void detectGamesStateChange(string gameState) {
			// "Lobby", "Loading", "Playing", "PostGame"
			GameState.State state = GameState.Instance.CurrentState;
			if(gameState == "MainMenu") {
				state = GameState.State.MainMenu;
			}
			else if(gameState == "Lobby" || gameState == "PartyLobby") {
				state = GameState.State.Lobby;
			}
			else if(gameState == "Loading") {
				state = GameState.State.Loading;
			}
			else if(gameState == "Playing") {
				state = GameState.State.Playing;
			}
			else if(gameState == "PostGame") {
				state = GameState.State.PostGame;
			}
			else {
				Debug.LogError("Unknown game state from Xbox: "+gameState);
                state = GameState.State.MainMenu;
			}	
			GameState.Instance.setGameState(state);
		}

		/// <summary>
		/// Runs only in game mode "cp", passing the whole property set for each of the three
		/// hardpoints.
		/// </summary>
		private void detectHardpointStateChangeFromProperties(JSONNode gameStateProperties) {
			if(gameStateProperties != null && GameState.Instance.CurrentGameMode == "cp") {
				GameState.Instance.setHardPointState("hardpoint_a", gameStateProperties);
				GameState.Instance.setHardPointState("hardpoint_b", gameStateProperties);
				GameState.Instance.setHardPointState("hardpoint_c", gameStateProperties);
			}
			
		}

		/// <summary>
		/// A missing team sets None without a log, and an unknown team is logged and also sets
		/// None, so every heartbeat sets a team.
		/// </summary>
		private void detectTeamChange(JSONNode globalProperties) {			
			string team = null;
			if(globalProperties != null) {
				team = (string) globalProperties["team"];
			}
			
			GameState.Team teamEnum = GameState.Team.None;
			if(team == null){
				//do nothing
			}
			else if(team.Equals ("imc")) {
				teamEnum = GameState.Team.IMC;
			}
			else if(team.Equals ("militia")) {
				teamEnum = GameState.Team.Militia;
			}	
			else {
				Debug.LogError("Unknown team from Xbox: "+team);
			}
			
			GameState.Instance.setTeam(teamEnum);
		}
		
		/// <summary>
		/// Null properties give a null class, which detectPlayerClassChange turns into Pilot unless
		/// a transition is marked.
		/// </summary>
		private void detectPlayerClassChangeFromProperties(JSONNode gameStateProperties) {			
			string playerClass = null;
			if(gameStateProperties != null) {
				playerClass = (string) gameStateProperties["playerClass"];
			}
			
			if(!GameState.Instance.IsPlayerClassTransitioning) {
				detectPlayerClassChange(playerClass);
			}
		}
		
		/// <summary>
		/// A null or empty titan class leaves the class unchanged.
		/// </summary>
		private void detectEmbark(string titanClass) {
			if(string.IsNullOrEmpty(titanClass)) {
				return;
			}
			detectPlayerClassChange(titanClass);
		}
		
		private void detectDisembark() {
			detectPlayerClassChange("pilot");

        }

        /// <summary>
        /// Null or unknown strings fall back to Pilot, with only unknown strings logged; for
        /// example "atlas" gives Titan_Atlas and "ranger" logs and gives Pilot.
        /// </summary>
        private void detectPlayerClassChange(string str) {
			GameState.PlayerClass playerClassEnum = GameState.PlayerClass.Pilot;
			
			if(str == null) {
				//do nothing
			}			
			else if(str.Equals("pilot")) {
				playerClassEnum = GameState.PlayerClass.Pilot;
			}
			else if(str.Equals("stryder")) {
				playerClassEnum = GameState.PlayerClass.Titan_Stryder;
			}
			else if(str.Equals("atlas")) {
				playerClassEnum = GameState.PlayerClass.Titan_Atlas;
			}
			else if(str.Equals("ogre")) {
				playerClassEnum = GameState.PlayerClass.Titan_Ogre;
			}		
			else {
				Debug.LogError("Unknown player class from Xbox: "+str);
			}

			GameState.Instance.setPlayerClass(playerClassEnum);
		}

		
		/// <summary>
		/// Only "1" or "true" count as alive; any other value, or a missing one, sets not alive.
		/// </summary>
		private void detectIsAliveChangeFromProperties(JSONNode gameStateProperties) {			
			string isAliveNode = null;
			if(gameStateProperties != null) {
				isAliveNode = (string) gameStateProperties["isAlive"];
			}
			
			bool isAlive = false;
			if(isAliveNode != null) {
				isAlive = isAliveNode.Equals("1") || isAliveNode.Equals("true");
			}
			
			detectIsAliveChange(isAlive);
		}
		
		/// <summary>
		/// Both the event path and the heartbeat path use this single setter.
		/// </summary>
		private void detectIsAliveChange(bool isAlive) {
			GameState.Instance.SetIsPlayerAlive(isAlive);
		}

        /// <summary>
        /// Raises the summary flag in GameState and then notifies AppController.
        /// </summary>
        private void detectGameSummaryEvent(bool gameEnded) {
            GameState.Instance.GameSummaryEvent = true;
            AppController.Instance.GameSummaryEvent();
        }
		
		/// <summary>
		/// Null leaves the game type unchanged; "campaign" and "classic" map directly, and any
		/// other string, including empty, becomes Private.
		/// </summary>
		private void detectIsCampaignMapChange(string gameType) {
			if(gameType == null){
				return;
			}			
			if(gameType.Equals("campaign")) {
				GameState.Instance.CurrentGameType = GameState.GameType.Campaign;
			}
			else if(gameType.Equals("classic")) {
				GameState.Instance.CurrentGameType = GameState.GameType.Classic;
			}
			else {
				GameState.Instance.CurrentGameType = GameState.GameType.Private;
			}
		}
		
		/// <summary>
		/// Empty and "mp_lobby" count as no level, and setLevelId is then not called, so the
		/// earlier level id stays.
		/// </summary>
		private void detectLevelChange(string levelName) {
			if(levelName != null) {
				if(levelName.Equals(string.Empty) || levelName.Equals("mp_lobby")) {
					levelName = null;
				}
			}
			
				if(levelName != null) {
					GameState.Instance.setLevelId(levelName);
				}
		}
		
		/// <summary>
		/// The next level is also passed on as the level id, and an empty value is stored as null.
		/// </summary>
		private void detectNextLevelChange(JSONNode gameStateProperties) {			
			string nextLevelName = null;
			if(gameStateProperties != null) {
				nextLevelName = (string) gameStateProperties["nextLevel"];	//gamemode is also available in this set of vars
			}
			
			if(nextLevelName != null && nextLevelName.Equals(string.Empty)) {
				nextLevelName = null;
			}
			
			GameState.Instance.setNextLevelId(nextLevelName);
			
			//set the level id
			detectLevelChange(nextLevelName);
		}
		
		
		/// <summary>
		/// An empty game mode is stored as null, and setGameMode is called on every heartbeat.
		/// </summary>
		private void detectGameModeChange(JSONNode globalProperties) {			
			string gameMode = null;
			if(globalProperties != null) {
				gameMode = (string) globalProperties["gameMode"];
			}
			
			if(gameMode != null && gameMode.Equals(string.Empty)) {
				gameMode = null;
			}
			
			GameState.Instance.setGameMode(gameMode);
		}
		
		/// <summary>
		/// Entries beyond the third are ignored.
		/// </summary>
		private void detectGameControlsChanged(JSONArray controlsArray) {			
			if(controlsArray != null && controlsArray.Count >= 3) {
				int[] haveControl = new int[] { controlsArray[0].AsInt, controlsArray[1].AsInt, controlsArray[2].AsInt };
				GameState.Instance.SetControls(haveControl);
			}
		}

//***** DATA VAR CHANGE CALLBACKS *****
		
		public void RegisterForDataVarChanges(string name, DataVarChangedCallback callback) {
			// Creates the list for the name on first use; registering the same callback twice
			// makes it fire twice per change.
			List<DataVarChangedCallback> callbacks = getDataVarChangedCallbacks(name, true);
			callbacks.Add(callback);
		}
		
		public void UnregisterFromDataVarChanges(string name, DataVarChangedCallback callback) {
			// List.Remove takes out only the first matching entry, so a twice-registered callback
			// needs two calls.
			List<DataVarChangedCallback> callbacks = getDataVarChangedCallbacks(name);
			if(callbacks != null) {
				callbacks.Remove(callback);
			}
		}
		
		
		/// <summary>
		/// Returns null for an unknown name unless createIfNull is set, in which case an empty list
		/// is stored and returned.
		/// </summary>
		private List<DataVarChangedCallback> getDataVarChangedCallbacks(string name, bool createIfNull = false) {
			
			List<DataVarChangedCallback> callbacks = null;
			if(_dataVarChangedCallbacks.ContainsKey(name)) {
				callbacks = _dataVarChangedCallbacks[name];
			}
			
			if(createIfNull && callbacks == null) {
				callbacks = new List<DataVarChangedCallback>();
				_dataVarChangedCallbacks.Add(name, callbacks);
			}
			
			return callbacks;
		}

		
//***** BASELINE DATA CHANGE CALLBACKS *****

		public void RegisterForBaseLineDataChanges(BaseLineDataChangedCallback callback) {
			// No duplicate check, so a callback added twice runs twice.
			_baseLineDataChangedCallbacks.Add(callback);
		}
		
		public void UnregisterFromBaseLineDataChanges(string name, BaseLineDataChangedCallback callback) {
			// Removes the first matching entry from the single baseline list.
			_baseLineDataChangedCallbacks.Remove(callback);
		}

        /// <summary>
        /// Each call reports a loss when no heartbeat arrived since the previous call and the state
        /// is neither MainMenu nor Loading, then lowers the flag. The flag is lowered in those
        /// states too, so the first check after leaving them needs a fresh heartbeat.
        /// </summary>
        public void MonitorHeartBeat() {
            //ignore when we are in the main menu, Loading, or backgrounded
            if (GameState.Instance.CurrentState != GameState.State.MainMenu 
                && GameState.Instance.CurrentState != GameState.State.Loading
                && m_heartbeatRecevied == false){
                SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, "Heart Beat Was Lost");
                XboxConnectionManager.Instance.TitleConnectionLost();
            }
            m_heartbeatRecevied = false;
        }
    }
}
