/*
 * Universe object whose ToString appends its order.
 */
namespace TelneTro
{
  public class History : TelneTroUniverseObject
  {
    public override string ToString()
    {
      return base.ToString() + ", order: " + this.order;
    }
  }
}
