/*
 * Spins the attached model around the up axis from touch input. A pan rotates it by the horizontal
 * delta, and release keeps it turning with decaying momentum. After that, or after a tap, it
 * auto-rotates at a constant speed once delayTime has passed. Input and rotation are switched on
 * and off by the bring-in and dismiss transitions of a UI panel.
 */
using System.Collections;
using UnityEngine;

public class ModelController : InputController
{
	private Vector2 lastDelta = Vector2.zero;
	public  UIPanel panelRef  = null;
	
	public float delayTime			= 1.0f;
	//just tweak this to make the rotation pointer move faster
	public float autoRotationSpeed  = 20.0f;
	public float manualRotationSpeed = 30.0f;
	
	void Start()
	{
		onTap  = new TapDelegate(tapDelegate);
		onPan  = new PanDelegate(panDelegate);
		onPanComplete = new PanCompleteDelegate(panCompleteDelegate);
		SetupWithPanelRef(panelRef);
	}
	
	public void OnDestroy()
	{
		ClearDelegates();
	}
	
	private void bringinDelegate(EZTransition transition)
	{
		Activate();
	}
	
	private void dismissDelegate(EZTransition transition)
	{
		Deactivate();
	}
	
	private void ClearDelegates()
	{
		if(panelRef != null)
		{
		// Runs before re-registering and on destroy, so a panel swap leaves no handlers pointing
		// at this object.
		panelRef.GetTransition(UIPanelManager.SHOW_MODE.BringInForward ).RemoveTransitionEndDelegate(
				new EZTransition.OnTransitionEndDelegate(bringinDelegate) );
		panelRef.GetTransition(UIPanelManager.SHOW_MODE.DismissForward ).RemoveTransitionEndDelegate(
				new EZTransition.OnTransitionEndDelegate(dismissDelegate) );
		}
	}
	
	private IEnumerator AutoRotate()
	{
		// Real time keeps the delay running even when the time scale is zero.
		float delayTimer = Time.realtimeSinceStartup + delayTime;
		while( Time.realtimeSinceStartup < delayTimer )
		{
			yield return null;
		}
		
		while( true )
		{
			this.transform.Rotate( Vector3.up, Time.deltaTime * autoRotationSpeed );
			yield return null;
		}
	}
	
	private void tapDelegate( Vector2 position )
	{
		// Cancels momentum or an earlier auto-rotation, so the delay before spinning restarts.
		StopAllCoroutines();
		lastDelta = Vector2.zero;
		StartCoroutine( "AutoRotate" );
	}

	private void panDelegate( Vector2 delta )
	{
		StopAllCoroutines();
		// A zero delta from a held finger rotates nothing but still zeroes lastDelta, so a release
		// after holding gives no momentum.
		if(delta.x != 0 || delta.y != 0)
		{
			this.transform.Rotate(Vector3.up, -delta.x * manualRotationSpeed);
		}
		lastDelta = delta;
	}
	
	private void panCompleteDelegate()
	{
		StartCoroutine( "PanMomentum" );
	}
	
	private IEnumerator PanMomentum()
	{
		while( lastDelta.magnitude > 0.0001f )
		{
			// Each frame keeps 95% of the last delta; a delta of (0.01, 0) drops below 0.0001
			// after about 90 frames, and then auto-rotation resumes.
			lastDelta.x *= 0.95f;
			lastDelta.y *= 0.95f;
			this.transform.Rotate( Vector3.up, -lastDelta.x * manualRotationSpeed );
			yield return null;
		}
		
		lastDelta = Vector2.zero;
		StartCoroutine( "AutoRotate" );
	}

	public void Activate()
	{
		Enabled = true;
		StartCoroutine( "AutoRotate" );
	}
	
	public void Deactivate()
	{
		Enabled = false;
		StopAllCoroutines();
	}

	public void SetupWithPanelRef(UIPanel panel)
	{
		ClearDelegates();
		panelRef  = panel;
		if( panelRef != null)
		{
		panelRef.GetTransition(UIPanelManager.SHOW_MODE.BringInForward ).AddTransitionEndDelegate(
				new EZTransition.OnTransitionEndDelegate(bringinDelegate) );
		panelRef.GetTransition(UIPanelManager.SHOW_MODE.DismissForward ).AddTransitionEndDelegate(
				new EZTransition.OnTransitionEndDelegate(dismissDelegate) );
		}
	}
}
