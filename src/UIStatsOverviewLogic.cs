using UnityEngine;

/// <summary>
/// Script of the OVERVIEW stats screen (StatsOverviewPanel). Its texts are filled by the
/// StatisticViewText components in the scene; this keeps the singleton and the debug stats.
/// </summary>
public class UIStatsOverviewLogic : MonoBehaviour
{
	private static UIStatsOverviewLogic sUIStatsOverviewLogic = null;

	public static UIStatsOverviewLogic Instance
	{
		get
		{
			return UIStatsOverviewLogic.sUIStatsOverviewLogic;
		}
	}

	private void Awake()
	{
		UIStatsOverviewLogic.sUIStatsOverviewLogic = this;
	}

	/// <summary>
	/// Writes sample weapon and map stats as strings under the keys the stats screens read.
	/// </summary>
	public void SetDebugWeaponAndMapStats()
	{
		TelneTro.TelneTroPersistentDataManager data = TelneTro.TelneTroPersistentDataManager.Instance;
		string[] weapons = { "mp_weapon_car", "mp_weapon_smart_pistol", "mp_weapon_frag_grenade", "mp_titanweapon_xo16" };
		string[] weaponStats = { "hoursused", "hoursequipped", "shotsfired", "shotshit", "headshots", "crithits" };
		string[] weaponStatValues = { "12", "15", "5000", "2500", "500", "250" };
		string[] killStats = { "total", "pilots", "spectres", "marvins", "grunts", "titanstotal" };
		string[] killStatValues = { "1000", "400", "150", "50", "300", "90" };
		string[] titans = { "titan_atlas", "titan_ogre", "titan_stryder" };
		foreach (string weapon in weapons)
		{
			for (int i = 0; i < weaponStats.Length; i++)
				data.Put("weaponstats[" + weapon + "]." + weaponStats[i], weaponStatValues[i]);
			for (int i = 0; i < killStats.Length; i++)
				data.Put("weaponkillstats[" + weapon + "]." + killStats[i], killStatValues[i]);
			foreach (string titan in titans)
				data.Put("weaponkillstats[" + weapon + "].titans[" + titan + "]", "30");
		}

		string[] maps = { "mp_angel_city", "mp_fracture", "mp_lagoon" };
		string[] mapStats = { "gamesjoined", "gamescompleted", "gameswon", "gameslost", "topplayeronteam", "top3onteam", "hoursplayed" };
		string[] mapStatValues = { "20", "18", "10", "8", "5", "9", "6" };
		string[] gameModes = { "tdm", "cp", "at", "ctf", "lts" };
		foreach (string map in maps)
			foreach (string mode in gameModes)
				for (int i = 0; i < mapStats.Length; i++)
					data.Put("mapstats[" + map + "]." + mapStats[i] + "[" + mode + "]", mapStatValues[i]);
	}
}
