using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Merges the rows of one database (source) into another (target) under BGMergeSettingsEntity.
    /// Tables and fields are matched by id (fields also by type); rows by id.
    /// Synchronization: per table, rows missing in the target are added (add missing), target rows the source does not have are
    /// removed (remove orphaned) and matching rows get the source values of the included fields (update matching).
    /// Transfer: the rows of every included table are erased in the target and the source rows copied in their order.
    /// Type: only what the controller's receivers agree to is done.
    /// The controller (settings' ControllerType) can veto each operation through the receiver interfaces.
    /// </summary>
    public class BGMergerEntity
    {
        private readonly BGMergeSettingsEntity settings;
        private object controller;

        public BGMergerEntity(BGMergeSettingsEntity settings)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>
        /// Merges the rows of "from" into "to"; returns what was done.
        /// </summary>
        public Result Merge(BGRepo from, BGRepo to)
        {
            if (from == null) throw new ArgumentNullException(nameof(from));
            if (to == null) throw new ArgumentNullException(nameof(to));

            controller = CreateController();
            var result = new Result();
            (controller as BGMergeSettingsEntity.IMergeReceiver)?.OnBeforeMerge(from, to);

            to.Events.Batch(() =>
            {
                // first pass over all tables: remove orphaned rows (Transfer: erase); then update and add, so rows removed with
                // their owner (nested tables) are not re-added or touched afterwards, and added rows may take names removed rows had
                var pairs = new List<KeyValuePair<BGMetaEntity, BGMetaEntity>>();
                to.ForEachMeta(meta =>
                {
                    var sourceMeta = from.GetMeta(meta.Id);
                    if (sourceMeta != null) pairs.Add(new KeyValuePair<BGMetaEntity, BGMetaEntity>(sourceMeta, meta));
                });

                foreach (var pair in pairs)
                {
                    if (pair.Value.IsDeleted) continue;
                    switch (settings.Mode)
                    {
                        case BGMergeModeEnum.Transfer:
                            if (settings.IsMetaIncluded(pair.Value.Id)) Erase(pair.Value, result);
                            break;
                        case BGMergeModeEnum.Type:
                            RemoveOrphaned(pair.Key, pair.Value, result);
                            break;
                        default:
                            if (settings.IsRemovingOrphaned(pair.Value.Id)) RemoveOrphaned(pair.Key, pair.Value, result);
                            break;
                    }
                }

                foreach (var pair in pairs)
                {
                    var sourceMeta = pair.Key;
                    var meta = pair.Value;
                    if (meta.IsDeleted) continue;
                    if (settings.Mode == BGMergeModeEnum.Transfer)
                    {
                        if (settings.IsMetaIncluded(meta.Id)) AddAll(sourceMeta, meta, result);
                        continue;
                    }

                    var typeMode = settings.Mode == BGMergeModeEnum.Type;
                    if (typeMode || settings.IsUpdatingMatching(meta.Id)) UpdateMatching(sourceMeta, meta, result, typeMode);
                    if (typeMode || settings.IsAddingMissing(meta.Id)) AddMissing(sourceMeta, meta, result);
                }
            });

            (controller as BGMergeSettingsEntity.IMergeReceiver)?.OnAfterMerge(from, to);
            controller = null;
            return result;
        }

        //================================================================================================
        //                                              Operations
        //================================================================================================
        private void RemoveOrphaned(BGMetaEntity sourceMeta, BGMetaEntity meta, Result result)
        {
            var receiver = controller as BGMergeSettingsEntity.IRemoveOrphanedReceiver;
            // Type mode: nothing is removed without a receiver that agrees
            if (settings.Mode == BGMergeModeEnum.Type && receiver == null) return;

            var toDelete = new List<BGEntity>();
            meta.ForEachEntity(entity =>
            {
                if (sourceMeta.HasEntity(entity.Id)) return;
                if (receiver != null && !receiver.OnBeforeDelete(entity)) return;
                toDelete.Add(entity);
            });
            if (toDelete.Count == 0) return;

            foreach (var entity in toDelete)
            {
                // a row can be gone already (nested rows go with their owner)
                if (entity.IsDeleted) continue;
                entity.Delete();
                result.Removed++;
            }
        }

        private void UpdateMatching(BGMetaEntity sourceMeta, BGMetaEntity meta, Result result, bool typeMode)
        {
            var receiver = controller as BGMergeSettingsEntity.IUpdateMatchingReceiver;
            var fieldReceiver = controller as BGMergeSettingsEntity.IUpdateMatchingFieldReceiver;
            if (typeMode && receiver == null && fieldReceiver == null) return;

            var fields = MatchingFields(sourceMeta, meta, typeMode ? (Predicate<BGField>) null : settings.IsFieldIncluded);
            if (fields.Count == 0) return;

            meta.ForEachEntity(entity =>
            {
                var sourceEntity = sourceMeta.GetEntity(entity.Id);
                if (sourceEntity == null) return;

                var changed = false;
                var asked = false;
                foreach (var pair in fields)
                {
                    var sourceField = pair.Key;
                    var field = pair.Value;
                    if (field.AreStoredValuesEqual(sourceField, entity.Index, sourceEntity.Index)) continue;

                    // the row receiver is asked once, before the first value is copied; the field receiver for each value
                    if (receiver != null && !asked)
                    {
                        asked = true;
                        if (!receiver.OnBeforeUpdate(sourceEntity, entity)) return;
                    }

                    if (fieldReceiver != null && !fieldReceiver.OnBeforeFieldUpdate(sourceField, sourceEntity, field, entity)) continue;

                    CopyValue(sourceField, sourceEntity, field, entity);
                    changed = true;
                }

                if (changed) result.Updated++;
            });
        }

        private void AddMissing(BGMetaEntity sourceMeta, BGMetaEntity meta, Result result)
        {
            var receiver = controller as BGMergeSettingsEntity.IAddMissingReceiver;
            if (settings.Mode == BGMergeModeEnum.Type && receiver == null) return;

            var toAdd = new List<BGEntity>();
            sourceMeta.ForEachEntity(sourceEntity =>
            {
                if (meta.HasEntity(sourceEntity.Id)) return;
                if (receiver != null && !receiver.OnBeforeAdd(sourceEntity)) return;
                toAdd.Add(sourceEntity);
            });
            if (toAdd.Count == 0) return;

            var fields = MatchingFields(sourceMeta, meta, null);
            foreach (var sourceEntity in toAdd)
            {
                var entity = meta.NewEntity(sourceEntity.Id);
                foreach (var pair in fields) CopyValue(pair.Key, sourceEntity, pair.Value, entity);
                result.Added++;
            }
        }

        private static void Erase(BGMetaEntity meta, Result result)
        {
            var count = meta.CountEntities;
            meta.ClearEntities();
            result.Removed += count;
        }

        private void AddAll(BGMetaEntity sourceMeta, BGMetaEntity meta, Result result)
        {
            var fields = MatchingFields(sourceMeta, meta, null);
            sourceMeta.ForEachEntity(sourceEntity =>
            {
                var entity = meta.NewEntity(sourceEntity.Id);
                foreach (var pair in fields) CopyValue(pair.Key, sourceEntity, pair.Value, entity);
                result.Added++;
            });
        }

        //================================================================================================
        //                                              Support
        //================================================================================================
        private void CopyValue(BGField sourceField, BGEntity sourceEntity, BGField field, BGEntity entity)
        {
            if (controller is BGMergeSettingsEntity.ICopyValueProcessor processor && processor.CopyValue(sourceField, sourceEntity, field, entity)) return;
            field.CopyValue(sourceField, sourceEntity.Id, sourceEntity.Index, entity.Id);
        }

        /// <summary>
        /// Pairs (source field, target field) with the same id and type; nested fields (computed from the nested table) are left out.
        /// </summary>
        private static List<KeyValuePair<BGField, BGField>> MatchingFields(BGMetaEntity sourceMeta, BGMetaEntity meta, Predicate<BGField> filter)
        {
            var fields = new List<KeyValuePair<BGField, BGField>>();
            meta.ForEachField(field =>
            {
                if (field is BGFieldNested) return;
                if (filter != null && !filter(field)) return;
                var sourceField = sourceMeta.GetField(field.Id, false);
                if (sourceField == null || sourceField.GetType() != field.GetType()) return;
                fields.Add(new KeyValuePair<BGField, BGField>(sourceField, field));
            });
            return fields;
        }

        private object CreateController()
        {
            var typeName = settings.ControllerType;
            if (string.IsNullOrWhiteSpace(typeName)) return null;
            var type = BGUtil.GetType(typeName.Trim());
            if (type == null) throw new BGException("Merge settings error: controller type $ can not be found", typeName);
            return BGUtil.Create<object>(type);
        }

        /// <summary>
        /// Number of rows added, updated (at least one value copied) and removed.
        /// </summary>
        public class Result
        {
            public int Added;
            public int Updated;
            public int Removed;

            public override string ToString() => "added: " + Added + ", updated: " + Updated + ", removed: " + Removed;
        }
    }
}
