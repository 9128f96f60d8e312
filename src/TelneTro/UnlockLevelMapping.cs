/*
 * A level kept as text with a subtitle. getLevel parses it and returns 0 when that fails.
 */
using BrimeVo;

namespace TelneTro
{
  public class UnlockLevelMapping : TelneTroUniverseObject
  {
    public string level = "0";
    public string subTitle = string.Empty;

    public uint getLevel()
    {
      uint result;
      if (WELRITECConvert.StringToUint(this.level, out result, false))
        return result;
      return 0U;
    }
  }
}
