using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Cells a delta (mod) must not change
    /// </summary>
    public interface BGRepoProtectionI
    {
        /// <summary>
        /// Is the cell (table, field, row) protected?
        /// </summary>
        bool Get(BGId metaId, BGId fieldId, BGId entityId);
    }

    /// <summary>
    /// Row-level difference between a saved database and a changed copy of it (same structure):
    /// added rows, changed values and deleted rows per table. Saved as bytes and applied to the saved
    /// database to get the changed one.
    /// </summary>
    public class BGRepoDelta
    {
        private const int Version = 1;

        private class MetaDelta
        {
            public BGId MetaId;
            public readonly List<EntityDelta> Added = new List<EntityDelta>();
            public readonly List<EntityDelta> Changed = new List<EntityDelta>();
            public readonly List<BGId> Deleted = new List<BGId>();
        }

        private class EntityDelta
        {
            public BGId EntityId;
            public readonly List<KeyValuePair<BGId, byte[]>> Values = new List<KeyValuePair<BGId, byte[]>>();
        }

        private readonly List<MetaDelta> metas = new List<MetaDelta>();

        /// <summary>
        /// Is there no difference?
        /// </summary>
        public bool IsEmpty => metas.Count == 0;

        /// <summary>
        /// Difference of changedRepo against savedRepo (tables and fields are matched by id)
        /// </summary>
        public static BGRepoDelta Create(BGRepo savedRepo, BGRepo changedRepo)
        {
            var delta = new BGRepoDelta();
            changedRepo.ForEachMeta(meta =>
            {
                var savedMeta = savedRepo.GetMeta(meta.Id);
                if (savedMeta == null) return;
                var metaDelta = new MetaDelta {MetaId = meta.Id};
                meta.ForEachEntity(entity =>
                {
                    var savedEntity = savedMeta.GetEntity(entity.Id);
                    if (savedEntity == null)
                    {
                        var added = new EntityDelta {EntityId = entity.Id};
                        BGRepoDeltaUtils.ForEachMatchingField(meta, savedMeta, (field, savedField) => added.Values.Add(Value(field, entity.Index)));
                        metaDelta.Added.Add(added);
                        return;
                    }

                    var changed = new EntityDelta {EntityId = entity.Id};
                    BGRepoDeltaUtils.ForEachMatchingField(meta, savedMeta, (field, savedField) =>
                    {
                        if (!field.AreStoredValuesEqual(savedField, entity.Index, savedEntity.Index)) changed.Values.Add(Value(field, entity.Index));
                    });
                    if (changed.Values.Count > 0) metaDelta.Changed.Add(changed);
                });
                savedMeta.ForEachEntity(savedEntity =>
                {
                    if (BGRepoDeltaUtils.IsDeleted(meta, savedEntity.Id)) metaDelta.Deleted.Add(savedEntity.Id);
                });
                if (metaDelta.Added.Count > 0 || metaDelta.Changed.Count > 0 || metaDelta.Deleted.Count > 0) delta.metas.Add(metaDelta);
            });
            return delta;
        }

        private static KeyValuePair<BGId, byte[]> Value(BGField field, int entityIndex)
        {
            using (var writer = new BGBinaryWriter())
            {
                field.WriteValue(writer, entityIndex);
                return new KeyValuePair<BGId, byte[]>(field.Id, writer.ToArray());
            }
        }

        /// <summary>
        /// Applies the delta to the database: adds, changes and deletes rows (protected cells are left as they are)
        /// </summary>
        public void ApplyTo(BGRepo repo, BGRepoProtectionI protection = null)
        {
            foreach (var metaDelta in metas)
            {
                var meta = repo.GetMeta(metaDelta.MetaId);
                if (meta == null) continue;
                foreach (var id in metaDelta.Deleted) meta.GetEntity(id)?.Delete();
                foreach (var added in metaDelta.Added)
                {
                    var entity = meta.GetEntity(added.EntityId) ?? meta.NewEntity(added.EntityId);
                    SetValues(meta, entity, added, null);
                }

                foreach (var changed in metaDelta.Changed)
                {
                    var entity = meta.GetEntity(changed.EntityId);
                    if (entity != null) SetValues(meta, entity, changed, protection);
                }
            }
        }

        private static void SetValues(BGMetaEntity meta, BGEntity entity, EntityDelta entityDelta, BGRepoProtectionI protection)
        {
            foreach (var pair in entityDelta.Values)
            {
                var field = meta.GetField(pair.Key, false);
                if (field == null) continue;
                if (protection != null && protection.Get(meta.Id, field.Id, entity.Id)) continue;
                field.ReadValue(new BGBinaryReader(pair.Value), entity.Index);
            }
        }

        /// <summary>
        /// The delta as bytes
        /// </summary>
        public byte[] Save()
        {
            using (var writer = new BGBinaryWriter())
            {
                writer.AddInt(Version);
                writer.AddInt(metas.Count);
                foreach (var metaDelta in metas)
                {
                    writer.AddId(metaDelta.MetaId);
                    WriteEntities(writer, metaDelta.Added);
                    WriteEntities(writer, metaDelta.Changed);
                    writer.AddArray(metaDelta.Deleted, writer.AddId);
                }

                return writer.ToArray();
            }
        }

        private static void WriteEntities(BGBinaryWriter writer, List<EntityDelta> entities)
        {
            writer.AddInt(entities.Count);
            foreach (var entity in entities)
            {
                writer.AddId(entity.EntityId);
                writer.AddInt(entity.Values.Count);
                foreach (var pair in entity.Values)
                {
                    writer.AddId(pair.Key);
                    writer.AddByteArray(pair.Value);
                }
            }
        }

        /// <summary>
        /// Delta from the bytes of Save (an empty file is an empty delta)
        /// </summary>
        public static BGRepoDelta LoadStatic(byte[] content)
        {
            if (content == null) throw new BGException("Can not load delta: content is null");
            if (content.Length == 0) return new BGRepoDelta();
            var reader = new BGBinaryReader(content);
            var version = reader.ReadInt();
            if (version > Version) throw new BGException("Can not load delta: version $ is not supported", version);
            var delta = new BGRepoDelta();
            var count = reader.ReadInt();
            for (var i = 0; i < count; i++)
            {
                var metaDelta = new MetaDelta {MetaId = reader.ReadId()};
                ReadEntities(reader, metaDelta.Added);
                ReadEntities(reader, metaDelta.Changed);
                metaDelta.Deleted.AddRange(reader.ReadArray(reader.ReadId) ?? new List<BGId>());
                delta.metas.Add(metaDelta);
            }

            return delta;
        }

        private static void ReadEntities(BGBinaryReader reader, List<EntityDelta> entities)
        {
            var count = reader.ReadInt();
            for (var i = 0; i < count; i++)
            {
                var entity = new EntityDelta {EntityId = reader.ReadId()};
                var valuesCount = reader.ReadInt();
                for (var j = 0; j < valuesCount; j++)
                {
                    var fieldId = reader.ReadId();
                    entity.Values.Add(new KeyValuePair<BGId, byte[]>(fieldId, reader.ReadByteArray()));
                }

                entities.Add(entity);
            }
        }
    }

    /// <summary>
    /// Comparisons of a table with its saved copy
    /// </summary>
    public static class BGRepoDeltaUtils
    {
        /// <summary>
        /// Runs the action for each field of the table that has a field with the same id and type in the saved table
        /// </summary>
        public static void ForEachMatchingField(BGMetaEntity meta, BGMetaEntity savedMeta, Action<BGField, BGField> action)
        {
            meta.ForEachField(field =>
            {
                var savedField = savedMeta.GetField(field.Id, false);
                if (savedField != null && savedField.GetType() == field.GetType()) action(field, savedField);
            });
        }

        /// <summary>
        /// Is the row new (not in the saved table)?
        /// </summary>
        public static bool IsAdded(BGMetaEntity savedMeta, BGId entityId) => !savedMeta.HasEntity(entityId);

        /// <summary>
        /// Was the saved row deleted from the table?
        /// </summary>
        public static bool IsDeleted(BGMetaEntity meta, BGId entityId) => !meta.HasEntity(entityId);

        /// <summary>
        /// Does any value of the row differ from the saved row?
        /// </summary>
        public static bool IsChanged(BGEntity entity, BGEntity savedEntity)
        {
            if (entity == null || savedEntity == null) return false;
            var changed = false;
            ForEachMatchingField(entity.Meta, savedEntity.Meta, (field, savedField) =>
            {
                if (!changed && !field.AreStoredValuesEqual(savedField, entity.Index, savedEntity.Index)) changed = true;
            });
            return changed;
        }
    }
}
