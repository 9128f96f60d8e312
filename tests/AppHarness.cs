// Test helper: boots the app as the host's Main does, steps frames, taps controls, and plays the
// console (TCP) and the CDN (HTTP) from inside the test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using SimpleJSON;
using TelneTro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class App
{
	public const float Dt = 0.1f;
	public static readonly List<string> Exceptions = new List<string>();
	public static TestConsole Console;
	static int s_sent, s_synced;
	static bool s_hooked;

	[DllImport("libc")]
	static extern int setenv(string name, string value, int overwrite);

	public static string Repo
	{
		get
		{
			string d = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(d, "stubs/console/session.jsonl")))
				d = Path.GetDirectoryName(d);
			return d;
		}
	}

	public static List<string> Session
	{
		get { return File.ReadAllLines(Path.Combine(Repo, "stubs/console/session.jsonl")).Where(l => l.StartsWith("{")).ToList(); }
	}

	// The session's lines of one message type (e.g. the baseline).
	public static string[] Lines(string type)
	{
		return Session.Where(l => l.Contains("\"messageType\":\"" + type + "\"")).ToArray();
	}

	public static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// A fresh data folder (seeded by the caller), the settings, then the bootstrap as Main builds it.
	public static void Boot(string cdn, string versionUrl, Action<string> seed = null, int screenW = 750, int screenH = 1334, float dpi = 326f)
	{
		string data = NewDataFolder();
		Application.persistentDataPath = data;
		if (seed != null) seed(data);
		Screen.width = screenW;
		Screen.height = screenH;
		Screen.dpi = dpi;
		EngineHost.Quiet = true;
		if (!s_hooked)
		{
			s_hooked = true;
			EngineHost.LogMessage += (t, m) => { if (t == LogType.Exception) lock (Exceptions) Exceptions.Add(m); };
		}
		TFConfig.CDN_URL = cdn;
		TFConfig.VERSION_CHECK_JSON_URL = versionUrl;
		SceneBuilder.RegisterScenes();
		EngineHost.BuildScene(SceneBuilder.BuildBootstrap);
	}

	// Data folders of this run (the shared app's removes them all at the end).
	public static readonly string DataRoot = Path.Combine(Path.GetTempPath(), "apptests-" + Environment.ProcessId);

	public static string NewDataFolder()
	{
		string data = Path.Combine(DataRoot, Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		return data;
	}

	public static void SetEnv(string name, string value)
	{
		// The native getenv does not see Environment.SetEnvironmentVariable on Linux.
		setenv(name, value, 1);
	}

	// One frame of Dt game seconds, taking at least Dt / 10 real seconds, so that downloads and the
	// console (real threads) keep pace with the game clock as they would at 10x speed.
	public static void Step()
	{
		long start = System.Diagnostics.Stopwatch.GetTimestamp();
		EngineHost.Step(Dt);
		if (Console != null) Console.Beat();
		int spent = (int)System.Diagnostics.Stopwatch.GetElapsedTime(start).TotalMilliseconds;
		Thread.Sleep(Math.Max(1, (int)(Dt * 100) - spent));
	}

	public static bool StepUntil(Func<bool> done, float seconds = 30f)
	{
		for (float t = 0f; t < seconds; t += Dt)
		{
			if (done()) return true;
			Step();
		}
		return done();
	}

	public static void Run(float seconds)
	{
		StepUntil(() => false, seconds);
	}

	// The object at path, found as the start's tap command finds it.
	public static GameObject Find(string path)
	{
		return Commands.Find(path);
	}

	// Taps as the start's tap command does: only a shown control.
	public static void Tap(string path)
	{
		string refused = Commands.Tap(path);
		Assert.True(refused == null, refused);
	}

	public static void Tap(ControlBase control)
	{
		control.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
	}

	public static string Text(string path)
	{
		return Find(path).GetComponent<SpriteText>().Text;
	}

	public static bool Active(string path)
	{
		GameObject go = Find(path);
		return go != null && go.activeInHierarchy;
	}

	public static string Current(string manager)
	{
		UIPanelBase p = Find(manager).GetComponent<UIPanelManager>().CurrentPanel;
		return p != null && p.gameObject.activeInHierarchy ? p.name : null;
	}

	// The generic dialog's text while it shows, else null.
	public static string Dialog
	{
		get { return UIGenericDialog.Instance.IsShowingDialog() ? UIGenericDialog.Instance.primaryText.Text : null; }
	}

	public static string Tag(string tag)
	{
		return LocalizationManager.Instance.GetStringByTag(tag);
	}

	// Taps the shown dialog button whose label is that of tag.
	public static void TapDialog(string tag)
	{
		string label = Tag(tag);
		foreach (UIBtnChangePanel b in UIGenericDialog.Instance.genericDialog.GetComponentsInChildren<UIBtnChangePanel>())
		{
			Transform t = b.transform.Find("control_text");
			if (t != null && string.Equals(t.GetComponent<SpriteText>().Text, label, StringComparison.OrdinalIgnoreCase))
			{
				Tap(b);
				return;
			}
		}
		Assert.Fail("no dialog button " + label + " on \"" + Dialog + "\"");
	}

	public static bool SplashGone
	{
		get { return Find("LoginSubscreenPanelManager/SplashPanel") == null; }
	}

	// Wraps the app's message handler so that a Sync line (not a console message; never handed to the
	// app) tells the test that every line sent before it has been handled.
	public static void WrapHandler()
	{
		SmartGlassController.Instance.SetMessageReceivedCallback(m =>
		{
			if (m["messageType"].Value == "Sync") s_synced = m["n"].AsInt;
			else TelneTroMessageController.Instance.messageReceived(m);
		});
	}

	// Sends lines from the console and steps until the app has handled them.
	public static void Send(params string[] lines)
	{
		Console.Send(lines);
		int n = ++s_sent;
		Console.Send("{\"messageType\":\"Sync\",\"n\":" + n + "}");
		Assert.True(StepUntil(() => s_synced >= n, 20f), "console lines not handled");
	}

	// Hands a message straight to the app's router, as the native callback does.
	public static void Route(string json)
	{
		TelneTroMessageController.Instance.messageReceived(JSON.Parse(json));
	}

	// The session's baseline transfer (Start, Vars..., Finish).
	public static string[] Baseline()
	{
		return Session.Where(l => l.Contains("\"PersistentDataBaseline")).ToArray();
	}

	// Before a test on the shared app: connected, the game in the main menu, no dialog up.
	public static void Ready()
	{
		Assert.True(StepUntil(() => XboxConnectionManager.Instance.isConnectedToXbox && Console.Connected, 20f), "not connected");
		Console.Beating = true;
		Send(Lines("HeartBeat")[0]);
		if (Dialog != null) UIGenericDialog.Instance.Dismiss();
		string summary = Current("UISummaryButtonsPanelManager");
		if (summary != null) Tap(summary + "/ButtonBack");
		// Back to the top menu, as a person goes there.
		for (int i = 0; i < 8 && !Active("ButtonINTEL"); i++)
		{
			Tap("TheOneBackButton");
			StepUntil(() => Active("ButtonINTEL"), 1f);
		}
		lock (Exceptions) Exceptions.Clear();
	}

	// Stats screens open only once end-of-game stats exist: a baseline gives them.
	public static void EnsureStats()
	{
		if (!EndOfGameDataManager.Instance.IsStatDataLoaded())
		{
			Send(Baseline());
			Run(1f);
		}
	}

	// Sets the current culture until disposed.
	public static IDisposable Culture(string name)
	{
		System.Globalization.CultureInfo old = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
		return new Undo(() => System.Globalization.CultureInfo.CurrentCulture = old);
	}

	sealed class Undo : IDisposable
	{
		readonly Action m_undo;
		public Undo(Action undo) { m_undo = undo; }
		public void Dispose() { m_undo(); }
	}

	// A bundle (a zip) holding one empty entry per name.
	public static byte[] Bundle(params string[] entries)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create))
				foreach (string e in entries) zip.CreateEntry(e);
			return ms.ToArray();
		}
	}

	public static string Pref(string key)
	{
		return WELRITEC.PlayerPrefs.GetString(key, null);
	}
}

