// The values are the weaponType numbers UILogic passes to UIStatsWeaponsLogic.SetWeaponList.
public enum WEAPON_TYPE { PILOT = 0, TITAN = 1 }
