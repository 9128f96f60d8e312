/*
 * A map is itself a map element, with description and lore text added. Its elements are found by
 * scanning every map element from UniverseDataManager for the same mapName, so the map itself is
 * included if it is in that list. ElementsOfKind filters that result by exact kind. ToString calls
 * Elements, so every call rescans the whole list.
 */
using System;
using System.Collections.Generic;
using BrimeVo;
using UnityEngine;

namespace TelneTro
{
  public class Map : MapElement
  {
    public string classicDescription;
    public string campaignDescriptionIMC;
    public string campaignDescriptionMCOR;
    public string loreCampaignName;
    public string loreCampaignDescription;
    public string loreClassicDescription;
    public string mapIndex;

    public List<MapElement> Elements()
    {
      List<MapElement> mapElementList = new List<MapElement>();
      foreach (MapElement element in UniverseDataManager.Instance.GetAllMapElements())
      {
        // String.Equals is ordinal and case-sensitive, and an element with a null mapName throws
        // here.
        if (element.mapName.Equals(this.mapName))
          mapElementList.Add(element);
      }
      return mapElementList;
    }

    public List<MapElement> ElementsOfKind(string kind)
    {
      List<MapElement> mapElementList = new List<MapElement>();
      foreach (MapElement mapElement in this.Elements())
      {
        if (mapElement.kind.Equals(kind))
          mapElementList.Add(mapElement);
      }
      return mapElementList;
    }

    public override string ToString()
    {
      return base.ToString() + " " + this.mapName + " coord:" + this.mapX + "," + this.mapY + " scale:" + this.mapScale + " Elements:" + this.Elements().Count + " classicDescription:" + this.classicDescription + " campaignDescriptionIMC:" + this.campaignDescriptionIMC + " campaignDescriptionMCOR:" + this.campaignDescriptionMCOR + " loreCampaignName:" + this.loreCampaignName + " loreCampaignDescription:" + this.loreCampaignDescription + " loreClassicDescription:" + this.loreClassicDescription;
    }
  }
}
