/*
 * Game mode data: an index and five scoreboard column name and key pairs. SortGameModes orders by
 * name and fits List.Sort as a Comparison.
 */
using System;

namespace TelneTro
{
  public class GameMode : TelneTroUniverseObject
  {
    public string gmIndex;
    public string scoreboardColumn1Name;
    public string scoreboardColumn1Key;
    public string scoreboardColumn2Name;
    public string scoreboardColumn2Key;
    public string scoreboardColumn3Name;
    public string scoreboardColumn3Key;
    public string scoreboardColumn4Name;
    public string scoreboardColumn4Key;
    public string scoreboardColumn5Name;
    public string scoreboardColumn5Key;

    public static int SortGameModes(GameMode a, GameMode b)
    {
      // String.CompareTo is culture-sensitive, and a null name on a throws.
      return a.name.CompareTo(b.name);
    }
  }
}
