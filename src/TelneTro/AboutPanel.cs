/*
 * Runs the About or Terms of Service panel, chosen by isAbout. Awake builds the story text group
 * for the device type and hooks the bring-in transition. When the panel comes in, BringInDelegate
 * fills in the text, title, navigation path and help hotspot, then loads a logo bundle in the
 * background. OnLoadSuccess and OnLoadFail finish that load, and OnDismissTransitionStart restores
 * the saved backgrounds. A localization callback is registered while the panel is enabled, and it
 * repositions the list and the hotspot.
 */
namespace TelneTro
{
    using UnityEngine;

    using System;
    using System.Text;

    using BrimeVo;
    using WELRITEC;

    public class AboutPanel : FFSUIPanel
    {
        private const string STORY_TEXT_GROUP_NAME = "StoryTextGroup";
        private const string URL = "http://help.publisher.example";

        public GameObject m_StoryPrefabTablet;
        public GameObject m_StoryPrefabPhone;

        public bool isAbout = true;

        private string m_imagePath;
        /// <summary>
        /// Guards against starting a second bundle load while one is still in flight.
        /// </summary>
        private bool m_isLoadingBundle;
        /// <summary>
        /// Name of the loaded bundle, kept so UnloadBundle can release it later; null when there is
        /// nothing to release.
        /// </summary>
        private string m_currentBundleToUnload;

        private GameObject m_StoryTextGroup;
        private UIScrollList m_ScrollList;

        private UIStateToggleBtn m_ScrollingLoreImage;

        private UIActionBtn m_HyperlinkB;

        private TelneTroUniverseObject m_Data;

        // LIFECYCLE

        private void Awake()
        {
            DismissTransitionStartDelegate = OnDismissTransitionStart;

            if (BuildInfo.IsTabletBuild())
            {
                // The prefab depends on the build type. The instance is placed under the existing
                // child with the same name, at its local origin.
                m_StoryTextGroup = Instantiate(m_StoryPrefabTablet) as GameObject;
            }
            else
            {
                m_StoryTextGroup = Instantiate(m_StoryPrefabPhone) as GameObject;
            }

            m_StoryTextGroup.name = STORY_TEXT_GROUP_NAME;

            // Add to our hierarchy
            m_StoryTextGroup.transform.parent = transform.Find(STORY_TEXT_GROUP_NAME).gameObject.transform;
            m_StoryTextGroup.transform.localPosition = Vector3.zero;

            if (BuildInfo.IsPhoneBuild())
            {
                // Only phone builds reset the scale; tablet builds keep the prefab's scale.
                m_StoryTextGroup.transform.localScale = Vector3.one;
            }

            m_ScrollList = m_StoryTextGroup.transform.FindChild("LoreScrollList").GetComponent<UIScrollList>();

            GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(BringInDelegate);
        }

        private void OnEnable()
        {
            // Paired with the unregister in OnDisable, so the callback is live only while the
            // panel is enabled.
            LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
        }

        // @Override
        protected override void OnDisable()
        {
            LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
            base.OnDisable();
        }

        private void OnLanguageChanged(Language lang)
        {
            if (m_ScrollList.gameObject.activeSelf)
            {
                m_ScrollList.RepositionItems();
            }
        }

