// The start (the engine host's part): typed commands for what a person does, run on the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TelneTro;
using UnityEngine;

// tap <path> [n] | pause | resume | url <link> | screen | wait <seconds> | quit
// Lines are read on a background thread and run one per frame; the loop ends on quit, or at the end
// of input once every queued command has run.
public class Commands
{
	readonly ConcurrentQueue<string> m_queue = new ConcurrentQueue<string>();
	volatile bool m_inputEnded;
	DateTime m_waitUntil = DateTime.MinValue;

	public Commands()
	{
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				m_queue.Enqueue(line);
			}
			m_inputEnded = true;
		});
		reader.IsBackground = true;
		reader.Start();
	}

	// Runs the next command if one is due; false when the loop should end.
	public bool RunNext()
	{
		if (DateTime.Now < m_waitUntil)
		{
			return true;
		}
		string line;
		if (!m_queue.TryDequeue(out line))
		{
			return !m_inputEnded || !m_queue.IsEmpty;
		}
		line = line.Trim();
		int space = line.IndexOf(' ');
		string cmd = space < 0 ? line : line.Substring(0, space);
		string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
		try
		{
			return Run(cmd, arg, line);
		}
		catch (Exception e)
		{
			// As the engine does for an exception in a message: logged, and the frames go on.
			Debug.LogException(e);
			return true;
		}
	}

	bool Run(string cmd, string arg, string line)
	{
		switch (cmd)
		{
			case "": break;
			case "quit": return false;
			case "tap":
				string refused = Tap(arg);
				if (refused != null)
				{
					Console.WriteLine(refused);
				}
				break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); break;
			case "url": AppController.Instance.OnOpenURL(arg); break;
			case "screen": PrintScreen(); break;
			case "wait": m_waitUntil = DateTime.Now.AddSeconds(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
		return true;
	}

	// Taps the control at path (the n-th match, from 1) as a person does: only a shown one. Null when
	// tapped, else why not.
	public static string Tap(string arg)
	{
		int space = arg.LastIndexOf(' ');
		int n;
		if (space < 0 || !int.TryParse(arg.Substring(space + 1), out n))
		{
			space = arg.Length;
			n = 1;
		}
		GameObject go = Find(arg.Substring(0, space), n);
		ControlBase control = go != null ? go.GetComponent<ControlBase>() : null;
		if (control == null || !go.activeInHierarchy)
		{
			return "tap: " + (control == null ? "no control at " : "not shown: ") + arg;
		}
		control.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		return null;
	}

	// The n-th (from 1) object under a scene root whose path ends with path, shown ones first.
	public static GameObject Find(string path, int n = 1)
	{
		HashSet<Transform> roots = new HashSet<Transform>();
		List<Transform> hits = new List<Transform>();
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (roots.Add(t.root))
			{
				Search(t.root, path, hits);
			}
		}
		Transform hit = hits.OrderBy(t => !t.gameObject.activeInHierarchy).ElementAtOrDefault(n - 1);
		return hit != null ? hit.gameObject : null;
	}

	static void Search(Transform t, string path, List<Transform> hits)
	{
		string p = PathOf(t);
		if (p == path || p.EndsWith("/" + path))
		{
			hits.Add(t);
		}
		foreach (Transform child in t)
		{
			Search(child, path, hits);
		}
	}

	static string PathOf(Transform t)
	{
		StringBuilder sb = new StringBuilder(t.name);
		for (Transform p = t.parent; p != null; p = p.parent)
		{
			sb.Insert(0, p.name + "/");
		}
		return sb.ToString();
	}

	// The active panel managers with their current and active panels, then every visible text (sprite and GUI).
	static void PrintScreen()
	{
		Console.WriteLine("== panels");
		foreach (UIPanelManager m in UnityEngine.Object.FindObjectsOfType<UIPanelManager>())
		{
			if (!m.gameObject.activeInHierarchy)
			{
				continue;
			}
			List<string> active = new List<string>();
			foreach (Transform child in m.transform)
			{
				if (child.gameObject.activeSelf && child.GetComponent<UIPanelBase>() != null)
				{
					active.Add(child.name);
				}
			}
			string current = m.CurrentPanel != null ? m.CurrentPanel.name : "-";
			Console.WriteLine(PathOf(m.transform) + ": current " + current + ", active [" + string.Join(", ", active) + "]");
		}
		Console.WriteLine("== texts");
		foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
		{
			string text = c is SpriteText ? ((SpriteText)c).Text : c is GUIText ? ((GUIText)c).text : null;
			if (!string.IsNullOrEmpty(text))
			{
				Console.WriteLine(PathOf(c.transform) + ": " + text.Replace("\n", "\\n"));
			}
		}
		Console.WriteLine("== end");
	}
}
