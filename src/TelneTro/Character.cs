/*
 * TextOnLeft is true only when text_on_left is exactly "true", the default.
 */
using System;

namespace TelneTro
{
  public class Character : TelneTroUniverseObject
  {
    public string text_on_left = "true";

    public bool TextOnLeft
    {
      get
      {
        if (this.text_on_left.Equals("true"))
          return true;
        return false;
      }
    }
  }
}
