/*
 * Coloring setting for one field, identified by FieldId. Unlike the entity setting it offers
 * SolidColor, which uses Color, and it keeps the enum or relation sub-model only in the matching
 * mode.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  [Serializable]
  public class BGColoringModelField : BGColoringModelCell, BGColoringWithId, ISerializationCallbackReceiver
  {
    public enum BGColoringModeEnum
    {
      NoColor,
      SolidColor,
      EnumValueBased,
      SingleRelationBased,
      Code,
      Graph,
    }

    public BGColoringModeEnum Mode;
    protected override bool IsEnumMode => Mode == BGColoringModeEnum.EnumValueBased;

    protected override bool IsRelationMode => Mode == BGColoringModeEnum.SingleRelationBased;

    public string FieldId;

    public Color Color;
    public string Id => FieldId;
  }
}
