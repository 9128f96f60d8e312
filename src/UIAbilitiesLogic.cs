/*
 * Fills a single scroll list with one of three catalogues (abilities, ordnance or gear) and keeps
 * a saved scroll index for each AbilityClass. Callers pass in the three lists and a class plus
 * index through the public setters, then call RefreshUI. RefreshUI selects the matching radio
 * button and rebuilds the list at the saved index, while pressing a radio button rebuilds it from
 * the top instead. Every rebuild goes through AddNewListItemWithInfo, which fills a prefab's
 * title, subtitle, description and icon. Update redraws the "n / total" position text every frame,
 * and the static Instance points at the component whose Awake ran last.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TelneTro;

public class UIAbilitiesLogic : MonoBehaviour
{
	/// <summary>
	/// Pilot and titan classes share a tab (ability, ordnance or gear) but keep separate saved
	/// indices; CLASS_NONE makes RefreshUI do nothing.
	/// </summary>
	public enum AbilityClass
	{
		CLASS_PILOT_ABILITY = 0,
		CLASS_PILOT_ORDNANCE,
		CLASS_PILOT_GEAR,
		CLASS_TITAN_ABILITY,
		CLASS_TITAN_ORDNANCE,
		CLASS_TITAN_GEAR,
		CLASS_NONE
	}

	// private variables
	private static UIAbilitiesLogic sUIAbilitiesLogic = null;

	// properties
	private int CurrentAbilityIndex 
	{
		// Reads and writes the slot for whichever class is current, so changing
		// m_CurrentAbilityClass changes which saved index is seen.
		get { return m_CurrentAbilityIndex[(int) m_CurrentAbilityClass]; }
		set { m_CurrentAbilityIndex[(int) m_CurrentAbilityClass] = value; }
	}

	// public variables
	public GameObject m_ListItemPrefab;
	public GameObject m_ListItemOrdnancePrefab;
	public GameObject m_ListItemKitPrefab;

	// static variables
	public static UIAbilitiesLogic Instance
	{
		get { return sUIAbilitiesLogic; }
	}

	// private variables
	private List<TelneTroAbility> m_AbilityList;
	private List<TelneTroOrdnance> m_OrdnanceList;
	private List<TelneTroGear> m_GearList;
	private UIRadioBtnChangePanel m_AbilitiesBtn;
	private UIRadioBtnChangePanel m_OrdnanceBtn;
	private UIRadioBtnChangePanel m_GearBtn;
	private UIScrollList m_ScrollList;
	private LocalizedSpriteText m_ScrollListItemCountText;
	private UIBtnBack m_BackBtn;
	private AbilityClass m_CurrentAbilityClass;
	/// <summary>
	/// One slot per AbilityClass value, seven including CLASS_NONE, so any enum member casts to a
	/// valid index.
	/// </summary>
	private int[] m_CurrentAbilityIndex = new int[7];

	// private constructors
	private UIAbilitiesLogic()
	{
	}

	// MonoBehaviour functions
	void Awake()
	{
		// Set in Awake so the reference exists before other components' Start methods that may use
		// Instance.
		sUIAbilitiesLogic = this;
	}

	// Use this for initialization
	void Start ()
	{
		// Lookups go by hierarchy path and call GetComponent directly on the result, so each named
		// object must exist under AbilitiesPanel or Start throws.
		UIPanel panel = GameObject.Find("AbilitiesPanel").GetComponent<UIPanel>();
		// When the panel finishes dismissing forward, dismissDelegate frees textures that are no
		// longer referenced.
		panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionEndDelegate(dismissDelegate);

		m_AbilitiesBtn = GameObject.Find("AbilitiesPanel/ButtonTactical").GetComponent<UIRadioBtnChangePanel>();
		m_OrdnanceBtn = GameObject.Find("AbilitiesPanel/ButtonOrdnance").GetComponent<UIRadioBtnChangePanel>();
		m_GearBtn = GameObject.Find("AbilitiesPanel/ButtonKit").GetComponent<UIRadioBtnChangePanel>();
		m_ScrollList = GameObject.Find("AbilitiesPanel/AbilitiesScrollList").GetComponent<UIScrollList>();
		m_ScrollListItemCountText = GameObject.Find("AbilitiesPanel/ScrollListItemNumberText").GetComponent<LocalizedSpriteText>();
		m_BackBtn = GameObject.Find("AbilitiesPanel/ButtonBack").GetComponent<UIBtnBack>();

		// Button presses rebuild from the top (resetScrollList true), unlike RefreshUI, which
		// keeps the saved index.
		m_AbilitiesBtn.AddValueChangedDelegate(AbilitiesButtonDelegate);
		m_OrdnanceBtn.AddValueChangedDelegate(OrdnanceButtonDelegate);
		m_GearBtn.AddValueChangedDelegate(GearButtonDelegate);
	}

	// Update is called every frame, if the MonoBehaviour is enabled
	void Update()
	{
		UpdateScrollListPositionIndicator();
	}

	/// <summary>
	/// Shows the tab for m_CurrentAbilityClass and rebuilds it scrolled to that class's saved
	/// index. Pilot and titan variants of a tab are handled the same here. Set the lists and call
	/// SetCurrentIndexAndAbilityClass first, because the builders iterate the stored lists.
	/// </summary>
	public void RefreshUI()
	{
		switch(m_CurrentAbilityClass)
		{
			case AbilityClass.CLASS_PILOT_ABILITY:
			case AbilityClass.CLASS_TITAN_ABILITY:
				m_AbilitiesBtn.Value = true;
				SetAbilitiesPanelActive(false);
				break;
			case AbilityClass.CLASS_PILOT_ORDNANCE:
			case AbilityClass.CLASS_TITAN_ORDNANCE:
				m_OrdnanceBtn.Value = true;
				SetOrdnancePanelActive(false);
				break;
			case AbilityClass.CLASS_PILOT_GEAR:
			case AbilityClass.CLASS_TITAN_GEAR:
				m_GearBtn.Value = true;
				SetGearPanelActive(false);
				break;
		}
	}

	/// <summary>
	/// ClearList(true) empties the list before refilling it. The scroll target comes from
	/// CurrentAbilityIndex, or is 0 on reset. A null m_AbilityList throws in the foreach.
	/// </summary>
	private void SetAbilitiesPanelActive(bool resetScrollList)
	{
		m_ScrollList.ClearList(true);
		int currentItemIndex = resetScrollList ? 0 : CurrentAbilityIndex;

		foreach(TelneTroAbility telneTroAbility in m_AbilityList)
		{
			// The icon path is the item's dataId under Resources. Resources.Load returns null when
			// nothing is there, and the as cast gives null for a non-texture; in either case the
			// prefab's icon is left unchanged.
			string fileName = "Textures/AbilitiesIcons/" + telneTroAbility.dataId;
			Texture2D texture = Resources.Load (fileName) as Texture2D;
			
			// Passing a null subtitle makes AddNewListItemWithInfo hide the subtitle text.
			AddNewListItemWithInfo(telneTroAbility.name, null, telneTroAbility.description, texture, m_ListItemOrdnancePrefab);
		}

		m_ScrollList.ScrollToItem(currentItemIndex, 0.1f);

		// make sure that unloaded textures are removed from memory
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Same flow as SetAbilitiesPanelActive, but over m_OrdnanceList with icons taken from
	/// OrdnanceIcons.
	/// </summary>
	private void SetOrdnancePanelActive(bool resetScrollList)
	{
		m_ScrollList.ClearList(true);
		int currentItemIndex = resetScrollList ? 0 : CurrentAbilityIndex;
		
		foreach(TelneTroOrdnance telneTroOrdnance in m_OrdnanceList)
		{
			string fileName = "Textures/OrdnanceIcons/" + telneTroOrdnance.dataId;
			Texture2D texture = Resources.Load (fileName) as Texture2D;
			
			AddNewListItemWithInfo(telneTroOrdnance.name, null, telneTroOrdnance.description, texture, m_ListItemOrdnancePrefab);
		}

		m_ScrollList.ScrollToItem(currentItemIndex, 0.1f);

		// make sure that unloaded textures are removed from memory
		Resources.UnloadUnusedAssets();
	}
	
	private void SetGearPanelActive(bool resetScrollList)
	{
		m_ScrollList.ClearList(true);
		int currentItemIndex = resetScrollList ? 0 : CurrentAbilityIndex;
		
		foreach(TelneTroGear gear in m_GearList)
		{
			string fileName;
			string subTitle = string.Empty;

			// Only tiers "1" and "2" get a subtitle. Any other value leaves it empty, which
			// AddNewListItemWithInfo treats like null and hides.
			if(gear.tier == "1")
			{
				subTitle = "TIER 1";
			}
			else if(gear.tier == "2")
			{
				subTitle = "TIER 2";
			}

			fileName = "Textures/GearIcons/" + gear.dataId;
			Texture2D texture = Resources.Load (fileName) as Texture2D;

			// Gear entries use the kit prefab and may carry a tier subtitle.
			AddNewListItemWithInfo(gear.name, subTitle, gear.description, texture, m_ListItemKitPrefab);
		}

		m_ScrollList.ScrollToItem(currentItemIndex, 0.1f);
		
		// make sure that unloaded textures are removed from memory
		Resources.UnloadUnusedAssets();
	}

	private void AbilitiesButtonDelegate(IUIObject obj)
	{
		SetAbilitiesPanelActive(true);
	}
	
	private void OrdnanceButtonDelegate(IUIObject obj)
	{
		SetOrdnancePanelActive(true);
	}
	
	private void GearButtonDelegate(IUIObject obj)
	{
		SetGearPanelActive(true);
	}

	/// <summary>
	/// Sets the title and the navigation breadcrumb. "PILOTS" picks the pilots path, and any other
	/// non-null value, including an empty string, picks the titans path. Null logs a warning and
	/// leaves both title and path unchanged.
	/// </summary>
	public void SetPathFromLocation(string location)
	{
		if(location == null)
		{
			Debug.LogWarning("Attempting to set a nil / empty weapons list in UIWeaponsArmoryLogic!");
			return;
		}

		UITitleController.Instance.SetTitleAndShow("ABILITIES", true);
		
		if(location == "PILOTS")
		{
			// Passes the method rather than a string, so the path text is produced whenever the
			// controller invokes it.
			UINavigationPathController.Instance.SetNavPathAndShow(PilotsNavPathForCurrentLanguage, true);
		}
		else
		{
			UINavigationPathController.Instance.SetNavPathAndShow(TitansNavPathForCurrentLanguage, true);
		}
	}

	private string PilotsNavPathForCurrentLanguage()
	{
		return NavPathForCurrentLanguage("PILOTS");
	}

	private string TitansNavPathForCurrentLanguage()
	{
		return NavPathForCurrentLanguage("TITANS");
	}

	/// <summary>
	/// Localizes each tag and joins them with " &gt; ". For "PILOTS" the tags are MAIN MENU, INTEL,
	/// ARMORY, PILOTS and ABILITIES, in that order.
	/// </summary>
	private string NavPathForCurrentLanguage(string location)
	{
		return string.Format(
			"{0} > {1} > {2} > {3} > {4}", 
			LocalizationManager.Instance.GetStringByTag("MAIN MENU"), 
			LocalizationManager.Instance.GetStringByTag("INTEL"), 
			LocalizationManager.Instance.GetStringByTag("ARMORY"), 
			LocalizationManager.Instance.GetStringByTag(location), 
			LocalizationManager.Instance.GetStringByTag("ABILITIES"));
	}

	private void dismissDelegate(EZTransition transition)
	{
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Maps ScrollPosition onto a 1-based item number. With 5 items at position 0.5, 0.5 × 4 + 1 =
	/// 3, shown as "3 / 5". Math.Round rounds halves to even, so 4 items at 0.5 give 2.5, which
	/// shows as 2.
	/// </summary>
	private void UpdateScrollListPositionIndicator()
	{
		int itemCount = m_ScrollList.Count;
		int currentIndex = 0;
		
		// workout the current position.
		currentIndex = (int) Math.Round((m_ScrollList.ScrollPosition * (itemCount - 1))+1);
		// Clamps to 1..itemCount. With an empty list the raw value is 1, which exceeds 0 and is
		// clamped to 0, so the text reads "0 / 0".
		if(currentIndex > itemCount)
		{
			currentIndex = itemCount;
		}
		else if(currentIndex < 1)
		{
			currentIndex = 1;
		}
		
		m_ScrollListItemCountText.Text = currentIndex.ToString() + " / " + itemCount;
	}

	/// <summary>
	/// Creates an item from the given prefab in m_ScrollList and fills its children by name, so
	/// WindowTitleText, DescriptionText, CategoryNameText and Image must all exist on the prefab.
	/// Returns null when CreateItem fails, otherwise the filled item.
	/// </summary>
	private IUIListObject AddNewListItemWithInfo(string titleTag, string subtitleTag, string descriptionTag,
	Texture2D image, GameObject listItemType)
	{
		IUIListObject item = m_ScrollList.CreateItem(listItemType);
		
		if(item == null)
		{
			Debug.LogWarning("Failed to load list item prefab for UIAbilitiesLogic!");
			return null;
		}
		
		LocalizedSpriteText objTitleText = item.transform.Find("WindowTitleText").GetComponent<LocalizedSpriteText>();
		LocalizedSpriteText objDescriptionText = item.transform.Find("DescriptionText").GetComponent<LocalizedSpriteText>();
		LocalizedSpriteText objSubtitleText = item.transform.Find("CategoryNameText").GetComponent<LocalizedSpriteText>();
		UIStateToggleBtn objImageSTB = item.transform.Find("Image").GetComponent<UIStateToggleBtn>();
		
		if(item == null)
		{
			Debug.LogWarning("Failed to acquire list item prefab components for UIAbilitiesLogic!");
			return null;
		}
		
		objTitleText.SetLocalizedTextAndTag(titleTag);
		objDescriptionText.SetLocalizedTextAndTag(descriptionTag);
		
		// A null or empty subtitle hides the subtitle object instead of showing blank text.
		if(subtitleTag != null  && subtitleTag.Length > 0)
		{
			objSubtitleText.SetLocalizedTextAndTag(subtitleTag);
			objSubtitleText.gameObject.SetActive(true);
		}
		else
		{
			objSubtitleText.gameObject.SetActive(false);
		}
		
		if(image != null)
		{
			// Unity's renderer.material gives this renderer its own material instance, so setting
			// the texture leaves other items' icons unchanged.
			objImageSTB.renderer.material.SetTexture("_MainTex", image);
		}

		return item;
	}

	/// <summary>
	/// Stores the reference only; the list is read the next time a panel is built.
	/// </summary>
	public void SetAbilityList(List<TelneTroAbility> abilityList)
	{
		m_AbilityList = abilityList;
	}
	
	public void SetOrdnanceList(List<TelneTroOrdnance> ordnanceList)
	{
		m_OrdnanceList = ordnanceList;
	}
	
	public void SetGearList(List<TelneTroGear> gearList)
	{
		m_GearList = gearList;
	}

	/// <summary>
	/// Makes currentClass current and saves newIndex in its slot, leaving other classes' indices
	/// untouched. It takes effect at the next RefreshUI.
	/// </summary>
	public void SetCurrentIndexAndAbilityClass(int newIndex, AbilityClass currentClass)
	{
		m_CurrentAbilityClass = currentClass;
		m_CurrentAbilityIndex[(int) currentClass] = newIndex;
	}

	/// <summary>
	/// Stores the panel's GameObject name on the back button. A null panel logs a warning and keeps
	/// the previous target.
	/// </summary>
	public void SetPanelToBackOutTo(UIPanel panel)
	{
		if(panel == null)
		{
			Debug.LogWarning ("Attempting to set a null panel for the AbilitiesPanel to back out to!");
			return;
		}

		m_BackBtn.panel = panel.gameObject.name;
	}
}
