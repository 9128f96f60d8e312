// Stand-in for the sprite UI library's shared types (interfaces, pointer info, delegates, transitions, UI manager), written from the app's callers.
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	object Data { get; set; }
}

public interface IUIListObject : IUIObject
{
	int Index { get; set; }
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, TAP }

	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZButtonActionDelegate(IUIObject obj);
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

// A panel transition: start delegates fire when it starts, end delegates when its UIPanelManager ends it.
public class EZTransition
{
	public delegate void OnTransitionStartDelegate(EZTransition transition);
	public delegate void OnTransitionEndDelegate(EZTransition transition);

	private OnTransitionStartDelegate m_start;
	private OnTransitionEndDelegate m_end;

	public void AddTransitionStartDelegate(OnTransitionStartDelegate del) { m_start += del; }
	public void AddTransitionEndDelegate(OnTransitionEndDelegate del) { m_end += del; }
	public void RemoveTransitionEndDelegate(OnTransitionEndDelegate del) { m_end -= del; }

	internal void FireStart()
	{
		if (m_start != null)
			m_start(this);
	}

	internal void FireEnd()
	{
		if (m_end != null)
			m_end(this);
	}
}

// Pointer input comes only as synthetic taps here, so no pointer ever hits the UI.
public class UIManager
{
	private static UIManager s_instance;
	public static UIManager instance { get { return s_instance ?? (s_instance = new UIManager()); } }

	public bool warnOnNonUiHits = true;

	public bool DidAnyPointerHitUI()
	{
		return false;
	}
}