        private void BringInDelegate(EZTransition transition)
        {
            UIStateToggleBtn[] lComponentsInChildren = GetComponentsInChildren<UIStateToggleBtn>();
            for (int i = 0; i < lComponentsInChildren.Length; i++)
            {
                // Takes the first child named "ScrollingLoreImage"; if none is found, the image
                // steps below are skipped.
                if (lComponentsInChildren[i].gameObject.name.Equals("ScrollingLoreImage"))
                {
                    m_ScrollingLoreImage = lComponentsInChildren[i];
                    break;
                }
            }
            if (m_ScrollingLoreImage != null)
            {
                m_ScrollingLoreImage.gameObject.SetActive(false); // Hide, so we dont see the one in the BgLogic
            }

            if (isAbout)
            {
                SetupHyperlink();
            }

            m_StoryTextGroup.SetActive(true);

            // Scrolls back to the top and forces a layout pass, so the list starts fresh each time
            // the panel opens.
            m_ScrollList.ScrollPosition = 0;
            m_ScrollList.RepositionItems();
            EZGuiUtils.ForceScrollListUpdate(m_ScrollList);

            LocalizedSpriteText[] lLocalizedSpriteText = GetComponentsInChildren<LocalizedSpriteText>();
            for (int i = 0; i < lLocalizedSpriteText.Length; ++i)
            {
                if (lLocalizedSpriteText[i].name == "AboutText")
                {
                    lLocalizedSpriteText[i].SetLocalizedTextAndTag("about text", AppController.Instance.AppVersion + ((TelneTro.DeviceQualityController.Instance.CrrentQualityLevel == TelneTro.DeviceQualityController.Level.LOW) ? "*" : string.Empty), LocalizationManager.Instance.GetStringByTag("COPYRIGHT_TEXT"));
                }
            }

            UINavigationPathController.Instance.SetNavPathAndShow(BuildNavPath(), true);

            if (isAbout)
            {
                UITitleController.Instance.SetTitleAndShow("ABOUT", true);
            }
            else
            {
                UITitleController.Instance.SetTitleAndShow("TERMS OF SERVICE", true);
            }

            m_imagePath = "telnetro_logo";

            // A 16×7 texture is filled with grey and put on the lore image until the bundle
            // texture arrives.
            Texture2D lTexture = new Texture2D(16, 7);
            Color[] colors = lTexture.GetPixels();
            for (int i = 0; i < colors.Length; ++i)
            {
                colors[i] = Color.grey;
            }

            lTexture.SetPixels(colors);
            lTexture.Apply();

            if (m_ScrollingLoreImage != null)
            {
                m_ScrollingLoreImage.renderer.material.mainTexture = lTexture;
            }

            // A new load starts only when none is running. Any previous bundle is released first,
            // and the spinner shows until a load callback fires.
            if (!m_isLoadingBundle)
            {
                if (m_ScrollingLoreImage != null)
                {
                    m_ScrollingLoreImage.gameObject.SetActive(false);
                }

                m_isLoadingBundle = true;

                StartSpinner();
                UnloadBundle();
                FFBundleManager.Instance.LoadBundle(TelneTro.TFConfig.ASSETBUNDLE_URL, "Logo", OnLoadSuccess, OnLoadFail);
            }
        }

        private void LocalizationLanguageChanged(Language lang)
        {
            if (m_ScrollList.gameObject.activeSelf)
            {
                m_ScrollList.RepositionItems();
            }
            if (isAbout)
            {
                SetupHyperlink();
            }
        }

        // OTHERS

        private void SetupHyperlink()
        {
            // attach actions to the button
            if (m_HyperlinkB == null)
            {
                m_HyperlinkB = m_ScrollList.transform.Find("Mover/TechSupportListItem/HyperLink").GetComponent<UIActionBtn>();
                m_HyperlinkB.AddButtonActionDelegate(HyperlinkAction);
            }

            m_HyperlinkB.gameObject.SetActive(false);

            Transform lHyperlinkTextT = m_ScrollList.transform.Find("Mover/TechSupportListItem/TechSupportText");
            if (lHyperlinkTextT != null)
            {
                SpriteText lSpriteText = lHyperlinkTextT.GetComponent<SpriteText>();

                // The hotspot is shown only when the help address appears in the text. It is moved
                // to the on-screen position of the address's first character.
                int lHyperlinkStart = lSpriteText.Text.IndexOf(URL);
                m_HyperlinkB.gameObject.SetActive(lHyperlinkStart != -1);

                if (lHyperlinkStart != -1)
                {
                    Vector3 lPos = lSpriteText.GetInsertionPointPos(lHyperlinkStart);

                    // A zero position counts as "no position", and the button stays where it was.
                    if (lPos != Vector3.zero)
                    {
                        lPos.z += 0.1f; // move the hotspot back so it cannot be picked up while scrolling
                        m_HyperlinkB.transform.position = lPos;
                    }
                }
            }
        }

