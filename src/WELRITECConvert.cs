/*
 * Static converters from text to bool, uint, int, float and long. Each returns whether it
 * succeeded and writes the value through out. Null fails with zero, and an empty string succeeds
 * with zero. Other text is tried as looser number types in turn before failing, with a warning
 * when printIfFailed is set. colorToHexString builds an RRGGBB hex string.
 */
using System;
using System.Globalization;
using UnityEngine;

public class WELRITECConvert
{
  /// <summary>
  /// Only exact "true" gives true. Any other non-null text, "True" included, succeeds with false.
  /// </summary>
  public static bool StringToBool(string stringToConvert, out bool result, bool printIfFailed = true)
  {
    bool succeeded;
    if (stringToConvert == null)
    {
      result = false;
      succeeded = false;
    }
    else if (stringToConvert.Equals("true"))
    {
      result = true;
      succeeded = true;
    }
    else
    {
      result = false;
      succeeded = true;
    }
    return succeeded;
  }

  public static bool StringToUint(string stringToConvert, out uint result, bool printIfFailed = true)
  {
    if (stringToConvert == null)
    {
      result = 0U;
      return false;
    }
    if (stringToConvert.Length == 0)
    {
      result = 0U;
      return true;
    }
    uint uintValue;
    // NumberStyles.Any accepts signs, thousands separators, decimal points with zero fractions,
    // and exponents, so "1,000" and "2.0" parse here.
    if (uint.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out uintValue))
    {
      result = uintValue;
      return true;
    }
    int intValue;
    // A negative number fails as uint but parses as int. In the default unchecked context, "-1"
    // then becomes 4294967295.
    if (int.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out intValue))
    {
      result = (uint) intValue;
      return true;
    }
    float floatValue;
    if (float.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out floatValue))
    {
      // The float fallback truncates toward zero, so "2.7" gives 2.
      result = (uint) floatValue;
      return true;
    }
    if (printIfFailed)
      Debug.LogWarning("WELRITECConvert.StringToInt: Unable to convert string \"" + stringToConvert + "\" to an int!");
    result = 0U;
    return false;
  }

  public static bool StringToInt(string stringToConvert, out int result, bool printIfFailed = true)
  {
    if (stringToConvert == null)
    {
      result = 0;
      return false;
    }
    if (stringToConvert.Length == 0)
    {
      result = 0;
      return true;
    }
    int intValue;
    // Same order as StringToUint without the uint step.
    if (int.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out intValue))
    {
      result = intValue;
      return true;
    }
    float floatValue;
    if (float.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out floatValue))
    {
      // Truncates toward zero: "3.9" gives 3 and "-3.9" gives -3.
      result = (int) floatValue;
      return true;
    }
    if (printIfFailed)
      Debug.LogWarning("WELRITECConvert.StringToInt: Unable to convert string \"" + stringToConvert + "\" to an int!");
    result = 0;
    return false;
  }

  public static bool StringToFloat(string stringToConvert, out float result, bool printIfFailed = true)
  {
    if (stringToConvert == null)
    {
      result = 0.0f;
      return false;
    }
    if (stringToConvert.Length == 0)
    {
      result = 0.0f;
      return true;
    }
    float floatValue;
    // Float is tried first here, with int as the fallback.
    if (float.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out floatValue))
    {
      result = floatValue;
      return true;
    }
    int intValue;
    if (int.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out intValue))
    {
      result = intValue;
      return true;
    }
    if (printIfFailed)
      Debug.LogWarning("WELRITECConvert.StringToFloat: Unable to convert string \"" + stringToConvert + "\" to a float!");
    result = 0.0f;
    return false;
  }

  public static bool StringToLong(string stringToConvert, out long result, bool printIfFailed = true)
  {
    if (stringToConvert == null)
    {
      result = 0L;
      return false;
    }
    if (stringToConvert.Length == 0)
    {
      result = 0L;
      return true;
    }
    long longValue;
    // Text a long rejects, such as "12.5", reaches the float step and gives 12.
    if (long.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out longValue))
    {
      result = longValue;
      return true;
    }
    float floatValue;
    if (float.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out floatValue))
    {
      result = (long) floatValue;
      return true;
    }
    int intValue;
    if (int.TryParse(stringToConvert, NumberStyles.Any, new NumberFormatInfo(), out intValue))
    {
      result = intValue;
      return true;
    }
    if (printIfFailed)
      Debug.LogWarning("WELRITECConvert.StringToLong: Unable to convert string \"" + stringToConvert + "\" to a long!");
    result = 0L;
    return false;
  }

  public static bool colorToHexString(Color colorToConvert, out string hexString, bool printIfFailed = true)
  {
    // Each channel is scaled to 0-255 and truncated, and alpha is ignored. For example, Color(1,
    // 0.5, 0) gives "FF7F00".
    int red = (int) (colorToConvert.r * 255f);
    int green = (int) (colorToConvert.g * 255f);
    int blue = (int) (colorToConvert.b * 255f);
    // X2 sets a minimum of two digits, so a channel above 1 can add digits, as with 2.0 giving 510
    // and "1FE".
    hexString = string.Format("{0}", red.ToString("X2") + green.ToString("X2") + blue.ToString("X2"));
    // hexString is never null here, so this always returns true.
    return hexString != null;
  }
}
