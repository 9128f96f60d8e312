/*
 * IsAttachment is true only when is_attachment is exactly "true"; the default is "false".
 */
using System;

namespace TelneTro
{
  public class TelneTroModOrAttachment : TelneTroUniverseObject
  {
    public string is_attachment = "false";

    public bool IsAttachment()
    {
      return this.is_attachment.Equals("true");
    }
  }
}
