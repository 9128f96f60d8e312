/*
 * Turns raw touches into tap, double-tap, pan and pinch callbacks through a state machine stepped
 * from Update. Touch positions are normalised to the input surface's screen rectangle, so 0..1
 * lies on the surface. None moves to Pan on one new touch or to Pinch on two. Pan reports
 * per-frame deltas and, on release, either fires onPanComplete or runs the tap window. Pinch
 * reports spacing change. Nothing runs while disabled, and a pointer on the UI resets the state.
 */
using UnityEngine;
using System.Collections;

public class InputController : MonoBehaviour
{
	public delegate void TapDelegate( Vector2 position );
	public delegate void PanDelegate( Vector2 delta );
	public delegate void PinchDelegate( Vector2 delta );
	public delegate void PanCompleteDelegate();
	
	public enum InputState
	{
		None,
		Pan,
		Pinch,
		Rotate,
		Cancelled,
	}
	
	public TapDelegate onTap;
	public TapDelegate onDoubleTap;
	public PanDelegate onPan;
	public PinchDelegate onPinch;
	public PanCompleteDelegate onPanComplete;
	
	public GameObject inputSurface;		// Required
	
	private InputState _state = InputState.None;
	public InputState State
	{
		get { return _state; }
		set { _state = value; }
	}
	
	private bool _enabled = false;
	public bool Enabled
	{
		get { return _enabled; }
		// Enabling works only when inputSurface has a MeshRenderer, because TouchToSurface reads
		// its bounds; otherwise the flag stays false.
		set {
			if(inputSurface != null &&
			   inputSurface.GetComponent<MeshRenderer>() != null)
			{
				_enabled = value;
			}
			else
			{
				_enabled = false;
			}
		}
	}
	
	Vector2 f0Start = Vector2.zero;
	Vector2 f1Start = Vector2.zero;
	Vector2 tapPos;
	/// <summary>
	/// Normalised finger spacing from the previous pinch frame, used as the baseline for the next
	/// change.
	/// </summary>
	private float m_fTwoFingerDist;
	private bool m_didMove;
	/// <summary>
	/// Seconds left in the double-tap window; above zero only while TapWindowTimer is running.
	/// </summary>
	private float tapWindow;
	
	// Tweakable variable
	public float doubleTapWindow = 0.3f;
	/// <summary>
	/// Projects the surface's bounds corners into viewport space and maps the touch into that
	/// rectangle; a viewport x of 0.5 with the surface spanning 0.25 to 0.75 gives 0.5.
	/// </summary>
	private Vector2 TouchToSurface( Vector3 pt )
	{
		Bounds bounds = inputSurface.GetComponent<MeshRenderer>().bounds;
		Vector3 min = Camera.main.WorldToViewportPoint(new Vector3(bounds.center.x - bounds.extents.x,
		                                                           bounds.center.y - bounds.extents.y,
		                                                           bounds.center.z));
		Vector3 max = Camera.main.WorldToViewportPoint(new Vector3(bounds.center.x + bounds.extents.x,
		                                                           bounds.center.y + bounds.extents.y,
		                                                           bounds.center.z));
		
		pt.z = 10.0f;
		Vector3 vp = Camera.main.ScreenToViewportPoint(pt);
		
		return new Vector2( (vp.x - min.x) / (max.x - min.x),
		                    (vp.y - min.y) / (max.y - min.y) );
	}
	
	/// <summary>
	/// Any change is skipped while the first touch lies outside the surface's 0..1 range; with no
	/// touches the check does not apply.
	/// </summary>
	private void UpdateState( InputState newState )
	{
		if(State == newState)
		{
			return;
		}
		
		Vector2 p = Vector2.zero;
		if(TouchManager.touchCount > 0)
		{
			p = TouchToSurface(TouchManager.touches[0].position);
			if(p.x < 0.0f || p.x > 1.0f ||
			   p.y < 0.0f || p.y > 1.0f)
			{
				return;
			}
		}
		
		switch(newState)
		{
		case InputState.Pan:
			tapPos = p;
			f0Start = p;
			State = newState;
			break;
		case InputState.Pinch:
		{
			f0Start = p;
			// Reads a second touch; Pinch is only requested when at least two touches exist.
			f1Start = TouchToSurface(TouchManager.touches[1].position);
			Vector2 v = f0Start - f1Start;
			m_fTwoFingerDist = v.magnitude;
			State = newState;
			break;
		}
		case InputState.None:
			// onPanComplete fires only if the pan actually moved, so a plain tap never triggers
			// momentum.
			if(m_didMove &&
			   State == InputState.Pan &&
			   onPanComplete != null)
			{
				onPanComplete();
			}
			m_didMove = false;
			State = newState;
			break;
		// Rotate and Cancelled are never entered through here; those requests are ignored.
		default:
			break;
		}
	}
	
