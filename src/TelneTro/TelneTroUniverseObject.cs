/*
 * Abstract base for universe data records, holding a name, description, order, images and a data
 * id. IComparable sorts by ascending order, and ToString lists the name, description and both
 * images.
 */
using System;
using BrimeVo;
using TelneTro;
using UnityEngine;

namespace TelneTro
{
  public abstract class TelneTroUniverseObject : IComparable
  {
    public string name;
    public string description;
    public int order;
    public string image = string.Empty;
    public string bgImage = string.Empty;
    public string dataId = string.Empty;

    int IComparable.CompareTo(object obj)
    {
      // Throws InvalidCastException if obj is not a universe object.
      TelneTroUniverseObject other = (TelneTroUniverseObject) obj;
      return this.order - other.order;
    }

    public override string ToString()
    {
      return "name: " + this.name + ", description: " + this.description + ", image: " + this.image + ", bgImage: " + this.bgImage;
    }
  }
}
