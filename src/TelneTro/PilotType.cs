/*
 * Pilot loadout data whose fields are text for weapons, ordnance, ability, gear, model, attachment
 * and mod.
 */
namespace TelneTro
{
  public class PilotType : TelneTroUniverseObject
  {
    public string main_weapon;
    public string anti_titan_weapon;
    public string sidearm;
    public string ordnance;
    public string ability;
    public string gear1;
    public string gear2;
    public string model_id;
    public string attachment;
    public string mod;
  }
}
