/*
 * Decides at runtime whether the device counts as a phone or a tablet from the physical screen
 * diagonal, and exposes that choice through static queries. Until SetPhoneOrTabletBuild runs, the
 * flag stays false, so the device reads as a phone.
 */
using System;

namespace TelneTro
{
  public abstract class BuildInfo
  {
    private static bool TABLET_BUILD = false;

    protected BuildInfo()
    {
    }

    private static bool s_isInitialized;

    public static void SetPhoneOrTabletBuild()
    {
      // Pixels divided by dots per inch give inches; for example, 1080 by 1920 pixels at 440 dpi
      // is about 2.45 by 4.36 inches, a diagonal near 5 inches, so a phone.
      double wInInch = UnityEngine.Screen.width / UnityEngine.Screen.dpi;
      double hInInch = UnityEngine.Screen.height / UnityEngine.Screen.dpi;

      double screenSizeInch = System.Math.Sqrt(wInInch * wInInch + hInInch * hInInch);
      SmartGlassController.getInstance().NativeLog(SmartGlassController.LogLevel.VERBOSE, "Screen size (diagonal): " + screenSizeInch + "in");

      // A screen diagonal of 6.5 inches or more counts as a tablet
      TABLET_BUILD = (screenSizeInch >= 6.5);

      s_isInitialized = true;
    }

    public static bool IsPhoneBuild()
    {
      return !TABLET_BUILD;
    }

    public static bool IsTabletBuild()
    {
      return TABLET_BUILD;
    }
  }
}
