// Stand-in for the Unity engine's platform services (Application, Screen, SystemInfo, Input, Time, Debug,
// LayerMask, device enums), written from the app's callers. Values a run or test may change have setters.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum iPhoneGeneration { Unknown, iPhone, iPhone3G, iPhone3GS, iPad1Gen, iPad2Gen, iPadMini1Gen }
	public enum SystemLanguage { Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Unknown }
	public enum TouchPhase { Began, Moved, Stationary }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Application
	{
		static string s_persistentDataPath;
		static string s_streamingAssetsPath;

		public static string persistentDataPath
		{
			get
			{
				string path = s_persistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
			set { s_persistentDataPath = value; }
		}
		public static string streamingAssetsPath
		{
			get { return s_streamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
			set { s_streamingAssetsPath = value; }
		}
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url)
		{
			// Only prints the URL and records it on the host, unlike Unity, which opens it in the
			// device's browser.
			Console.WriteLine("OpenURL: " + url);
			EngineHost.LastOpenedUrl = url;
		}
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 750;
		public static int height { get; set; } = 1334;
		public static float dpi { get; set; } = 326f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get; set; } = "iPhone OS 8.1";
		public static string deviceModel { get; set; } = "iPhone7,2";
		public static int systemMemorySize { get; set; } = 1024;
		public static int graphicsMemorySize { get; set; } = 256;
	}

	public static class iPhone
	{
		public static iPhoneGeneration generation { get; set; }
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		// Stand-in: no touches unless a test or the host sets them.
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		/// <summary>
		/// Always false in this stub, unlike Unity, which gives true in the frame a mouse button is
		/// released.
		/// </summary>
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)EngineHost.s_clock.Elapsed.TotalSeconds; } }
	}

	public static class LayerMask
	{
		static readonly Dictionary<string, int> s_layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
		public static int NameToLayer(string layerName)
		{
			int layer;
			// An undefined name gets a new layer here, unlike Unity, which gives -1: the first
			// gets 8 + 5 - 5 = 8, the next 9, up to 31.
			if (!s_layers.TryGetValue(layerName, out layer)) s_layers[layerName] = layer = Math.Min(8 + s_layers.Count - 5, 31);
			return layer;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message == null ? "Null" : message.ToString(), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message == null ? "Null" : message.ToString(), null); }
		public static void LogError(object message) { Write(LogType.Error, message == null ? "Null" : message.ToString(), null); }
		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
		}

		static void Write(LogType type, string message, string detail)
		{
			if (!EngineHost.Quiet) Console.Error.WriteLine("[" + type + "] " + (detail ?? message));
			EngineHost.RaiseLog(type, message);
		}
	}
}
