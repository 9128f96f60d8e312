/*
 * Keeps a layered set of full-screen background quads under QuadsGroup and cross-fades between
 * images drawn from a current image set. The current set and a stack of saved sets are static, so
 * every instance shares them. Public calls switch to a single image, the neutral set or the splash
 * image, or save and restore sets. Each change fades the existing quads and adds a new quad as the
 * last child. CanFadeQuad, QuadFadedOut and EnsureNextQuadIsLoading report and drive the fade
 * state from the quads' side. LevelIdChanged picks the background for the current level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using BrimeVo;
using TelneTro;

public class BackgroundUILogic : MonoBehaviour {

    public GameObject BackgroundQuadPrefab;

    public GameObject QuadsGroup;
    public List<GameObject> LogoQuads = new List<GameObject>();


    public delegate void FadeOutDoneCallbackDelegate();
    private FadeOutDoneCallbackDelegate m_fadeOutDoneCallback;

    private static BackgroundUILogic sBackgroundUILogic = null;

    public string InitialBgImg = "Textures/InitialScreen/tf_main_splash";
    /// <summary>
    /// The neutral set is one shared array, so later code can detect it by reference comparison.
    /// </summary>
    private static string[] s_neutralBgImgs = new string[] { "BG01", "BG02", "BG03", "BG04", "BG05", "BG06" };
    private static string[] s_currentBgImgs = s_neutralBgImgs;

    /// <summary>
    /// Name of the image most recently given to a quad; used so a random pick does not repeat it.
    /// </summary>
    private string m_currentBgImg = string.Empty;

    public GameObject HatchOverlay;

    private bool m_allowPanAndFade = true;
    private bool m_useHatchOverlay = true;
    
    public float TimeBetweenFades = 10.0f;
    public float InitialFadeOutTime = 1.5f;

    public float scaleFactor = 0.0025f;
    public float xIncMax = 0.001f;
    public float yIncMax = 0.001f;
    public float targetScaleFactor = 1.2f;
    public float targetFadeScaleDiff = 0.04f;
    private float m_currentTargetScale;
    private float m_currentTargetFadeScale;

    /// <summary>
    /// One saved background state: the image set plus the pan-and-fade and hatch-overlay flags in
    /// force when it was pushed.
    /// </summary>
    private class StackItem
    {
        public string[] bgImgs;
        public bool allowPanAndFade;
        public bool useHatchOverlay;

        public StackItem(string[] bgImgs, bool allowPanAndFade, bool useHatchOverlay)
        {
            this.bgImgs = bgImgs;
            this.allowPanAndFade = allowPanAndFade;
            this.useHatchOverlay = useHatchOverlay;
        }
    }
    private static List<StackItem> s_bgImgsStack = new List<StackItem>();

    private BackgroundUILogic()
    {
    }

    public static BackgroundUILogic Instance
    {
        get
        {
            return sBackgroundUILogic;
        }
    }
    
    void Awake()
    {
        sBackgroundUILogic = this;

        UseInitialBgImg();
    }

    public int BgImageStackSize
    {
        get
        {
            return s_bgImgsStack.Count;
        }
    }

    void Update()
    {
    }

    public void HideBackground()
    {
        gameObject.SetActive(false);
    }

    public void ShowBackground()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// An empty set creates nothing. A single-image set reuses that image even if it is already
    /// showing. Otherwise it draws at random until the pick differs from the last image; for
    /// example, if the last image was "BG03", it redraws until something else comes up.
    /// </summary>
    private void SetupNextImageQuad(bool allowPanAndFade, bool changeASAP)
    {
        if (s_currentBgImgs.Length == 0)
        {
            return;
        }

        string lBgImg = m_currentBgImg;

        if (s_currentBgImgs.Length == 1)
        {
            lBgImg = s_currentBgImgs[0];
        }
        else
        {
            while (lBgImg.Equals(m_currentBgImg))
            {
                lBgImg = s_currentBgImgs[UnityEngine.Random.Range(0, s_currentBgImgs.Length)];
            }
        }
        m_currentBgImg = lBgImg;

        GameObject lQuad = CreateQuad(null, m_currentBgImg, allowPanAndFade);
        if (changeASAP)
        {
            // The quad fades in as soon as its texture finishes loading, rather than waiting for
            // its timed fade.
            lQuad.GetComponent<BackgroundUIQuad>().TextureLoadedDelegateCallback = this.FadeInQuad;
        }
    }

    private void FadePreviousQuads()
    {
        // Sets how many of the oldest children survive after the first: on HIGH quality the first
        // three children stay, otherwise the first two.
        int lNumNotToFade = TelneTro.DeviceQualityController.Instance.CrrentQualityLevel == TelneTro.DeviceQualityController.Level.HIGH ? 2 : 1;

        int lChildCount = QuadsGroup.transform.childCount;
        // Example: on HIGH with 5 children, indices 3 and 4 are destroyed and 0 to 2 stay.
        for (int i = 1 + lNumNotToFade; i < lChildCount; ++i)
        {
            UnityEngine.Object.Destroy(QuadsGroup.transform.GetChild(i).gameObject);
        }

        // Destroy takes effect at the end of the frame, so this loop still visits the children
        // just marked for destruction. Every child starts fading now, without waiting for
        // clearance.
        foreach (Transform c in QuadsGroup.transform)
        {
            c.gameObject.GetComponent<BackgroundUIQuad>().timeToStartFade = Time.time;
            c.gameObject.GetComponent<BackgroundUIQuad>().requiresClearanceBeforeFade = false;
        }
    }

    private void FadeInQuad(GameObject quadLoaded)
    {
        var backgroundQuad = quadLoaded.GetComponent<BackgroundUIQuad>();
        backgroundQuad.FadeIn();
    }

    /// <summary>
    /// False when there are no quads or the given quad is itself the newest. Otherwise it is true
    /// only once the newest quad's texture has finished loading.
    /// </summary>
    public bool CanFadeQuad(GameObject quadLoaded)
    {
        if (QuadsGroup.transform.childCount == 0)
        {
            return false;
        }

        GameObject lLastQuad = QuadsGroup.transform.GetChild(QuadsGroup.transform.childCount - 1).gameObject;

        if (lLastQuad == quadLoaded)
        {
            return false;
        }

        return !lLastQuad.GetComponent<BackgroundUIQuad>().IsTextureLoading;
    }

    public void EnsureNextQuadIsLoading(bool allowPanAndFade)
    {
        // A second quad is prepared ahead of time, but only when fewer than two exist.
        if (QuadsGroup.transform.childCount < 2)
        {
            SetupNextImageQuad(allowPanAndFade, false);
        }
    }

    /// <summary>
    /// Takes either a ready texture or an asset name to load; the name is used only when texture is
    /// null. Pan speeds are random within ±xIncMax and ±yIncMax. Quads that cannot pan get no
    /// scheduled fade time here.
    /// </summary>
    private GameObject CreateQuad(Texture texture, string textureNameToAssetLoad, bool allowPanAndFade)
    {
        GameObject lQuad = Instantiate(BackgroundQuadPrefab) as GameObject;
        lQuad.name = "BgQuad " + Time.time;

        // Add to our hierarchy
        lQuad.transform.parent = QuadsGroup.transform;
        lQuad.transform.localPosition = new Vector3();

        var lBackgroundQuad = lQuad.GetComponent<BackgroundUIQuad>();

        lBackgroundQuad.fadeTime = InitialFadeOutTime;

        lBackgroundQuad.allowPanning = allowPanAndFade;
        if (allowPanAndFade)
        {
            lBackgroundQuad.timeToStartFade = Time.time + TimeBetweenFades;

            lBackgroundQuad.xInc = UnityEngine.Random.Range(-xIncMax, xIncMax);
            lBackgroundQuad.yInc = UnityEngine.Random.Range(-yIncMax, yIncMax);
            lBackgroundQuad.scaleFactor = scaleFactor;
        }

        Shader lShader = Shader.Find("Tinted Alpha Blend");
        lQuad.renderer.material = new Material(lShader);
        if (texture != null)
        {
            lQuad.renderer.material.mainTexture = texture;
        }
        else
        {
            lBackgroundQuad.AssetLoadTexture(textureNameToAssetLoad);
        }        

        // This loop also includes the quad just parented, so each quad ends up 0.01 further back
        // for every later one. After three quads the first is at -0.03, the second at -0.02 and
        // the newest at -0.01.
        foreach (Transform c in QuadsGroup.transform)
        {
            Vector3 lPos = c.position;
            lPos.z += -0.01f; // move previous ones back
            c.position = lPos;
        }

        return lQuad;
    }

    public void UseInitialBgImg()
    {
        // Returns early if only the splash image is already in use, so it is not rebuilt.
        if (s_currentBgImgs.Length == 1 && s_currentBgImgs[0] == InitialBgImg)
        {
            return;
        }

        while (QuadsGroup.transform.childCount > 0)
        {
            Transform lChild = QuadsGroup.transform.GetChild(0);
            // The child is detached before it is destroyed, because destruction is deferred. This
            // makes childCount drop right away, which lets the loop end.
            lChild.parent = null;

            // we need to clean it up since we cannot guarantee the order of when it will destroyed
            BackgroundUIQuad lBackgroundQuad = lChild.gameObject.GetComponent<BackgroundUIQuad>();
            if (lBackgroundQuad != null)
            {
                lBackgroundQuad.CleanUpAndDestroy();
            }
            else
            {
                UnityEngine.Object.Destroy(lChild.gameObject);
            }
        }

        Texture lInitialScreenTexture = null;
        if (TelneTro.DeviceQualityController.Instance.CrrentQualityLevel == TelneTro.DeviceQualityController.Level.LOW)
        {
            // On LOW quality a "_LOW" variant is tried first; the full image is used when that
            // variant does not load.
            lInitialScreenTexture = Resources.Load(InitialBgImg + "_LOW") as Texture;
        }
        if (lInitialScreenTexture == null)
        {
            lInitialScreenTexture = Resources.Load(InitialBgImg) as Texture;
        }
        
        GameObject lQuad = CreateQuad(lInitialScreenTexture, null, false);

        lQuad.renderer.enabled = true;
        lQuad.GetComponent<BackgroundUIQuad>().requiresClearanceBeforeFade = false;
        // The splash quad neither pans nor gets a timed fade; it is scaled to cover the screen at
        // this object's depth.
        ScaleToFitFullScreen.ScaleTransforms(transform.position.z, new Transform[] { lQuad.transform });

        foreach (GameObject lLogoQuad in LogoQuads)
        {
            lLogoQuad.GetComponent<BackgroundUIQuad>().ResetFade();
            lLogoQuad.SetActive(true);
        }

        HatchOverlay.SetActive(false);

        s_currentBgImgs = new string[] { InitialBgImg };

        // Clears all saved background states, so a later pop has nothing to restore.
        s_bgImgsStack.Clear();
    }

    public void FadeOutInitialBgImgToBlack(FadeOutDoneCallbackDelegate fadeOutDoneCallback)
    {
        // The callback is stored only when a fade will really run; it is then fired later by
        // QuadFadedOut. Otherwise it is called right away.
        if (gameObject.activeInHierarchy &&
            QuadsGroup.transform.childCount > 0)
        {
            m_fadeOutDoneCallback = fadeOutDoneCallback;
            foreach (Transform c in QuadsGroup.transform)
            {
                c.gameObject.GetComponent<BackgroundUIQuad>().timeToStartFade = Time.time;
            }
            foreach (GameObject lLogoQuad in LogoQuads)
            {
                lLogoQuad.GetComponent<BackgroundUIQuad>().timeToStartFade = Time.time;
            }
        }
        else
        {
            fadeOutDoneCallback.Invoke();
        }
    }

    public void QuadFadedOut()
    {
        // The stored callback fires once, when at most one quad is left, and is then cleared so it
        // cannot fire again.
        if (m_fadeOutDoneCallback != null &&
            QuadsGroup.transform.childCount <= 1)
        {
            m_fadeOutDoneCallback.Invoke();
            m_fadeOutDoneCallback = null;
        }

        if (QuadsGroup.transform.childCount <= 1)
        {
            foreach (var lLogoQuad in LogoQuads)
            {
                lLogoQuad.SetActive(false);
            }
            // An empty set means SetupNextImageQuad will make no further quads.
            s_currentBgImgs = new string[]{};
        }
    }

    public void UseNeutralBgs(bool pushBgImgs, bool fadeInstantlyAndChangeASAP)
    {
        if (pushBgImgs)
        {
            PushBgImgs();
        }
        
        m_allowPanAndFade = true;
        m_useHatchOverlay = true;
        // When nothing is pushed but a saved stack exists, only the bottom entry is rewritten to
        // neutral. The screen stays as it is and the stack ends on neutral once it is fully
        // popped.
        if (!pushBgImgs && s_bgImgsStack.Count > 0)
        {
            s_bgImgsStack.RemoveAt(0);
            s_bgImgsStack.Insert(0, new StackItem(s_neutralBgImgs, m_allowPanAndFade, m_useHatchOverlay));
        }
        else if (s_currentBgImgs != s_neutralBgImgs)
        {
            s_currentBgImgs = s_neutralBgImgs;
            FadePreviousQuads();
            SetupNextImageQuad(true, fadeInstantlyAndChangeASAP);
            HatchOverlay.SetActive(m_useHatchOverlay);
        }
    }

    public void UseBgImage(string bgImg, bool pushBgImgs, bool allowPanAndFade = false, bool useHatchOverlay = false, bool  fadeInstantlyAndChangeASAP = true)
    {
        if (pushBgImgs)
        {
            PushBgImgs();
        }

        // An empty name is rejected, but a push already made above still stays on the stack. A
        // null name means "no image".
        if (bgImg != null && bgImg.Length == 0)
        {
            Debug.LogError("Missing bgImage in json.");
            return;
        }

        bool lIsSameBgImages = false;
        // Skips the swap when nothing would change: no image requested and none in use, or the
        // same single image already in use. The flags and hatch are still updated either way.
        if (bgImg == null && s_currentBgImgs.Length == 0)
        {
            lIsSameBgImages = true;
        }
        else if (bgImg != null && s_currentBgImgs.Length == 1 && s_currentBgImgs[0].Equals(bgImg))
        {
            lIsSameBgImages = true;
        }
        if (!lIsSameBgImages)
        {
            s_currentBgImgs = bgImg == null ? new string[] { } : new string[] { bgImg };

            // Without instant change, old quads keep their existing fade schedule and the new quad
            // waits its turn.
            if (fadeInstantlyAndChangeASAP)
            {
                FadePreviousQuads();
            }

            SetupNextImageQuad(allowPanAndFade, fadeInstantlyAndChangeASAP);
        }

        m_allowPanAndFade = allowPanAndFade;
        m_useHatchOverlay = useHatchOverlay;
        HatchOverlay.SetActive(m_useHatchOverlay);
    }

    public void PopAndRestoreBgImages()
    {
        if (s_bgImgsStack.Count > 0)
        {
            // Restores the most recent entry; the stack works last-in, first-out.
            s_currentBgImgs = s_bgImgsStack[s_bgImgsStack.Count - 1].bgImgs;
            m_allowPanAndFade = s_bgImgsStack[s_bgImgsStack.Count - 1].allowPanAndFade;
            m_useHatchOverlay = s_bgImgsStack[s_bgImgsStack.Count - 1].useHatchOverlay;

            s_bgImgsStack.RemoveAt(s_bgImgsStack.Count - 1);

            FadePreviousQuads();
            SetupNextImageQuad(m_allowPanAndFade, true);
            HatchOverlay.SetActive(m_useHatchOverlay);
        }
    }

    private void PushBgImgs()
    {
        // Stores the current array by reference together with the current flags.
        s_bgImgsStack.Add(new StackItem(s_currentBgImgs, m_allowPanAndFade, m_useHatchOverlay));
    }

    public void LevelIdChanged(string levelId)
    {
        SmartGlassController.getInstance().NativeLog(this.GetType() + ".LevelIdChanged()");

        if (GameState.Instance.CurrentLevelId != null)
        {
            Map lMap = null;
            // A NullReferenceException during the lookup is treated the same as an unknown map.
            try
            {
                lMap = UniverseDataManager.Instance.GetMapByDataId(GameState.Instance.CurrentLevelId);
            }
            catch (NullReferenceException)
            {
            }

            if (lMap != null)
            {
                // If states are saved, only the bottom entry gets the level's image (no panning,
                // no hatch), so it shows once everything is popped. Otherwise the image is shown
                // now.
                if (s_bgImgsStack.Count > 0)
                {
                    s_bgImgsStack.RemoveAt(0);
                    s_bgImgsStack.Insert(0, new StackItem(new string[] { lMap.bgImage }, false, false));
                }
                else
                {
                    Instance.UseBgImage(lMap.bgImage, false, false, false, true);
                }                
            }
            else
            {
                Debug.LogError(this.GetType() + ".LevelIdChanged() - unknown map " + GameState.Instance.CurrentLevelId);
                Instance.UseNeutralBgs(false, true);
            }
        }
        else
        {
            Instance.UseNeutralBgs(false, true);
        }
    }
}