	private void UpdateInputStateNone()
	{
		if(TouchManager.touchCount == 1 &&
		   TouchManager.touches[0].phase == TouchPhase.Began)
		{
			UpdateState(InputState.Pan);
		}
		else if(TouchManager.touchCount == 2 &&
		        TouchManager.touches[0].phase == TouchPhase.Began)
		{
			UpdateState(InputState.Pinch);
		}
	}
	
	/// <summary>
	/// Holds a single tap for doubleTapWindow seconds before reporting it. If a second tap ends the
	/// window early, the coroutine is stopped and onTap never fires.
	/// </summary>
	private IEnumerator TapWindowTimer()
	{
		tapWindow = doubleTapWindow;
		while(tapWindow > 0.0f)
		{
			yield return null;
			tapWindow -= Time.deltaTime;
		}
		tapWindow = 0.0f;
		
		if(onTap != null)
		{
			onTap(tapPos);
		}
	}
	
	private void UpdateInputStatePan()
	{
		if(TouchManager.touchCount == 1)
		{
			if(onPan != null)
			{
				if(TouchManager.touches[0].phase == TouchPhase.Moved)
				{
					m_didMove = true;
					Vector2 p = TouchToSurface(TouchManager.touches[0].position);
					Vector2 delta = p - f0Start;
					f0Start = p;
					onPan(delta);
				}
				else if(TouchManager.touches[0].phase == TouchPhase.Stationary)
				{
					// A held finger reports a zero delta, which ModelController uses to drop its
					// momentum.
					onPan(Vector2.zero);
				}
			}
		}
		else if(TouchManager.touchCount == 0)
		{
			if(!m_didMove)
			{
				// A release while an earlier tap's window is still open counts as a double tap.
				if(tapWindow > 0.0f)
				{
					tapWindow = 0.0f;
					// The coroutine is stopped by the same name it was started with, which Unity
					// requires for string-based coroutines.
					StopCoroutine("TapWindowTimer");
					if(onDoubleTap != null)
					{
					onDoubleTap(tapPos);
					}
				}
				else
				{
					StartCoroutine("TapWindowTimer");
				}
			}
			
			UpdateState(InputState.None);
		}
		
		else if(TouchManager.touchCount > 1)
		{
			UpdateState(InputState.Pinch);
		}
	}
	
	private void UpdateInputStatePinch()
	{
		if(TouchManager.touchCount == 2 && onPinch != null)
		{
			if(TouchManager.touches[0].phase != TouchPhase.Moved &&
			   TouchManager.touches[1].phase != TouchPhase.Moved)
			{
				// Nothing has changed;
				return;
			}
			
			m_didMove = true;
			Vector2 f0 = TouchToSurface(TouchManager.touches[0].position);
			Vector2 f1 = TouchToSurface(TouchManager.touches[1].position);
			Vector2 v = f0 - f1;
			float spacing = v.magnitude;
			float spacingChange = spacing - m_fTwoFingerDist;
			m_fTwoFingerDist = spacing;
			// Sends 1 plus the change in normalised spacing on both axes; spacing that grows from
			// 0.3 to 0.4 sends 1.1.
			float delta = (1.0f + spacingChange);
			onPinch(new Vector2(delta, delta));
			
			f0Start = f0;
			f1Start = f1;
		}
		else
		{
			// Any touch count other than two, or no onPinch listener, ends the gesture.
			UpdateState(InputState.None);
		}
	}
	
	public virtual void Update()
	{
		if(!Enabled)
		{
			return;
		}
		else if(UIManager.instance.DidAnyPointerHitUI())
		{
			// A pointer on the UI drops any gesture in progress, so map input does not react to
			// button presses.
			UpdateState(InputState.None);
			return;
		}
		
		switch(State)
		{
		case InputState.None:
			UpdateInputStateNone();
			break;
		case InputState.Pan:
			UpdateInputStatePan();
			break;
		case InputState.Pinch:
			UpdateInputStatePinch();
			break;
		case InputState.Rotate:
			break;
		case InputState.Cancelled:
			// Cancelled waits until every finger is lifted before accepting new gestures.
			if(TouchManager.touchCount == 0)
			{
				UpdateState(InputState.None);
			}
			break;
		}
	}
}
