using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Rows mapping: how a table's rows are matched with sheet rows (the "_id" column by default)
    /// </summary>
    [Serializable]
    public class BGSyncIdConfig
    {
        public enum IdConfigEnum
        {
            /// <summary>
            /// "_id" column with the row id
            /// </summary>
            DefaultIdColumn,

            /// <summary>
            /// no id column: rows are matched by name
            /// </summary>
            NoId,

            /// <summary>
            /// no id column: rows are matched by their position
            /// </summary>
            RowIndex,

            /// <summary>
            /// no id column: rows are matched by a field's value
            /// </summary>
            Field
        }

        [Serializable]
        public class MetaConfig
        {
            public string metaIdStr;
            public IdConfigEnum configType;
            public string fieldIdStr;

            [JsonIgnore] public BGId MetaId => BGId.TryParse(metaIdStr, out var id) ? id : BGId.Empty;
            [JsonIgnore] public BGId FieldId => BGId.TryParse(fieldIdStr, out var id) ? id : BGId.Empty;
        }

        public List<MetaConfig> metas = new List<MetaConfig>();

        [JsonIgnore] public int CountMetas => metas?.Count ?? 0;

        /// <summary>
        /// Can the field's value identify a row
        /// </summary>
        public static bool IsSupported(BGField field) => field != null && field.CanBeUsedAsKey && !(field is BGAbstractRelationI);

        public MetaConfig GetMetaConfig(BGId metaId)
        {
            var key = metaId.ToString();
            return metas?.Find(m => m.metaIdStr == key);
        }

        public MetaConfig EnsureMetaConfig(BGId metaId)
        {
            var result = GetMetaConfig(metaId);
            if (result != null) return result;
            if (metas == null) metas = new List<MetaConfig>();
            result = new MetaConfig { metaIdStr = metaId.ToString() };
            metas.Add(result);
            return result;
        }

        public void RemoveMetaSetting(BGId metaId)
        {
            var key = metaId.ToString();
            metas?.RemoveAll(m => m.metaIdStr == key);
        }

        /// <summary>
        /// The mode for the table (DefaultIdColumn if it has no setting or its field is gone)
        /// </summary>
        public IdConfigEnum GetMode(BGMetaEntity meta, out BGField field)
        {
            field = null;
            var config = GetMetaConfig(meta.Id);
            if (config == null) return IdConfigEnum.DefaultIdColumn;
            if (config.configType != IdConfigEnum.Field) return config.configType;
            field = meta.HasField(config.FieldId) ? meta.GetField(config.FieldId) : null;
            if (field == null || !IsSupported(field))
            {
                field = null;
                return IdConfigEnum.DefaultIdColumn;
            }

            return IdConfigEnum.Field;
        }

        public string GetError(BGRepo repo)
        {
            if (metas == null) return null;
            foreach (var config in metas)
            {
                var meta = repo.GetMeta(config.MetaId);
                if (meta == null) continue;
                if (config.configType != IdConfigEnum.Field) continue;
                if (!meta.HasField(config.FieldId)) return BGUtil.Format("Table [$]: the field for rows mapping is not found", meta.Name);
                if (!IsSupported(meta.GetField(config.FieldId))) return BGUtil.Format("Table [$]: the field [$] can not be used for rows mapping", meta.Name, meta.GetField(config.FieldId).Name);
            }

            return null;
        }
    }
}
