using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace WELRITEC
{
	/// <summary>
	/// Preference store that keeps every value as text, so GetString also reads back what SetInt
	/// and SetFloat wrote. Init loads it from a file under Application.persistentDataPath and Flush
	/// writes it there, one escaped key=value pair a line.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> s_values = new Dictionary<string, string>();

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		public static void Init()
		{
			s_values.Clear();
			if (File.Exists(FilePath))
			{
				foreach (string line in File.ReadAllLines(FilePath))
				{
					string[] keyValue = line.Split('=');
					if (keyValue.Length == 2)
					{
						s_values[Uri.UnescapeDataString(keyValue[0])] = Uri.UnescapeDataString(keyValue[1]);
					}
				}
			}
		}

		public static void Flush()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in s_values)
			{
				text.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value)).Append('\n');
			}
			File.WriteAllText(FilePath, text.ToString());
		}

		public static void DeleteAll()
		{
			s_values.Clear();
		}

		public static void SetString(string key, string value)
		{
			s_values[key] = value ?? string.Empty;
		}

		public static void SetInt(string key, int value)
		{
			s_values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			s_values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static void SetBool(string key, bool value)
		{
			s_values[key] = value ? "true" : "false";
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return s_values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			string value;
			return s_values.TryGetValue(key, out value) ? value == "true" : defaultValue;
		}
	}
}
