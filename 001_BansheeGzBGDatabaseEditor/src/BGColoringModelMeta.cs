/*
 * Coloring setting at the meta level, identified by MetaId: either no color or one solid Color.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  [Serializable]
  public class BGColoringModelMeta : BGColoringWithId
  {
    public string MetaId;
    public string Id => MetaId;
    public enum BGColoringModeEnum
    {
      NoColor,
      SolidColor,
    }

    public BGColoringModeEnum Mode;

    public Color Color;
  }
}
