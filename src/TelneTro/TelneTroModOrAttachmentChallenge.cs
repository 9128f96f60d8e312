/*
 * Mod challenge data with stat modifiers kept as text. countModTowardsStats is false only for
 * exactly "false", so null, "" or "False" all count.
 */
namespace TelneTro
{
  public class TelneTroModOrAttachmentChallenge : TelneTroUniverseObject
  {
    public string mod = string.Empty;
    public string goalIndex = "0";
    public string challenge = string.Empty;
    public string damageMod = "0.0";
    public string accuracyMod = "0.0";
    public string rangeMod = "0.0";
    public string fireRateMod = "0.0";
    public string clipSizeMod = "0";
    public string count_towards_stats = "true";

    public bool countModTowardsStats()
    {
      if (this.count_towards_stats != "false")
        return true;
      return false;
    }
  }
}
