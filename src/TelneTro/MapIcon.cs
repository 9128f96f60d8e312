/*
 * ToString reports only the icon's name and image.
 */
namespace TelneTro
{
  public class MapIcon : TelneTroUniverseObject
  {
    public override string ToString()
    {
      return "ICON " + this.name + " " + this.image;
    }
  }
}
