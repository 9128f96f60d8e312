/*
 * Burn card data whose category and rarity are kept as text and parsed into enums on request. Its
 * flavour and description localisation tags are built from nameIdBase.
 */
using System;

namespace TelneTro
{
  public class BurnCard : TelneTroUniverseObject
  {
    public string nameIdBase = string.Empty;
    public string flavorOverride = string.Empty;
    public string imageId = string.Empty;
    public string category = string.Empty;
    public string rarity = string.Empty;
    public string activationTime = string.Empty;
    public string flavorTextSpeaker = string.Empty;

    public BurnCard.BURN_CARD_CATEGORY getCategory()
    {
      // Enum.Parse is case-sensitive and throws on an empty or unknown name, such as "weapon" in
      // place of "BCGROUP_WEAPON".
      return (BurnCard.BURN_CARD_CATEGORY) Enum.Parse(typeof (BurnCard.BURN_CARD_CATEGORY), this.category);
    }

    public BurnCard.BURN_CARD_RARITY getRarity()
    {
      return (BurnCard.BURN_CARD_RARITY) Enum.Parse(typeof (BurnCard.BURN_CARD_RARITY), this.rarity);
    }

    public string GetFlavorTag()
    {
      if (!string.IsNullOrEmpty(this.flavorOverride))
        return this.flavorOverride;
      // With no override, nameIdBase "X" gives "BC_X_FLAVOR".
      return "BC_" + this.nameIdBase + "_FLAVOR";
    }

    public string GetDescriptionTag()
    {
      return "BC_" + this.nameIdBase + "_DESC";
    }

    public enum BURN_CARD_CATEGORY
    {
      BCGROUP_WEAPON,
      BCGROUP_STEALTH,
      BCGROUP_SPEED,
      BCGROUP_INTEL,
      BCGROUP_NPC,
      BCGROUP_MISC,
      BCGROUP_BONUS,
    }

    public enum BURN_CARD_RARITY
    {
      BURNCARD_COMMON,
      /// <summary>
      /// An alias with the same value as BURNCARD_COMMON, so both names parse to one rarity.
      /// </summary>
      RARITY_BURNCARD_COMMON = BURNCARD_COMMON,
      BURNCARD_RARE,
    }
  }
}
