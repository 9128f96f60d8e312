namespace TelneTro
{
  /// <summary>
  /// Adds no members to TelneTroAbility.
  /// </summary>
  public class PilotAbility : TelneTroAbility
  {
  }
}
