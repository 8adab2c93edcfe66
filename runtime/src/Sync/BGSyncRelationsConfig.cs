using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// References mapping: how a relation cell refers to a row of the related table (its id by default)
    /// </summary>
    [Serializable]
    public class BGSyncRelationsConfig
    {
        /// <summary>
        /// Per table setting: the id or a field's value
        /// </summary>
        public enum RelationConfigEnum : byte
        {
            Id,
            Field
        }

        /// <summary>
        /// For tables without their own setting: the id, the name, or whatever the rows mapping (id config) says
        /// </summary>
        public enum DefaultRelationConfigEnum : byte
        {
            Id,
            Name,
            IdConfig
        }

        [Serializable]
        public class MetaConfig
        {
            public string metaIdStr;
            public RelationConfigEnum configType;
            public string fieldIdStr;

            [JsonIgnore] public BGId MetaId => BGId.TryParse(metaIdStr, out var id) ? id : BGId.Empty;
            [JsonIgnore] public BGId FieldId => BGId.TryParse(fieldIdStr, out var id) ? id : BGId.Empty;
        }

        public DefaultRelationConfigEnum DefaultConfig;
        public List<MetaConfig> metas = new List<MetaConfig>();

        [JsonIgnore] public int CountMetas => metas?.Count ?? 0;

        public static bool IsSupported(BGField field) => BGSyncIdConfig.IsSupported(field);

        public bool HasMetaConfig(BGId metaId) => GetMetaConfig(metaId) != null;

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
        /// The field whose value stands for a row of the related table in a relation cell (null: the id).
        /// The name field for Name; the id config's field for IdConfig.
        /// </summary>
        public BGField GetKeyField(BGMetaEntity relatedMeta, BGSyncIdConfig idConfig)
        {
            var config = GetMetaConfig(relatedMeta.Id);
            if (config != null)
            {
                if (config.configType != RelationConfigEnum.Field || !relatedMeta.HasField(config.FieldId)) return null;
                var field = relatedMeta.GetField(config.FieldId);
                return IsSupported(field) ? field : null;
            }

            switch (DefaultConfig)
            {
                case DefaultRelationConfigEnum.Name:
                    return relatedMeta.GetField("name", false);
                case DefaultRelationConfigEnum.IdConfig:
                    if (idConfig == null) return null;
                    var mode = idConfig.GetMode(relatedMeta, out var idField);
                    switch (mode)
                    {
                        case BGSyncIdConfig.IdConfigEnum.Field:
                            return idField;
                        case BGSyncIdConfig.IdConfigEnum.NoId:
                            return relatedMeta.GetField("name", false);
                        default:
                            return null;
                    }
                default:
                    return null;
            }
        }

        public string GetError(BGRepo repo)
        {
            if (metas == null) return null;
            foreach (var config in metas)
            {
                var meta = repo.GetMeta(config.MetaId);
                if (meta == null || config.configType != RelationConfigEnum.Field) continue;
                if (!meta.HasField(config.FieldId)) return BGUtil.Format("Table [$]: the field for references mapping is not found", meta.Name);
                if (!IsSupported(meta.GetField(config.FieldId))) return BGUtil.Format("Table [$]: the field [$] can not be used for references mapping", meta.Name, meta.GetField(config.FieldId).Name);
            }

            return null;
        }
    }
}
