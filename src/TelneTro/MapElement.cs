/*
 * Position and scale are stored as text and parsed on each call with a fresh NumberFormatInfo,
 * which uses invariant settings, so '.' is the decimal separator on every device. Null or
 * unparseable text gives 0.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace TelneTro
{
  public class MapElement : TelneTroUniverseObject
  {
    public string mapName;
    public string mapX;
    public string mapY;
    public string mapScale;
    public string kind;
    public string icon;

    public float Scale()
    {
      float result;
      float.TryParse(this.mapScale, NumberStyles.Any, new NumberFormatInfo(), out result);
      return result;
    }

    public Vector2 Position()
    {
      float x;
      float.TryParse(this.mapX, NumberStyles.Any, new NumberFormatInfo(), out x);
      float y;
      float.TryParse(this.mapY, NumberStyles.Any, new NumberFormatInfo(), out y);
      return new Vector2(x, y);
    }
  }
}
