/*
 * Titan chassis data with loadout fields kept as text. TextOnLeft is true only when text_on_left
 * is exactly "true", the default.
 */
using System;

namespace TelneTro
{
  public class TitanChassis : TelneTroUniverseObject
  {
    public string armoryBgImage;
    public string presetName;
    public string main_weapon;
    public string ordnance;
    public string ability;
    public string gear1;
    public string gear2;
    public string core_ability;
    public string mod;
    public string text_on_left = "true";

    public bool TextOnLeft
    {
      get
      {
        if (this.text_on_left.Equals("true"))
          return true;
        return false;
      }
    }
  }
}
