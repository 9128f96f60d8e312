/*
 * Loads startup textures from the "StartupLoadTextures" asset bundle once device quality is known
 * and assigns them to serialized materials. Awake registers with DeviceQualityController, whose
 * callback calls LoadBundle. On success DoLoad runs as a coroutine that loads one texture per
 * frame, and EndDoLoad unloads the bundle and runs any pending arm delegate. IsLoadingBundle
 * starts true and is cleared after the first successful pass, which also notifies AppController;
 * StartUpController polls this flag before leaving the splash screen.
 */
using System.Collections;
using UnityEngine;

namespace TelneTro
{
    public class StartupLoadTexturesController : MonoBehaviour
    {
        public Material uiCoreMat;
        public Material uiBackgroundMat;
        public Material pilot_m_dmp_imc_viewhands_colMat;
        public Material device_dMat;
        public Material device_d_glowMat;
        public GameObject pilotArm;

        public delegate void PostLoadArmDelegate();
        private PostLoadArmDelegate m_postLoadArmDelegate;

        /// <summary>
        /// Instance is set here when Unity creates the component, not in Awake, and a later-created
        /// instance replaces it.
        /// </summary>
        private StartupLoadTexturesController()
        {
            sStartupLoadTexturesController = this;
        }

        private static StartupLoadTexturesController sStartupLoadTexturesController = null;
        public static StartupLoadTexturesController Instance
        {
            get
            {
                return sStartupLoadTexturesController;
            }
        }

        void Awake()
        {
            DeviceQualityController.Instance.RegisterForDeviceQuailityLoadedCallback(DeviceQuailityLoaded);
        }

        void DeviceQuailityLoaded(){
            LoadBundle();
        }


        /// <summary>
        /// True from creation until DoLoad finishes its first full pass; a failed load leaves it
        /// true.
        /// </summary>
        private bool m_isLoadingBundle = true;
        public bool IsLoadingBundle
        {
            get { return m_isLoadingBundle; }
        }

        public void LoadBundle()
        {
            FFBundleManager.Instance.LoadBundle(null, "StartupLoadTextures", OnLoadSuccess, OnLoadFail);
        }

        void OnLoadSuccess(string bundleName, AssetBundle bundle)
        {
            // The coroutine is started by name, so the bundle name and bundle are packed into an
            // object array that DoLoad unpacks by position.
            StartCoroutine("DoLoad", new object[] { bundleName, bundle });
        }

        IEnumerator DoLoad(object[] parameters)
        {
            string bundleName = parameters[0] as string;
            AssetBundle bundle = parameters[1] as AssetBundle;

            // Only the first pass loads the UI and device textures; later passes, run while
            // m_isLoadingBundle is false, reload just the pilot arm textures.
            bool isFirstTime = m_isLoadingBundle;
            if (isFirstTime)
            {
                Texture uiCoreTex = null;
                Texture uiBackgroundTex = null;
                Texture device_dBaseTex = null;
                Texture device_dNormalTex = null;
                // Each load sits in its own try because C# does not allow a yield return inside a
                // try block that has a catch; any failure ends the coroutine through EndDoLoad
                // with the exception.
                try
                {
                    uiCoreTex = bundle.Load("UICore") as Texture;
                }
                catch (System.Exception e)
                {
                    EndDoLoad(bundleName, e);
                    yield break;
                }
                // Yielding between loads spreads the work over several frames.
                yield return null;
                try
                {
                    uiBackgroundTex = bundle.Load("UIBackground") as Texture;
                }
                catch (System.Exception e)
                {
                    EndDoLoad(bundleName, e);
                    yield break;
                }
                yield return null;
                try
                {
                    device_dBaseTex = bundle.Load("Device_d") as Texture;
                }
                catch (System.Exception e)
                {
                    EndDoLoad(bundleName, e);
                    yield break;
                }
                yield return null;
                try
                {
                    device_dNormalTex = bundle.Load("Device_n") as Texture;
                }
                catch (System.Exception e)
                {
                    EndDoLoad(bundleName, e);
                    yield break;
                }
                yield return null;

                if (uiCoreTex == null || uiBackgroundTex == null)
                {
                    Debug.LogError(GetType() + " - load textures failed.");
                }
                // The suffix makes textures that came from the bundle recognizable by name.
                uiCoreTex.name = uiCoreTex.name + "_FromAssetBundle";
                uiBackgroundTex.name = uiBackgroundTex.name + "_FromAssetBundle";
                device_dBaseTex.name = device_dBaseTex.name + "_FromAssetBundle";
                device_dNormalTex.name = device_dNormalTex.name + "_FromAssetBundle";

                uiCoreMat.mainTexture = uiCoreTex;
                uiBackgroundMat.mainTexture = uiBackgroundTex;
                device_dMat.mainTexture = device_dBaseTex;
                // The device normal map goes into the shader's _BumpMap slot, and the glow
                // material reuses the base texture.
                device_dMat.SetTexture("_BumpMap", device_dNormalTex);
                device_d_glowMat.mainTexture = device_dBaseTex;
            }

            Texture pilot_m_dmp_imc_viewhands_colBaseTex = null;
            Texture pilot_m_dmp_imc_viewhands_colNormalTex = null;
            try
            {
                pilot_m_dmp_imc_viewhands_colBaseTex = bundle.Load("pilot_m_dmp_imc_viewhands_col") as Texture;
            }
            catch (System.Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;
            try
            {
                pilot_m_dmp_imc_viewhands_colNormalTex = bundle.Load("pilot_m_dmp_imc_viewhands_nml") as Texture;
            }
            catch (System.Exception e)
            {
                EndDoLoad(bundleName, e);
                yield break;
            }
            yield return null;

            pilot_m_dmp_imc_viewhands_colMat.mainTexture = pilot_m_dmp_imc_viewhands_colBaseTex;
            pilot_m_dmp_imc_viewhands_colMat.SetTexture("_BumpMap", pilot_m_dmp_imc_viewhands_colNormalTex);

            // Cleared only after every load succeeded, and before NotifyStartupTexturesLoaded, so
            // code reacting to the notification already sees IsLoadingBundle as false.
            m_isLoadingBundle = false;
            if (isFirstTime)
            {
                AppController.Instance.NotifyStartupTexturesLoaded();
            }

            EndDoLoad(bundleName, null);
        }

        /// <summary>
        /// Common exit for success and failure. With an exception it logs natively and calls
        /// OnLoadFail with a null bundle. In both cases it then asks FFBundleManager to unload the
        /// bundle and runs the pending arm delegate once, clearing it.
        /// </summary>
        private void EndDoLoad(string bundleName, System.Exception e)
        {
            if (e != null)
            {
                SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.ERROR, "Error loading startup textures: " + e);
                OnLoadFail(bundleName, null);
            }
            FFBundleManager.Instance.UnloadBundleExceptWP8(bundleName, false);

            if (m_postLoadArmDelegate != null)
            {
                m_postLoadArmDelegate();
                m_postLoadArmDelegate = null;
            }
        }

        void OnLoadFail(string bundleName, AssetBundle bundle)
        {
            Debug.LogError("Loading StartupLoadTextures Failed");
        }

        /// <summary>
        /// Activates the arm object and calls postLoadArm immediately when one is given.
        /// </summary>
        public void LoadPilotArm(PostLoadArmDelegate postLoadArm)
        {
            pilotArm.SetActive(true);
            if (postLoadArm != null)
            {
                postLoadArm();
            }
        }

        public void UnloadPilotArm()
        {
        }
    }
}
