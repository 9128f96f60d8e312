// Stand-in for the sprite UI library's controls (buttons, radio buttons, toggles, text field, list item), written from the app's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

// A control holds its state; a tap (OnInput with a TAP event) runs the input delegates, changes the state,
// does the control's own action (a change-panel button brings its panel in first, as the app's delegates
// fill the panel they open), then fires value-changed and button-action delegates and methodToInvoke.
// Controls declare no Unity messages, so subclasses may declare their own.
public abstract class ControlBase : SpriteRoot, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public object data;

	private bool m_controlIsEnabled = true;
	private string m_text = "";
	private SpriteText m_spriteText;
	private EZValueChangedDelegate m_changed;
	private EZButtonActionDelegate m_action;
	private EZInputDelegate m_input;

	public virtual object Data
	{
		get { return data; }
		set { data = value; }
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	// The label: the SpriteText on this object or its children (found on first use).
	public SpriteText spriteText
	{
		get
		{
			if (m_spriteText == null)
				m_spriteText = GetComponentInChildren<SpriteText>();
			return m_spriteText;
		}
	}

	public virtual string Text
	{
		get { return spriteText != null ? spriteText.Text : m_text; }
		set
		{
			m_text = value ?? "";
			if (spriteText != null)
				spriteText.Text = m_text;
		}
	}

	public virtual void AddValueChangedDelegate(EZValueChangedDelegate del) { m_changed += del; }
	public virtual void RemoveValueChangedDelegate(EZValueChangedDelegate del) { m_changed -= del; }
	public virtual void SetValueChangedDelegate(EZValueChangedDelegate del) { m_changed = del; }
	public void AddButtonActionDelegate(EZButtonActionDelegate del) { m_action += del; }
	public void AddInputDelegate(EZInputDelegate del) { m_input += del; }

	public virtual void OnInput(POINTER_INFO ptr)
	{
		if (!controlIsEnabled)
			return;
		ptr.targetObj = this;
		if (m_input != null)
			m_input(ref ptr);
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		OnTap();
		DoAction();
		FireValueChanged();
		if (m_action != null)
			m_action(this);
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			InvokeByName(scriptWithMethodToInvoke, methodToInvoke);
	}

	// State change a tap makes (radio on, toggle to next state).
	protected virtual void OnTap() { }

	// What the control does after its delegates (change panel).
	protected virtual void DoAction() { }

	protected void FireValueChanged()
	{
		if (m_changed != null)
			m_changed(this);
	}

	// Calls a parameterless method by name as the engine sends its messages (private ones and those
	// of base classes included).
	private static void InvokeByName(MonoBehaviour target, string method)
	{
		if (EngineHost.FindMethod(target.GetType(), method, 0) == null)
			Debug.LogWarning("methodToInvoke: no method " + method + " on " + target.GetType().Name);
		else
			EngineHost.Send(target, method);
	}
}

public class UIButton : ControlBase { }

public class UIActionBtn : UIButton { }

public class UIButton3D : ControlBase { }

// A tap brings in the panel named by panel on panelManager (nothing if either is unset), or with
// changeType Dismiss dismisses panelManager's current panel (a dialog's close button).
public class UIBtnChangePanel : UIButton
{
	public enum ChangeType { BringIn, Dismiss }

	public UIPanelManager panelManager;
	public string panel;
	public ChangeType changeType;

	protected override void DoAction()
	{
		if (panelManager != null && changeType == ChangeType.Dismiss)
			panelManager.Dismiss();
		else if (panelManager != null && !string.IsNullOrEmpty(panel))
			panelManager.BringIn(panel);
	}
}

// Radio buttons in one group (SetGroup, else the parent object) are exclusive; a tap turns the button on.
public class UIRadioBtn : ControlBase
{
	private static readonly Dictionary<object, List<UIRadioBtn>> s_groups = new Dictionary<object, List<UIRadioBtn>>();
	private object m_group;
	private bool m_value;

	public virtual bool Value
	{
		get { return m_value; }
		set
		{
			m_value = value;
			if (!value)
				return;
			List<UIRadioBtn> members;
			if (m_group == null || !s_groups.TryGetValue(m_group, out members) || !members.Contains(this))
				members = Join(m_group ?? (transform.parent != null ? (object)transform.parent.gameObject : this));
			members.RemoveAll(b => b == null);
			foreach (UIRadioBtn b in members)
			{
				if (b != this)
					b.m_value = false;
			}
		}
	}

	public void SetGroup(GameObject parent) { Join(parent); }
	public void SetGroup(int groupID) { Join(groupID); }

	private List<UIRadioBtn> Join(object group)
	{
		List<UIRadioBtn> members;
		if (m_group != null && s_groups.TryGetValue(m_group, out members))
			members.Remove(this);
		m_group = group;
		if (!s_groups.TryGetValue(group, out members))
			s_groups[group] = members = new List<UIRadioBtn>();
		members.Add(this);
		return members;
	}

	protected override void OnTap()
	{
		Value = true;
	}
}

public class UIRadioBtnChangePanel : UIRadioBtn
{
	public UIPanelManager panelManager;
	public string panel;

	protected override void DoAction()
	{
		if (panelManager != null && !string.IsNullOrEmpty(panel))
			panelManager.BringIn(panel);
	}
}

// States by name; a tap advances to the next state. SetToggleState fires value-changed, SetState does not.
public class UIStateToggleBtn : ControlBase
{
	public string[] states = { "Off", "On" };
	private int m_state;

	public string StateName { get { return m_state < states.Length ? states[m_state] : ""; } }

	public int GetStateIndex(string stateName)
	{
		for (int i = 0; i < states.Length; i++)
		{
			if (string.Equals(states[i], stateName, StringComparison.OrdinalIgnoreCase))
				return i;
		}
		return -1;
	}

	public virtual void SetState(int s)
	{
		if (s >= 0 && s < states.Length)
			m_state = s;
	}

	public virtual void SetToggleState(string stateName)
	{
		int s = GetStateIndex(stateName);
		if (s < 0)
		{
			Debug.LogWarning(name + ": no toggle state " + stateName);
			return;
		}
		m_state = s;
		FireValueChanged();
	}

	protected override void OnTap()
	{
		if (states.Length > 0)
			m_state = (m_state + 1) % states.Length;
	}
}

public class UITextField : ControlBase
{
	public string text
	{
		get { return Text; }
	}
}

public class UIListItem : UIButton, IUIListObject
{
	public int Index { get; set; }
}
