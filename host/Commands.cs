// The start (the engine host's part): typed commands for what a person does, run on the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using TelneTro;
using UnityEngine;

// tap <path> | pause | resume | url <link> | screen | wait <seconds> | quit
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
			case "tap": Tap(arg); break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); break;
			case "url": AppController.Instance.OnOpenURL(arg); break;
			case "screen": PrintScreen(); break;
			case "wait": m_waitUntil = DateTime.Now.AddSeconds(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
		return true;
	}

	static void Tap(string path)
	{
		GameObject go = Find(path);
		ControlBase control = go != null ? go.GetComponent<ControlBase>() : null;
		if (control == null)
		{
			Console.WriteLine("tap: no control at " + path);
			return;
		}
		control.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
	}

	// GameObject.Find, else any object (inactive too) under a scene root whose path ends with path.
	public static GameObject Find(string path)
	{
		GameObject go = GameObject.Find(path);
		if (go != null)
		{
			return go;
		}
		HashSet<Transform> roots = new HashSet<Transform>();
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			roots.Add(t.root);
		}
		foreach (Transform root in roots)
		{
			Transform hit = Search(root, path);
			if (hit != null)
			{
				return hit.gameObject;
			}
		}
		return null;
	}

	static Transform Search(Transform t, string path)
	{
		string p = PathOf(t);
		if (p == path || p.EndsWith("/" + path))
		{
			return t;
		}
		foreach (Transform child in t)
		{
			Transform hit = Search(child, path);
			if (hit != null)
			{
				return hit;
			}
		}
		return null;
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

	// The active panel managers with their current and active panels, then every visible text.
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
		foreach (SpriteText s in UnityEngine.Object.FindObjectsOfType<SpriteText>())
		{
			if (s.gameObject.activeInHierarchy && !string.IsNullOrEmpty(s.Text))
			{
				Console.WriteLine(PathOf(s.transform) + ": " + s.Text.Replace("\n", "\\n"));
			}
		}
		Console.WriteLine("== end");
	}
}
