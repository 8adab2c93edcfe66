using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A field of the multi-threaded environment (values of value types and strings are kept as they are)
    /// </summary>
    public class BGMTField
    {
        public BGMTMeta Meta { get; }
        public BGId Id { get; }
        public string Name { get; }

        /// <summary>
        /// Index of the field in its table of the environment
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Type of the field's values (as the database field's)
        /// </summary>
        public Type ValueType { get; }

        internal BGMTField(BGMTMeta meta, BGField field, int index)
        {
            Meta = meta;
            Id = field.Id;
            Name = field.Name;
            Index = index;
            ValueType = field.ValueType;
        }

        /// <summary>
        /// Stored value of the database row's cell
        /// </summary>
        internal virtual object CopyFrom(BGEntity entity) => entity.Meta.GetField(Id).GetValue(entity.Index);

        internal virtual object DefaultStoredValue() => ValueType.IsValueType && Nullable.GetUnderlyingType(ValueType) == null ? Activator.CreateInstance(ValueType) : null;

        internal virtual object FromStored(object stored) => stored;

        internal virtual object ToStored(object value) => value;
    }

    /// <summary>
    /// Relation to a row of another table: the related row's id is kept, and read as BGMTEntity? (null if the
    /// related table is not in the environment or the row is gone)
    /// </summary>
    public class BGMTFieldRelationSingle : BGMTField
    {
        public BGId RelatedMetaId { get; }

        internal BGMTFieldRelationSingle(BGMTMeta meta, BGField field, int index, BGId relatedMetaId) : base(meta, field, index)
        {
            RelatedMetaId = relatedMetaId;
        }

        internal override object CopyFrom(BGEntity entity) => (entity.Meta.GetField(Id).GetValue(entity.Index) as BGEntity)?.Id;

        internal override object DefaultStoredValue() => null;

        internal override object FromStored(object stored)
        {
            if (!(stored is BGId id)) return null;
            return Meta.Repo[RelatedMetaId]?[id];
        }

        internal override object ToStored(object value)
        {
            if (value == null) return null;
            var entity = (BGMTEntity) value;
            if (entity.Meta == null) return null;
            if (entity.Meta.Id != RelatedMetaId) throw new BGException("Can not set value of relation $.$: row is not from the related table", Meta.Name, Name);
            return entity.Id;
        }
    }

    /// <summary>
    /// Relation to rows of another table: the related rows' ids are kept, and read as List&lt;BGMTEntity&gt; (null if empty)
    /// </summary>
    public class BGMTFieldRelationMultiple : BGMTField
    {
        public BGId RelatedMetaId { get; }

        internal BGMTFieldRelationMultiple(BGMTMeta meta, BGField field, int index, BGId relatedMetaId) : base(meta, field, index)
        {
            RelatedMetaId = relatedMetaId;
        }

        internal override object CopyFrom(BGEntity entity)
        {
            var list = entity.Meta.GetField(Id).GetValue(entity.Index) as List<BGEntity>;
            return list == null || list.Count == 0 ? null : list.ConvertAll(e => e.Id).ToArray();
        }

        internal override object DefaultStoredValue() => null;

        internal override object FromStored(object stored)
        {
            if (!(stored is BGId[] ids) || ids.Length == 0) return null;
            var related = Meta.Repo[RelatedMetaId];
            if (related == null) return null;
            var result = new List<BGMTEntity>(ids.Length);
            foreach (var id in ids)
            {
                var entity = related[id];
                if (entity != null) result.Add(entity.Value);
            }

            return result.Count == 0 ? null : result;
        }

        internal override object ToStored(object value)
        {
            if (!(value is List<BGMTEntity> list) || list.Count == 0) return null;
            var ids = new BGId[list.Count];
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i].Meta == null || list[i].Meta.Id != RelatedMetaId) throw new BGException("Can not set value of relation $.$: row is not from the related table", Meta.Name, Name);
                ids[i] = list[i].Id;
            }

            return ids;
        }
    }

    /// <summary>
    /// Nested rows (read only): the nested rows' ids are kept, and read as List&lt;BGMTEntity&gt; (null if empty)
    /// </summary>
    public class BGMTFieldNested : BGMTFieldRelationMultiple
    {
        internal BGMTFieldNested(BGMTMeta meta, BGField field, int index, BGId relatedMetaId) : base(meta, field, index, relatedMetaId)
        {
        }

        internal override object ToStored(object value) => throw new BGException("Value of nested field $.$ can not be set", Meta.Name, Name);
    }
}
