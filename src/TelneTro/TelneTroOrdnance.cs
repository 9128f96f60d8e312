/*
 * Universe object that adds only a model id.
 */
namespace TelneTro
{
  public class TelneTroOrdnance : TelneTroUniverseObject
  {
    public string model_id = string.Empty;
  }
}
