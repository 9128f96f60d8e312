// Stand-in for the sprite UI library's panels and panel manager (panel transitions over frames), written from the app's callers.
using System.Collections.Generic;
using UnityEngine;

// A panel has one EZTransition per SHOW_MODE; its manager runs them. Value-changed delegates fire when
// a bring-in ends. Panels declare no Unity messages besides the overridable OnDisable.
public class UIPanelBase : MonoBehaviour, IUIObject
{
	private readonly EZTransition[] m_transitions = new EZTransition[4];
	private EZValueChangedDelegate m_changed;

	internal EZTransition m_running;
	internal bool m_runningDismiss;
	internal float m_runningSince;

	public virtual object Data { get; set; }

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE transition)
	{
		int i = (int)transition;
		if (m_transitions[i] == null)
			m_transitions[i] = new EZTransition();
		return m_transitions[i];
	}

	public virtual void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		m_changed += del;
	}

	internal void FireValueChanged()
	{
		if (m_changed != null)
			m_changed(this);
	}

	protected virtual void OnDisable() { }
}

public class UIPanel : UIPanelBase { }

// Panels are the child objects holding a UIPanelBase (plus those given to MakeChild), found by name.
// At the manager's first Update every panel but the current one is hidden; initialPanel, if set and
// nothing was brought in yet, is brought in then. A transition's start delegates fire at once, its end
// delegates at the first Update of this manager TransitionTime seconds (Time.time) later.
public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION { Forwards, Backwards }
	public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }

	public const float TransitionTime = 0.2f;

	public UIPanelBase initialPanel;

	private List<UIPanelBase> m_panels;
	private UIPanelBase m_current;
	private bool m_updated;

	public UIPanelBase CurrentPanel { get { return m_current; } }

	public void BringIn(string panelName) { BringIn(panelName, MENU_DIRECTION.Forwards); }
	public void BringIn(string panelName, MENU_DIRECTION dir) { BringIn(FindPanel(panelName), dir, false); }
	public void BringIn(UIPanelBase panel) { BringIn(panel, MENU_DIRECTION.Forwards, false); }
	public void BringInImmediate(string panelName) { BringIn(FindPanel(panelName), MENU_DIRECTION.Forwards, true); }
	public void Dismiss() { Dismiss(MENU_DIRECTION.Forwards, false); }
	public void Dismiss(MENU_DIRECTION dir) { Dismiss(dir, false); }
	public void DismissImmediate() { Dismiss(MENU_DIRECTION.Forwards, true); }

	public void MakeChild(GameObject go)
	{
		UIPanelBase panel = go.GetComponent<UIPanelBase>();
		go.transform.parent = transform;
		if (panel != null && !Panels.Contains(panel))
			Panels.Add(panel);
	}

	public void RemoveChild(GameObject go)
	{
		UIPanelBase panel = go.GetComponent<UIPanelBase>();
		Panels.Remove(panel);
		if (m_current == panel)
			m_current = null;
	}

	private List<UIPanelBase> Panels
	{
		get
		{
			if (m_panels == null)
			{
				m_panels = new List<UIPanelBase>();
				foreach (Transform child in transform)
				{
					UIPanelBase panel = child.GetComponent<UIPanelBase>();
					if (panel != null)
						m_panels.Add(panel);
				}
			}
			return m_panels;
		}
	}

	private UIPanelBase FindPanel(string panelName)
	{
		foreach (UIPanelBase panel in Panels)
		{
			if (panel != null && panel.name == panelName)
				return panel;
		}
		Transform child = transform.Find(panelName);
		if (child != null && child.GetComponent<UIPanelBase>() != null)
		{
			Panels.Add(child.GetComponent<UIPanelBase>());
			return child.GetComponent<UIPanelBase>();
		}
		Debug.LogWarning(name + ": no panel named " + panelName);
		return null;
	}

	private void BringIn(UIPanelBase panel, MENU_DIRECTION dir, bool immediate)
	{
		if (panel == null)
			return;
		if (!Panels.Contains(panel))
			Panels.Add(panel);
		if (m_current != null && m_current != panel)
			Run(m_current, dir == MENU_DIRECTION.Forwards ? SHOW_MODE.DismissForward : SHOW_MODE.DismissBack, immediate);
		m_current = panel;
		Run(panel, dir == MENU_DIRECTION.Forwards ? SHOW_MODE.BringInForward : SHOW_MODE.BringInBack, immediate);
	}

	private void Dismiss(MENU_DIRECTION dir, bool immediate)
	{
		if (m_current == null)
			return;
		UIPanelBase panel = m_current;
		m_current = null;
		Run(panel, dir == MENU_DIRECTION.Forwards ? SHOW_MODE.DismissForward : SHOW_MODE.DismissBack, immediate);
	}

	private void Run(UIPanelBase panel, SHOW_MODE mode, bool immediate)
	{
		End(panel);
		bool dismiss = mode == SHOW_MODE.DismissForward || mode == SHOW_MODE.DismissBack;
		if (!dismiss)
			panel.gameObject.SetActive(true);
		panel.m_running = panel.GetTransition(mode);
		panel.m_runningDismiss = dismiss;
		panel.m_runningSince = Time.time;
		panel.m_running.FireStart();
		if (immediate)
			End(panel);
	}

	// Ends the panel's running transition: a dismissed panel is deactivated, then the end delegates fire.
	private static void End(UIPanelBase panel)
	{
		EZTransition transition = panel.m_running;
		if (transition == null)
			return;
		bool dismiss = panel.m_runningDismiss;
		panel.m_running = null;
		if (dismiss)
			panel.gameObject.SetActive(false);
		transition.FireEnd();
		if (!dismiss)
			panel.FireValueChanged();
	}

	private void Update()
	{
		if (!m_updated)
		{
			m_updated = true;
			foreach (UIPanelBase panel in Panels.ToArray())
			{
				if (panel != null && panel != m_current && panel.m_running == null)
					panel.gameObject.SetActive(false);
			}
			if (m_current == null && initialPanel != null)
				BringIn(initialPanel);
		}
		Panels.RemoveAll(p => p == null);
		foreach (UIPanelBase panel in Panels.ToArray())
		{
			if (panel != null && panel.m_running != null && Time.time - panel.m_runningSince >= TransitionTime - 0.001f)
				End(panel);
		}
	}
}
