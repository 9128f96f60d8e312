namespace TelneTro
{
  /// <summary>
  /// Adds no members to TelneTroGear.
  /// </summary>
  public class TitanGear : TelneTroGear
  {
  }
}
