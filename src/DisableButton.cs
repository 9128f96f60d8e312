/*
 * Disables the UIButton on this object at start, then fades its control_text label's color toward
 * dark gray each frame.
 */
using UnityEngine;

public class DisableButton : MonoBehaviour 
{
	private SpriteText controlText;
	private float gray = .286f;
	// Use this for initialization
	void Start () 
	{
		this.GetComponent<UIButton>().controlIsEnabled = false;
		controlText = this.transform.Find("control_text").GetComponent<SpriteText>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(controlText != null)
		{
			Color colorOld = controlText.renderer.material.color;
			// Each frame moves r, g and b a tenth of the way to 0.286, keeping alpha unchanged.
			controlText.renderer.material.color = new Color(Mathf.Lerp(colorOld.r, gray, .1f), Mathf.Lerp(colorOld.g, gray, .1f), Mathf.Lerp(colorOld.b, gray, .1f), colorOld.a);
		}
	}
}
