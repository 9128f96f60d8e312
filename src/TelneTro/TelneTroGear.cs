/*
 * Universe object that adds only a tier, kept as text.
 */
namespace TelneTro
{
  public class TelneTroGear : TelneTroUniverseObject
  {
    public string tier = string.Empty;
  }
}
