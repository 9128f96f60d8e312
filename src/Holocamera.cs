using UnityEngine;

/// <summary>
/// Image effect that distorts the rendered frame for distortionBurstTime seconds after a trigger,
/// then disables itself so OnRenderImage stops being called.
/// </summary>
public class Holocamera : MonoBehaviour
{
	public Shader shader; 																// Passed in distortion shader
	private Material m_Material;														
	public Texture2D overlayTexture;													// Passed in OverlayTexture
	public Texture2D distortionTexture;													// Passed in DistortionMap
	public float distortionBurstTime = 0.5f;											// duration of the effect
	public float distortionAmount = 0.25f;												// max distortion power amount
	public float distortionOffset = 1f;													// offset used for distortion noise
	public float additiveOffset = 0.07f;												// amount of additional scrolling applied to the background texture, relative to the distortionPower
	public float overlayNormalStrength = 0.02f;											// strength of the overlay distortion
	public float overlayMaxStrength = 1f;												// max strength of the overlay
	public float distortionScaleX = 1f;													// horizontal scale used for distorting the background
	public float distortionScaleY = 1f;													// vertical scale used for distorting the background
	public float overlayScaleX = 1f;													// horizontal scale used to scroll/distort the overlay texture
	public float overlayScaleY = 1f;													// vertical scale used to scroll/distort the overlay texture
	private float  distortionTimer;														// time since distortion started
	private float distortionMultiplier = 1f;											// amount that FullScreenPanel should distort relative to the distortionAmount
	private Material distortionMaterial;												
	
	private Material material //references the distortion materials
	{
		get 
		{
			// The material is built on first use and hidden from the scene, so it is never saved.
			if (m_Material == null)
			{
				m_Material = new Material(shader);
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}
	
	private void Start() // Set the textures based on shader inputs
	{
		// The textures are read only here; changing overlayTexture or distortionTexture after
		// Start has no effect.
		material.SetTexture("_Overlay", overlayTexture);
		material.SetTexture("_DistortionMap", distortionTexture);		
	}
	
	void Update()
	{
		// The timer is clamped at 0 on the frame it runs out and the component disables on the
		// next frame, so one last frame renders with zero distortion.
		if (distortionTimer > 0f)
		{
			distortionTimer -= Time.deltaTime;
			if (distortionTimer <= 0f)
			{
			   distortionTimer = 0f;	
			}
		}
		else
		{
			enabled = false;														//The amount of time the effect remains active expires, disable the overlay
		}
	}
	
	/// <summary>
	/// Callers must also set enabled to true, because Update switches the component off once a
	/// burst ends.
	/// </summary>
	public void fullScreenDistortion() 												// The external function called to start the distortion
	{
		// Whichever trigger ran last sets the multiplier, and both restart the burst at full
		// length.
		distortionMultiplier = 1f;	
		distortionTimer = distortionBurstTime;
	}
	
	public void minorFullScreenDistortion() 										// used for main menu
	{
		distortionMultiplier = 0.25f;
		distortionTimer = distortionBurstTime;
	}
	
	private void OnRenderImage(RenderTexture source, RenderTexture destination) 
	{
		if (distortionTimer >= 0)
		{
		    // This fades linearly and needs distortionBurstTime above 0. With 0.25 s left of 0.5,
		    // amount 0.25 and multiplier 1 it gives 0.125, and the minor burst gives 0.03125.
		    float currentDistortion = (distortionTimer / distortionBurstTime) * distortionAmount * distortionMultiplier;				//setting the action power of minor distortion...
			// This is rerolled every frame, which makes the overlay flicker, and its upper bound
			// shrinks to 0 as the burst ends.
			float overlayStrength  = Random.Range(0,overlayMaxStrength * currentDistortion);									//Scaling the overlay 
	        material.SetTexture("_MainTex", source);																			//sets up the background image to be distorted
			material.SetFloat("_BackgroundScrollX", additiveOffset*currentDistortion);											//...code always uniform, but local variables are adjusted to take into consideration by how much the distortion power should be lessened.
			material.SetFloat("_BackgroundScrollY", additiveOffset*currentDistortion);
		    // The noise offsets are rerolled every frame, each between 0 and distortionOffset.
		    material.SetFloat("_DistortionScrollX", Random.Range(0, distortionOffset));
			material.SetFloat("_DistortionScrollY", Random.Range(0, distortionOffset));
			material.SetFloat("_DistortionPower", currentDistortion);
			material.SetFloat("_OverlayScrollX", Random.Range(0, distortionOffset));
			material.SetFloat("_OverlayScrollY", Random.Range(0, distortionOffset));
			material.SetFloat("_OverlayStrength", overlayStrength);
			material.SetFloat("_DistortionScaleX", distortionScaleX);
			material.SetFloat("_DistortionScaleY", distortionScaleY);
			material.SetFloat("_OverlayScaleX", overlayScaleX);
			material.SetFloat("_OverlayScaleY", overlayScaleY);
			Graphics.Blit(source, destination, material);    													//blits the distorted image to the destination
		}
	}
}
