/*
 * Decides whether pilot types, weapons, abilities, gear, titan presets, mods and chassis are
 * locked. Most checks compare an item's UnlockLevelMapping level from UniverseDataManager with
 * TelneTroPlayerLevel's current level. Mods also depend on challenge progress from
 * ChallengeController, chassis on persisted campaign-completion flags, and burn cards on a
 * persisted collection count. The class also lists items unlocked between two levels and offers
 * setters that write persisted values to unlock every chassis and burn card. It is a lazily
 * created singleton.
 */
using System.Collections.Generic;
using System;

namespace TelneTro
{
public class TelneTroUnlockController
{
	private TelneTroUnlockController()
	{
	}
	
	private static TelneTroUnlockController sTelneTroUnlockController = null;
	public static TelneTroUnlockController Instance
	{
		get
		{
			if(sTelneTroUnlockController == null)
			{
				sTelneTroUnlockController = new TelneTroUnlockController();
			}
			return sTelneTroUnlockController;
		}
	}
	
	public string GetUnlockLevelLocalizedStringForLevel( UInt32 levelRequired )
	{
		string unlockedString = LocalizationManager.Instance.GetStringByTag("UNLOCKED_AT_LEVEL");
		// Replaces the %s1 placeholder in the localized text with the level number, then
		// uppercases the result.
		unlockedString = unlockedString.Replace( "%s1", levelRequired.ToString() );
		return unlockedString.ToUpper();
	}
	
	/// <summary>
	/// An item is unlocked only when a mapping exists and the current level reaches it; a missing
	/// mapping counts as locked and is logged.
	/// </summary>
	private Boolean GetUnlockLevelMappingLocked( UnlockLevelMapping mapping )
	{
		int currentLevel = TelneTroPlayerLevel.Instance.CurrentPlayerLevel();
		
		if( mapping != null && currentLevel >= mapping.getLevel() )
		{
			return false;
		}
		else if( mapping == null )
		{
			SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.VERBOSE, "UnlockController - Trying to get unlock level for a nil mapping!" );
		}
		
		return true;
	}
	
	public Boolean IsPilotTypeLocked( string pilotTypeDataId, out UInt32 levelRequired )
	{
		UnlockLevelMapping mapping = UniverseDataManager.Instance.GetUnlockLevelMapping(pilotTypeDataId);
		// levelRequired is 0 when no mapping exists.
		levelRequired = mapping != null ? mapping.getLevel() : 0;
		return GetUnlockLevelMappingLocked( mapping );
	}
	
	public Boolean IsWeaponLocked ( string weaponDataId )
	{
		UInt32 levelRequired = 0;
		return IsWeaponLocked( weaponDataId, out levelRequired );
	}
	
	public Boolean IsWeaponLocked( string weaponDataId, out UInt32 levelRequired )
	{
		UnlockLevelMapping mapping = UniverseDataManager.Instance.GetUnlockLevelMapping(weaponDataId);
		levelRequired = mapping != null ? mapping.getLevel() : 0;
		return GetUnlockLevelMappingLocked( mapping );
	}
	
