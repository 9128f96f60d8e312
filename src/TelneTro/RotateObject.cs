/*
 * Rotates the object each frame by the per-axis rates times frame time, so each rate is in degrees
 * per second.
 */
using UnityEngine;

namespace TelneTro
{
	public class RotateObject : MonoBehaviour
	{
		
		public float rotatePerSecX;
		public float rotatePerSecY;
		public float rotatePerSecZ;
	
		// Update is called once per frame
		void Update () 
		{
			transform.Rotate(
				(Time.deltaTime * rotatePerSecX),
				(Time.deltaTime * rotatePerSecY),
				(Time.deltaTime * rotatePerSecZ));
		}
	}
}
