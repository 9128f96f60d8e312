using System;
using System.IO;
using UnityEngine;

namespace TelneTro
{
	/// <summary>
	/// Build settings. The URLs and the sandbox come from the text asset Resources/TFConfig (lines
	/// KEY=value). A launch link can override the sandbox and the CDN; see OnOpenURL.
	/// </summary>
	public static class TFConfig
	{
		public const uint TelneTroXboxTitleId = 1000;

		public static readonly Color GENERIC_DIALOG_TEXT_COLOR = new Color(1f, 1f, 1f);
		public static readonly Color GREY_TEXT_COLOR = new Color(0.6f, 0.6f, 0.62f);
		public static readonly Color IMC_TEXT_COLOR = new Color(0.71f, 0.95f, 1f);
		public static readonly Color MCOR_TEXT_COLOR = new Color(1f, 0.5f, 0.38f);

		/// <summary>
		/// The CDN the settings ship with; CDN_URL is the one in effect.
		/// </summary>
		public static readonly string DEFAULT_CDN_URL;
		public static string CDN_URL;
		public static string SANDBOX_ID;
		public static string VERSION_CHECK_JSON_URL;

		/// <summary>
		/// The base URL of the remote asset bundles; null switches them off.
		/// </summary>
		public static string ASSETBUNDLE_URL
		{
			get { return string.IsNullOrEmpty(CDN_URL) ? null : CDN_URL; }
		}

		/// <summary>
		/// Link overrides are kept here, in the settings' own KEY=value form, for later starts.
		/// </summary>
		private static string OverridesPath
		{
			get { return Path.Combine(Application.persistentDataPath, "TFConfigOverrides.txt"); }
		}

		static TFConfig()
		{
			TextAsset settings = Resources.Load("TFConfig") as TextAsset;
			Apply(settings != null ? settings.text : string.Empty);
			DEFAULT_CDN_URL = CDN_URL;
			if (File.Exists(OverridesPath))
			{
				Apply(File.ReadAllText(OverridesPath));
			}
		}

		private static void Apply(string lines)
		{
			foreach (string line in lines.Split('\n'))
			{
				string[] keyValue = line.Split(new char[] { '=' }, 2);
				string key = keyValue[0].Trim();
				string value = (keyValue.Length > 1) ? keyValue[1].Trim() : null;
				if (key == "CDN_URL") CDN_URL = value;
				else if (key == "SANDBOX_ID") SANDBOX_ID = value;
				else if (key == "VERSION_CHECK_JSON_URL") VERSION_CHECK_JSON_URL = value;
			}
		}

		/// <summary>
		/// A launch link whose query holds sandbox=ID and/or cdn=URL (URL-escaped), e.g.
		/// "app://config?sandbox=TEST.1&amp;cdn=http%3A%2F%2Fhost%2F", overrides those settings at
		/// once. The splash shows them from the next start, so they are also saved for it.
		/// </summary>
		public static void OnOpenURL(string url)
		{
			string lines = string.Empty;
			foreach (string pair in url.Substring(url.IndexOf('?') + 1).Split('&'))
			{
				if (pair.StartsWith("sandbox=")) lines += "SANDBOX_ID=" + Uri.UnescapeDataString(pair.Substring(8)) + "\n";
				else if (pair.StartsWith("cdn=")) lines += "CDN_URL=" + Uri.UnescapeDataString(pair.Substring(4)) + "\n";
			}
			if (lines.Length > 0)
			{
				Apply(lines);
				File.AppendAllText(OverridesPath, lines);
			}
		}
	}
}
