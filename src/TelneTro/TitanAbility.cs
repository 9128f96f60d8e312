namespace TelneTro
{
  /// <summary>
  /// Adds no members to TelneTroAbility.
  /// </summary>
  public class TitanAbility : TelneTroAbility
  {
  }
}
