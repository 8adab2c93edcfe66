/*
 * Collection types that Unity serialization can store: before serializing, each copies its
 * contents into serialized lists, and after deserializing it clears itself and rebuilds from those
 * lists. Ids are stored in their string form, and strings that do not parse are dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// List of ids that survives JsonUtility serialization (stored as strings)
    /// </summary>
    [Serializable]
    public class BGIdList : List<BGId>, ISerializationCallbackReceiver
    {
        [SerializeField] private List<string> ids = new List<string>();

        public void OnBeforeSerialize()
        {
            // The list is rebuilt on every save, so it always mirrors the current contents.
            ids = ConvertAll(id => id.ToString());
        }

        public void OnAfterDeserialize()
        {
            // Clearing first makes the deserialized data replace anything added before.
            Clear();
            if (ids == null) return;
            foreach (var id in ids)
                if (BGId.TryParse(id, out var parsed))
                    Add(parsed);
        }
    }

    /// <summary>
    /// Dictionary with id keys
    /// </summary>
    public class BGIdDictionary<T> : Dictionary<BGId, T>
    {
    }

    /// <summary>
    /// Dictionary that survives JsonUtility serialization (keys and values stored as two lists)
    /// </summary>
    [Serializable]
    public class BGHashtableForSerialization<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField] private List<TKey> keys = new List<TKey>();
        [SerializeField] private List<TValue> values = new List<TValue>();

        public void OnBeforeSerialize()
        {
            // Keys and Values enumerate in the same order, so index i of both lists forms one
            // pair.
            keys = new List<TKey>(Keys);
            values = new List<TValue>(Values);
        }

        public void OnAfterDeserialize()
        {
            Clear();
            if (keys == null || values == null) return;
            // Pairs are taken up to the shorter list's length, and the indexer lets a repeated key
            // keep its later value instead of throwing.
            for (var i = 0; i < keys.Count && i < values.Count; i++) this[keys[i]] = values[i];
        }
    }

    /// <summary>
    /// Dictionary with id keys that survives JsonUtility serialization (ids stored as strings)
    /// </summary>
    [Serializable]
    public class BGHashtableIdKey<TValue> : Dictionary<BGId, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField] private List<string> keys = new List<string>();
        [SerializeField] private List<TValue> values = new List<TValue>();

        public void OnBeforeSerialize()
        {
            keys = new List<string>();
            values = new List<TValue>();
            foreach (var pair in this)
            {
                keys.Add(pair.Key.ToString());
                values.Add(pair.Value);
            }
        }

        public void OnAfterDeserialize()
        {
            Clear();
            if (keys == null || values == null) return;
            // An unparsable key is skipped together with its value, while later pairs stay aligned
            // by index.
            for (var i = 0; i < keys.Count && i < values.Count; i++)
                if (BGId.TryParse(keys[i], out var id))
                    this[id] = values[i];
        }
    }
}
