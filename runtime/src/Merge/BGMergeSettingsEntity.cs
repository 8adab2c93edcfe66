using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Row level merge settings: which rows of a source database are added to (add missing), removed from (remove orphaned)
    /// or copied into (update matching) a target database, globally and per table (custom table settings override the global flags),
    /// with an optional choice of fields to update per table. ControllerType names a C# class implementing the receiver interfaces
    /// below, which can control the merge row by row. Serialized by JsonUtility (editor settings, jobs, add-ons).
    /// </summary>
    [Serializable]
    public class BGMergeSettingsEntity : BGMergeSettingsA
    {
        [SerializeField] private BGMergeModeEnum mode = BGMergeModeEnum.Synchronization;
        [SerializeField] private string controllerType = "";
        [SerializeField] private bool addMissing = true;
        [SerializeField] private bool removeOrphaned = true;
        [SerializeField] private bool updateMatching = true;
        [SerializeField] private List<MetaSettings> metas = new List<MetaSettings>();

        public BGMergeModeEnum Mode
        {
            get => mode;
            set => Set(ref mode, value);
        }

        /// <summary>
        /// Full name of the controller class (implementing one or more receiver interfaces); null or empty for none.
        /// </summary>
        public string ControllerType
        {
            get => controllerType;
            set => Set(ref controllerType, value);
        }

        /// <summary>
        /// Global flag: rows of the source that the target does not have are added to the target.
        /// </summary>
        public bool AddMissing
        {
            get => addMissing;
            set => Set(ref addMissing, value);
        }

        /// <summary>
        /// Global flag: rows of the target that the source does not have are removed from the target.
        /// </summary>
        public bool RemoveOrphaned
        {
            get => removeOrphaned;
            set => Set(ref removeOrphaned, value);
        }

        /// <summary>
        /// Global flag: rows both databases have get the source values.
        /// </summary>
        public bool UpdateMatching
        {
            get => updateMatching;
            set => Set(ref updateMatching, value);
        }

        //================================================================================================
        //                                              Custom table settings
        //================================================================================================

        /// <summary>
        /// Does the table have custom settings?
        /// </summary>
        public bool Has(BGId metaId) => Find(metaId) != null;

        /// <summary>
        /// Custom settings of the table (null if it has none).
        /// </summary>
        public MetaSettings GetSettings(BGId metaId) => Find(metaId);

        /// <summary>
        /// Custom settings of the table, created if missing with all three flags set to defaultValue.
        /// </summary>
        public MetaSettings Ensure(BGId metaId, bool defaultValue) => Find(metaId) ?? AddMetaSettings(ref metas, new MetaSettings(metaId, defaultValue));

        /// <summary>
        /// Removes the custom settings of the table (the global flags apply to it again).
        /// </summary>
        public void Remove(BGId metaId) => RemoveMetaSettings(metas, Find(metaId));

        /// <summary>
        /// Calls the action for these settings and then for each custom table settings object.
        /// </summary>
        public void ForEachSetting(Action<BGMergeSettingsA> action) => ForEachSettingIn(metas, action);

        //================================================================================================
        //                                              Rules
        //================================================================================================

        public bool IsAddingMissing(BGId metaId)
        {
            var settings = Find(metaId);
            return settings?.AddMissing ?? addMissing;
        }

        public bool IsRemovingOrphaned(BGId metaId)
        {
            var settings = Find(metaId);
            return settings?.RemoveOrphaned ?? removeOrphaned;
        }

        public bool IsUpdatingMatching(BGId metaId)
        {
            var settings = Find(metaId);
            return settings?.UpdateMatching ?? updateMatching;
        }

        /// <summary>
        /// A table takes part in merging if any of add missing, remove orphaned or update matching is on for it.
        /// </summary>
        public bool IsMetaIncluded(BGId metaId) => IsAddingMissing(metaId) || IsRemovingOrphaned(metaId) || IsUpdatingMatching(metaId);

        /// <summary>
        /// A field's values of matching rows are updated if its table updates matching rows and, when the table's custom settings
        /// choose the fields to update, the field is chosen.
        /// </summary>
        public bool IsFieldIncluded(BGField field)
        {
            if (field == null || !IsUpdatingMatching(field.MetaId)) return false;
            var settings = Find(field.MetaId);
            return settings == null || !settings.UseIncludedFields || settings.HasField(field.Id);
        }

        /// <summary>
        /// Number of tables of the database that take part in merging.
        /// </summary>
        public int CountIncluded(BGRepo repo)
        {
            if (repo == null) return 0;
            var count = 0;
            repo.ForEachMeta(meta =>
            {
                if (IsMetaIncluded(meta.Id)) count++;
            });
            return count;
        }

        private MetaSettings Find(BGId metaId) => FindMetaSettings(metas, metaId, s => s.metaId);

        /// <summary>
        /// Custom settings of one table.
        /// </summary>
        [Serializable]
        public class MetaSettings : BGMergeSettingsA
        {
            [SerializeField] internal string metaId;
            [SerializeField] private bool addMissing;
            [SerializeField] private bool removeOrphaned;
            [SerializeField] private bool updateMatching;
            [SerializeField] private bool useIncludedFields;
            [SerializeField] private List<string> fields = new List<string>();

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
            /// Only the chosen fields (AddField) of matching rows are updated.
            /// </summary>
            public bool UseIncludedFields
            {
                get => useIncludedFields;
                set => Set(ref useIncludedFields, value);
            }

            public MetaSettings()
            {
            }

            public MetaSettings(BGId metaId, bool defaultValue)
            {
                this.metaId = metaId.ToString();
                addMissing = defaultValue;
                removeOrphaned = defaultValue;
                updateMatching = defaultValue;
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

        //================================================================================================
        //                                              Controller interfaces
        //================================================================================================
        // A controller (ControllerType) implements any of these; BGMergerEntity creates one instance per merge.

        /// <summary>
        /// Told before and after the whole merge.
        /// </summary>
        public interface IMergeReceiver
        {
            void OnBeforeMerge(BGRepo from, BGRepo to);
            void OnAfterMerge(BGRepo from, BGRepo to);
        }

        /// <summary>
        /// Asked before a source row missing in the target is added; false skips it.
        /// </summary>
        public interface IAddMissingReceiver
        {
            bool OnBeforeAdd(BGEntity sourceEntity);
        }

        /// <summary>
        /// Asked before an orphaned target row (one the source does not have) is removed; false keeps it.
        /// </summary>
        public interface IRemoveOrphanedReceiver
        {
            bool OnBeforeDelete(BGEntity targetEntity);
        }

        /// <summary>
        /// Asked before a matching target row is updated from the source row; false leaves it as it is.
        /// </summary>
        public interface IUpdateMatchingReceiver
        {
            bool OnBeforeUpdate(BGEntity sourceEntity, BGEntity targetEntity);
        }

        /// <summary>
        /// Asked before one differing value of a matching row is copied; false leaves the target value.
        /// </summary>
        public interface IUpdateMatchingFieldReceiver
        {
            bool OnBeforeFieldUpdate(BGField sourceField, BGEntity sourceEntity, BGField targetField, BGEntity targetEntity);
        }

        /// <summary>
        /// Used by the Save/Load add-on: is the row saved? false leaves it out of the saved data.
        /// </summary>
        public interface ISaveLoadAddonSavedEntityFilter
        {
            bool OnSaveEntity(BGEntity entity);
        }

        /// <summary>
        /// Copies a value itself in place of the merge: returns true if it did, false to let the merge copy it.
        /// </summary>
        public interface ICopyValueProcessor
        {
            bool CopyValue(BGField sourceField, BGEntity sourceEntity, BGField targetField, BGEntity targetEntity);
        }
    }
}
