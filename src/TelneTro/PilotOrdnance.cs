namespace TelneTro
{
  /// <summary>
  /// Adds no members to TelneTroOrdnance.
  /// </summary>
  public class PilotOrdnance : TelneTroOrdnance
  {
  }
}
