/*
 * Stores editor coloring settings per meta id in three groups: meta settings, field settings and
 * entity settings. At run time each group lives in a dictionary keyed by BGId. Unity's
 * serialization callbacks copy the dictionary values into the serialized lists before saving and
 * rebuild the dictionaries from each item's string Id after loading. Get, Remove and Ensure share
 * static helpers that the nested cell models also use. Trim drops settings whose meta or field no
 * longer exists in the repository.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  [Serializable]
  public class BGColoringModel : ISerializationCallbackReceiver
  {
    [SerializeField]
    private List<BGColoringModelMeta> Metas = new List<BGColoringModelMeta>();

    [SerializeField]
    private List<BGColoringModelFields> Fields = new List<BGColoringModelFields>();

    [SerializeField]
    private List<BGColoringModelEntity> Entities = new List<BGColoringModelEntity>();

    /// <summary>
    /// These dictionaries are the live state. The serialized lists only match them right after
    /// OnBeforeSerialize.
    /// </summary>
    private readonly Dictionary<BGId, BGColoringModelMeta> id2Meta = new Dictionary<BGId, BGColoringModelMeta>();
    private readonly Dictionary<BGId, BGColoringModelFields> id2Field = new Dictionary<BGId, BGColoringModelFields>();
    private readonly Dictionary<BGId, BGColoringModelEntity> id2Entity = new Dictionary<BGId, BGColoringModelEntity>();

    [SerializeField]
    private bool applyToSelectedMeta;

    public bool ApplyToSelectedMeta
    {
      get { return applyToSelectedMeta; }
      set
      {
        // Assigning the same value returns early, so MarkDirty runs only on a real change.
        if (applyToSelectedMeta == value) return;
        applyToSelectedMeta = value;
        BGColoringSettings.MarkDirty();
      }
    }


    //remove all references to metas/fields that do not exist in the database
    public void Trim()
    {
      // With no usable repository, or one with no metas, nothing is removed, so an empty database
      // does not wipe the settings.
      if (!BGRepo.Ok) return;
      var repo = BGRepo.I;
      if (repo.CountMeta == 0) return;

      // Shared scratch list. Each pass clears it after use, so every pass starts with it empty.
      var toRemove = new List<BGId>();

      CheckMeta(repo, toRemove, id2Meta);
      CheckMeta(repo, toRemove, id2Field);
      CheckMeta(repo, toRemove, id2Entity);


      //fields for each meta
      foreach (var metaId in id2Field)
      {
        var meta = repo.GetMeta(metaId.Key);
        if (meta == null) continue;

        // Ids are only collected here. Removing them inside ForEachFieldSetting would change the
        // dictionary it is enumerating and make the enumeration throw.
        metaId.Value.ForEachFieldSetting(field =>
        {
          if (!BGId.TryParse(field.FieldId, out var fieldId) || !meta.HasField(fieldId)) toRemove.Add(fieldId);
        });

        //remove references to non existing fields
        foreach (var fieldId in toRemove) metaId.Value.RemoveFieldSetting(fieldId);
        // Cleared so the next meta's pass does not remove this meta's ids again.
        toRemove.Clear();
      }
    }

    /// <summary>
    /// Collects the missing keys first and removes them afterwards, because a dictionary cannot
    /// change while it is being enumerated.
    /// </summary>
    private void CheckMeta<T>(BGRepo repo, List<BGId> toRemove, Dictionary<BGId, T> dict)
    {
      foreach (var metaId in dict)
      {
        if (!repo.HasMeta(metaId.Key)) toRemove.Add(metaId.Key);
      }

      Remove(dict, toRemove);
    }

    /// <summary>
    /// Produces a dictionary key from a stored item. It returns false to skip the item, which lets
    /// deserialization use both parsed BGId keys and int keys.
    /// </summary>
    internal delegate bool KeyProvider<T, K>(T t, out K k);

    private void Remove<T>(Dictionary<BGId, T> dict, List<BGId> toRemove)
    {
      if (toRemove.Count == 0) return;

      foreach (var id in toRemove)
        dict.Remove(id);
      toRemove.Clear();
    }

    public void OnBeforeSerialize()
    {
      OnBeforeSerialize(ref Metas, id2Meta);
      OnBeforeSerialize(ref Fields, id2Field);
      OnBeforeSerialize(ref Entities, id2Entity);
    }

    public void OnAfterDeserialize()
    {
      OnAfterDeserialize(Metas, id2Meta);
      OnAfterDeserialize(Fields, id2Field);
      OnAfterDeserialize(Entities, id2Entity);
    }

    internal static void OnBeforeSerialize<T>(ref List<T> list, Dictionary<BGId, T> dictionary) where T : BGColoringWithId
    {
      OnBeforeSerialize<T, BGId>(ref list, dictionary);
    }

    internal static void OnAfterDeserialize<T>(List<T> list, Dictionary<BGId, T> dictionary) where T : BGColoringWithId
    {
      // Any item whose Id string does not parse as a BGId is left out of the dictionary.
      OnAfterDeserialize(list, dictionary, delegate(T t, out BGId id)
      {
        return BGId.TryParse(t.Id, out id);
      });
    }

    internal static void OnBeforeSerialize<T, K>(ref List<T> list, Dictionary<K, T> dictionary)
    {
      // Reuses the existing list when there is one, and replaces null, so Unity always has a list
      // to write.
      if (list == null) list = new List<T>();
      else list.Clear();

      foreach (var pair in dictionary)
      {
        list.Add(pair.Value);
      }
    }

    internal static void OnAfterDeserialize<T, K>(List<T> list, Dictionary<K, T> dictionary, KeyProvider<T, K> keyProvider)
    {
      // Clearing first means a repeated deserialize keeps no stale entries. If two items give the
      // same key, the later one wins.
      dictionary.Clear();
      if (list == null || list.Count == 0) return;
      foreach (var setting in list)
      {
        if (keyProvider(setting, out var id)) dictionary[id] = setting;
      }
    }

    public int CountMetaSettings => id2Meta.Count;

    public BGColoringModelMeta GetMetaSetting(BGId metaId)
    {
      return GetSettings(metaId, id2Meta);
    }

    public void RemoveMetaSetting(BGId metaId)
    {
      RemoveSetting(metaId, id2Meta);
    }

    public BGColoringModelMeta EnsureMetaSetting(BGId metaId)
    {
      return EnsureSettings(metaId, id2Meta, () => new BGColoringModelMeta {MetaId = metaId.ToString()});
    }


    public int CountFieldsSettings => id2Field.Count;

    public BGColoringModelFields GetFieldsSetting(BGId metaId)
    {
      return GetSettings(metaId, id2Field);
    }

    public void RemoveFieldsSetting(BGId metaId)
    {
      RemoveSetting(metaId, id2Field);
    }

    public void ForEachFieldsSetting(Action<BGColoringModelFields> action)
    {
      foreach (var model in id2Field)
        action(model.Value);
    }

    public BGColoringModelFields EnsureFieldsSetting(BGId metaId)
    {
      return EnsureSettings(metaId, id2Field, () => new BGColoringModelFields {MetaId = metaId.ToString()});
    }


    public int CountEntitySettings => id2Entity.Count;

    public BGColoringModelEntity GetEntitySetting(BGId metaId)
    {
      return GetSettings(metaId, id2Entity);
    }

    public void RemoveEntitySetting(BGId metaId)
    {
      RemoveSetting(metaId, id2Entity);
    }

    public BGColoringModelEntity EnsureEntitySetting(BGId metaId)
    {
      return EnsureSettings(metaId, id2Entity, () => new BGColoringModelEntity {MetaId = metaId.ToString()});
    }

    public void ForEachEntitySetting(Action<BGColoringModelEntity> action)
    {
      foreach (var model in id2Entity)
        action(model.Value);
    }

    internal static T GetSettings<T>(BGId id, Dictionary<BGId, T> dict)
    {
      // A missing id gives default, which is null for the setting classes used here.
      return dict.TryGetValue(id, out var setting) ? setting : default;
    }

    internal static void RemoveSetting<T>(BGId id, Dictionary<BGId, T> dict)
    {
      // MarkDirty runs only when the id was actually present.
      if (dict.Remove(id))
        BGColoringSettings.MarkDirty();
    }

    /// <summary>
    /// For example, calling EnsureMetaSetting twice with one id returns the same object and marks
    /// dirty only once. The factories write the key back as a string so the item can be re-keyed
    /// after loading.
    /// </summary>
    internal static T EnsureSettings<T>(BGId id, Dictionary<BGId, T> dict, Func<T> factory)
    {
      var meta = GetSettings(id, dict);
      if (meta != null) return meta;

      BGColoringSettings.MarkDirty();
      meta = factory();
      dict[id] = meta;
      return meta;
    }
  }
}
