/*
 * Coloring setting for the entities of one meta, identified by MetaId. Mode decides whether the
 * inherited enum or relation sub-model is kept through serialization.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  [Serializable]
  public class BGColoringModelEntity : BGColoringModelCell, BGColoringWithId
  {
    public string MetaId;
    public string Id => MetaId;

    public enum BGColoringModeEnum
    {
      NoColor,
      EnumValueBased,
      SingleRelationBased,
      Code,
      Graph
    }

    public BGColoringModeEnum Mode;

    protected override bool IsEnumMode => Mode == BGColoringModeEnum.EnumValueBased;
    protected override bool IsRelationMode => Mode == BGColoringModeEnum.SingleRelationBased;
  }
}
