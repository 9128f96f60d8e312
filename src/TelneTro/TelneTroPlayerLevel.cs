/*
 * Converts the stored XP total into a player level using a fixed table of cumulative XP
 * thresholds, and answers threshold and progress queries against that table. The class is a lazily
 * created singleton and reads XP from TelneTroPersistentDataManager under the "xp" key.
 */
using UnityEngine;


namespace TelneTro
{
public class TelneTroPlayerLevel
{
	private const string PERSISTENT_XP_KEY = "xp";
	
	private TelneTroPlayerLevel()
	{
	}
	
	private static TelneTroPlayerLevel sTelneTroPlayerLevel = null;
	public static TelneTroPlayerLevel Instance
	{
		get
		{
			if(sTelneTroPlayerLevel == null)
			{
				sTelneTroPlayerLevel = new TelneTroPlayerLevel();
			}
			return sTelneTroPlayerLevel;
		}
	}
	
	//this array holds the xp requirements for the next level. If the player's xp >= to the index you are calculating then you have gained that level
	public static readonly int[] LEVEL_REQUIREMENTS_LIST = { 0, 1500, 3300, 5800, 8800, 12500, 16700, 21500, 26900, 32900, 
															 39400, 46500, 54100, 62300, 71100, 80300, 90100, 100500, 
														 	 111300, 122700, 134700, 147100, 160100, 173600, 187600,
														 	 202100, 217100, 232600, 248700, 265200, 282300, 299800, 
														 	 317900, 336500, 356000, 377000, 399000, 422000, 446000,
														 	 471000, 497000, 524000, 552000, 581000, 612000, 650000,
														 	 695000, 750000, 818000, 900000 };
	
	public int CurrentPlayerLevel()
	{
		// Negative stored XP yields level 1 instead of being looked up.
		int playerXP = TelneTroPersistentDataManager.Instance.GetInt( PERSISTENT_XP_KEY, 0 );
		if( playerXP >= 0 )
		{
			return GetPlayerLevelFromXP( playerXP );
		}
		return 1;
	}
	
	/// <summary>
	/// Returns how many thresholds xp has reached. For example, 2000 passes 0 and 1500 but not
	/// 3300, giving level 2; XP at or above the last entry gives 50, and negative XP gives 0.
	/// </summary>
	public int GetPlayerLevelFromXP( int xp )
	{
		int length = LEVEL_REQUIREMENTS_LIST.Length;
		for( int i = 0; i < length; i++ )
		{
			if( xp < LEVEL_REQUIREMENTS_LIST[i] )
			{
				return i;
			}
		}
		
		return LEVEL_REQUIREMENTS_LIST.Length;
	}
	
	public int GetXPRequiredForLevel( int level )
	{
		if( level <= LEVEL_REQUIREMENTS_LIST.Length &&
		    level > 0 )
		{
			// Level n needs entry n-1, so level 1 needs 0 XP; out-of-range levels get the top
			// threshold.
			return LEVEL_REQUIREMENTS_LIST[level - 1];
		}
		return LEVEL_REQUIREMENTS_LIST[LEVEL_REQUIREMENTS_LIST.Length - 1];
	}
	
	public int GetXPDifferenceForNextLevel( int currentLevel )
	{
		if(currentLevel < LEVEL_REQUIREMENTS_LIST.Length && currentLevel > 0)
		{
			// Level 2 gives 3300 - 1500 = 1800; level 0 or the maximum level gives 0.
			return LEVEL_REQUIREMENTS_LIST[currentLevel] - LEVEL_REQUIREMENTS_LIST[currentLevel - 1];
		}
		return 0;
	}
	
	//used the take the xp total and find the xp amount towards the next level
	public int GetXPProgressToNextLevel( int xp )
	{
		int currentLevel = GetPlayerLevelFromXP(xp);

		// XP of 2000 is level 2, so progress is 2000 - 1500 = 500.
		if(currentLevel <= LEVEL_REQUIREMENTS_LIST.Length)
		{
			return xp - LEVEL_REQUIREMENTS_LIST[currentLevel - 1];
		}
		else
		{
			return 0;
		}
	}
	
	public int MaxLevel()
	{
		return LEVEL_REQUIREMENTS_LIST.Length;
	}
	
	public void SetPlayerLevelToMaximum()
	{
		// Stores the top threshold as a string under the key that CurrentPlayerLevel reads as an
		// int, giving level 50.
		TelneTroPersistentDataManager.Instance.Put( PERSISTENT_XP_KEY, 
		                                             LEVEL_REQUIREMENTS_LIST[LEVEL_REQUIREMENTS_LIST.Length - 1].ToString() );
	}
}
}
