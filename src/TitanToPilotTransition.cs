/*
 * Plays a screen transition. Start freezes the current camera view into a downscaled texture on a
 * quad, places it between named scene markers, adds random static lines and starts the arm and
 * glow animations. Update then runs four countdowns in strict order: glow, screen animation,
 * fade-out and ending. Each one starts only after the previous one reaches zero. The ending fades
 * the frozen image out and destroys the transition objects and this GameObject. Abort jumps
 * straight to that teardown, and OnDestroy removes objects handed in through OldTransitionObjects.
 */
using System;
using UnityEngine;

public class TitanToPilotTransition : MonoBehaviour
{
	/// <summary>
	/// This is the divisor for the capture resolution: with 2, a 1920x1080 camera is captured at
	/// 960x540.
	/// </summary>
	public float CAPTURE_FACTOR = 2f;
	
	public float DELAY_UNTIL_FADEOUT = 1f;
	
	public float DELAY_UNTIL_FINISHED = 0.1f;
	
	public float DELAY_UNTIL_GLOW = 2f;
	
	public float DELAY_UNTIL_SCREEN_ANIM = 0.5f;
	
	private float endingTimer;
	
	private float fadeoutTimer;
	
	public GameObject frozenScreen;
	
	public GameObject frozenScreenParent;
	
	public GameObject fadeToBlackFG;
	
	private float glowTimer;
	
	public int MAX_STATIC_LINES = 20;
	
	public int MIN_STATIC_LINES = 10;
	
	public GameObject m_pilotTransitionDimmer;
	
	private Camera m_mainCamera;
	
	private Texture2D m_screenShot;
	
	public GameObject staticLine;
	
	private float screenAnimTimer;
	
	private GameObject m_oldTransitionObjects;
	
	private void AddStaticLines()
	{
		// The integer Random.Range excludes its upper bound, so the defaults yield 10 to 19 lines.
		int lineCount = UnityEngine.Random.Range(this.MIN_STATIC_LINES, this.MAX_STATIC_LINES);
		for (int i = 0; i < lineCount; i++)
		{
			GameObject line = (GameObject) UnityEngine.Object.Instantiate(this.staticLine);
			line.transform.parent = this.staticLine.transform.parent;
			Vector3 position = line.transform.localPosition;
			// Integers -40..39 divided by 100 scatter each line between -0.40 and 0.39 in local x
			// and y, all at local z -1.
			position.x = UnityEngine.Random.Range(-40, 40) / 100f;
			position.y = UnityEngine.Random.Range(-40, 40) / 100f;
			position.z = -1f;
			line.transform.localPosition = position;
			line.transform.localScale = this.staticLine.transform.localScale;
		}
	}
	
	public void Abort()
	{
		// Performs the same teardown as the end of the ending phase, but without waiting on timers
		// and without triggering distortion.
		this.m_screenShot = null;
		UnityEngine.Object.Destroy(this.fadeToBlackFG);
		UnityEngine.Object.Destroy(this.frozenScreenParent);
		base.gameObject.SetActive(false);
		UnityEngine.Object.Destroy(base.gameObject);
	}
	
	private Texture2D CaptureScreen()
	{
		// The cast truncates, so an odd width such as 1001 with factor 2 gives 500.
		int pixelWidth = (int)(this.m_mainCamera.pixelWidth / this.CAPTURE_FACTOR);
		int pixelHeight = (int)(this.m_mainCamera.pixelHeight / this.CAPTURE_FACTOR);
		Texture2D texture2D = null;
		RenderTexture renderTexture = new RenderTexture(pixelWidth, pixelHeight, 24);
		RenderTexture previousActive = RenderTexture.active;
		try
		{
			try
			{
				// The camera renders once into the temporary texture, which is then made active so
				// ReadPixels copies from it and not from the screen.
				this.m_mainCamera.targetTexture = renderTexture;
				texture2D = new Texture2D(pixelWidth, pixelHeight, TextureFormat.RGB24, false);
				this.m_mainCamera.Render();
				RenderTexture.active = renderTexture;
				texture2D.ReadPixels(new Rect(0f, 0f, pixelWidth, pixelHeight), 0, 0);
				texture2D.Apply();
			}
			finally
			{
				// The nested finally blocks send the camera back to the screen and restore the
				// previous active render texture even if reading throws.
				this.m_mainCamera.targetTexture = null;
			}
		}
		finally
		{
			RenderTexture.active = previousActive;
		}
		// Only the temporary render texture is destroyed; the returned Texture2D belongs to the
		// caller.
		UnityEngine.Object.Destroy(renderTexture);
		return texture2D;
	}
	private  void DestroyOldTransitionObjects()
	{
		if (this.m_oldTransitionObjects != null)
		{
			UnityEngine.Object.Destroy(this.m_oldTransitionObjects);
			// Clearing the reference makes later calls, such as the one from OnDestroy, do
			// nothing.
			this.m_oldTransitionObjects = null;
		}
	}
	
	private  void emergencyTransitionCheck()
	{
		// Destroys any leftover object with this exact instance name before this transition sets
		// itself up.
		if (GameObject.Find("PilotToTitanTransitionObjectsPrefab(Clone)") != null)
		{
			UnityEngine.Object.Destroy(GameObject.Find("PilotToTitanTransitionObjectsPrefab(Clone)"));
		}
	}
	
	public GameObject OldTransitionObjects
	{
		set
		{
			this.m_oldTransitionObjects = value;
		}
	}
	
	private void OnDestroy()
	{
		this.DestroyOldTransitionObjects();
	}
	
