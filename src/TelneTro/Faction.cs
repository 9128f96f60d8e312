/*
 * Universe object that adds only an icon image name.
 */
namespace TelneTro
{
  public class Faction : TelneTroUniverseObject
  {
    public string iconImage = string.Empty;
  }
}
