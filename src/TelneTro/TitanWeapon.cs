namespace TelneTro
{
  /// <summary>
  /// Adds no members to TelneTroWeapon.
  /// </summary>
  public class TitanWeapon : TelneTroWeapon
  {
  }
}
