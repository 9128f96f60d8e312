/*
 * Weapon data with its stats kept as text. GetCategory parses NoLoc_category into one of three
 * categories and throws on any other text. ShowHS and ShowCrit are true only for exactly "true",
 * the default.
 */
using System;

namespace TelneTro
{
  public class TelneTroWeapon : TelneTroUniverseObject
  {
    public string model_id = string.Empty;
    public string short_description = string.Empty;
    public string NoLoc_category = string.Empty;
    public string damage = "0.0";
    public string accuracy = "0.0";
    public string range = "0.0";
    public string fire_rate = "0.0";
    public string clip_size = "0";
    public string showHS = "true";
    public string showCrit = "true";

    public TelneTroWeapon.WEAPON_CATEGORY GetCategory()
    {
      // Case-sensitive, so "primary" or the default empty string throws.
      return (TelneTroWeapon.WEAPON_CATEGORY) Enum.Parse(typeof (TelneTroWeapon.WEAPON_CATEGORY), this.NoLoc_category);
    }

    public bool ShowHS
    {
      get
      {
        return this.showHS == "true";
      }
    }

    public bool ShowCrit
    {
      get
      {
        return this.showCrit == "true";
      }
    }

    public enum WEAPON_CATEGORY
    {
      PRIMARY,
      ANTI_TITAN,
      SIDEARM,
    }
  }
}
