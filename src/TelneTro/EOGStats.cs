/*
 * Builds the end-of-match summary for one game: the winning team, XP before and after, XP earned
 * per category, challenge progress and a Scoreboard. The parameterless constructor fills fixed
 * sample values. The second constructor takes every part directly. The third reads flat name/value
 * pairs from a TelneTroBaseLineData: team scores first, then player rows through AddScore using
 * the game mode's column keys, then one XP entry per XP_TYPE index, then challenges whose progress
 * rose. It finishes by sorting those challenges with CompareChallengeEntries. Each ChallengeEntry
 * takes its tiers and goals from ChallengeController.Instance when it is built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

namespace TelneTro
{
    public class EOGStats
    {
        /// <summary>
        /// Pairs an XP category name with its amount. The constructors here always use XP_TYPE enum
        /// names, which is what GetXpEarnedEntryByType matches on.
        /// </summary>
        public struct XPEarnedEntry
        {
            public string name;
            public int xpEarned;

            /// <summary>
            /// A struct constructor must assign every field before it can call an instance method,
            /// so defaults are set before PopulateFromJson runs.
            /// </summary>
            public XPEarnedEntry(JSONNode json)
            {
                name = string.Empty;
                xpEarned = 0;
                PopulateFromJson(json);
            }

            public XPEarnedEntry(string entryName, int entryXPEarned)
            {
                name = entryName;
                xpEarned = entryXPEarned;
            }

            public string ConvertToJson()
            {
                string jsonString = "{";
                jsonString += "\"name\":\"" + name + "\",";
                // The amount is written as a quoted string, and PopulateFromJson reads it back as
                // text through StringToInt rather than as a JSON number.
                jsonString += "\"xpEarned\":\"" + xpEarned.ToString() + "\"";
                jsonString += "}";
                return jsonString;
            }

            public void PopulateFromJson(JSONNode json)
            {
                name = json["name"].Value;
                WELRITECConvert.StringToInt(json["xpEarned"].Value, out xpEarned, true);
            }

            public override string ToString()
            {
                return "XPEarnedEntry: " + ConvertToJson();
            }
        };

        /// <summary>
        /// Holds one challenge's progress before and after the match. Tier numbers and goals are
        /// looked up from ChallengeController when the entry is built; they are not read from the
        /// input.
        /// </summary>
        public struct ChallengeEntry
        {
            public float previousProgress;
            public float currentProgress;
            public int previousTier;
            public int currentTier;
            public float previousGoal;
            public float currentGoal;
            public string challengeId;
            public bool completedTopTeir;

            public ChallengeEntry(string cId, float prevProgress, float currProgress)
            {
                challengeId = cId;
                previousProgress = prevProgress;
                currentProgress = currProgress;

                // Tiers are 1-based indexes into TeirValues. For example, with TeirValues {10, 25,
                // 50} and currentTier 2, currentGoal is 25. When no challenge matches the id,
                // every tier and goal is 0.
                Challenge matchingChallenge = ChallengeController.Instance.GetChallengeForChallengeId(challengeId);
                if (matchingChallenge != null)
                {
                    currentTier = matchingChallenge.playersTeirForChallenge();
                    previousTier = matchingChallenge.playersPreviousTeirForChallenge();

                    currentGoal = matchingChallenge.TeirValues[currentTier - 1];
                    previousGoal = matchingChallenge.TeirValues[previousTier - 1];
                }
                else
                {
                    currentTier = 0;
                    previousTier = 0;
                    currentGoal = 0;
                    previousGoal = 0;
                }


                // This is true only when the player sits in the last tier and has reached its
                // goal. For example, with TeirValues {10, 25, 50}, currentTier 3 and progress 50,
                // it is true; progress 49 gives false.
                completedTopTeir = (matchingChallenge != null && currentTier == matchingChallenge.TeirValues.Length) && (currentProgress >= currentGoal);

            }

            public ChallengeEntry(JSONNode json)
            {
                WELRITECConvert.StringToFloat(json["previousProgress"].Value, out previousProgress, true);
                WELRITECConvert.StringToFloat(json["currentProgress"].Value, out currentProgress, true);
                challengeId = json["challengeId"].Value;

                Challenge matchingChallenge = ChallengeController.Instance.GetChallengeForChallengeId(challengeId);
                if (matchingChallenge != null)
                {
                    currentTier = matchingChallenge.playersTeirForChallenge();
                    previousTier = matchingChallenge.playersPreviousTeirForChallenge();

                    currentGoal = matchingChallenge.TeirValues[currentTier - 1];
                    previousGoal = matchingChallenge.TeirValues[previousTier - 1];
                }
                else
                {
                    currentTier = 0;
                    previousTier = 0;
                    currentGoal = 0;
                    previousGoal = 0;
                }

                // Unlike the other constructor, this one also requires currentGoal to differ from
                // previousGoal. That is false whenever previousTier equals currentTier, so an
                // entry that was already in the top tier is not counted as finishing it here.
                completedTopTeir = (matchingChallenge != null && currentTier == matchingChallenge.TeirValues.Length) && (currentProgress >= currentGoal) && (currentGoal != previousGoal);
            }

            /// <summary>
            /// Example output:
            /// {"previousProgress":"0.1","currentProgress":"0.4","challengeId":"ch_dist_wallrun"}.
            /// InvariantCulture keeps the decimal point a '.' whatever the device locale is.
            /// </summary>
            public string ConvertToJson()
            {
                // Ignoring goals because we aren't using them right now.
                string jsonString = "{";
                // Progress values are written as quoted strings, and the JSON constructor parses
                // them back with WELRITECConvert.StringToFloat. Tiers and goals are recomputed from
                // ChallengeController on load.
                jsonString += "\"previousProgress\":\"" + previousProgress.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\",";
                jsonString += "\"currentProgress\":\"" + currentProgress.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\",";
                jsonString += "\"challengeId\":\"" + challengeId + "\"";
                jsonString += "}";
                return jsonString;
            }

            public void PopulateFromJson(string json)
            {
            }

            /// <summary>
            /// Adds the tier gain to one extra tier when the top tier was finished. For example,
            /// tiers 1→3 without top completion gives 2, and tiers 3→3 with completedTopTeir gives
            /// 1.
            /// </summary>
            public int TiersCompleted()
            {
                return (currentTier - previousTier) + (completedTopTeir ? 1 : 0);
            }

            public override string ToString()
            {
                return "ChallengeEntry: " + ConvertToJson();
            }
        };

        /// <summary>
        /// Sample data only. XP entries come from Enum.GetValues, which includes _NUM_TYPES, so
        /// this list holds one more entry than the baseline constructor builds.
        /// </summary>
        public EOGStats()
        {
            XP_TYPE[] xpTypes = (XP_TYPE[])Enum.GetValues(typeof(XP_TYPE));
            XPEarnedEntries = new List<XPEarnedEntry>((int)XP_TYPE._NUM_TYPES);
            int xpIndex = 0;
            foreach (XP_TYPE xpType in xpTypes)
            {
                string typeName = Enum.GetName(typeof(XP_TYPE), xpType);
                // The amount is the position times 100. For example, the third type,
                // EOG_XPTYPE_AUTO_TITAN_KILLS, gets 200.
                XPEarnedEntries.Add(new XPEarnedEntry(typeName, xpIndex * 100));
                xpIndex++;
            }

            ChallengeEntries = new List<ChallengeEntry>();
            // Each entry queries ChallengeController, so these samples get nonzero tiers only if
            // the controller knows these ids.
            ChallengeEntries.Add(new ChallengeEntry("ch_games_mvp", 11, 12));
            ChallengeEntries.Add(new ChallengeEntry("ch_rodeos", 9, 13));
            ChallengeEntries.Add(new ChallengeEntry("ch_kills_while_ejecting", 0, 33));
            ChallengeEntries.Add(new ChallengeEntry("ch_dist_wallrun", .1f, .4f));
            ChallengeEntries.Add(new ChallengeEntry("ch_first_strikes", 44, 55));


            Scoreboard = new Scoreboard();
            // The arguments follow the same order AddScore uses below: name, level, five game-mode
            // column values, team.
            Scoreboard.AddScore("Steve", "4", "10", "5", "3", "1.67", "2", GameState.Team.IMC);
            Scoreboard.AddScore("FadeSpriteAlpha", "50", "2", "8", "3", "fixme", "4", GameState.Team.Militia);
            Scoreboard.AddScore("Franz", "3", "9", "3", "5", "fixme", "3", GameState.Team.IMC);
            Scoreboard.AddScore("BiscuitChampion", "2", "11", "7", "1", "fixme", "2", GameState.Team.Militia);
            Scoreboard.AddScore("RamenMuncher2013", "2", "6", "9", "1", "fixme", "2", GameState.Team.IMC);
            Scoreboard.AddScore("TestName", "47", "22", "0", "4", "fixme", "3", GameState.Team.Militia);
            Scoreboard.AddScore("TestName2", "37", "21", "3", "0", "fixme", "2", GameState.Team.Militia);
            Scoreboard.AddScore("SonOfTestName", "27", "20", "4", "6", "fixme", "1", GameState.Team.Militia);
            Scoreboard.AddScore("SonOfTestName2", "27", "20", "4", "6", "fixme", "1", GameState.Team.Militia);
            Scoreboard.MapId = "mp_angel_city";
            Scoreboard.GameModeId = "1";

            DatePlayed = DateTime.Now;
            Scoreboard.IMCScore = "42";
            Scoreboard.McorScore = "41";
            WinningTeam = GameState.Team.IMC;
            PreviousXP = 1000;
            NewXP = 74000;
        }

        /// <summary>
        /// The lists and the scoreboard are stored as the same references, so later changes the
        /// caller makes to them show through this object.
        /// </summary>
        public EOGStats(GameState.Team winningTeam, DateTime datePlayed, int previousXP, int newXP, Scoreboard scoreboard,
                        List<XPEarnedEntry> xpEarnedEntries, List<ChallengeEntry> challengeEntries)
        {
            XPEarnedEntries = xpEarnedEntries;
            ChallengeEntries = challengeEntries;
            WinningTeam = winningTeam;
            DatePlayed = datePlayed;
            PreviousXP = previousXP;
            NewXP = newXP;
            Scoreboard = scoreboard;
        }

        /// <summary>
        /// The whole body sits inside one try. A failure partway, such as a non-numeric value
        /// reaching Convert.ToInt32, is only logged and leaves the later properties unset. In that
        /// case XPEarnedEntries, ChallengeEntries or Scoreboard can still be null.
        /// </summary>
        public EOGStats(TelneTroBaseLineData baseLineData)
        {
            try
            {
                Dictionary<string, string> namesToValues = baseLineData.GetNameToValuesDictionary();

                int scoreIMC = Convert.ToInt32(baseLineData.getValueByName("savedscoreboarddata.scoreimc", "0"));
                int scoreMCOR = Convert.ToInt32(baseLineData.getValueByName("savedscoreboarddata.scoremcor", "0"));
                // A tie is a draw: nobody wins.
                WinningTeam = (scoreIMC > scoreMCOR ? GameState.Team.IMC : scoreIMC < scoreMCOR ? GameState.Team.Militia : GameState.Team.Nobody);

                // This records when the object was built, not a time read from the baseline data.
                DatePlayed = DateTime.Now;

                PreviousXP = Convert.ToInt32(baseLineData.getValueByName("previousxp", "0"));
                NewXP = Convert.ToInt32(baseLineData.getValueByName("xp", "0"));

                Scoreboard = new Scoreboard();
                Scoreboard.MapId = baseLineData["savedscoreboarddata.map"];
                Scoreboard.GameModeId = baseLineData.getValueByName("savedscoreboarddata.gamemode", "0");

                // The game mode supplies the key suffixes for the five scoreboard columns. If it
                // is null, each AddScore call throws inside its own catch and no player rows are
                // added.
                GameMode gameMode = UniverseDataManager.Instance.GetGameModeByIndex(Scoreboard.GameModeId);

                Scoreboard.IMCScore = scoreIMC.ToString();
                Scoreboard.McorScore = scoreMCOR.ToString();

                string numImcPlayersString = baseLineData["savedscoreboarddata.numplayersimc"];
                // Convert.ToInt32 returns 0 for a null string, which adds no rows. A non-numeric
                // string throws and ends the constructor through the outer catch.
                int numImcPlayers = Convert.ToInt32(numImcPlayersString);
                for (int i = 0; i < numImcPlayers; i++)
                {
                    // Produces keys such as "savedscoreboarddata.playersimc[0]". AddScore appends
                    // ".name", ".level" and the column keys to them.
                    AddScore(baseLineData, "savedscoreboarddata.playersimc[" + i + "]", GameState.Team.IMC, gameMode);
                }

                string numMcorPlayersString = baseLineData["savedscoreboarddata.numplayersmcor"];
                int numMcorPlayers = Convert.ToInt32(numMcorPlayersString);
                for (int i = 0; i < numMcorPlayers; i++)
                {
                    AddScore(baseLineData, "savedscoreboarddata.playersmcor[" + i + "]", GameState.Team.Militia, gameMode);
                }


                XPEarnedEntries = new List<XPEarnedEntry>((int)XP_TYPE._NUM_TYPES);
                // Loops by index up to _NUM_TYPES, so the sentinel gets no entry. Enum.GetName
                // with int i works because the values run from 0 without gaps. A missing key still
                // adds an entry, with 0 XP.
                for (int i = 0; i < (int)XP_TYPE._NUM_TYPES; i++)
                {
                    string typeName = Enum.GetName(typeof(XP_TYPE), i);
                    // For example, index 3 reads "xp_match[3]" for EOG_XPTYPE_TITAN_KILLS.
                    string entryNameKey = string.Format("xp_match[{0}]", i);
                    string xpValue = null;
                    int xpEarned = 0;
                    if( namesToValues.TryGetValue(entryNameKey, out xpValue) )
                    {
                        xpEarned = Convert.ToInt32(xpValue);
                    }
                    else
                    {                        
                        Debug.Log("missing XP data for xp #" + i + " = " + typeName);
                    }
                    XPEarnedEntries.Add(new XPEarnedEntry(typeName, xpEarned));
                }

                ChallengeEntries = new List<ChallengeEntry>();

                // Every name is scanned, and only keys shaped like "challenges[<id>].progress" are
                // used.
                foreach (KeyValuePair<string, string> kvp in namesToValues)
                {
                    // The inner try lets one malformed challenge be logged and skipped without
                    // stopping the rest.
                    try
                    {
                        string key = kvp.Key;
                        if (!key.StartsWith("challenges[") || !key.EndsWith(".progress"))
                        {
                            continue;
                        }

                        // For example, "challenges[ch_rodeos].progress" becomes "ch_rodeos".
                        string challengeId = key.Replace("challenges[", string.Empty).Replace("].progress", string.Empty);
                        float currentProgress = 0;
                        WELRITECConvert.StringToFloat(kvp.Value, out currentProgress, true);

                        string challengesPreviousKey = "challenges[" + challengeId + "].previousprogress";
                        string challengeProgressPreviousValue = null;
                        // A challenge with no matching previousprogress key is left out entirely.
                        if (namesToValues.TryGetValue(challengesPreviousKey, out challengeProgressPreviousValue))
                        {
                            float previousProgress = 0;
                            WELRITECConvert.StringToFloat(challengeProgressPreviousValue, out previousProgress, true);
                            // Only challenges whose progress went up this match are listed. Equal
                            // or lower progress is skipped.
                            if (currentProgress > previousProgress)
                            {
                                ChallengeEntries.Add(new ChallengeEntry(challengeId, previousProgress, currentProgress));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Exception: " + e.Message);
                    }
                }
                ChallengeEntries.Sort(CompareChallengeEntries);
            }
            catch (Exception e)
            {
                Debug.Log("Exception: " + e.Message + "\n" + e.StackTrace);
            }
        }

        public Scoreboard Scoreboard { get; private set; }
        public List<XPEarnedEntry> XPEarnedEntries { get; private set; }
        public List<ChallengeEntry> ChallengeEntries { get; private set; }
        public DateTime DatePlayed { get; private set; }
        public GameState.Team WinningTeam { get; private set; }
        public int PreviousXP { get; private set; }
        public int NewXP { get; private set; }



        /// <summary>
        /// Searches linearly, comparing each entry's name with the enum name. It returns null when
        /// nothing matches, for example with a list passed to the second constructor that uses
        /// other names.
        /// </summary>
        public XPEarnedEntry? GetXpEarnedEntryByType(XP_TYPE xpType)
        {
            foreach (XPEarnedEntry e in XPEarnedEntries)
            {
                if (e.name == xpType.ToString())
                    return e;
            }
            return null;
        }

        /// <summary>
        /// This is true only when the scoreboard's team for the player equals WinningTeam. After a
        /// draw, the baseline constructor sets WinningTeam to Nobody.
        /// </summary>
        public bool IsPlayerOnWinningTeam(string player)
        {
            return WinningTeam == Scoreboard.GetPlayerTeam(player);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("EOGStats:\n");
            sb.Append(Scoreboard.ToString());
            sb.Append("\n");
            sb.Append("XPEntries: (Count = " + XPEarnedEntries.Count.ToString() + ")\n");
            foreach (XPEarnedEntry entry in XPEarnedEntries)
            {
                sb.Append(entry.ToString());
                sb.Append("\n");
            }
            sb.Append("ChallengeEntries: (Count = " + ChallengeEntries.Count.ToString() + ")\n");
            foreach (ChallengeEntry entry in ChallengeEntries)
            {
                sb.Append(entry.ToString());
                sb.Append("\n");
            }
            sb.Append("DatePlayed: " + DatePlayed.ToString() + "\n");
            sb.Append("WinningTeam: " + WinningTeam.ToString() + "\n");
            sb.Append("PreviousXP: " + PreviousXP.ToString() + "\n");
            sb.Append("NewXP: " + NewXP.ToString() + "\n");

            return sb.ToString();
        }

        /// <summary>
        /// Name and level are read with the indexer. The five columns are read by appending the
        /// game mode's column keys to playerKey, with an empty string passed as the default. Any
        /// exception drops only this player's row.
        /// </summary>
        private void AddScore(TelneTroBaseLineData baseLineData, string playerKey, GameState.Team team, GameMode gmode)
        {
            try
            {
                Scoreboard.AddScore(baseLineData[playerKey + ".name"], baseLineData[playerKey + ".level"],
                                    baseLineData.getValueByName(playerKey + gmode.scoreboardColumn1Key, string.Empty),
                                    baseLineData.getValueByName(playerKey + gmode.scoreboardColumn2Key, string.Empty),
                                    baseLineData.getValueByName(playerKey + gmode.scoreboardColumn3Key, string.Empty),
                                    baseLineData.getValueByName(playerKey + gmode.scoreboardColumn4Key, string.Empty),
                                    baseLineData.getValueByName(playerKey + gmode.scoreboardColumn5Key, string.Empty),
                                    team);
            }
            catch
            {
                // Column names can be null, so let's be flexible...
            }
        }

        /// <summary>
        /// Runs the comparers in priority order, and the first nonzero result decides. A negative
        /// result puts a first, so larger values sort earlier: tier completion, current fraction,
        /// fill gained, raw progress gained, then localized title.
        /// </summary>
        private int CompareChallengeEntries(ChallengeEntry a, ChallengeEntry b)
        {
            int c = 0;

            c = CompareTierCompletion(a, b);
            if (c != 0)
                return c;

            c = CompareTierFraction(a, b);
            if (c != 0)
                return c;

            c = CompareTierFill(a, b);
            if (c != 0)
                return c;

            c = CompareTierProgress(a, b);
            if (c != 0)
                return c;

            c = CompareTitles(a, b);
            if (c != 0)
                return c;

            return 0;
        }

        /// <summary>
        /// Decides the order only when exactly one of the two entries completed at least one tier.
        /// </summary>
        private int CompareTierCompletion(ChallengeEntry a, ChallengeEntry b)
        {
            // If one challenge tier was completed while the other not, sort it first.
            if (a.TiersCompleted() > 0 && b.TiersCompleted() == 0)
                return -1;
            if (a.TiersCompleted() == 0 && b.TiersCompleted() > 0)
                return 1;

            return 0;
        }

        private int CompareTierFraction(ChallengeEntry a, ChallengeEntry b)
        {
            // Progress is measured as a share of the current goal. For example, 12/20 = 0.6 sorts
            // ahead of 5/10 = 0.5. A goal of 0 gives float Infinity, or NaN for 0/0. NaN compares
            // false both ways, so such a pair falls through as 0.
            float fractionA = a.currentProgress / a.currentGoal;
            float fractionB = b.currentProgress / b.currentGoal;

            if (fractionA > fractionB)
                return -1;

            if (fractionA < fractionB)
                return 1;

            return 0;
        }

        private int CompareTierFill(ChallengeEntry a, ChallengeEntry b)
        {
            // Measures how much of the goal was filled this match. For example, 5/10 before and
            // 12/20 now gives 0.6 - 0.5 = 0.1. The two goals differ when the tier changed.
            float fillA = a.currentProgress / a.currentGoal - a.previousProgress / a.previousGoal;
            float fillB = b.currentProgress / b.currentGoal - b.previousProgress / b.previousGoal;

            if (fillA > fillB)
                return -1;

            if (fillA < fillB)
                return 1;

            return 0;
        }

        private int CompareTierProgress(ChallengeEntry a, ChallengeEntry b)
        {
            // Compares the raw progress gain. For example, ch_rodeos going 9→13 gains 4 and sorts
            // ahead of a challenge going 11→12, which gains 1.
            if (a.currentProgress - a.previousProgress > b.currentProgress - b.previousProgress)
                return -1;

            if (a.currentProgress - a.previousProgress < b.currentProgress - b.previousProgress)
                return 1;

            return 0;
        }

        private int CompareTitles(ChallengeEntry a, ChallengeEntry b)
        {
            // Challenges are looked up again for their localized names. String.CompareTo uses
            // culture-sensitive, ascending ordering.
            Challenge challengeA = ChallengeController.Instance.GetChallengeForChallengeId(a.challengeId);
            Challenge challengeB = ChallengeController.Instance.GetChallengeForChallengeId(b.challengeId);
            return challengeA.LocalizedName().CompareTo(challengeB.LocalizedName());
        }

        /// <summary>
        /// Each member's ordinal is the i in the "xp_match[i]" keys, and its name becomes
        /// XPEarnedEntry.name. Reordering members changes which stored value maps to which
        /// category, and _NUM_TYPES equals the count of real types.
        /// </summary>
        public enum XP_TYPE
        {
            EOG_XPTYPE_PILOT_KILLS, //0
            EOG_XPTYPE_NPC_KILLS,
            EOG_XPTYPE_AUTO_TITAN_KILLS,
            EOG_XPTYPE_TITAN_KILLS,
            EOG_XPTYPE_DROPSHIP_KILL,
            EOG_XPTYPE_SPECIAL,
            EOG_XPTYPE_ACCURACY,
            EOG_XPTYPE_BURNCARD_USED,
            EOG_XPTYPE_BURNCARD_STOPPED,
            EOG_XPTYPE_BURNCARD_XP,
            EOG_XPTYPE_BURNCARD_EARNED,
            EOG_XPTYPE_PILOT_ASSISTS,
            EOG_XPTYPE_TITAN_ASSISTS,
            EOG_XPTYPE_EPILOGUE_GET_TO_CHOPPER,
            EOG_XPTYPE_EPILOGUE_EVAC,
            EOG_XPTYPE_EPILOGUE_SOLE_SURVIVOR,
            EOG_XPTYPE_EPILOGUE_FULL_TEAM_EVAC,
            EOG_XPTYPE_EPILOGUE_KILL,
            EOG_XPTYPE_EPILOGUE_KILL_ALL,
            EOG_XPTYPE_EPILOGUE_KILL_SHIP,
            EOG_XPTYPE_MATCH_VICTORY,
            EOG_XPTYPE_MATCH_COMPLETED,
            EOG_XPTYPE_ROUND_WIN,
            EOG_XPTYPE_ROUND_COMPLETED,
            EOG_XPTYPE_NEW_PLAYER_BONUS,
            EOG_XPTYPE_CHALLENGES,
            EOG_XPTYPE_HARDPOINT_CAPTURE,
            EOG_XPTYPE_HARDPOINT_ASSIST,
            EOG_XPTYPE_HARDPOINT_NEUTRALIZE,
            EOG_XPTYPE_HARDPOINT_KILL,
            EOG_XPTYPE_HARDPOINT_DEFEND,
            EOG_XPTYPE_HARDPOINT_DEFEND_KILL,
            EOG_XPTYPE_CTF_FLAG_CAPTURE,
            EOG_XPTYPE_CTF_FLAG_RETURN,
            EOG_XPTYPE_CTF_FLAG_CARRIER_KILL,
            EOG_XPTYPE_HACKING,
            EOG_XPTYPE_FIRST_STRIKE,
            EOG_XPTYPE_KILL_STREAK,
            EOG_XPTYPE_REVENGE,
            EOG_XPTYPE_SHOWSTOPPER,
            EOG_XPTYPE_EJECT_KILL,
            EOG_XPTYPE_VICTORY_KILL,
            EOG_XPTYPE_NEMESIS,
            EOG_XPTYPE_COMEBACK_KILL,
            EOG_XPTYPE_RODEO_RAKE,
            EOG_XPTYPE_RODEO_RIDE,
            EOG_XPTYPE_TELNETRO,
            EOG_XPTYPE_DESTROYED_EXPLOSIVES,
            _NUM_TYPES  // sentintel value
        };
   
    }
}
