// The start (the engine host's part): small helpers that build scene objects from path specs.
using System;
using System.Collections.Generic;
using System.Reflection;
using TelneTro;
using UnityEngine;

// A spec is "A/B/C:codes": the path is created under a parent (missing parts become plain objects), and
// the last object gets one component per code letter. Objects holding a sprite, text or control also
// get a blank renderer (the art), as their scripts read .renderer. L is a text the scripts fill.
static class SceneKit
{
	static readonly Dictionary<char, Type> s_codes = new Dictionary<char, Type>
	{
		{ 'L', typeof(LocalizedSpriteText) }, { 'S', typeof(SpriteText) }, { 'B', typeof(UIBtnChangePanel) }, { 'K', typeof(UIBtnBack) },
		{ 'C', typeof(UIBtnCloseDialog) }, { 'T', typeof(UIStateToggleBtn) }, { 'U', typeof(UIButton) },
		{ 'R', typeof(UIRadioBtnChangePanel) }, { 'O', typeof(UIRadioBtn) }, { 'A', typeof(UIActionBtn) },
		{ 'F', typeof(UITextField) }, { '3', typeof(UIButton3D) }, { 'P', typeof(UIPanel) },
		{ 'M', typeof(UIPanelManager) }, { 'Q', typeof(UIScrollList) }, { 'V', typeof(StatisticViewText) },
		{ 'c', typeof(BuildCircleMesh) }, { 'G', typeof(GUIText) }, { 'r', typeof(MeshRenderer) },
		{ 'n', typeof(Animation) }, { 'x', typeof(BoxCollider) }, { 'm', typeof(Camera) }, { 'l', typeof(LineRenderer) },
		{ 'k', typeof(KillDeathRatioLineRenderer) }, { 'h', typeof(HoloDistortion) },
	};

	static GameObject s_prefabs;

	// Plain object under parent (null: a root).
	public static GameObject Go(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		foreach (Type t in components)
		{
			Add(go, t);
		}
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return (T)Add(go, typeof(T));
	}

	// Adds a component as a scene would hold it: the app's own scripts get "" and empty lists for
	// public fields left null (the scene serializer never stores null strings or lists).
	public static Component Add(GameObject go, Type t)
	{
		Component c = go.GetComponent(t);
		if (c != null && c.GetType() == t)
		{
			return c;
		}
		if ((typeof(SpriteRoot).IsAssignableFrom(t) || typeof(SpriteText).IsAssignableFrom(t)) && go.GetComponent<Renderer>() == null)
		{
			go.AddComponent<MeshRenderer>();
		}
		c = go.AddComponent(t);
		if (c is LocalizedSpriteText)
		{
			// The scripts fill these texts; the labels get a Tag (see Label).
			((LocalizedSpriteText)c).IgnoreEmptyTag = true;
		}
		if (t.Assembly == typeof(UILogic).Assembly)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(c) != null)
				{
					continue;
				}
				if (f.FieldType == typeof(string))
				{
					f.SetValue(c, "");
				}
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
				{
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
			}
		}
		return c;
	}

	// The object at path under parent, created if missing, with the spec's components.
	public static GameObject E(GameObject parent, string spec)
	{
		int colon = spec.IndexOf(':');
		string path = colon < 0 ? spec : spec.Substring(0, colon);
		GameObject go = parent;
		foreach (string part in path.Split('/'))
		{
			Transform child = go != null ? go.transform.Find(part) : null;
			go = child != null ? child.gameObject : Go(part, go);
		}
		if (colon >= 0)
		{
			foreach (char code in spec.Substring(colon + 1))
			{
				Add(go, s_codes[code]);
			}
		}
		return go;
	}

	// Several specs under one parent; returns the parent.
	public static GameObject Es(GameObject parent, params string[] specs)
	{
		foreach (string s in specs)
		{
			E(parent, s);
		}
		return parent;
	}

	public static T C<T>(GameObject parent, string spec) where T : Component
	{
		return E(parent, spec).GetComponent<T>();
	}

	// A prefab: a template kept under an inactive holder, so Find and the messages skip it, while
	// Instantiate copies it as an active object.
	public static GameObject Prefab(string name, params string[] specs)
	{
		if (s_prefabs == null)
		{
			s_prefabs = new GameObject("Prefabs");
			s_prefabs.SetActive(false);
		}
		return Es(Go(name, s_prefabs), specs);
	}

	public static void ResetPrefabs()
	{
		s_prefabs = null;
	}

	// A change-panel button that brings in panel on manager.
	public static UIBtnChangePanel Btn(GameObject parent, string spec, UIPanelManager manager, string panel)
	{
		UIBtnChangePanel b = C<UIBtnChangePanel>(parent, spec);
		b.panelManager = manager;
		b.panel = panel;
		return b;
	}

	public static UIRadioBtnChangePanel Radio(GameObject parent, string spec, UIPanelManager manager, string panel)
	{
		UIRadioBtnChangePanel b = C<UIRadioBtnChangePanel>(parent, spec);
		b.panelManager = manager;
		b.panel = panel;
		return b;
	}

	public static void States(GameObject parent, string spec, params string[] states)
	{
		C<UIStateToggleBtn>(parent, spec).states = states;
	}

	public static Material Mat()
	{
		return new Material(Shader.Find("Minimal Alpha"));
	}

	public static List<GameObject> List(params GameObject[] items)
	{
		return new List<GameObject>(items);
	}
}