// The console: a TCP server on a free port that sends the lines a test chooses and, as the console
// stand-in does, repeats the last HeartBeat (every second of game time here).
public sealed class TestConsole : IDisposable
{
	readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
	TcpClient m_client;
	string m_lastBeat;
	float m_nextBeat;
	public bool Beating = true;
	public int Accepted;

	public TestConsole()
	{
		m_listener.Start();
		Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
		new Thread(Accept) { IsBackground = true }.Start();
	}

	public int Port { get; private set; }

	public bool Connected
	{
		get { lock (this) return m_client != null; }
	}

	void Accept()
	{
		try
		{
			while (true)
			{
				TcpClient c = m_listener.AcceptTcpClient();
				lock (this)
				{
					if (m_client != null) m_client.Dispose();
					m_client = c;
					Accepted++;
				}
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	public void Send(params string[] lines)
	{
		foreach (string line in lines)
		{
			if (line.Contains("\"messageType\":\"HeartBeat\"")) m_lastBeat = line;
			lock (this)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
				try
				{
					m_client.GetStream().Write(bytes, 0, bytes.Length);
				}
				catch (Exception e) when (e is IOException || e is InvalidOperationException || e is NullReferenceException)
				{
				}
			}
		}
	}

	public void Beat()
	{
		if (Beating && m_lastBeat != null && Connected && Time.time >= m_nextBeat)
		{
			m_nextBeat = Time.time + 1f;
			Send(m_lastBeat);
		}
	}

	public void Dispose()
	{
		m_listener.Stop();
		lock (this) if (m_client != null) m_client.Dispose();
	}
}

// The CDN: an HTTP server on a free port serving the given files (name -> bytes); others are 404.
public sealed class TestCdn : IDisposable
{
	readonly HttpListener m_http = new HttpListener();
	public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
	public readonly string Url;

	public TestCdn()
	{
		Url = "http://127.0.0.1:" + App.FreePort() + "/";
		m_http.Prefixes.Add(Url);
		m_http.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	// stubs/cdn as the CDN stand-in serves it.
	public TestCdn StandIn()
	{
		foreach (string f in Directory.GetFiles(Path.Combine(App.Repo, "stubs/cdn")))
			Files[Path.GetFileName(f)] = File.ReadAllBytes(f);
		return this;
	}

	public TestCdn Put(string name, string text)
	{
		Files[name] = Encoding.UTF8.GetBytes(text);
		return this;
	}

	void Serve()
	{
		try
		{
			while (true)
			{
				HttpListenerContext c = m_http.GetContext();
				byte[] body;
				lock (Files) Files.TryGetValue(c.Request.Url.AbsolutePath.TrimStart('/'), out body);
				c.Response.StatusCode = body != null ? 200 : 404;
				if (body != null) c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}
		}
		catch (HttpListenerException) { }
		catch (ObjectDisposedException) { }
	}

	public void Dispose()
	{
		m_http.Close();
	}
}

// Runs a static method of this assembly in a fresh load context, so the app, the engine stand-in and
// every static in them start anew (a fresh start of the app without a new process); an exception the
// engine logged there fails the run.
public sealed class Isolated : AssemblyLoadContext
{
	static readonly string[] s_own = { "Stubs", "Program", "Host", "Program.Tests" };

	Isolated() : base("fresh") { }

	protected override Assembly Load(AssemblyName name)
	{
		return s_own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
	}

	public static void Run(string type, string method, params object[] args)
	{
		Assembly tests = new Isolated().LoadFromAssemblyName(new AssemblyName("Program.Tests"));
		try
		{
			tests.GetType(type).GetMethod(method).Invoke(null, args);
			Assert.Empty((List<string>)tests.GetType("App").GetField("Exceptions").GetValue(null));
		}
		catch (TargetInvocationException e)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		finally
		{
			// The native library is shared: give its callbacks back to this context's app.
			if (AppController.Instance != null) SmartGlassController.Instance.NativeStartup();
		}
	}
}

// The shared app: booted once through the splash gate (CDN and version check unreachable, so the
// local data is used), signed in and connected to the in-test console.
public sealed class SharedApp : IDisposable
{
	public SharedApp()
	{
		App.Console = new TestConsole();
		App.SetEnv("SMARTGLASS_CONSOLE_PORT", App.Console.Port.ToString());
		string closed = "http://127.0.0.1:" + App.FreePort() + "/";
		App.Boot(closed, closed + "version.json");
		App.WrapHandler();
		Assert.True(App.StepUntil(() => App.SplashGone), "splash stays");
		App.Tap("ButtonXBLSignIn");
		Assert.True(App.StepUntil(() => XboxConnectionManager.Instance.isConnectedToXbox && App.Console.Connected), "not connected");
		App.Send(App.Session[0]);
	}

	public void Dispose()
	{
		App.Console.Dispose();
		try { Directory.Delete(App.DataRoot, true); } catch (IOException) { }
	}
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<SharedApp> { }
