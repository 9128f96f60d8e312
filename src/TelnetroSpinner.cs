/*
 * Turns its object about z in steps. A step happens once more than DelayBetweenUpdates seconds
 * have passed and turns by that delay times DegreesPerUpdate, so 15 degrees with the defaults.
 */
using UnityEngine;

public class TelnetroSpinner : MonoBehaviour
{
	public float DegreesPerUpdate = 15f;
	
	public float DelayBetweenUpdates = 1f;
	
	/// <summary>
	/// Starting at float.MinValue makes the very first Update take a step.
	/// </summary>
	private float m_timeOfLastUpdate = float.MinValue;
	
	private void Update()
	{
		if (Time.time - this.m_timeOfLastUpdate > this.DelayBetweenUpdates)
		{
			this.m_timeOfLastUpdate = Time.time;
			base.transform.Rotate(0f, 0f, this.DelayBetweenUpdates * this.DegreesPerUpdate);
		}
	}
}