	private void screenCap()
	{
		// The null check limits capture to once per instance, since the field stays set until
		// teardown.
		if (this.m_screenShot == null)
		{
			this.m_screenShot = this.CaptureScreen();
			this.DestroyOldTransitionObjects();
			if (this.m_screenShot == null)
			{
				UnityEngine.Debug.LogError(string.Concat(base.GetType(), " m_screenShot is null"));
			}
			else
			{
				this.frozenScreen.renderer.material.mainTexture = this.m_screenShot;
				this.frozenScreen.SetActive(true);
				// Halves the aspect-corrected x scale that Start set just before this call.
				this.frozenScreen.transform.localScale = new Vector3(this.frozenScreen.transform.localScale.x * 0.5f, this.frozenScreen.transform.localScale.y, this.frozenScreen.transform.localScale.z);
				this.AddStaticLines();
			}
			// The black foreground is enabled even when the capture failed.
			this.fadeToBlackFG.SetActive(true);
		}
	}
	
	private void Start()
	{
		this.emergencyTransitionCheck();
		// The phase durations run back to back, so the defaults give 2 + 0.5 + 1 + 0.1 = 3.6
		// seconds in total.
		this.glowTimer = this.DELAY_UNTIL_GLOW;
		this.screenAnimTimer = this.DELAY_UNTIL_SCREEN_ANIM;
		this.fadeoutTimer = this.DELAY_UNTIL_FADEOUT;
		this.endingTimer = this.DELAY_UNTIL_FINISHED;
		this.m_mainCamera = Camera.main;
		Vector3 position = base.transform.position;
		position.x = 0f;
		base.transform.position = position;
		Vector3 frozenScale = this.frozenScreen.transform.localScale;
		// The x scale follows the screen aspect ratio: at 1920x1080 with a y scale of 1, x becomes
		// about 1.78.
		frozenScale.x = (float)this.m_mainCamera.pixelWidth / (float)this.m_mainCamera.pixelHeight * frozenScale.y;
		this.frozenScreen.transform.localScale = frozenScale;
		this.screenCap();
		GameObject.Find("PilotArmCamera").SetActive(true);
		GameObject.Find("ArmParent").animation.Play();
		GameObject.Find("Device_Export_Glow").animation.Play();
		// Only x is moved, to the midpoint of the two marker transforms; y and z are kept.
		Vector3 frozenScreenCentre = Vector3.Lerp(GameObject.Find("FrozenScreenLeftTransform").transform.position, GameObject.Find("FrozenScreenRightTransform").transform.position, 0.5f);
		Transform frozenScreenTransform = GameObject.Find("FrozenScreenTransform").transform;
		frozenScreenTransform.position = new Vector3(frozenScreenCentre.x, frozenScreenTransform.position.y, frozenScreenTransform.position.z);
		// An existing child of this name is destroyed so that it does not stay next to the one
		// reparented below.
		if (frozenScreenTransform.Find("FrozenScreenParent") != null)
		{
			UnityEngine.Object.Destroy(frozenScreenTransform.Find("FrozenScreenParent").gameObject);
		}
		this.frozenScreenParent.transform.parent = frozenScreenTransform;
		this.frozenScreenParent.transform.position = frozenScreenCentre;
		// After the world-space placement, local y and z are zeroed and only the resulting local x
		// is kept.
		this.frozenScreenParent.transform.localPosition = new Vector3(this.frozenScreenParent.transform.localPosition.x, 0f, 0f);
		this.frozenScreenParent.transform.localEulerAngles = new Vector3(270f, 180f, 0f);
	}
	
	private void Update()
	{
		// The glow phase is a plain wait. Each phase acts on the frame its timer crosses zero, and
		// clamping to exactly zero lets the next branch begin on the following frame.
		if (this.glowTimer > 0f)
		{
			this.glowTimer -= Time.deltaTime;
			if (this.glowTimer <= 0f)
			{
				this.glowTimer = 0f;
            }
		}
		else if (this.screenAnimTimer > 0f)
		{
			this.screenAnimTimer -= Time.deltaTime;
			if (this.screenAnimTimer <= 0f)
			{
				this.screenAnimTimer = 0f;
				this.frozenScreenParent.SetActive(true);
				this.frozenScreenParent.animation.Play();
			}
		}
		else if (this.fadeoutTimer > 0f)
		{
			this.fadeoutTimer -= Time.deltaTime;
			if (this.fadeoutTimer <= 0f)
			{
				this.fadeoutTimer = 0f;
				UnityEngine.Object.Destroy(this.fadeToBlackFG);
				// The fade-out ends by removing the black foreground and triggering distortion
				// through the main camera's HolocameraTrigger.
				this.m_mainCamera.GetComponent<HolocameraTrigger>().triggerFullScreenDistortion();
			}
		}
		else if (this.endingTimer > 0f)
		{
			this.endingTimer -= Time.deltaTime;
			Color color = this.frozenScreen.renderer.material.color;
			// Alpha falls linearly from 1 to 0 over DELAY_UNTIL_FINISHED; on the last frame the
			// timer can go negative, so alpha can briefly drop below zero.
			color.a = this.endingTimer / this.DELAY_UNTIL_FINISHED;
			this.frozenScreen.renderer.material.color = color;
			if (this.endingTimer <= 0f)
			{
				this.endingTimer = 0f;
				this.m_mainCamera.GetComponent<HolocameraTrigger>().triggerFullScreenDistortion();
				// Teardown matches Abort, apart from fadeToBlackFG, which the fade-out phase
				// already destroyed.
				this.m_screenShot = null;
				UnityEngine.Object.Destroy(this.frozenScreenParent);
				base.gameObject.SetActive(false);
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}
}
