using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Table level (structure) merge settings: whether tables of a source database missing in the target are added, tables of the
    /// target the source does not have are removed and matching tables are updated; custom settings per table choose whether the
    /// table is included and which of its fields are. Defaults are off (merging structure is an opt-in).
    /// Serialized by JsonUtility (jobs).
    /// </summary>
    [Serializable]
    public class BGMergeSettingsMeta : BGMergeSettingsA
    {
        [SerializeField] private BGMergeModeEnum mode = BGMergeModeEnum.Synchronization;
        [SerializeField] private bool addMissing;
        [SerializeField] private bool removeOrphaned;
        [SerializeField] private bool updateMatching;
        [SerializeField] private List<MetaSettings> metas = new List<MetaSettings>();

        public BGMergeModeEnum Mode
        {
            get => mode;
            set => Set(ref mode, value);
        }

        public bool AddMissing
        {
            get => addMissing;
            set => Set(ref addMissing, value);
        }

        public bool RemoveOrphaned
        {
            get => removeOrphaned;
            set => Set(ref removeOrphaned, value);
        }

        public bool UpdateMatching
        {
            get => updateMatching;
            set => Set(ref updateMatching, value);
        }

        /// <summary>
        /// Is any of add missing, remove orphaned or update matching on?
        /// </summary>
        public bool HasAny => addMissing || removeOrphaned || updateMatching;

        public bool Has(BGId metaId) => Find(metaId) != null;

        /// <summary>
        /// Custom settings of the table (null if it has none).
        /// </summary>
        public MetaSettings GetSettings(BGId metaId) => Find(metaId);

        /// <summary>
        /// Custom settings of the table, created (included, no fields chosen) if missing.
        /// </summary>
        public MetaSettings Ensure(BGId metaId) => Find(metaId) ?? AddMetaSettings(ref metas, new MetaSettings(metaId));

        public void Remove(BGId metaId) => RemoveMetaSettings(metas, Find(metaId));

        /// <summary>
        /// Calls the action for these settings and then for each custom table settings object.
        /// </summary>
        public void ForEachSetting(Action<BGMergeSettingsA> action) => ForEachSettingIn(metas, action);

        /// <summary>
        /// A table is included if any option is on and, when it has custom settings, they include it.
        /// </summary>
        public bool IsMetaIncluded(BGId metaId)
        {
            if (!HasAny) return false;
            var settings = Find(metaId);
            return settings == null || settings.Included;
        }

        /// <summary>
        /// A field is included if its table is and, when the table has custom settings, the field is chosen in them.
        /// </summary>
        public bool IsFieldIncluded(BGField field)
        {
            if (field == null || !IsMetaIncluded(field.MetaId)) return false;
            var settings = Find(field.MetaId);
            return settings == null || settings.HasField(field.Id);
        }

        private MetaSettings Find(BGId metaId) => FindMetaSettings(metas, metaId, s => s.metaId);

        /// <summary>
        /// Custom settings of one table.
        /// </summary>
        [Serializable]
        public class MetaSettings : BGMergeSettingsA
        {
            [SerializeField] internal string metaId;
            [SerializeField] private bool included = true;
            [SerializeField] private List<string> fields = new List<string>();

            public bool Included
            {
                get => included;
                set => Set(ref included, value);
            }

            public MetaSettings()
            {
            }

            public MetaSettings(BGId metaId)
            {
                this.metaId = metaId.ToString();
            }

            public bool HasField(BGId fieldId) => fields != null && fields.Contains(fieldId.ToString());

            public void AddField(BGId fieldId)
            {
                if (HasField(fieldId)) return;
                (fields ?? (fields = new List<string>())).Add(fieldId.ToString());
                FireChange();
            }

            public void RemoveField(BGId fieldId)
            {
                if (fields == null || !fields.Remove(fieldId.ToString())) return;
                FireChange();
            }
        }
    }
}
