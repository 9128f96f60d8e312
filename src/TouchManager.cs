/*
 * Exposes Unity's current touches statically and keeps a static Instance that points at the live
 * component and is cleared when it is destroyed.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour
{
	public static TouchManager Instance	{ get; private set; }
	
	public static Touch[] touches
	{
		get { return Input.touches; }
	}
	
	public static int touchCount
	{
		get { return Input.touchCount; }
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start()
	{
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	void Update()
	{
	}
}
