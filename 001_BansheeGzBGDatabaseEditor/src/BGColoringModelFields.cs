/*
 * Holds the field coloring settings of one meta, identified by MetaId. The settings live in a
 * BGId-keyed dictionary that is copied to the serialized list before saving and rebuilt from each
 * FieldId after loading, so ids that fail to parse are dropped. Lookup, removal and creation go
 * through BGColoringModel's shared helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  [Serializable]
  public class BGColoringModelFields : ISerializationCallbackReceiver, BGColoringWithId
  {
    [SerializeField]
    private List<BGColoringModelField> fields = new List<BGColoringModelField>();

    private readonly Dictionary<BGId, BGColoringModelField> id2Field = new Dictionary<BGId, BGColoringModelField>();

    public string MetaId;
    public string Id => MetaId;

    public void OnBeforeSerialize()
    {
      BGColoringModel.OnBeforeSerialize(ref fields, id2Field);
    }

    public void OnAfterDeserialize()
    {
      BGColoringModel.OnAfterDeserialize(fields, id2Field);
    }


    public int CountFieldSettings => id2Field.Count;

    public BGColoringModelField GetFieldSetting(BGId fieldId)
    {
      return BGColoringModel.GetSettings(fieldId, id2Field);
    }

    public void RemoveFieldSetting(BGId fieldId)
    {
      BGColoringModel.RemoveSetting(fieldId, id2Field);
    }



    /// <summary>
    /// The action must not add or remove settings of this group while the dictionary is enumerated,
    /// which is why Trim collects ids first.
    /// </summary>
    public void ForEachFieldSetting(Action<BGColoringModelField> action)
    {
      foreach (var model in id2Field)
        action(model.Value);
    }


    /// <summary>
    /// A newly created setting starts in NoColor mode, the enum's default, and marks the settings
    /// dirty.
    /// </summary>
    public BGColoringModelField EnsureFieldSetting(BGId fieldId)
    {
      return BGColoringModel.EnsureSettings(fieldId, id2Field, () => new BGColoringModelField {FieldId=fieldId.ToString()});
    }
  }
}
