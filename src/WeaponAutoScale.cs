using UnityEngine;

/// <summary>
/// Holds two inspector values only. Start and Update do nothing.
/// </summary>
public class WeaponAutoScale : MonoBehaviour {
	public float relativeScale;
	public float targetScale;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
