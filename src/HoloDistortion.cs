/*
 * Animates a hologram-style material by writing distortion, scroll and overlay values every frame.
 * A burst sets distortionTimer to distortionBurstTime, and the distortion power then falls
 * linearly to zero; while forceDistortion is on, the power holds at distortionAmount. Small random
 * bursts fire at random intervals when no burst is running. SetMaterialAlpha requests are applied
 * on the next Update.
 */
using UnityEngine;

public class HoloDistortion : MonoBehaviour
{
	public float distortionBurstTime = .5f;
	public float distortionAmount = .25f;
	public float distortionOffset = 1.0f;
	public float additiveOffset = .07f;
	public float overlayMinStrength = 0.0f;
	public float overlayNormalStrength = .02f;
	public float overlayMaxStrength = 1.0f;
	public float randomFlickerMinTime = .2f;
	public float randomFlickerMaxTime = 5.0f;
	public float randomFlickerStrength = .05f;
	
	float distortionFlickerTimer = 0.0f;
	
	float distortionTimer = 0.0f;
	Material distortionMaterial;
	
	private bool forceDistortion = false;
	private float alphaToUpdateTo = 1.0f;
	private bool needsAlphaUpdate = false;
	
	void OnEnable()
	{
		triggerDistortionTimer();
	}
	
	// Use this for initialization
	void Start () 
	{
		// renderer.material gives this renderer its own material instance, so these values affect
		// only this object.
		distortionMaterial = renderer.material;
		distortionMaterial.SetFloat("_DistortionPower", 0.0f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		float overlayStrength = UnityEngine.Random.Range(overlayMinStrength, overlayNormalStrength);
		if(distortionTimer > 0f || forceDistortion)
		{
			float timerToUse = 0f;
			if(forceDistortion)
			{
				timerToUse = distortionBurstTime;
			}
			else
			{
				distortionTimer -= Time.deltaTime;
				if(distortionTimer <= 0f) distortionTimer = 0f;
				timerToUse = distortionTimer;
			}

            // Power scales with the remaining burst time: with the defaults, 0.25 seconds left of
            // 0.5 gives 0.5 * 0.25 = 0.125.
            float distortValue = timerToUse / distortionBurstTime * distortionAmount;
			distortionMaterial.SetFloat("_DistortionPower", distortValue);
            distortionMaterial.SetFloat("_BackgroundScrollX", additiveOffset * distortValue);
            distortionMaterial.SetFloat("_BackgroundScrollY", additiveOffset * distortValue);

		    distortionMaterial.SetFloat("_DistortionScrollX", UnityEngine.Random.Range(0f, distortionOffset));
		    distortionMaterial.SetFloat("_DistortionScrollY", UnityEngine.Random.Range(0f, distortionOffset));
		    overlayStrength = UnityEngine.Random.Range(overlayMinStrength, overlayMaxStrength * distortValue);
		}
		distortionFlickerTimer -= Time.deltaTime;
		// Flickers start only when their timer has run out, flicker strength is positive and no
		// burst is running; with the defaults a flicker is a 0.05-second burst peaking at power
		// 0.025.
		if(distortionFlickerTimer <= 0f && randomFlickerStrength > 0f && distortionTimer <= 0f) 
		{
			distortionFlickerTimer = UnityEngine.Random.Range(randomFlickerMinTime, randomFlickerMaxTime);;
			distortionTimer = randomFlickerStrength;
		}

        distortionMaterial.SetFloat("_OverlayScrollX", UnityEngine.Random.Range(0f, distortionOffset));
        distortionMaterial.SetFloat("_OverlayScrollY", UnityEngine.Random.Range(0f, distortionOffset));
        distortionMaterial.SetFloat("_OverlayStrength", overlayStrength);

        if (needsAlphaUpdate)
        {
            distortionMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alphaToUpdateTo));
            needsAlphaUpdate = false;
        }

	}
	
	public void SetMaterialAlpha(float alpha)
	{
		alphaToUpdateTo = alpha;
		needsAlphaUpdate = true;
	}
	
	public void ModelUnloaded()
	{
		// Holds distortion at full power until ModelLoaded, which then lets a fresh burst fade
		// out.
		forceDistortion = true;
	}
	
	public void ModelLoaded()
	{
		forceDistortion = false;
		triggerDistortionTimer();
	}
	
	public void triggerDistortionTimer()
	{
		distortionTimer = distortionBurstTime;
	}
	
	/// <summary>
	/// Switches to the hologram shader and retunes the values; a flicker strength of zero stops
	/// random flickers, and a burst then starts.
	/// </summary>
	public void setupAndTriggerWeaponCard()
	{
		renderer.material.shader = Shader.Find("Custom/HologramShader");
		distortionBurstTime = .4f;
		distortionAmount = 0.025f;
		distortionOffset = 1.0f;
		additiveOffset = .4f;
		overlayMinStrength = 0.0f;
		overlayNormalStrength = .03f;
		overlayMaxStrength = 15.0f;
		randomFlickerMinTime = 20f;
		randomFlickerMaxTime = 50.0f;
		randomFlickerStrength = 0.000f;
		distortionTimer = distortionBurstTime;
	}
}
