/*
 * Shows every burn card as a list entry built from two prefabs, tinting each card by its category.
 * When the panel starts bringing in, SetupMaterialList builds the per-category materials once and
 * a coroutine calls RefreshUI. RefreshUI fetches the card list from UniverseDataManager if none
 * was set, then rebuilds the scroll list. Dismissing clears the list and unloads unused assets.
 * AddNewListItemWithInfo indexes m_BurnCardMaterialDictionary, so the materials must exist before
 * any list is built, and Update keeps the "n / total" position text current each frame.
 */
using UnityEngine;
using System.Collections;
using TelneTro;
using System;
using System.Collections.Generic;

public class UIBurnCardsLogic : MonoBehaviour {

	// private variables
	private static UIBurnCardsLogic sUIBurnCardsLogic = null;
	/// <summary>
	/// Maps each of seven categories to its own tinted material. A card whose category is not among
	/// them throws KeyNotFoundException when its entry is built.
	/// </summary>
	private Dictionary<BurnCard.BURN_CARD_CATEGORY, Material> m_BurnCardMaterialDictionary;
	/// <summary>
	/// Black material put on the category icon of common cards.
	/// </summary>
	private Material m_CommonIconMaterial;
	
	// public variables
	public GameObject m_ListItemPrefab;
	public const string BURN_CARD_COLLECTED_FORMAT_STRING = "persdata_historyburncards[{0}].collected";
	public Shader m_BurnCardMaterialShader;
	public GameObject m_BurnCardPrefab;
	
	// static variables
	public static UIBurnCardsLogic Instance
	{
		get { return sUIBurnCardsLogic; }
	}
	
	// private variables
	private List<BurnCard> m_BurnCardList;
	private UnityEngine.Transform m_currentBurnCardSetItem;
	private SpriteText m_NoBurncardsUnlockedText;
	private WELRITECSpriteText m_ScrollListIndexText;
	private UIScrollList m_ScrollList;
	
	/// <summary>
	/// RGB values in Unity's 0–1 range with alpha 1. SetupMaterialList uses them as material tints,
	/// and light grey also serves as the NPC name colour.
	/// </summary>
	private Color BURN_CARD_RED_COLOUR = new Color(1f, 0.49803922f, 0.3764706f);
	private Color BURN_CARD_TEAL_COLOUR = new Color(0.70980394f, 0.94509804f, 1f);
	private Color BURN_CARD_LIGHT_GREY_COLOUR = new Color(0.84705883f, 0.84705883f, 0.8509804f);
	private Color BURN_CARD_GREEN_COLOUR = new Color(0.8901961f, 1f, 0.79607844f);
	private Color BURN_CARD_DARK_GREY_COLOUR = new Color(0.49411765f, 0.5058824f, 0.5176471f);
	private Color BURN_CARD_DARK_BLUE_COLOUR = new Color(0.6627451f, 0.7490196f, 1f);
	private Color BURN_CARD_YELLOW_COLOUR = new Color(1f, 0.8f, 0.41960785f);
	
	// private constructors
	private UIBurnCardsLogic() {
	}

	void Awake()
	{
		sUIBurnCardsLogic = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Uses the UIPanel on this same GameObject. The transition start builds materials and the
		// list, and the transition end tears the list down.
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(BringInDelegate);
		panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward).AddTransitionEndDelegate(DismissDelegate);
		m_ScrollList = GameObject.Find("BurnCardsPanel/UnlocksScrollList").GetComponent<UIScrollList>();
		m_NoBurncardsUnlockedText = GameObject.Find("BurnCardsPanel/NoBurnCardsUnlockedText").GetComponent<SpriteText>();

