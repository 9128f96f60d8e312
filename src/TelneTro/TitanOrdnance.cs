namespace TelneTro
{
  /// <summary>
  /// Adds no members to TelneTroOrdnance.
  /// </summary>
  public class TitanOrdnance : TelneTroOrdnance
  {
  }
}
