using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Partitions of a database: which horizontal partition each row of a partitioned table is in,
    /// and which vertical partition each table is in
    /// </summary>
    public class BGPartitionsModel
    {
        private readonly Dictionary<BGId, Dictionary<BGId, int>> meta2Rows = new Dictionary<BGId, Dictionary<BGId, int>>();
        private readonly Dictionary<BGId, int> meta2Vertical = new Dictionary<BGId, int>();

        /// <summary>
        /// The database the partitions are read from
        /// </summary>
        public BGRepo Repo { get; }

        /// <summary>
        /// Number of horizontal partitions (rows of DbPartition; 0 if horizontal partitioning is off)
        /// </summary>
        public int HorizontalCount { get; }

        /// <summary>
        /// Number of vertical partitions (rows of DbPartitionVertical; 0 if vertical partitioning is off)
        /// </summary>
        public int VerticalCount { get; }

        public BGPartitionsModel(BGRepo repo)
        {
            Repo = repo ?? throw new BGException("Repo is null");
            var addon = repo.Addons.Get<BGAddonPartition>();
            var horizontal = addon == null || addon.HorizontalEnabled;
            var vertical = addon == null || addon.VerticalEnabled;

            var partitionMeta = BGAddonPartition.GetPartitionMeta(repo);
            if (horizontal && partitionMeta != null)
            {
                HorizontalCount = partitionMeta.CountEntities;
                new BGMetaPartitionModelProvider().ForEachModelWithField(repo, model =>
                {
                    var rows = new Dictionary<BGId, int>();
                    var meta = model.Meta;
                    for (var i = 0; i < meta.CountEntities; i++)
                    {
                        var entity = meta.GetEntity(i);
                        var partition = model.GetPartitionIndex(entity);
                        if (partition == null || partition.Value < 0 || partition.Value >= HorizontalCount) continue;
                        rows.Add(entity.Id, partition.Value);
                    }

                    if (rows.Count > 0) meta2Rows.Add(meta.Id, rows);
                });
            }

            var structure = vertical ? BGPartitionVerticalStructure.Get(repo) : null;
            if (structure != null)
            {
                VerticalCount = structure.Meta.CountEntities;
                foreach (var pair in structure.MetaToPartition()) meta2Vertical.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Horizontal partition of the row (-1 if it is in the main file)
        /// </summary>
        public int GetHorizontalPartition(BGId metaId, BGId entityId) =>
            meta2Rows.TryGetValue(metaId, out var rows) && rows.TryGetValue(entityId, out var partition) ? partition : -1;

        /// <summary>
        /// Vertical partition of the table (-1 if it is not in one)
        /// </summary>
        public int GetVerticalPartition(BGId metaId) => meta2Vertical.TryGetValue(metaId, out var partition) ? partition : -1;

        /// <summary>
        /// Is any row of the table in a horizontal partition?
        /// </summary>
        public bool HasHorizontal(BGId metaId) => meta2Rows.ContainsKey(metaId);
    }

    /// <summary>
    /// Tells which tables of a database are partitioned and which table's partitions the rows of a table follow
    /// (the localization add-on has its own, for the locale databases)
    /// </summary>
    public class BGMetaPartitionModelProvider
    {
        /// <summary>
        /// A table with a "dbPartition" field
        /// </summary>
        public class Model
        {
            public readonly BGMetaEntity Meta;
            public readonly BGField Field;
            public readonly BGPartitionFieldTypeEnum FieldType;

            public Model(BGMetaEntity meta, BGField field, BGPartitionFieldTypeEnum fieldType)
            {
                Meta = meta;
                Field = field;
                FieldType = fieldType;
            }

            /// <summary>
            /// Index of the horizontal partition (row of DbPartition) the row is in (null if none)
            /// </summary>
            public int? GetPartitionIndex(BGEntity entity)
            {
                var value = Field.GetValue(entity.Index);
                switch (FieldType)
                {
                    case BGPartitionFieldTypeEnum.Relation:
                        return value is BGEntity partitionRow ? partitionRow.Index : (int?) null;
                    case BGPartitionFieldTypeEnum.Int:
                    case BGPartitionFieldTypeEnum.Short:
                    case BGPartitionFieldTypeEnum.Byte:
                    {
                        var index = value == null ? 0 : Convert.ToInt32(value);
                        return index > 0 ? index - 1 : (int?) null;
                    }
                    default:
                        return value == null ? (int?) null : Convert.ToInt32(value);
                }
            }
        }

        /// <summary>
        /// The partition model of a table of the main database (null if it has no "dbPartition" field of a supported type)
        /// </summary>
        public static Model GetDefault(BGMetaEntity meta)
        {
            if (meta == null || BGAddonPartition.IsPartitionMeta(meta)) return null;
            var field = meta.GetField(BGAddonPartition.PartitionFieldName, false);
            var fieldType = BGAddonPartition.GetPartitionFieldType(field);
            return fieldType == null ? null : new Model(meta, field, fieldType.Value);
        }

        /// <summary>
        /// Calls the action for each table with a "dbPartition" field of a supported type
        /// </summary>
        public virtual void ForEachModelWithField(BGRepo repo, Action<Model> action)
        {
            repo.ForEachMeta(meta =>
            {
                var model = GetDefault(meta);
                if (model != null) action(model);
            });
        }

        /// <summary>
        /// Calls the action for each table without a "dbPartition" field (except the partition tables)
        /// </summary>
        public virtual void ForEachNotPartitionedMeta(BGRepo repo, Action<BGMetaEntity> action)
        {
            repo.ForEachMeta(meta =>
            {
                if (BGAddonPartition.IsPartitionMeta(meta) || meta.HasField(BGAddonPartition.PartitionFieldName)) return;
                action(meta);
            });
        }

        /// <summary>
        /// Id of the table (of the partitions model's database) whose partitions the rows of this table follow
        /// (null if they stay in the main file). Nested tables are not asked: nested rows go with their owner rows.
        /// </summary>
        public virtual BGId? GetSourceMetaId(BGMetaEntity meta) => BGAddonPartition.IsPartitionMeta(meta) ? (BGId?) null : meta.Id;
    }

    /// <summary>
    /// What to save split into partitions
    /// </summary>
    public class BGPartitionSaveContext
    {
        /// <summary>
        /// Path of the main file (partition files go beside it)
        /// </summary>
        public readonly string BaseAssetPath;

        /// <summary>
        /// The database to save
        /// </summary>
        public readonly BGRepo Repo;

        public readonly BGAddonPartition Addon;

        /// <summary>
        /// The partitions (may come from another database than Repo, e.g. the main database for a locale database)
        /// </summary>
        public readonly BGPartitionsModel PartitionsModel;

        public readonly BGMetaPartitionModelProvider MetaModelProvider;

        public BGPartitionSaveContext(string baseAssetPath, BGRepo repo, BGAddonPartition addon, BGPartitionsModel partitionsModel, BGMetaPartitionModelProvider metaModelProvider)
        {
            if (string.IsNullOrEmpty(baseAssetPath)) throw new BGException("Path of the database file is not set");
            BaseAssetPath = baseAssetPath;
            Repo = repo ?? throw new BGException("Repo is null");
            Addon = addon;
            PartitionsModel = partitionsModel ?? new BGPartitionsModel(repo);
            MetaModelProvider = metaModelProvider ?? new BGMetaPartitionModelProvider();
        }
    }

    /// <summary>
    /// Result of a partitioned save: file path and content for the main file and each partition
    /// </summary>
    public class BGPartitionSaveModel
    {
        private readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

        public int Count => files.Count;

        public void Add(string path, byte[] content) => files.Add(new KeyValuePair<string, byte[]>(path, content));

        public void ForEach(Action<string, byte[]> action)
        {
            foreach (var file in files) action(file.Key, file.Value);
        }
    }

    /// <summary>
    /// Splits a database into the main file and partition files.
    /// A partition file holds rows: "BGDP" int version, int tables count, per table: id, rows count, row ids,
    /// fields count, per field: id and, per row, a byte array with the row's value (WriteValue/ReadValue).
    /// </summary>
    public class BGPartitionSaveProcessor
    {
        private const int Version = 1;
        private static readonly byte[] Header = {(byte) 'B', (byte) 'G', (byte) 'D', (byte) 'P'};

        private class PartitionData
        {
            public readonly string Suffix;
            public readonly Dictionary<BGMetaEntity, List<BGEntity>> Rows = new Dictionary<BGMetaEntity, List<BGEntity>>();
            public readonly List<BGMetaEntity> Order = new List<BGMetaEntity>();

            public PartitionData(string suffix)
            {
                Suffix = suffix;
            }

            public void Add(BGEntity entity)
            {
                if (!Rows.TryGetValue(entity.Meta, out var list))
                {
                    Rows.Add(entity.Meta, list = new List<BGEntity>());
                    Order.Add(entity.Meta);
                }

                list.Add(entity);
            }
        }

        public BGPartitionSaveModel Save(BGPartitionSaveContext context)
        {
            var repo = context.Repo;
            var model = context.PartitionsModel;
            var horizontal = new PartitionData[model.HorizontalCount];
            for (var i = 0; i < horizontal.Length; i++) horizontal[i] = new PartitionData(BGAddonPartition.HorizontalSuffix + i);
            var vertical = new PartitionData[model.VerticalCount];
            for (var i = 0; i < vertical.Length; i++) vertical[i] = new PartitionData(BGAddonPartition.VerticalSuffix + i);

            //sort rows out
            repo.ForEachMeta(meta =>
            {
                if (meta is BGMetaNested) return;
                var sourceId = context.MetaModelProvider.GetSourceMetaId(meta);
                if (sourceId == null) return;
                var verticalPartition = model.GetVerticalPartition(sourceId.Value);
                if (verticalPartition >= 0)
                {
                    meta.ForEachEntity(entity => AddWithNested(vertical[verticalPartition], entity));
                    return;
                }

                if (!model.HasHorizontal(sourceId.Value)) return;
                meta.ForEachEntity(entity =>
                {
                    var partition = model.GetHorizontalPartition(sourceId.Value, entity.Id);
                    if (partition >= 0) AddWithNested(horizontal[partition], entity);
                });
            });

            var result = new BGPartitionSaveModel();

            //main file: a copy without the partitioned rows
            var copy = new BGRepoBinary().Read(repo.Save());
            copy.Events.WithEventsDisabled(() =>
            {
                foreach (var partition in Concat(horizontal, vertical))
                foreach (var meta in partition.Order)
                {
                    var copyMeta = copy.GetMeta(meta.Id);
                    if (copyMeta == null) continue;
                    var toDelete = new List<BGEntity>();
                    foreach (var entity in partition.Rows[meta])
                    {
                        var copyEntity = copyMeta.GetEntity(entity.Id);
                        if (copyEntity != null && !copyEntity.IsDeleted) toDelete.Add(copyEntity);
                    }

                    foreach (var entity in toDelete)
                        if (!entity.IsDeleted)
                            entity.Delete();
                }
            });
            result.Add(context.BaseAssetPath, copy.Save());

            //partition files
            foreach (var partition in Concat(horizontal, vertical)) result.Add(BGAddonPartition.PartitionPath(context.BaseAssetPath, partition.Suffix), Write(partition));
            return result;
        }

        private static IEnumerable<PartitionData> Concat(PartitionData[] first, PartitionData[] second)
        {
            foreach (var data in first) yield return data;
            foreach (var data in second) yield return data;
        }

        private static void AddWithNested(PartitionData partition, BGEntity entity)
        {
            partition.Add(entity);
            entity.Meta.ForEachField(field =>
            {
                var nested = ((BGFieldNested) field)[entity.Index];
                foreach (var nestedEntity in nested) AddWithNested(partition, nestedEntity);
            }, field => field is BGFieldNested);
        }

        private static byte[] Write(PartitionData partition)
        {
            using (var writer = new BGBinaryWriter())
            {
                foreach (var b in Header) writer.AddByte(b);
                writer.AddInt(Version);
                writer.AddInt(partition.Order.Count);
                foreach (var meta in partition.Order)
                {
                    var rows = partition.Rows[meta];
                    writer.AddId(meta.Id);
                    writer.AddInt(rows.Count);
                    foreach (var entity in rows) writer.AddId(entity.Id);
                    var fields = new List<BGField>();
                    meta.ForEachField(field => fields.Add(field));
                    writer.AddInt(fields.Count);
                    foreach (var field in fields)
                    {
                        writer.AddId(field.Id);
                        foreach (var entity in rows)
                            using (var valueWriter = new BGBinaryWriter())
                            {
                                field.WriteValue(valueWriter, entity.Index);
                                writer.AddByteArray(valueWriter.ToArray());
                            }
                    }
                }

                return writer.ToArray();
            }
        }

        /// <summary>
        /// Adds the rows of a partition file to the database (null content is ignored; rows already there are skipped, and so are
        /// tables and fields no longer there unless strict)
        /// </summary>
        public static void ReadPartition(BGRepo repo, byte[] content, bool strict = false)
        {
            if (content == null) return;
            var reader = new BGBinaryReader(content);
            foreach (var b in Header)
                if (reader.ReadByte() != b)
                    throw new BGException("Can not read partition: wrong file header");
            var version = reader.ReadInt();
            if (version != Version) throw new BGException("Can not read partition: unsupported version $", version);
            var metaCount = reader.ReadInt();
            for (var m = 0; m < metaCount; m++)
            {
                var metaId = reader.ReadId();
                var meta = repo.GetMeta(metaId);
                if (meta == null && strict) throw new BGException("Can not read partition: table $ is not found", metaId);
                var rowCount = reader.ReadInt();
                var indexes = new int[rowCount];
                for (var r = 0; r < rowCount; r++)
                {
                    var id = reader.ReadId();
                    if (meta == null || meta.HasEntity(id)) indexes[r] = -1;
                    else indexes[r] = meta.NewEntity(id).Index;
                }

                var fieldCount = reader.ReadInt();
                for (var f = 0; f < fieldCount; f++)
                {
                    var fieldId = reader.ReadId();
                    var field = meta?.GetField(fieldId, false);
                    if (field == null && strict) throw new BGException("Can not read partition: field $ of table $ is not found", fieldId, meta.Name);
                    for (var r = 0; r < rowCount; r++)
                    {
                        var value = reader.ReadByteArraySegment();
                        if (field == null || indexes[r] < 0) continue;
                        field.ReadValue(new BGBinaryReader(value), indexes[r]);
                    }
                }
            }
        }
    }
}
