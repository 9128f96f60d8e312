namespace TelneTro
{
  /// <summary>
  /// Adds no members to TelneTroGear.
  /// </summary>
  public class PilotGear : TelneTroGear
  {
  }
}
