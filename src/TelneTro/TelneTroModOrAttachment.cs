using System;

namespace TelneTro
{
  public class TelneTroModOrAttachment : TelneTroUniverseObject
  {
    public string is_attachment = "false";

    public bool IsAttachment()
    {
      bool flag = false;
      // Only exact lowercase "true" counts; the default "false" gives false.
      if (this.is_attachment.Equals("true"))
        flag = true;
      return flag;
    }
  }
}