	public Boolean isModOrAttachmentLocked( string weaponName, string modOrAttachmentName )
	{
		TelneTroModOrAttachmentChallenge[] mods;
		// Weapon names containing mp_titanweapon use the titan mod table; all others use the pilot
		// table.
		if( weaponName.Contains( "mp_titanweapon" ) )
		{
			mods = UniverseDataManager.Instance.GetTitanWeaponModAndChallengeMappings().ToArray();
		}
		else
		{
			mods = UniverseDataManager.Instance.GetPilotWeaponModAndChallengeMappings().ToArray();
		}
		
		for( int i = 0; i < mods.Length; i++ )
		{
			TelneTroModOrAttachmentChallenge modChallenge = mods[i];
			
			TelneTroWeapon weapon = UniverseDataManager.Instance.GetWeaponByDataId( modChallenge.name );
			
			String mod = modChallenge.mod;
			String name = modChallenge.name;

			// Only the first entry matching both names on an unlocked weapon decides the result;
			// the loop stops after it.
			if( name.Equals( weaponName ) &&
			    mod.Equals( modOrAttachmentName ) &&
			    weapon != null && !IsWeaponLocked( weapon.dataId ) )
			{
				String challenge = modChallenge.challenge;
				int goalIndex = Convert.ToInt32( modChallenge.goalIndex );
				// A goalIndex of -1 unlocks the mod without checking any challenge.
				if( goalIndex == -1 )
				{
					return false;
				}
				else
				{
					// For an unknown challenge, the goal stays at float.MaxValue and progress at
					// 0, so the mod stays locked.
					float goal = float.MaxValue;
					Challenge currentChallenge = ChallengeController.Instance.GetChallengeForChallengeId( challenge );
					if( currentChallenge != null)
						goal = currentChallenge.TeirValues[goalIndex];
					else
						UnityEngine.Debug.LogError(GetType() + " Unknown challenge " + challenge);
					float progress = currentChallenge != null ? currentChallenge.PlayersProgressForChallenge() : 0.0f;
					
					// A tier value of 50 at goalIndex and progress of 50 unlocks the mod.
					if( progress >= goal )
					{
						return false;
					}
				}
				break;
			}
		}
		
		// No matching entry, a locked weapon or an unmet challenge all report locked.
		return true;
	}
	
	public TelneTroModOrAttachmentChallenge getModDataForWeaponAndMod(string weaponName, string modOrAttachmentName)
	{
		TelneTroModOrAttachmentChallenge[] mods;
		if( weaponName.Contains( "mp_titanweapon" ) )
		{
			mods = UniverseDataManager.Instance.GetTitanWeaponModAndChallengeMappings().ToArray();
		}
		else
		{
			mods = UniverseDataManager.Instance.GetPilotWeaponModAndChallengeMappings().ToArray();
		}
		
		for( int i = 0; i < mods.Length; i++ )
		{	
			TelneTroModOrAttachmentChallenge m = mods[i];
			String mod = m.mod;
			String name = m.name;
			// Returns the first entry matching both names, or null when none matches.
			if( name.Equals( weaponName ) && mod.Equals( modOrAttachmentName ) )
			{
				return m;
			}			
		}
		
		return null;
	}
	
	public Boolean isTitanPresetLocked( String presetDataId, out UInt32 unlockLevel )
	{
		UnlockLevelMapping mapping = UniverseDataManager.Instance.GetUnlockLevelMapping( presetDataId );
		unlockLevel = mapping != null ? mapping.getLevel() : 0;
		return GetUnlockLevelMappingLocked( mapping );
	}
	
	public Boolean isChassisLocked( string chassisType ) 
	{
		Boolean IMCCampaignMissionsFinished = false;
		Boolean MCORCampaignMissionsFinished = false;
		// Each flag ends true only if all nine campaign entries read true, because the loop stops
		// at the first false one.
		for( int i = 0; i < 9; i++ )
		{
			String key = "campaignmapfinishedimc[" + i.ToString() + "]";
			WELRITECConvert.StringToBool( TelneTroPersistentDataManager.Instance.GetString(key, "false"), out IMCCampaignMissionsFinished, true );
			if(!IMCCampaignMissionsFinished)
				break;
		}
		
		for( int i = 0; i < 9; i++ )
		{
			String key = "campaignmapfinishedmcor[" + i.ToString() + "]";
			WELRITECConvert.StringToBool( TelneTroPersistentDataManager.Instance.GetString(key, "false"), out MCORCampaignMissionsFinished, true );
			if(!MCORCampaignMissionsFinished)
				break;
		}
		
		// atlas is never locked, stryder needs either campaign finished, ogre needs both, and any
		// other type stays locked.
		if( chassisType.Equals("atlas") )
		{
			return false;
		}
		
		if( chassisType.Equals("stryder") )
		{
			if(IMCCampaignMissionsFinished || MCORCampaignMissionsFinished)
			{
				return false;
			}
		}
		else if( chassisType.Equals("ogre") )
		{
			if(IMCCampaignMissionsFinished && MCORCampaignMissionsFinished)
			{
				return false;
			}
		}
		return true;
	}
	
	public Boolean IsAbilityLocked( String abilityName )
	{
		return IsWeaponLocked( abilityName );
	}
	
