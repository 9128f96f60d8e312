/*
 * Universe object type with no members of its own.
 */
namespace TelneTro
{
  public class TelneTroAbility : TelneTroUniverseObject
  {
  }
}
