/*
 * Holds a scoreboard of map, mode, two team scores and per-player rows, and converts it to and
 * from a flat JSON string. Rows come from AddScore or PopulateFromJson, and each row's player name
 * is trimmed at the first '(' when built. ConvertToJson writes every value as a quoted string and
 * the team by enum name. That is the form PopulateFromJson and the JSON entry constructor read
 * back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SimpleJSON;

namespace TelneTro
{
	public class Scoreboard
	{
		[StructLayout(LayoutKind.Sequential,Size=1)]
		public struct ScoreboardEntry
		{
			public ScoreboardEntry(JSONNode json) : this()
			{
				PlayerName = RemoveConsoleName((string) json["playerName"]);
				PlayerLevel = (string)json["playerLevel"];
				Col1Value = (string)json["col1Value"];
				Col2Value = (string)json["col2Value"];
				Col3Value = (string)json["col3Value"];
				Col4Value = (string)json["col4Value"];
				Col5Value = (string)json["col5Value"];
				// The team is read by enum name, matching ConvertToJson; a missing or unknown name
				// makes Enum.Parse throw.
				Team = (GameState.Team)Enum.Parse(typeof(GameState.Team), (string)json["team"]);
			}

			public ScoreboardEntry(string playerName, string level, string col1Value, string col2Value, string col3Value, string col4Value, string col5Value, GameState.Team team) : this()
			{
				PlayerName = RemoveConsoleName(playerName);
				PlayerLevel = level;
				Col1Value = col1Value;
				Col2Value = col2Value;
				Col3Value = col3Value;
				Col4Value = col4Value;
				Col5Value = col5Value;
				Team = team;
			}

			public string PlayerName { get; private set; }
			public string PlayerLevel { get; private set; }
			public string Col1Value { get; private set; }
			public string Col2Value { get; private set; }
			public string Col3Value { get; private set; }
			public string Col4Value { get; private set; }
			public string Col5Value { get; private set; }
			public GameState.Team Team { get; private set; }

			public string ConvertToJson()
			{
				return "{\"playerName\": \"" + PlayerName + "\", \"playerLevel\":\"" + PlayerLevel + "\", \"col1Value\":\"" + Col1Value + "\", \"col2Value\":\"" + Col2Value + "\", \"col3Value\":\"" + Col3Value + "\", \"col4Value\": \"" + Col4Value + "\", \"col5Value\": \"" + Col5Value + "\", \"team\":\"" + Team + "\"}";
			}

			/// <summary>
			/// Cuts the name just before the character that precedes the first '('. For example,
			/// "Bob (PC)" finds '(' at index 4, so firstBracket is 2 and the result is "Bob". With
			/// no '(', the whole name is kept.
			/// </summary>
			string RemoveConsoleName(string name)
			{
				int firstBracket = name.Length - 1;
				for (int i = 0; i < name.Length; i++)
				{
					if (name[i] == '(')
					{
						firstBracket = i - 2;
						break;
					}
				}
				return name.Substring(0, firstBracket + 1);
			}
		};

		public Scoreboard()
		{
			Scores = new List<ScoreboardEntry>();
		}

		public List<ScoreboardEntry>Scores { get; private set; }
		public string MapId { get; set; }
		public string GameModeId { get; set; }
		public string IMCScore { get; set; }
		public string McorScore { get; set; }

		/// <summary>
		/// Null column values become empty strings, while the name and level are passed through as
		/// given.
		/// </summary>
		public void AddScore(string playerName, string level, string col1Value, string col2Value, string col3Value, string col4Value, string col5Value,  GameState.Team team)
		{
			Scores.Add(new ScoreboardEntry(playerName, level,
                col1Value == null ? string.Empty : col1Value,
                col2Value == null ? string.Empty : col2Value,
                col3Value == null ? string.Empty : col3Value,
                col4Value == null ? string.Empty : col4Value,
                col5Value == null ? string.Empty : col5Value,
                team)
            );
		}

		public string ConvertToJson()
		{ 

			string result = "{\"mapId\": \"" + MapId +
							"\", \"IMCScore\":\"" + IMCScore +
							"\", \"McorScore\":\"" + McorScore +
							"\", \"gameModeId\":\"" + GameModeId + "\", \"entries\":[";
			// A comma goes between entries only, so zero rows give an empty array.
			for (int i = 0; i < Scores.Count; i++)
			{
				result += Scores[i].ConvertToJson();
				if (i < Scores.Count - 1)
				{
					result += ",";
				}
			}
			result += "]}";
			return result;
		}

		/// <summary>
		/// Appends to Scores without clearing it, so repeated calls accumulate rows. A missing
		/// entries array fails the cast.
		/// </summary>
		public void PopulateFromJson(JSONNode json)
		{ 
			MapId = json["mapId"].Value;
			IMCScore = json["IMCScore"].Value;
			McorScore = json["McorScore"].Value;
			GameModeId = json["gameModeId"].Value;
			JSONArray entries = (JSONArray)json["entries"];
			for (int i = 0; i < entries.Count; i++)
			{
				ScoreboardEntry entry = new ScoreboardEntry(entries[i]);
				Scores.Add(entry);
			}
		}
		
		/// <summary>
		/// Compares against the trimmed names, returns the first match, and returns None when no
		/// row matches.
		/// </summary>
		public GameState.Team GetPlayerTeam(string player)
		{
			for (int i = 0; i < Scores.Count; i++)
			{
				if (Scores[i].PlayerName == player)
				{
					return Scores[i].Team;
				}
			}
			return GameState.Team.None;
		}

		public override string ToString()
		{
			return "Scoreboard:\n" + ConvertToJson();
		}
	};
}
