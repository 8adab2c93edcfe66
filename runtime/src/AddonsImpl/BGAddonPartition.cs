using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Type of the "dbPartition" field that puts a table's rows into horizontal partitions
    /// (Relation: a row of DbPartition; Int/Short/Byte: 0 = no partition, N = partition N-1; nullable: null = no partition, N = partition N)
    /// </summary>
    public enum BGPartitionFieldTypeEnum
    {
        Relation,
        IntNullable,
        ShortNullable,
        ByteNullable,
        Int,
        Short,
        Byte
    }

    /// <summary>
    /// Partition add-on: splits the database into several files.
    /// Horizontal partitioning: the rows of DbPartition are the partitions, and a table with a "dbPartition" field puts each row
    /// (with its nested rows) into the partition the field names. Vertical partitioning: the rows of DbPartitionVertical are the
    /// partitions, each listing tables (nested rows of DbPartitionVerticalTables) whose rows all go into it.
    /// On save, each partition is written to its own file beside the database file ([name]_partition[N], [name]_vpartition[N]),
    /// and the main file keeps the rest; after the default database is loaded, the partition files are read back.
    /// Removing the add-on deletes its tables.
    /// </summary>
    [BGAddon.AddonDescriptor(Name = "Partition", ManagerType = "BansheeGz.BGDatabase.Editor.BGAddonManagerPartition")]
    public class BGAddonPartition : BGAddon
    {
        public const string PartitionMetaName = "DbPartition";
        public const string PartitionVerticalMetaName = "DbPartitionVertical";
        public const string PartitionFieldName = "dbPartition";
        public const string HorizontalSuffix = "_partition";
        public const string VerticalSuffix = "_vpartition";

        [Serializable]
        private class Model
        {
            public bool disableTemporarily;
            public bool disableHorizontalTemporarily;
            public bool disableVerticalTemporarily;
        }

        private Model model = new Model();

        static BGAddonPartition()
        {
            BGRepo.OnLoad += OnDefaultRepoLoad;
        }

        /// <summary>
        /// The whole add-on is off (partition tables and fields are kept)
        /// </summary>
        public bool DisableTemporarily
        {
            get => model.disableTemporarily;
            set => Set(ref model.disableTemporarily, value);
        }

        public bool DisableHorizontalTemporarily
        {
            get => model.disableHorizontalTemporarily;
            set => Set(ref model.disableHorizontalTemporarily, value);
        }

        public bool DisableVerticalTemporarily
        {
            get => model.disableVerticalTemporarily;
            set => Set(ref model.disableVerticalTemporarily, value);
        }

        public bool HorizontalEnabled => !DisableTemporarily && !DisableHorizontalTemporarily && Repo != null && Repo.HasMeta(PartitionMetaName);

        public bool VerticalEnabled => !DisableTemporarily && !DisableVerticalTemporarily && Repo != null && Repo.HasMeta(PartitionVerticalMetaName);

        /// <summary>
        /// Is the database saved as several files?
        /// </summary>
        public bool Enabled => HorizontalEnabled || VerticalEnabled;

        private void Set(ref bool field, bool value)
        {
            if (field == value) return;
            field = value;
            Repo?.Events.FireAnyChange();
        }

        public override string ConfigToString() => JsonUtility.ToJson(model);

        /// <summary>
        /// Removing the add-on removes its tables (and the "dbPartition" fields); all rows stay in the database
        /// </summary>
        public override void OnRemoved()
        {
            var repo = Repo;
            if (repo == null) return;
            if (repo.HasMeta(PartitionMetaName)) DeletePartitionMeta(repo);
            if (repo.HasMeta(PartitionVerticalMetaName) || repo.HasMeta(BGPartitionVerticalStructure.TablesMetaName)) BGPartitionVerticalStructure.Delete(repo);
        }

        public override void ConfigFromString(string config) => model = string.IsNullOrEmpty(config) ? new Model() : JsonUtility.FromJson<Model>(config) ?? new Model();

        //================================================================================================
        //                                              Save/Load
        //================================================================================================
        /// <summary>
        /// Files of the database split into partitions: the main file (basicPath) and one file per partition beside it
        /// </summary>
        public BGPartitionSaveModel Save(string basicPath)
        {
            if (Repo == null) throw new BGException("Partition add-on is not added to a database");
            return new BGPartitionSaveProcessor().Save(new BGPartitionSaveContext(basicPath, Repo, this, new BGPartitionsModel(Repo), new BGMetaPartitionModelProvider()));
        }

        private static void OnDefaultRepoLoad(bool success)
        {
            if (!success || !BGRepo.Ok) return;
            var repo = BGRepo.I;
            var addon = repo.Addons.Get<BGAddonPartition>();
            if (addon == null || !addon.Enabled) return;
            addon.LoadPartitions(BGRepo.DefaultRepoLoader, false);
        }

        /// <summary>
        /// The horizontal partitions table of the add-on's database (null if there is none)
        /// </summary>
        public BGMetaEntity PartitionMeta => GetPartitionMeta(Repo);

        /// <summary>
        /// Reads all partition files of the database (found by the database's loader, e.g. beside the file it was
        /// loaded from); throws if one is missing or does not fit the database
        /// </summary>
        public void LoadAll()
        {
            if (Repo == null) throw new BGException("Partition add-on is not added to a database");
            if (!Enabled) return;
            if (Repo.RepoLoader == null) throw new BGException("Can not load partitions: the database's loader is not known");
            LoadPartitions(Repo.RepoLoader, true);
        }

        /// <summary>
        /// Reads the partition files the loader finds and adds their rows (rows already in the database are skipped).
        /// strict: a missing file, table or field is an error
        /// </summary>
        public void LoadPartitions(BGLoaderForRepo loader, bool strict)
        {
            if (loader == null || Repo == null) return;
            var model = new BGPartitionsModel(Repo);
            Repo.Events.WithEventsDisabled(() =>
            {
                if (HorizontalEnabled)
                    for (var i = 0; i < model.HorizontalCount; i++)
                        Read(loader, HorizontalSuffix + i, strict);
                if (VerticalEnabled)
                    for (var i = 0; i < model.VerticalCount; i++)
                        Read(loader, VerticalSuffix + i, strict);
            });
        }

        private void Read(BGLoaderForRepo loader, string suffix, bool strict)
        {
            var content = LoadPartition(loader, suffix);
            if (content == null)
            {
                if (strict) throw new BGException("Partition file $ is not found by $ loader", suffix, loader.Name);
                return;
            }

            BGPartitionSaveProcessor.ReadPartition(Repo, content, strict);
        }

        private byte[] LoadPartition(BGLoaderForRepo loader, string suffix)
        {
            if (loader is BGLoaderForRepoFile fileLoader)
            {
                var path = PartitionPath(fileLoader.FilePath, suffix);
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }

            var mainName = Repo.RepoAssetPath != null ? Path.GetFileNameWithoutExtension(Repo.RepoAssetPath) : BGLoaderForRepoResources.Pathes[0];
            var names = new List<string> {mainName + suffix};
            if (mainName != BGLoaderForRepoResources.Pathes[0]) names.Add(BGLoaderForRepoResources.Pathes[0] + suffix);
            return loader.Load(new BGLoaderForRepo.LoadRequest(Repo.RepoAssetPath, names));
        }

        /// <summary>
        /// Path of a partition file beside the main file (same extension)
        /// </summary>
        public static string PartitionPath(string basicPath, string suffix)
        {
            var folder = Path.GetDirectoryName(basicPath);
            var name = Path.GetFileNameWithoutExtension(basicPath) + suffix + Path.GetExtension(basicPath);
            return string.IsNullOrEmpty(folder) ? name : Path.Combine(folder, name).Replace('\\', '/');
        }

        //================================================================================================
        //                                              Structure
        //================================================================================================
        /// <summary>
        /// The horizontal partitions table (null if there is none)
        /// </summary>
        public static BGMetaEntity GetPartitionMeta(BGRepo repo) => repo?.GetMeta(PartitionMetaName);

        /// <summary>
        /// Creates the horizontal partitions table DbPartition (returns the existing one if there is one)
        /// </summary>
        public static BGMetaEntity CreatePartitionMeta(BGRepo repo)
        {
            var meta = GetPartitionMeta(repo);
            if (meta != null) return meta;
            meta = new BGMetaRow(repo, PartitionMetaName) {Addon = "Partition", Comment = "Horizontal partitions: each row is a partition (a file of its own)"};
            repo.Events.FireStructureChange(meta);
            return meta;
        }

        /// <summary>
        /// Deletes the horizontal partitions table and the "dbPartition" fields of all tables
        /// </summary>
        public static void DeletePartitionMeta(BGRepo repo)
        {
            var meta = GetPartitionMeta(repo);
            var fields = new List<BGField>();
            repo.ForEachMeta(m =>
            {
                var field = m.GetField(PartitionFieldName, false);
                if (field != null) fields.Add(field);
            });
            foreach (var field in fields) field.Delete();
            meta?.Delete();
        }

        /// <summary>
        /// Creates the vertical partitions tables (returns the existing ones if there are)
        /// </summary>
        public static BGPartitionVerticalStructure CreatePartitionVerticalMetas(BGRepo repo) => BGPartitionVerticalStructure.Create(repo);

        /// <summary>
        /// Deletes the vertical partitions tables
        /// </summary>
        public static void DeletePartitionVerticalMetas(BGRepo repo) => BGPartitionVerticalStructure.Delete(repo);

        /// <summary>
        /// Is this one of the add-on's own tables?
        /// </summary>
        public static bool IsPartitionMeta(BGMetaEntity meta)
        {
            if (meta == null) return false;
            if (meta.Name == PartitionMetaName || meta.Name == PartitionVerticalMetaName || meta.Name == BGPartitionVerticalStructure.TablesMetaName) return true;
            return meta is BGMetaNested nested && IsPartitionMeta(nested.Owner);
        }

        /// <summary>
        /// Can the table get a "dbPartition" field? (row tables except the partition tables)
        /// </summary>
        public static bool SupportPartitioningField(BGMetaEntity meta) => meta is BGMetaRow && !IsPartitionMeta(meta);

        /// <summary>
        /// Can the table be put into a vertical partition? (row tables except the partition tables, without a "dbPartition" field)
        /// </summary>
        public static bool IsSupportedForVerticalPartitioning(BGMetaEntity meta) => SupportPartitioningField(meta) && !meta.HasField(PartitionFieldName);

        /// <summary>
        /// Type of a partition field (null if the field can not be one)
        /// </summary>
        public static BGPartitionFieldTypeEnum? GetPartitionFieldType(BGField field)
        {
            if (field == null) return null;
            if (field is BGFieldRelationSingle) return BGPartitionFieldTypeEnum.Relation;
            var type = field.ValueType;
            if (type == typeof(int)) return BGPartitionFieldTypeEnum.Int;
            if (type == typeof(short)) return BGPartitionFieldTypeEnum.Short;
            if (type == typeof(byte)) return BGPartitionFieldTypeEnum.Byte;
            if (type == typeof(int?)) return BGPartitionFieldTypeEnum.IntNullable;
            if (type == typeof(short?)) return BGPartitionFieldTypeEnum.ShortNullable;
            if (type == typeof(byte?)) return BGPartitionFieldTypeEnum.ByteNullable;
            return null;
        }
    }

    /// <summary>
    /// The vertical partitions tables: DbPartitionVertical (a row per partition) with the nested table
    /// DbPartitionVerticalTables, whose "meta" field (a table reference) names a table of the partition
    /// </summary>
    public class BGPartitionVerticalStructure
    {
        public const string TablesMetaName = "DbPartitionVerticalTables";
        public const string MetaFieldName = "meta";
        public const string MetaReferenceFieldType = "BansheeGz.BGDatabase.BGFieldMetaReference";
        public const string MetaReferenceEditorType = "BansheeGz.BGDatabase.Editor.BGFieldManagerPartitionMetaReference";

        public readonly BGMetaEntity Meta;
        public readonly BGFieldNested FieldNestedTables;
        public readonly BGMetaEntity TablesMeta;
        public readonly BGField FieldMeta;

        private BGPartitionVerticalStructure(BGMetaEntity meta, BGFieldNested fieldNestedTables, BGField fieldMeta)
        {
            Meta = meta;
            FieldNestedTables = fieldNestedTables;
            TablesMeta = fieldNestedTables.NestedMeta;
            FieldMeta = fieldMeta;
        }

        /// <summary>
        /// The structure of the database (null if it has none or it is incomplete)
        /// </summary>
        public static BGPartitionVerticalStructure Get(BGRepo repo)
        {
            var meta = repo?.GetMeta(BGAddonPartition.PartitionVerticalMetaName);
            if (!(meta?.GetField(TablesMetaName, false) is BGFieldNested nested) || nested.NestedMeta == null) return null;
            var fieldMeta = nested.NestedMeta.GetField(MetaFieldName, false);
            return fieldMeta == null ? null : new BGPartitionVerticalStructure(meta, nested, fieldMeta);
        }

        internal static BGPartitionVerticalStructure Create(BGRepo repo)
        {
            var existing = Get(repo);
            if (existing != null) return existing;
            if (repo.HasMeta(BGAddonPartition.PartitionVerticalMetaName) || repo.HasMeta(TablesMetaName))
                throw new BGException("Can not create vertical partitions tables: table $ or $ already exists", BGAddonPartition.PartitionVerticalMetaName, TablesMetaName);
            if (BGUtil.GetType(MetaReferenceFieldType) == null) throw new BGException("Can not create vertical partitions tables: field type $ is not found", MetaReferenceFieldType);
            BGMetaEntity meta = null;
            BGField fieldMeta = null;
            BGFieldNested nested = null;
            repo.Events.Batch(() =>
            {
                meta = new BGMetaRow(repo, BGAddonPartition.PartitionVerticalMetaName) {Addon = "Partition", Comment = "Vertical partitions: each row is a partition (a file of its own) holding whole tables"};
                nested = new BGFieldNested(meta, TablesMetaName) {Addon = "Partition"};
                nested.NestedMeta.Addon = "Partition";
                fieldMeta = BGField.Create(nested.NestedMeta, MetaReferenceFieldType, BGId.NewId, MetaFieldName, (string) null, false, MetaReferenceEditorType);
                fieldMeta.Addon = "Partition";
                repo.Events.FireStructureChange(meta);
            });
            return new BGPartitionVerticalStructure(meta, nested, fieldMeta);
        }

        /// <summary>
        /// Deletes the vertical partitions tables
        /// </summary>
        public static void Delete(BGRepo repo)
        {
            var tables = repo.GetMeta(TablesMetaName);
            var meta = repo.GetMeta(BGAddonPartition.PartitionVerticalMetaName);
            meta?.Delete();
            if (tables != null && !tables.IsDeleted) tables.Delete();
        }

        /// <summary>
        /// The table each partition holds: partition index (row index of DbPartitionVertical) for each table id
        /// </summary>
        internal Dictionary<BGId, int> MetaToPartition()
        {
            var result = new Dictionary<BGId, int>();
            for (var i = 0; i < Meta.CountEntities; i++)
            {
                var partitionRow = Meta.GetEntity(i);
                foreach (var tableRow in FieldNestedTables[i])
                {
                    if (!(FieldMeta.GetValue(tableRow.Index) is BGMetaEntity table)) continue;
                    if (!result.ContainsKey(table.Id)) result.Add(table.Id, partitionRow.Index);
                }
            }

            return result;
        }
    }
}
