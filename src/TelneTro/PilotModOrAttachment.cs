namespace TelneTro
{
  /// <summary>
  /// Adds no members to TelneTroModOrAttachment.
  /// </summary>
  public class PilotModOrAttachment : TelneTroModOrAttachment
  {
  }
}
