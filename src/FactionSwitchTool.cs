/*
 * Assigns diffuse and normal textures to shared materials for the faction chosen in
 * FactionDropdown, at start and again whenever the choice changes while running.
 */
using UnityEngine;
using System.Collections.Generic;

public class FactionSwitchTool : MonoBehaviour {
	
	public List<Material> MaterialTextureList;
	public List<Material> MaterialNormalList;
	
	public List<Texture2D> IMCTextureMaps;
	public List<Texture2D> IMCNormalMaps;
	
	public List<Texture2D> MCORTextureMaps;
	public List<Texture2D> MCORNormalMaps;
	
	public enum Faction
	{
		IMC,
		MCOR
		
	}
	public Faction FactionDropdown;
	/// <summary>
	/// The last faction applied; Update compares it with the dropdown so that textures are
	/// reassigned only on a change.
	/// </summary>
	Faction oldFaction;
	// Use this for initialization
	void Start () 
	{
		oldFaction = FactionDropdown;
		FactionSwitch();
	}
	
	// Update is called once per frame
	void Update () 
	{
		CheckForChange();
	}
	
	void FactionSwitch()
	{
		if(FactionDropdown == Faction.IMC)
		{
			// The lists pair by index: the chosen faction's texture list needs at least as many
			// entries as MaterialTextureList, and likewise for normal maps.
			for (int i = 0; i < MaterialTextureList.Count; i++)
			{
				MaterialTextureList[i].mainTexture = IMCTextureMaps[i];
			}	
			
			for (int i = 0; i < MaterialNormalList.Count; i++) 
			{
				MaterialNormalList [i].SetTexture ("_BumpMap", IMCNormalMaps [i]);
			}
			
		}
		
		else
		{
			{
				for (int i = 0; i < MaterialTextureList.Count; i++)
				{
					MaterialTextureList[i].mainTexture = MCORTextureMaps[i];
				}	
				
				for (int i = 0; i < MaterialNormalList.Count; i++) 
				{
					MaterialNormalList [i].SetTexture ("_BumpMap", MCORNormalMaps [i]);
				}
			}
		}
		
	}
	
	void CheckForChange()
	{
		
		if(oldFaction != FactionDropdown)
		{
			oldFaction = FactionDropdown;
			FactionSwitch();
		}
		
	}
}
