/*
 * Sizes a quad so its texture maps one texel to one screen pixel, reduced further on the listed
 * device generations and by Divisor. It first fits the quad to the full screen, reads the
 * resulting scale as the screen size in scale units, and then divides the texture size by screen
 * pixels per scale unit.
 */
using UnityEngine;

public class PixelPerfectQuad : MonoBehaviour {
	
	public float Divisor = 1;
 
	// Use this for initialization
	void Start () 
	{
		BrimeVo.ScaleToFitFullScreen.ScaleTransforms( gameObject.transform.position.z, gameObject.transform );
		
		float screenHeight = (float)Screen.height;
		float viewportHeight = gameObject.transform.localScale.y;
		float pixelsPerScaleH = screenHeight / viewportHeight;
		
		float screenWidth = (float)Screen.width;
		float viewportWidth = gameObject.transform.localScale.x;
		float pixelsPerScaleW = screenWidth / viewportWidth;
		
		float heightOfTexture = (float)gameObject.renderer.material.mainTexture.height;
		float widthOfTexture = (float)gameObject.renderer.material.mainTexture.width;
		
		float scaling = 1;
		switch (iPhone.generation)
		{
		case iPhoneGeneration.iPhone:
		case iPhoneGeneration.iPhone3G:
		case iPhoneGeneration.iPhone3GS:
		case iPhoneGeneration.iPad1Gen:
		case iPhoneGeneration.iPad2Gen:
		case iPhoneGeneration.iPadMini1Gen:
			scaling = 2.0f;
			break;
		default:
			break;
		}
		
		// Example: 1536 px over a scale height of 3 is 512 px per unit, so a 256 px texture gives
		// 0.5, or 0.25 on the listed generations.
		gameObject.transform.localScale = new Vector3(widthOfTexture/scaling/pixelsPerScaleW/Divisor, heightOfTexture/scaling/pixelsPerScaleH/Divisor, 1);
		
		TelneTro.SmartGlassController.Instance.NativeLog(TelneTro.SmartGlassController.LogLevel.VERBOSE, this.GetType() + " Screen.height" + Screen.height + " Screen.width" + Screen.width + " h" + heightOfTexture + " w" + widthOfTexture + " pixelsPerScaleH" + pixelsPerScaleH + " pixelsPerScaleW" + pixelsPerScaleW + " gameObject.transform.localScale" + gameObject.transform.localScale);

	}
}
