/*
 * Drives an info panel. Awake builds the tablet or phone description content and wires the
 * buttons. The bring-in transition fills and resets the scroll list, places a link button over the
 * link text, loads two textures and swaps the background; the dismiss transition undoes the
 * background and the textures. Clicks on the app icon or on the link button open the same address,
 * and language changes re-lay out the list and re-place the button.
 */
using System;
using UnityEngine;
using WELRITEC;

namespace TelneTro
{
	public class MakingOfPanel : FFSUIPanel
	{
		private const string URL = "www.storypromo.example";
		
		public GameObject m_DescriptionPrefabTablet = null;
		public GameObject m_DescriptionPrefabPhone = null;
		
		private GameObject m_DescriptionPrefab = null;
		private UIScrollList m_ScrollList = null;
		private UIActionBtn m_HyperlinkB = null;
		private UIStateToggleBtn m_FinalHoursAppIcon = null;
		private UIStateToggleBtn m_FinalHoursTitleImage = null;
		
		private void Awake()
		{
			DismissTransitionStartDelegate = OnDismissTransitionStart;
			
			// The chosen prefab is instantiated once per panel and reparented at the origin of
			// DescriptionTextGroup; phone builds also reset its scale to one.
			if (BuildInfo.IsTabletBuild())
			{
				m_DescriptionPrefab = (GameObject)Instantiate(m_DescriptionPrefabTablet);
			}
			else
			{
				m_DescriptionPrefab = (GameObject)Instantiate(m_DescriptionPrefabPhone);
			}
			m_DescriptionPrefab.transform.parent = transform.Find("DescriptionTextGroup").gameObject.transform;
			m_DescriptionPrefab.transform.localPosition = Vector3.zero;
			
			if (BuildInfo.IsPhoneBuild())
			{
				m_DescriptionPrefab.transform.localScale = Vector3.one;
			}

			m_ScrollList = m_DescriptionPrefab.transform.FindChild("LoreScrollList").GetComponent<UIScrollList>();

			m_FinalHoursAppIcon = transform.Find("FinalHoursAppIcon").GetComponent<UIStateToggleBtn>();
			m_FinalHoursTitleImage = transform.Find("FinalHoursTitleImage").GetComponent<UIStateToggleBtn>();
			
			m_FinalHoursAppIcon.AddButtonActionDelegate(HyperlinkAction); 
			
			GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(BringInDelegate);
		}
		
		void OnEnable()
		{
			// Registering here and removing in OnDisable limits language callbacks to while the
			// panel is enabled; base.OnDisable must still run after the removal.
			LocalizationManager.Instance.RegisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
		}
		
		protected override void OnDisable()
		{
			LocalizationManager.Instance.UnregisterForLocalizationLanguageChangedCallback(LocalizationLanguageChanged);
			base.OnDisable();
		}
		
		private void LocalizationLanguageChanged(Language lang)
		{
			if (m_ScrollList.gameObject.activeSelf)
			{
				m_ScrollList.RepositionItems();
			}
			
			SetupHyperlink();
		}
		
		private void SetupHyperlink()
		{
			if (m_HyperlinkB == null)
			{
				// Found lazily in the first cloned list item and wired only once, so repeat calls
				// do not add the delegate again.
				m_HyperlinkB = m_ScrollList.transform.Find("Mover/MakingOfScrollListItemPrefab(Clone)/HyperLink").GetComponent<UIActionBtn>();
				m_HyperlinkB.AddButtonActionDelegate(HyperlinkAction);
			}
			// Hidden by default, so it shows only when the description contains the URL constant.
			m_HyperlinkB.gameObject.SetActive(false);
			
			Transform descriptionTransform = m_ScrollList.transform.Find("Mover/MakingOfScrollListItemPrefab(Clone)/Description");
			if (descriptionTransform != null)
			{
				SpriteText descriptionText = m_ScrollList.transform.Find("Mover/MakingOfScrollListItemPrefab(Clone)/Description").GetComponent<SpriteText>();
				int index = descriptionText.Text.IndexOf(URL);
				m_HyperlinkB.gameObject.SetActive(index != -1);
				
				if (index != -1)
				{
					// Vector3.zero is treated as no usable position, which leaves the button where
					// it was.
					Vector3 pos = descriptionText.GetInsertionPointPos(index);
					if (pos != Vector3.zero)
					{
						pos.z += 0.1f;
						m_HyperlinkB.transform.position = pos;
					}
				}
			}
		}
		
		private void HyperlinkAction(IUIObject obj)
		{
			Application.OpenURL("http://www.storypromo.example");
		}

		private void BringInDelegate(EZTransition transition)
		{
			m_DescriptionPrefab.SetActive(true);

			LocalizedSpriteText[] texts = GetComponentsInChildren<LocalizedSpriteText>();
			foreach (LocalizedSpriteText text in texts)
			{
				if (text.gameObject.name.Equals("Description"))
				{
					text.SetLocalizedTextAndTag("final hours description"); 
				}
				// Resetting the scroll and repositioning the items lays out the freshly localized
				// text before SetupHyperlink measures it.
				m_ScrollList.ScrollPosition = 0;
				m_ScrollList.RepositionItems();
				EZGuiUtils.ForceScrollListUpdate(m_ScrollList);
			}
			
			SetupHyperlink();

			UITitleController.Instance.SetTitleAndShow("THE FINAL HOURS", true);
			
			Texture2D appIconTexture = (Texture2D)Resources.Load("Textures/FinalHours/final_hours_app_icon");
			if (appIconTexture != null)
			{
				m_FinalHoursAppIcon.renderer.material.SetTexture("_MainTex", appIconTexture);
			}
			
			Texture2D titleTexture = (Texture2D)Resources.Load("Textures/FinalHours/final_hours_logo");
			if (titleTexture != null)
			{
				m_FinalHoursTitleImage.renderer.material.SetTexture("_MainTex", titleTexture);
			}
			
			
			BackgroundUILogic.Instance.UseBgImage("the_final_hours", true, false, false, true);
		}
		
		private void OnDismissTransitionStart(FFSUIPanel panel)
		{
			BackgroundUILogic.Instance.PopAndRestoreBgImages();
			// Unload textures because they take up valuable space on phone
			m_FinalHoursAppIcon.renderer.material.SetTexture("_MainTex", null);
			m_FinalHoursTitleImage.renderer.material.SetTexture("_MainTex", null);
			Resources.UnloadUnusedAssets();
		}
	}
}
