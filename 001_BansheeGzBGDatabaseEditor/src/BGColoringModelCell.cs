/*
 * Base for the coloring setting of one cell. It holds a priority, an optional provider type name
 * and three optional sub-models: colors per enum constant, colors per related entity, and a graph
 * string. Subclasses report through IsEnumMode and IsRelationMode which sub-model is active. The
 * serialization callbacks drop the enum and relation models when their mode is inactive and
 * recreate them when it is active. Setters call BGColoringSettings.MarkDirty only on a real
 * change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  [Serializable]
  public abstract class BGColoringModelCell : ISerializationCallbackReceiver
  {
    /// <summary>
    /// Color for one enum constant, stored as its int value so it can be serialized and used as a
    /// key.
    /// </summary>
    [Serializable]
    public class BGColoringModelEnumBased
    {
      public int Constant;
      public Color Color;
    }

    /// <summary>
    /// Color for one related entity. Its EntityId string is parsed back into the dictionary key
    /// after loading.
    /// </summary>
    [Serializable]
    public class BGColoringModelRelationBased : BGColoringWithId
    {
      public string EntityId;
      public Color Color;

      public string Id => EntityId;
    }

    [SerializeField]
    private int priority;

    public int Priority
    {
      get { return priority; }
      set
      {
        if (priority == value) return;
        priority = value;
        BGColoringSettings.MarkDirty();
      }
    }


    [SerializeField]
    private BGColoringModelCellEnum enumModel;

    public BGColoringModelCellEnum EnumModel => enumModel;

    /// <summary>
    /// The plain accessor may return null. The NotNull form creates the sub-model on first use
    /// without marking the settings dirty.
    /// </summary>
    public BGColoringModelCellEnum EnumModelNotNull => enumModel ?? (enumModel = new BGColoringModelCellEnum());


    [SerializeField]
    private BGColoringModelCellRelation relationModel;


    public BGColoringModelCellRelation RelationModel => relationModel;

    public BGColoringModelCellRelation RelationModelNotNull => relationModel ?? (relationModel = new BGColoringModelCellRelation());


    [SerializeField]
    private BGColoringModelCellGraph graphModel;

    public BGColoringModelCellGraph GraphModel => graphModel;

    public BGColoringModelCellGraph GraphModelNotNull => graphModel ?? (graphModel = new BGColoringModelCellGraph());

    protected abstract bool IsEnumMode { get; }
    protected abstract bool IsRelationMode { get; }

    [SerializeField]
    private string provider;

    public string Provider
    {
      get { return provider; }
      set
      {
        if (provider == value) return;
        provider = value;
        BGColoringSettings.MarkDirty();
      }
    }

    /// <summary>
    /// Not serialized, so the instance is rebuilt from provider after loading.
    /// </summary>
    private BGCellColorProvider providerInstance;

    public BGCellColorProvider ProviderInstance
    {
      get
      {
        // For example, a cached instance of type A.B is reused while provider is "A.B". After
        // provider becomes "A.C", the next access discards it and builds a new one.
        if (providerInstance != null && providerInstance.GetType().FullName == provider) return providerInstance;
        providerInstance = null;

        // An empty name or an unknown type gives null. If construction or the cast fails, the
        // exception is logged and null is returned, and the next access tries again.
        if (!string.IsNullOrEmpty(provider))
        {
          var clazz = BGUtil.GetType(provider);
          if (clazz != null)
          {
            try
            {
              providerInstance = (BGCellColorProvider) Activator.CreateInstance(clazz);
            }
            catch (Exception e)
            {
              Debug.LogException(e);
            }
          }
        }

        return providerInstance;
      }
    }


    public virtual void OnBeforeSerialize()
    {
      // graphModel is left untouched in every mode.
      if (IsEnumMode) enumModel?.OnBeforeSerialize(); else enumModel = null;
      if (IsRelationMode) relationModel?.OnBeforeSerialize(); else relationModel = null;
    }

    public virtual void OnAfterDeserialize()
    {
      // After loading, the active mode's sub-model is never null and its dictionary has been
      // rebuilt.
      if (IsEnumMode)
      {
        enumModel = enumModel ?? new BGColoringModelCellEnum();
        enumModel.OnAfterDeserialize();
      }

      if (IsRelationMode)
      {
        relationModel = relationModel ?? new BGColoringModelCellRelation();
        relationModel.OnAfterDeserialize();
      }
    }

    [Serializable]
    public class BGColoringModelCellEnum
    {
      [SerializeField]
      private List<BGColoringModelEnumBased> enumValues = new List<BGColoringModelEnumBased>();

      private readonly Dictionary<int, BGColoringModelEnumBased> id2Enum = new Dictionary<int, BGColoringModelEnumBased>();

      [SerializeField]
      private string enumFieldId;

      public string EnumFieldId
      {
        get { return enumFieldId; }
        set
        {
          if (enumFieldId == value) return;
          enumFieldId = value;
          BGColoringSettings.MarkDirty();
        }
      }


      public void OnBeforeSerialize()
      {
        BGColoringModel.OnBeforeSerialize(ref enumValues, id2Enum);
      }

      public void OnAfterDeserialize()
      {
        // Every item is accepted, and a duplicated constant keeps the last one.
        BGColoringModel.OnAfterDeserialize(enumValues, id2Enum, delegate(BGColoringModelEnumBased t, out int i)
        {
          i = t.Constant;
          return true;
        });
      }

      public BGColoringModelEnumBased GetEnumSetting(Enum val)
      {
        // Unboxing to int works only for enums whose underlying type is int. An enum based on byte
        // or long, for example, throws InvalidCastException.
        return id2Enum.TryGetValue((int) (object) val, out var setting) ? setting : null;
      }

      public void RemoveEnumSetting(Enum val)
      {
        // Marks dirty whether or not the constant was present.
        id2Enum.Remove((int) (object) val);
        BGColoringSettings.MarkDirty();
      }

      public BGColoringModelEnumBased EnsureEnumSetting(Enum val)
      {
        var enu = GetEnumSetting(val);
        if (enu != null) return enu;

        BGColoringSettings.MarkDirty();
        // A new entry starts with the default color.
        enu = new BGColoringModelEnumBased {Constant = (int) (object) val};
        id2Enum[enu.Constant] = enu;
        return enu;
      }

      public void ForEachEnumSetting(Action<BGColoringModelEnumBased> action)
      {
        foreach (var model in id2Enum)
          action(model.Value);
      }
    }

    [Serializable]
    public class BGColoringModelCellRelation
    {
      [SerializeField]
      private List<BGColoringModelRelationBased> entityValues = new List<BGColoringModelRelationBased>();

      private readonly Dictionary<BGId, BGColoringModelRelationBased> id2Entity = new Dictionary<BGId, BGColoringModelRelationBased>();

      [SerializeField]
      private string relationFieldId;

      public string RelationFieldId
      {
        get { return relationFieldId; }
        set
        {
          if (relationFieldId == value) return;
          relationFieldId = value;
          BGColoringSettings.MarkDirty();
        }
      }


      public void OnBeforeSerialize()
      {
        BGColoringModel.OnBeforeSerialize(ref entityValues, id2Entity);
      }

      public void OnAfterDeserialize()
      {
        // Entries whose EntityId does not parse as a BGId are dropped.
        BGColoringModel.OnAfterDeserialize(entityValues, id2Entity);
      }

      public BGColoringModelRelationBased GetRelationSetting(BGId entityId)
      {
        return BGColoringModel.GetSettings(entityId, id2Entity);
      }

      public void RemoveRelationSetting(BGId entityId)
      {
        BGColoringModel.RemoveSetting(entityId, id2Entity);
      }

      public BGColoringModelRelationBased EnsureRelationSetting(BGId entityId)
      {
        return BGColoringModel.EnsureSettings(entityId, id2Entity, () => new BGColoringModelRelationBased {EntityId = entityId.ToString()});
      }

      public void ForEachRelationSetting(Action<BGColoringModelRelationBased> action)
      {
        foreach (var model in id2Entity)
          action(model.Value);
      }
    }

    /// <summary>
    /// Holds only a string, so it needs no serialization callbacks of its own.
    /// </summary>
    [Serializable]
    public class BGColoringModelCellGraph
    {
      [SerializeField]
      private string graph;

      public string Graph
      {
        get { return graph; }
        set
        {
          if (graph == value) return;
          graph = value;
          BGColoringSettings.MarkDirty();
        }
      }
    }
  }
}