		// Found relative to this object rather than by a global hierarchy path.
		m_ScrollListIndexText = gameObject.transform.Find("ScrollListIndexText").GetComponent<WELRITECSpriteText>();
	}
	
	/// <summary>
	/// Builds the material dictionary only on the first bring-in; later bring-ins reuse it.
	/// </summary>
	private void BringInDelegate(EZTransition transition)
	{
		if(m_BurnCardMaterialDictionary == null)
		{
			SetupMaterialList();
		}
		// The coroutine is started by name, so this string must match the method name.
		StartCoroutine("onBringIn");
	}

	/// <summary>
	/// Rebuilds the list right away; the yield only ends the coroutine on the next frame.
	/// </summary>
	IEnumerator onBringIn()
	{
		RefreshUI();
		yield return null;
	}
	
	/// <summary>
	/// Clears the list before unloading so the card art textures those items used can count as
	/// unused.
	/// </summary>
	void DismissDelegate(EZTransition transition)
	{
		m_ScrollList.ClearList(true);
		
		// make sure that unloaded textures are removed from memory
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Passing null is fine because SetBurnCardsPanelActive never reads its parameter.
	/// </summary>
	public void RefreshUI()
	{
		SetBurnCardsPanelActive(null);
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled
	void Update()
	{
		UpdateScrollListPositionIndicator();
	}
	
	/// <summary>
	/// If no list has been given, fetches all burn cards once and keeps them; a list set through
	/// SetBurnCardList is used as is. Entries are counted while building, so zero shows the "no
	/// burn cards" text and any other count hides it. RepositionItems runs after all items are
	/// added to lay them out.
	/// </summary>
	void SetBurnCardsPanelActive(IUIObject obj)
	{
		if(m_BurnCardList == null)
		{
			SetBurnCardList(UniverseDataManager.Instance.GetAllBurnCards());
		}
		
		m_ScrollList.ClearList(true);
		int itemsInList = 0;
		
		foreach(BurnCard burnCard in m_BurnCardList)
		{
			itemsInList++;
			// The art path is burncard_art_ followed by the card's imageId. A missing texture
			// gives null, and the Image then keeps its prefab material.
			string fileName = "Textures/BurnCardImages/burncard_art_" + burnCard.imageId;
			Texture2D texture = Resources.Load (fileName) as Texture2D;
			
			AddNewListItemWithInfo(burnCard.name, burnCard.GetDescriptionTag(), burnCard.GetFlavorTag(),
			                       burnCard.flavorTextSpeaker, burnCard.getCategory(), burnCard.getRarity(), texture);
		}
		m_NoBurncardsUnlockedText.gameObject.SetActive(itemsInList == 0);
		m_ScrollList.RepositionItems();
	}
	
	void repositionScrollList()
	{
		m_ScrollList.RepositionItems();
	}
	
	/// <summary>
	/// Each entry is a list item from m_ListItemPrefab with a separate m_BurnCardPrefab instance
	/// parented under it at local origin, so the card moves with the item. The card prefab must
	/// have children named BurnCardNameText, BurnCardDescriptionText, BurnCardFlavorText,
	/// BurnCardFlavorSpeakerText, IconBG, CardTypeIcon and Image.
	/// </summary>
	void AddNewListItemWithInfo(string titleTag, string descriptionTag, string flavorTag, string flavorSpeakerTag, BurnCard.BURN_CARD_CATEGORY category,
	                            BurnCard.BURN_CARD_RARITY rarity, Texture2D image)
	{
		Transform itemTransform;
		
		IUIListObject item;
		
		item = m_ScrollList.CreateItem(m_ListItemPrefab);
		
		itemTransform = item.transform;

		GameObject burnCard = Instantiate(m_BurnCardPrefab) as GameObject;
		
		NineSliceOffsetTool nso = burnCard.GetComponent<NineSliceOffsetTool>();
		if(nso != null)
		{
			// Nine-slice pieces get the category material only when the prefab has that tool.
			nso.updateMaterials(m_BurnCardMaterialDictionary[category]);
		}
		UIStateToggleBtn objItemIcon = burnCard.transform.Find("IconBG").GetComponent<UIStateToggleBtn>();
		
		// Assigns the shared dictionary material, so every icon of one category uses the same
		// material object.
		objItemIcon.renderer.material = m_BurnCardMaterialDictionary[category];
		
		burnCard.transform.parent = itemTransform;
		burnCard.transform.localPosition = Vector3.zero;
		
		LocalizedSpriteText objNameText = burnCard.transform.Find("BurnCardNameText").GetComponent<LocalizedSpriteText>();
		Color targetColour;
		// NPC names use light grey instead of the dark grey NPC material colour. Every other
		// category uses its material's colour, so for example a SPEED name takes the red tint.
		if(category == BurnCard.BURN_CARD_CATEGORY.BCGROUP_NPC)
		{
			targetColour = BURN_CARD_LIGHT_GREY_COLOUR;
		}
		else
		{
			targetColour = m_BurnCardMaterialDictionary[category].color;
		}
		objNameText.SetColor(targetColour);
		LocalizedSpriteText objDescriptionText = burnCard.transform.Find("BurnCardDescriptionText").GetComponent<LocalizedSpriteText>();
		LocalizedSpriteText objFlavorText = burnCard.transform.Find("BurnCardFlavorText").GetComponent<LocalizedSpriteText>();
		LocalizedSpriteText objFlavorSpeakerText = burnCard.transform.Find("BurnCardFlavorSpeakerText").GetComponent<LocalizedSpriteText>();
		UIStateToggleBtn objCategorySTB = burnCard.transform.Find("CardTypeIcon").GetComponent<UIStateToggleBtn>();
		UIStateToggleBtn objImageSTB = burnCard.transform.Find("Image").GetComponent<UIStateToggleBtn>();
		
		objNameText.SetLocalizedTextAndTag(titleTag);
		objDescriptionText.SetLocalizedTextAndTag(descriptionTag);
		objFlavorText.SetLocalizedTextAndTag(flavorTag);
		objFlavorSpeakerText.SetLocalizedTextAndTag(flavorSpeakerTag);
		// The state is picked by the enum member's name, so CardTypeIcon needs a state named
		// exactly like the member, for example BCGROUP_WEAPON.
		string categoryName = Enum.GetName (typeof(BurnCard.BURN_CARD_CATEGORY), category);
		objCategorySTB.SetState(objCategorySTB.GetStateIndex(categoryName));

		// Common cards get the black common material on their category icon; other rarities keep
		// the prefab's material there.
		if(rarity == BurnCard.BURN_CARD_RARITY.RARITY_BURNCARD_COMMON)
		{
			objCategorySTB.renderer.material = m_CommonIconMaterial;
		}
		
		if(image != null)
		{
			// renderer.material gives this renderer its own material copy, so setting the art does
			// not affect other cards.
			objImageSTB.renderer.material.SetTexture("_MainTex", image);
		}
	}

	/// <summary>
	/// Storing a list skips the UniverseDataManager fetch in SetBurnCardsPanelActive; the list is
	/// read at the next rebuild.
	/// </summary>
	public void SetBurnCardList(List<BurnCard> burnCardList)
	{
		m_BurnCardList = burnCardList;
	}
	
	/// <summary>
	/// Builds a fresh dictionary on each call, so Add never meets a duplicate key. Every material
	/// uses m_BurnCardMaterialShader and the UI core texture from StartupLoadTexturesController,
	/// whose uiCoreMat must already be set. Only the tint and name differ between them.
	/// </summary>
	public void SetupMaterialList()
	{
		m_BurnCardMaterialDictionary = new Dictionary<BurnCard.BURN_CARD_CATEGORY, Material>();
		
		Texture uiCoreTexture = StartupLoadTexturesController.Instance.uiCoreMat.GetTexture("_MainTex");
		
		// BONUS MATERIAL
		Material bonusMat = new Material(m_BurnCardMaterialShader);
		bonusMat.SetTexture("_MainTex", uiCoreTexture);
		bonusMat.color = BURN_CARD_GREEN_COLOUR;
		bonusMat.name = "Bonus Material";
		
		m_BurnCardMaterialDictionary.Add(BurnCard.BURN_CARD_CATEGORY.BCGROUP_BONUS, bonusMat);
		
		// INTEL MATERIAL
		Material intelMat = new Material(m_BurnCardMaterialShader);
		intelMat.SetTexture("_MainTex", uiCoreTexture);
		intelMat.color = BURN_CARD_LIGHT_GREY_COLOUR;
		intelMat.name = "Intel Material";
		
		m_BurnCardMaterialDictionary.Add(BurnCard.BURN_CARD_CATEGORY.BCGROUP_INTEL, intelMat);
		
		// MISC MATERIAL
		Material miscMat = new Material(m_BurnCardMaterialShader);
		miscMat.SetTexture("_MainTex", uiCoreTexture);
		miscMat.color = BURN_CARD_YELLOW_COLOUR;
		miscMat.name = "Misc Material";
		
		m_BurnCardMaterialDictionary.Add(BurnCard.BURN_CARD_CATEGORY.BCGROUP_MISC, miscMat);
		
		// NPC MATERIAL
		Material npcMat = new Material(m_BurnCardMaterialShader);
		npcMat.SetTexture("_MainTex", uiCoreTexture);
		npcMat.color = BURN_CARD_DARK_GREY_COLOUR;
		npcMat.name = "NPC Material";
		
		m_BurnCardMaterialDictionary.Add(BurnCard.BURN_CARD_CATEGORY.BCGROUP_NPC, npcMat);

		// SPEED MATERIAL
		Material speedMaterial = new Material(m_BurnCardMaterialShader);
		speedMaterial.SetTexture("_MainTex", uiCoreTexture);
		speedMaterial.color = BURN_CARD_RED_COLOUR;
		speedMaterial.name = "Speed Material";
		
		m_BurnCardMaterialDictionary.Add(BurnCard.BURN_CARD_CATEGORY.BCGROUP_SPEED, speedMaterial);
		
		// STEALTH MATERIAL
		Material stealthMaterial = new Material(m_BurnCardMaterialShader);
		stealthMaterial.SetTexture("_MainTex", uiCoreTexture);
		stealthMaterial.color = BURN_CARD_TEAL_COLOUR;
		stealthMaterial.name = "Stealth Material";
		
		m_BurnCardMaterialDictionary.Add(BurnCard.BURN_CARD_CATEGORY.BCGROUP_STEALTH, stealthMaterial);
		
		// WEAPON MATERIAL
		Material weaponMaterial = new Material(m_BurnCardMaterialShader);
		weaponMaterial.SetTexture("_MainTex", uiCoreTexture);
		weaponMaterial.color = BURN_CARD_DARK_BLUE_COLOUR;
		weaponMaterial.name = "Weapon Material";
		
		m_BurnCardMaterialDictionary.Add(BurnCard.BURN_CARD_CATEGORY.BCGROUP_WEAPON, weaponMaterial);

		// Common materials
		Material commonMaterial = new Material(m_BurnCardMaterialShader);
		commonMaterial.SetTexture("_MainTex", uiCoreTexture);
		commonMaterial.color = Color.black;
		commonMaterial.name = "CommonIconMaterial";

		m_CommonIconMaterial = commonMaterial;
	}

	/// <summary>
	/// Same mapping as the abilities panel: 10 items at ScrollPosition 0.25 give 0.25 × 9 + 1 =
	/// 3.25, which rounds to 3 and shows "3 / 10". Results are clamped to 1..itemCount, and an
	/// empty list shows "0 / 0".
	/// </summary>
	private void UpdateScrollListPositionIndicator()
	{
		int itemCount = m_ScrollList.Count;
		int currentIndex = 0;

		// workout the current position.
		currentIndex = (int) Math.Round((m_ScrollList.ScrollPosition * (itemCount - 1))+1);
		if(currentIndex > itemCount)
		{
			currentIndex = itemCount;
		}
		else if(currentIndex < 1)
		{
			currentIndex = 1;
		}

		m_ScrollListIndexText.Text = currentIndex.ToString() + " / " + itemCount;
	}
}
