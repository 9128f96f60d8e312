// Stand-in for the Unity engine's player loop (messages, Start/Update order, Invoke, coroutines, Destroy,
// Instantiate, scene loading), written from the app's callers. EngineHost is not engine API: it is how the
// host and the tests drive the stand-in (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public enum LogType { Log, Warning, Error, Exception }

	public sealed class Coroutine
	{
		internal MonoBehaviour m_owner;
		internal string m_name;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal WWW m_waitWWW;
		internal Coroutine m_waitCoroutine;
		internal bool m_done;
		internal int m_frame;
	}

	public static class EngineHost
	{
		class Timer
		{
			public MonoBehaviour owner;
			public string name;
			public float due, repeat;
			public bool cancelled;
		}

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static bool s_assetMode;
		internal static int s_frame;
		internal static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static int s_building, s_suspend, s_sweeping;
		static bool s_inStep;
		static string s_pendingLevel;
		static double s_lastStep;
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly List<Component> s_pendingStart = new List<Component>();
		static readonly List<Component> s_pendingVisible = new List<Component>();
		static readonly List<Object> s_toDestroy = new List<Object>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Timer> s_timers = new List<Timer>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		public static bool Quiet;
		public static string LastOpenedUrl;
		public static event Action<LogType, string> LogMessage;

		internal static void RaiseLog(LogType type, string message)
		{
			Action<LogType, string> handler = LogMessage;
			if (handler != null) handler(type, message);
		}

		// ---- scenes ----
		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		public static void BuildScene(Action build)
		{
			s_building++;
			try { build(); }
			finally { s_building--; }
			if (s_building > 0) return;
			s_sweeping++;
			try
			{
				foreach (GameObject g in s_objects.ToArray())
					if (!g.m_destroyed && g.activeInHierarchy) ActivateObject(g);
			}
			finally { s_sweeping--; }
			if (s_sweeping == 0) RunPendingLevel();
		}

		internal static void LoadLevel(string name)
		{
			if (s_building > 0 || s_sweeping > 0 || s_inStep) { s_pendingLevel = name; return; }
			Action build;
			if (!s_scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			foreach (GameObject g in s_objects.ToArray())
				if (!g.m_destroyed && (object)g.transform.m_parent == null && !g.m_dontDestroy) DestroyNow(g);
			BuildScene(build);
		}

		static void RunPendingLevel()
		{
			string level = s_pendingLevel;
			s_pendingLevel = null;
			if (level != null) LoadLevel(level);
		}

		// ---- frame loop ----
		public static void Step()
		{
			double now = s_clock.Elapsed.TotalSeconds;
			float dt = (float)Math.Min(now - s_lastStep, 1.0 / 3.0);
			Step(dt);
		}

		public static void Step(float deltaTime)
		{
			s_lastStep = s_clock.Elapsed.TotalSeconds;
			s_frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			s_inStep = true;
			try
			{
				while (s_pendingStart.Count > 0)
				{
					Component[] starts = s_pendingStart.ToArray();
					s_pendingStart.Clear();
					foreach (Component c in starts)
					{
						c.m_startQueued = false;
						if (!c.m_live || c.m_started || c.m_destroyed) continue;
						c.m_started = true;
						Send(c, "Start");
					}
				}
				// FixedUpdate is sent exactly once per Step, whatever deltaTime is, whereas Unity
				// runs it on its own fixed timestep, zero or more times per frame.
				SendToLive("FixedUpdate");
				SendToLive("Update");
				RunTimers();
				RunCoroutines();
				SendToLive("LateUpdate");
				Component[] visible = s_pendingVisible.ToArray();
				s_pendingVisible.Clear();
				foreach (Component c in visible)
					if (c.m_live && !c.m_destroyed) Send(c, "OnBecameVisible");
				while (s_toDestroy.Count > 0)
				{
					Object o = s_toDestroy[0];
					s_toDestroy.RemoveAt(0);
					DestroyNow(o);
				}
			}
			finally { s_inStep = false; }
			RunPendingLevel();
		}

		public static void Reset()
		{
			foreach (GameObject g in s_objects)
			{
				g.m_destroyed = true;
				foreach (Component c in g.m_components) c.m_destroyed = true;
			}
			s_objects.Clear();
			s_pendingStart.Clear();
			s_pendingVisible.Clear();
			s_toDestroy.Clear();
			s_coroutines.Clear();
			s_timers.Clear();
			s_pendingLevel = null;
			s_building = s_suspend = s_sweeping = 0;
			s_frame = 0;
			s_clock.Restart();
			s_lastStep = 0;
			Time.time = Time.deltaTime = 0f;
			Input.touches = new Touch[0];
		}

		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

		// The app quits: OnApplicationQuit to every live component, then every object is destroyed (OnDestroy).
		public static void Quit()
		{
			SendToAll("OnApplicationQuit");
			foreach (GameObject g in s_objects.ToArray())
				if (!g.m_destroyed && (object)g.transform.m_parent == null) DestroyNow(g);
		}

		static void SendToAll(string message, params object[] args)
		{
			foreach (GameObject g in s_objects.ToArray())
				foreach (Component c in g.m_components.ToArray())
					if (c.m_live && !c.m_destroyed) Send(c, message, args);
		}

		static void SendToLive(string message)
		{
			foreach (GameObject g in s_objects.ToArray())
			{
				if (g.m_destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.m_components.ToArray())
					if (c.m_live && c.m_started && !c.m_destroyed && g.activeInHierarchy) Send(c, message);
			}
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			(Type, string, int) key = (type, name, argc);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && typeof(MonoBehaviour).IsAssignableFrom(t); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
					if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition) { found = m; break; }
			s_methods[key] = found;
			return found;
		}

		internal static void Send(Component c, string message, params object[] args)
		{
			MethodInfo m = FindMethod(c.GetType(), message, args.Length);
			if (m == null) return;
			try { m.Invoke(c, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static bool Deferred(GameObject g) { return s_building > 0 || s_suspend > 0 || g.m_asset; }

		internal static void Activate(Component c)
		{
			if (c.m_destroyed) return;
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				Send(c, "Awake");
				if (c.m_destroyed || !c.gameObject.activeInHierarchy) return;
			}
			Behaviour b = c as Behaviour;
			if (c.m_live || ((object)b != null && !b.enabled)) return;
			c.m_live = true;
			Send(c, "OnEnable");
			if (!c.m_started && !c.m_startQueued) { c.m_startQueued = true; s_pendingStart.Add(c); }
			// A component that declares OnBecameVisible gets it once, in the first Step after it
			// turns live, with no renderer or camera check; Unity sends it only when a Renderer on
			// the object comes into a camera's view.
			if (FindMethod(c.GetType(), "OnBecameVisible", 0) != null) s_pendingVisible.Add(c);
		}

		internal static void Deactivate(Component c)
		{
			if (!c.m_live) return;
			c.m_live = false;
			Send(c, "OnDisable");
		}

		static void ActivateObject(GameObject g)
		{
			foreach (Component c in g.m_components.ToArray())
				if (!g.m_destroyed && g.activeInHierarchy) Activate(c);
		}

		static void CollectTree(GameObject g, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform t in g.transform.m_children) CollectTree(t.gameObject, list);
		}

		internal static List<Component> ComponentsInTree(GameObject root, bool includeInactive)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(root, tree);
			List<Component> list = new List<Component>();
			foreach (GameObject g in tree)
				if (includeInactive || g.activeInHierarchy) list.AddRange(g.m_components);
			return list;
		}

		// Runs a change (SetActive, re-parenting) and fires OnEnable/OnDisable where activeInHierarchy changed.
		internal static void ChangeActivation(GameObject root, Action change)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(root, tree);
			bool[] was = tree.ConvertAll(g => g.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < tree.Count; i++)
			{
				GameObject g = tree[i];
				if (g.m_destroyed || g.activeInHierarchy == was[i]) continue;
				if (!g.activeInHierarchy)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						Deactivate(c);
						StopCoroutines(c as MonoBehaviour, null);
					}
				}
				else if (!Deferred(g)) ActivateObject(g);
			}
		}

		// ---- Instantiate ----
		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if ((object)src == null && original is Component) src = ((Component)original).gameObject;
			if ((object)src == null)
			{
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			GameObject copy;
			s_suspend++;
			try
			{
				copy = CopyTree(src, null, map, sources);
				foreach (Component c in sources)
				{
					Component n = (Component)map[c];
					CopyFields(c, n, map);
					n.OnCloned();
				}
			}
			finally { s_suspend--; }
			copy.name = src.name + "(Clone)";
			copy.transform.m_localPosition = place ? position : src.transform.position;
			copy.transform.m_localRotation = place ? rotation : src.transform.rotation;
			if (!Deferred(copy) && copy.activeInHierarchy)
			{
				List<GameObject> tree = new List<GameObject>();
				CollectTree(copy, tree);
				foreach (GameObject g in tree)
					if (!g.m_destroyed && g.activeInHierarchy) ActivateObject(g);
			}
			Object result;
			return map.TryGetValue(original, out result) ? result : copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject g = new GameObject(src.name);
			g.tag = src.tag;
			g.layer = src.layer;
			g.m_active = src.m_active;
			map[src] = g;
			map[src.transform] = g.transform;
			Transform t = g.transform;
			t.m_localPosition = src.transform.m_localPosition;
			t.m_localRotation = src.transform.m_localRotation;
			t.m_localScale = src.transform.m_localScale;
			if ((object)parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = g;
				g.m_components.Add(n);
				map[c] = n;
				sources.Add(c);
			}
			foreach (Transform child in src.transform.m_children)
				if (!child.gameObject.m_destroyed) CopyTree(child.gameObject, t, map, sources);
			return g;
		}

		// Public fields (inherited too) of every component; all fields of the stand-ins' own classes.
		// Engine objects in the copied tree are remapped to their copies; lists and arrays are new.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
			{
				bool own = t.Assembly == typeof(Component).Assembly;
				foreach (FieldInfo f in t.GetFields(flags))
				{
					object value;
					// Unlike Unity's copy on Instantiate, private fields marked SerializeField are
					// skipped here and public fields marked NonSerialized are still copied; only
					// strings, value types, engine objects, one-dimensional arrays and List<T> are
					// carried over, so a field holding a Serializable class keeps what the new
					// instance's constructor gave it instead of a deep copy.
					if ((f.IsPublic || own) && !f.IsInitOnly && TryCopy(f.GetValue(src), map, out value))
						f.SetValue(dst, value);
				}
			}
		}

		static bool TryCopy(object v, Dictionary<Object, Object> map, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			if (v is Object)
			{
				Object mapped;
				if (map.TryGetValue((Object)v, out mapped)) result = mapped;
				return true;
			}
			Type t = v.GetType();
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryCopy(a.GetValue(i), map, out e)) n.SetValue(e, i);
				}
				result = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					object e;
					if (TryCopy(item, map, out e)) n.Add(e);
				}
				result = n;
				return true;
			}
			return false;
		}

		internal static Type FindType(string name)
		{
			Type found;
			if (s_types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
				if (found != null) break;
			}
			s_types[name] = found;
			return found;
		}

		// ---- Destroy ----
		internal static void DestroyLater(Object o)
		{
			if (o != null && !s_toDestroy.Contains(o)) s_toDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if ((object)c != null)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				DestroyComponent(c);
				c.gameObject.m_components.Remove(c);
			}
			else if ((object)g != null)
			{
				DestroyTree(g);
				Transform parent = g.transform.m_parent;
				if ((object)parent != null) parent.m_children.Remove(g.transform);
			}
			else o.m_destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			Deactivate(c);
			if (c.m_awoken) Send(c, "OnDestroy");
			c.m_destroyed = true;
			StopCoroutines(c as MonoBehaviour, null);
			CancelInvoke(c as MonoBehaviour, null);
		}

		static void DestroyTree(GameObject g)
		{
			if (g.m_destroyed) return;
			foreach (Component c in g.m_components.ToArray()) Deactivate(c);
			foreach (Component c in g.m_components.ToArray()) DestroyComponent(c);
			g.m_destroyed = true;
			s_objects.Remove(g);
			foreach (Transform child in g.transform.m_children.ToArray()) DestroyTree(child.gameObject);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			s_timers.Add(new Timer { owner = owner, name = name, due = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			foreach (Timer t in s_timers)
				if ((object)t.owner == (object)owner && (name == null || t.name == name)) t.cancelled = true;
		}

		static void RunTimers()
		{
			foreach (Timer t in s_timers.ToArray())
			{
				if (t.cancelled || t.owner.m_destroyed) { s_timers.Remove(t); continue; }
				if (Time.time < t.due) continue;
				if (t.repeat > 0f) t.due += t.repeat;
				else s_timers.Remove(t);
				MethodInfo m = FindMethod(t.owner.GetType(), t.name, 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.name + " couldn't be called."); continue; }
				Send(t.owner, t.name);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_owner = owner, m_name = name, m_frame = s_frame };
			co.m_stack.Push(routine);
			Advance(co);
			if (!co.m_done) s_coroutines.Add(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			if ((object)owner == null) return;
			foreach (Coroutine co in s_coroutines)
				if ((object)co.m_owner == (object)owner && (name == null || co.m_name == name)) co.m_done = true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (!co.m_done && !co.m_owner.m_destroyed && co.m_frame != s_frame)
				{
					co.m_frame = s_frame;
					Advance(co);
				}
			}
			s_coroutines.RemoveAll(co => co.m_done || co.m_owner.m_destroyed);
		}

		static void Advance(Coroutine co)
		{
			while (!co.m_done)
			{
				if (co.m_waitWWW != null)
				{
					if (!co.m_waitWWW.isDone) return;
					co.m_waitWWW = null;
				}
				if (co.m_waitCoroutine != null)
				{
					if (!co.m_waitCoroutine.m_done) return;
					co.m_waitCoroutine = null;
				}
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.m_done = true; return; }
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) co.m_done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
				// Any other yielded value only resumes the coroutine on the next Step; Unity
				// instead honours yield instructions such as WaitForSeconds, which resumes after
				// that much game time.
				co.m_waitWWW = y as WWW;
				co.m_waitCoroutine = y as Coroutine;
				return;
			}
		}
	}
}