	public Boolean IsGearLocked( String gearName )
	{
		return IsWeaponLocked( gearName );
	}
	
	/// <summary>
	/// Collects items whose unlock level lies in (previousLevel, newLevel]; going from 3 to 5
	/// includes levels 4 and 5 but not 3.
	/// </summary>
	public List<TelneTroUniverseObject> GetItemsUnlockedForLevelUp( int previousLevel, int newLevel )
	{
		List<TelneTroUniverseObject> levelItems = new List<TelneTroUniverseObject>();
		List<UnlockLevelMapping> mappings = UniverseDataManager.Instance.GetAllUnlockLevelMappings();
		
		// We have not leveled up if this is true
		if(previousLevel >= newLevel)
			return levelItems;
		
		foreach(UnlockLevelMapping mapping in mappings)
		{
			if(mapping.getLevel() > previousLevel && mapping.getLevel() <= newLevel)
			{
				string id = mapping.dataId;
				TelneTroUniverseObject unlockedObject = null;
				
				// Each id is tried against the weapon, gear, ordnance, pilot mod, titan mod and
				// ability lookups in that order, and the first hit is added.
				unlockedObject = UniverseDataManager.Instance.GetWeaponByDataId(id);
				if(unlockedObject != null)
				{
					levelItems.Add(unlockedObject);
					continue;
				}
				
				unlockedObject = UniverseDataManager.Instance.GetGearByDataId(id);
				if(unlockedObject != null)
				{
					levelItems.Add(unlockedObject);
					continue;
				}
				
				unlockedObject = UniverseDataManager.Instance.GetOrdnanceByDataId(id);
				if(unlockedObject != null)
				{
					levelItems.Add(unlockedObject);
					continue;
				}
				
				unlockedObject = UniverseDataManager.Instance.GetPilotModOrAttachmentByDataId(id);
				if(unlockedObject != null)
				{
					levelItems.Add(unlockedObject);
					continue;
				}
				
				unlockedObject = UniverseDataManager.Instance.GetTitanModOrAttachmentByDataId(id);
				if(unlockedObject != null)
				{
					levelItems.Add(unlockedObject);
					continue;
				}
				
				unlockedObject = UniverseDataManager.Instance.GetAbilityByDataId(id);
				if(unlockedObject != null)
				{
					levelItems.Add(unlockedObject);
					continue;
				}
				
				// If no lookup knows the id, the mapping itself is added when it has an image;
				// otherwise the id is only logged.
				if(mapping.image != null && mapping.image.Length > 0)
				{
					levelItems.Add(mapping);
					continue;
				}

				SmartGlassController.Instance.NativeLog(SmartGlassController.LogLevel.DEBUG, "Unknown unlocked item: " + id );
			}
		}
		
		return levelItems;
	}
	
	public Boolean IsBurnCardUnlocked( BurnCard card )
	{
		// A card is unlocked once its persisted collected count parses above zero; no stored value
		// means locked.
		string key = String.Format("persdata_historyburncards[{0}].collected", card.dataId);
		string val = TelneTroPersistentDataManager.Instance.GetString(key, null);
		
		if(val != null)
		{
			int timesCollected = 0;
			WELRITECConvert.StringToInt(val, out timesCollected, true);
			if(timesCollected > 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Writes the same keys that isChassisLocked reads, so every chassis then reports unlocked.
	/// </summary>
	public void SetAllChassisUnlocked()
	{
		for(int i = 0; i < 9; i++ )
		{
			String imc = "campaignmapfinishedimc[" + i + "]";
			String mcor = "campaignmapfinishedmcor[" + i + "]";
			TelneTroPersistentDataManager.Instance.Put(imc, "true");
			TelneTroPersistentDataManager.Instance.Put(mcor, "true");
		}
	}
	
	public void SetAllBurnCardsCollected()
	{
		List<BurnCard> allCards = UniverseDataManager.Instance.GetAllBurnCards();
		foreach(BurnCard card in allCards)
		{
			string key = String.Format("persdata_historyburncards[{0}].collected", card.dataId);
			// Any count above zero satisfies IsBurnCardUnlocked.
			TelneTroPersistentDataManager.Instance.Put(key, "10");
		}
	}
}
}
