/*
 * Generation data kept as text. getGenerationNumber falls back to 0 and getMultiplier to 1 only
 * when parsing fails; an empty string parses as 0. The display number adds 1, so "0" shows as 1.
 */
using BrimeVo;

namespace TelneTro
{
  public class Generation : TelneTroUniverseObject
  {
    public string generationNumber = "0";
    public string multiplier = "1.0";

    public uint getGenerationNumber()
    {
      uint result;
      if (WELRITECConvert.StringToUint(this.generationNumber, out result, false))
        return result;
      return 0U;
    }

    public uint getGenerationDisplayNumber()
    {
      return this.getGenerationNumber() + 1U;
    }

    public float getMultiplier()
    {
      float result;
      if (WELRITECConvert.StringToFloat(this.multiplier, out result, false))
        return result;
      return 1f;
    }
  }
}
