/// <summary>
/// A UIPanel that reports the start and the end of its dismiss transitions (forward and back)
/// with itself. Subclasses declare their own private Awake/OnEnable and set the delegates there,
/// so the transitions are hooked when a delegate is first set rather than in a message of this
/// class.
/// </summary>
public class FFSUIPanel : UIPanel
{
	public delegate void FFSUIPanelDelegate( FFSUIPanel panel );

	private FFSUIPanelDelegate m_dismissTransitionStartDelegate;
	private FFSUIPanelDelegate m_dismissTransitionEndDelegate;
	private bool m_isDismissHooked;

	public FFSUIPanelDelegate DismissTransitionStartDelegate
	{
		get { return m_dismissTransitionStartDelegate; }
		set { m_dismissTransitionStartDelegate = value; HookDismissTransitions(); }
	}

	public FFSUIPanelDelegate DismissTransitionEndDelegate
	{
		get { return m_dismissTransitionEndDelegate; }
		set { m_dismissTransitionEndDelegate = value; HookDismissTransitions(); }
	}

	private void HookDismissTransitions()
	{
		if (m_isDismissHooked)
		{
			return;
		}
		m_isDismissHooked = true;
		foreach (UIPanelManager.SHOW_MODE mode in new UIPanelManager.SHOW_MODE[] { UIPanelManager.SHOW_MODE.DismissForward, UIPanelManager.SHOW_MODE.DismissBack })
		{
			GetTransition( mode ).AddTransitionStartDelegate( OnDismissTransitionStart );
			GetTransition( mode ).AddTransitionEndDelegate( OnDismissTransitionEnd );
		}
	}

	private void OnDismissTransitionStart( EZTransition transition )
	{
		if (m_dismissTransitionStartDelegate != null)
		{
			m_dismissTransitionStartDelegate( this );
		}
	}

	private void OnDismissTransitionEnd( EZTransition transition )
	{
		if (m_dismissTransitionEndDelegate != null)
		{
			m_dismissTransitionEndDelegate( this );
		}
	}
}
