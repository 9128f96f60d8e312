/*
 * TelneTroModOrAttachmentChallenge subtype with no members of its own.
 */
namespace TelneTro
{
  public class TitanWeaponModsAndChallenges : TelneTroModOrAttachmentChallenge
  {
  }
}
