/*
 * Keeps the latest end-of-game stats as a lazily created singleton. Init registers a callback for
 * universe data, and that callback registers one for challenges. When challenges have loaded, the
 * cached JSON is read from persistent storage and parsed only if its stored version is current,
 * and then the manager subscribes to baseline data changes. Each baseline update builds a new
 * EOGStats, persists it with the version number, sets the new-data flag and notifies
 * AppController.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

namespace TelneTro {
public class EndOfGameDataManager {

	#region Instancing
	private static EndOfGameDataManager sManager = null;
	public static EndOfGameDataManager Instance {
		get {
			if(sManager == null) 
				sManager = new EndOfGameDataManager();

			return sManager;
		}
	}

	private EndOfGameDataManager() {}
	#endregion



	#region Public API
	public EOGStats EndOfGameStats { get; private set; }
	/// <summary>
	/// Set true on every baseline update. Nothing in this class sets it back to false.
	/// </summary>
	public bool EndOfGameStatsIsNew = false;

	public void Init() {
		UniverseDataManager.Instance.RegisterUniverseDataLoadedCallback(UniverseDataLoaded);
	}

	#endregion

	#region Internal / Private API
	private void UniverseDataLoaded() {
		
		ChallengeController.Instance.RegisterChallengesLoadedCallback(ChallengesLoaded);
	}

	private void ChallengesLoaded() {
		// If either bundle is still loading, the method returns before the cache is read and
		// before baseline registration happens.
		if(UniverseDataManager.Instance.IsLoadingUniverseJsonBundle || ChallengeController.Instance.IsLoadingChallengeBundle)
			return;

		// Load from disk first
		string lastEndgameJson = TelneTroPersistentDataManager.Instance.GetString(END_OF_GAME_STATS_DATA_KEY, null);
		// A missing version reads as -1, which is below the current version, so the cached JSON is
		// then ignored.
		int lastEndGameVersionNumber = TelneTroPersistentDataManager.Instance.GetInt(END_OF_GAME_STATS_VERSION_NUMBER_DATA_KEY, -1);

		// Absent or outdated data leaves EndOfGameStats unchanged and the version number at 0.
		if(String.IsNullOrEmpty(lastEndgameJson) || lastEndGameVersionNumber < CURRENT_END_OF_GAME_STATS_VERSION_NUMBER) {
		}
		else {
			this.EndOfGameStats = ParseEndgameJSON(lastEndgameJson);
			EndOfGameStatsVersionNumber = TelneTroPersistentDataManager.Instance.GetInt(END_OF_GAME_STATS_VERSION_NUMBER_DATA_KEY, -1);
		}

		// Register for new ones
		TelneTroMessageController.Instance.RegisterForBaseLineDataChanges(BaselineDataUpdate);
	}

	private void BaselineDataUpdate(TelneTroBaseLineData newBaselineData) {
		EOGStats stats = new EOGStats(newBaselineData);
		EndOfGameStats = stats;
		StoreEndgameStatsAsJSON(stats);
		EndOfGameStatsIsNew = true;
		AppController.Instance.EndOfGameStatsUpdated();
	}
	#endregion

	#region Load/Store
	private const string END_OF_GAME_STATS_DATA_KEY = "EndOfGameCachedStats";
	private const string END_OF_GAME_STATS_VERSION_NUMBER_DATA_KEY = "EndOfGameCachedStatsVersionNumber";
	/// <summary>
	/// Cached JSON written with a lower number is skipped at load. Raise this number when the
	/// stored format changes.
	/// </summary>
	private const int CURRENT_END_OF_GAME_STATS_VERSION_NUMBER = 5;

	public int EndOfGameStatsVersionNumber{ get; private set; }

	/// <summary>
	/// Returns an empty string when no TextAsset exists under that resource name.
	/// </summary>
	private string LoadJSONFile(string filename) {
		TextAsset ta = Resources.Load(filename) as TextAsset;
		if(ta == null) {
			return "";
		}
		
		return ta.text;
	}

	/// <summary>
	/// Builds the JSON by string concatenation. Team, XP values and the date are written as quoted
	/// strings, and the date is written as a FILETIME value, which ParseEndgameJSON converts back
	/// with FromFileTime. A null list is written as an empty array. The version number is stored as
	/// a string next to the JSON so that the load path can read it.
	/// </summary>
	public void StoreEndgameStatsAsJSON(EOGStats stats) {
		Scoreboard scoreboard = stats.Scoreboard;
		List<EOGStats.ChallengeEntry> challengeEntries = stats.ChallengeEntries;
		List<EOGStats.XPEarnedEntry> xpEarnedEntries = stats.XPEarnedEntries;
		long datePlayed = stats.DatePlayed.ToFileTime();

		string jsonString = "{";
		jsonString += "\"winningTeam\":\"" + stats.WinningTeam.ToString() + "\"";
		jsonString += ",\"previousXP\":\"" + stats.PreviousXP.ToString() + "\"";
		jsonString += ",\"newXP\":\"" + stats.NewXP.ToString() + "\"";
		jsonString += ",\"datePlayed\":\"" + datePlayed + "\"";
		jsonString += ",\"scoreboard\":" + scoreboard.ConvertToJson();
		
		jsonString += ",\"challengeEntries\":" + "[";
		if(challengeEntries != null) {
			// Adds a comma after every entry except the last, so three entries give "a,b,c".
			for(int i = 0; i < challengeEntries.Count; i++) {
				jsonString += challengeEntries[i].ConvertToJson();
				if(i < (challengeEntries.Count - 1))
					jsonString += ",";
			}
		}

		jsonString += "]";

		jsonString += ",\"xpEarnedEntries\":" + "[";
		if(xpEarnedEntries != null) {
			for(int i = 0; i < xpEarnedEntries.Count; i++) {
				jsonString += xpEarnedEntries[i].ConvertToJson();
				if(i < (xpEarnedEntries.Count - 1))
					jsonString += ",";
			}
		}
		jsonString += "]";

		jsonString += "}";

		jsonString += "";

		TelneTroPersistentDataManager.Instance.Put(END_OF_GAME_STATS_DATA_KEY, jsonString);
		EndOfGameStatsVersionNumber = CURRENT_END_OF_GAME_STATS_VERSION_NUMBER;
		TelneTroPersistentDataManager.Instance.Put(END_OF_GAME_STATS_VERSION_NUMBER_DATA_KEY, EndOfGameStatsVersionNumber.ToString());
	}

	
	/// <summary>
	/// Returns null for empty input. Enum.Parse throws if the stored team name no longer matches a
	/// GameState.Team member. The field names must match those written by StoreEndgameStatsAsJSON.
	/// </summary>
	private EOGStats ParseEndgameJSON(string json) {
		if(String.IsNullOrEmpty(json)) return null;

		
		//Parse the json
		JSONNode RootJSON = JSON.Parse(json);

		//First go for the Strings
		string winningTeamStr = RootJSON["winningTeam"].Value;
		GameState.Team winningTeam = (GameState.Team)Enum.Parse(typeof(GameState.Team), winningTeamStr);

		string previousXPStr = RootJSON["previousXP"].Value;
		string newXPStr = RootJSON["newXP"].Value;

		// Start at 0, so XP stays 0 if the conversion does not assign a parsed value.
		Int32 previousXPInt32 = 0;
		Int32 newXPInt32 = 0;
		WELRITECConvert.StringToInt(previousXPStr, out previousXPInt32, true);
		WELRITECConvert.StringToInt(newXPStr, out newXPInt32, true);

		string datePlayedStr = RootJSON["datePlayed"].Value;
		Int64 dateInt64 = 0L;
		WELRITECConvert.StringToLong(datePlayedStr, out dateInt64, true);
		DateTime datePlayed = DateTime.FromFileTime(dateInt64);

		Scoreboard scoreboard = new Scoreboard();
		scoreboard.PopulateFromJson(RootJSON["scoreboard"]);

		JSONArray xpEarnedEntriesJSONArray = (JSONArray)(RootJSON["xpEarnedEntries"]);
		JSONArray challengeEntriesJSONArray = (JSONArray)(RootJSON["challengeEntries"]);

		List<EOGStats.XPEarnedEntry> xpEarnedEntries = new List<EOGStats.XPEarnedEntry>();
		List<EOGStats.ChallengeEntry> challengeEntries = new List<EOGStats.ChallengeEntry>();

		for(int i = 0; i < xpEarnedEntriesJSONArray.Count; i++) {
			JSONNode entryJSON = xpEarnedEntriesJSONArray[i];
			EOGStats.XPEarnedEntry entry = new EOGStats.XPEarnedEntry(entryJSON);
			xpEarnedEntries.Add(entry);
		}

		for(int i = 0; i < challengeEntriesJSONArray.Count; i++) {
			JSONNode entryJSON = challengeEntriesJSONArray[i];
			EOGStats.ChallengeEntry entry = new EOGStats.ChallengeEntry(entryJSON);
			challengeEntries.Add(entry);
		}


		return new EOGStats(winningTeam, datePlayed, previousXPInt32, newXPInt32, scoreboard, xpEarnedEntries, challengeEntries);
	}
	#endregion

	#region Debug
	public bool IsStatDataLoaded() {
		// True only after a current-version cache has loaded or after a store, because the version
		// defaults to 0.
		return EndOfGameStatsVersionNumber > 0;
	}

	/// <summary>
	/// Replaces the stats with a default-constructed EOGStats and persists it, which also marks the
	/// data as loaded.
	/// </summary>
	public void SetDebugEOGStats() {
		this.EndOfGameStats = new EOGStats();

		StoreEndgameStatsAsJSON(EndOfGameStats);
	}
	#endregion
}
}