        private string GetHelpURLFromCurrentLanguage()
        {
            Language lLang = LocalizationManager.Instance.CurrentLanguage;

            // Adds a language path; for example, French adds "/fr". Languages not listed get "/".
            return URL + ((lLang == Language.FRENCH) ? "/fr" :
                (lLang == Language.ITALIAN) ? "/it" :
                (lLang == Language.SPANISH) ? "/es" :
                (lLang == Language.GERMAN) ? "/de" :
                (lLang == Language.POLISH) ? "/pl" :
                "/");
        }

        private void HyperlinkAction(IUIObject obj)
        {
            Application.OpenURL(GetHelpURLFromCurrentLanguage());
        }

        private void OnLoadSuccess(string bundleName, AssetBundle bundle)
        {
            try
            {
                Texture2D lTexture = bundle.Load(m_imagePath) as Texture2D;

                Transform lImageT = null;
                // Only phone builds place the loaded texture on the lore image; other builds load
                // the bundle but show nothing.
                if (BuildInfo.IsPhoneBuild())
                {
                    lImageT = m_ScrollingLoreImage.gameObject.transform;
                }

                if (lImageT != null)
                {
                    lImageT.gameObject.renderer.material.mainTexture = lTexture;
                    lImageT.gameObject.SetActive(true);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                OnLoadFail(bundleName, null);
            }
            finally
            {
                // This runs on success and failure alike, so the bundle name is recorded for
                // unloading even after an error.
                m_isLoadingBundle = false;
                StopSpinner();
                m_currentBundleToUnload = bundleName;
            }
        }

        private void OnLoadFail(string bundleName, AssetBundle bundle)
        {
            // Unlike the success path, no bundle name is recorded here, so a later UnloadBundle
            // has nothing to release.
            Debug.LogError("Loading AboutPanel for " + m_imagePath + " in bundle " + bundleName + " failed");
            m_isLoadingBundle = false;
            StopSpinner();
        }

        private void OnDismissTransitionStart(FFSUIPanel panel)
        {
            BackgroundUILogic.Instance.PopAndRestoreBgImages();
        }

        private void OnDismissTransitionEnd(FFSUIPanel panel)
        {
            UnloadBundle();
        }

        private void UnloadBundle()
        {
            // The name is cleared afterward in every case, so a second call does nothing.
            if (m_currentBundleToUnload != null)
            {
                FFBundleManager.Instance.UnloadBundle(m_currentBundleToUnload, true);
            }
            m_currentBundleToUnload = null;
        }

        private void StartSpinner()
        {
            // A missing "SpinnerParent" child is ignored, both here and in StopSpinner.
            Transform lSpinnerT = transform.FindChild("SpinnerParent");
            if (lSpinnerT != null)
            {
                lSpinnerT.gameObject.SetActive(true);
            }
        }

        private void StopSpinner()
        {
            Transform lSpinnerT = transform.FindChild("SpinnerParent");
            if (lSpinnerT != null)
            {
                lSpinnerT.gameObject.SetActive(false);
            }
        }

        private string BuildNavPath()
        {
            StringBuilder lSb = new StringBuilder();

            // Builds a localized breadcrumb such as "MAIN MENU > INTEL > HELP & CONTROLS > ABOUT".
            lSb.Append(LocalizationManager.Instance.GetStringByTag("MAIN MENU"));
            lSb.Append(" > ");
            lSb.Append(LocalizationManager.Instance.GetStringByTag("INTEL"));
            lSb.Append(" > ");
            lSb.Append(LocalizationManager.Instance.GetStringByTag("HELP & CONTROLS"));
            lSb.Append(" > ");

            if (isAbout)
            {
                lSb.Append(LocalizationManager.Instance.GetStringByTag("ABOUT"));
            }
            else
            {
                lSb.Append(LocalizationManager.Instance.GetStringByTag("TERMS OF SERVICE"));
            }

            return lSb.ToString();
        }
    }
}
