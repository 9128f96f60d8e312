/*
 * Scales this transform to fill the screen on each enabled axis.
 */
using UnityEngine;

public class UIFitQuadToFullScreen : MonoBehaviour 
{
	public bool scaleX = true;
	public bool scaleY = true; 

	void Awake() 
	{
		BrimeVo.ScaleToFitFullScreen.ScaleTransforms(transform.position.z, new Transform[]{ transform }, scaleX, scaleY);
	}
}
