using UnityEngine;

namespace TelneTro
{
	public class DebugMaxLevel : MonoBehaviour 
	{
		/// <summary>
		/// Used for the Debug scense in Unity.  It's a way to set the player to be the highest level.
		/// </summary>
		private void SetMaxLevelAndChallenges()
		{
			EndOfGameDataManager.Instance.SetDebugEOGStats();
			TelneTroPlayerLevel.Instance.SetPlayerLevelToMaximum();
			ChallengeController.Instance.SetAllChallengesComplete();
			TelneTroUnlockController.Instance.SetAllChassisUnlocked();
			TelneTroUnlockController.Instance.SetAllBurnCardsCollected();
			UIStatsOverviewLogic.Instance.SetDebugWeaponAndMapStats();

			UIStatsTimeLogic.Instance.SetDebugTimeStats();
			UIStatsDistanceLogic.Instance.SetDebugDistanceStats();
			UIStatsKillRecordsLogic.Instance.SetDebugStatData();
			WELRITEC.PlayerPrefs.Flush();
		}
	}

}  // end namespace TelneTro
