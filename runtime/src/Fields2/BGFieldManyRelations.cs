/*
 * Defines relation fields whose values may be rows from several tables. BGRowRef holds a table id
 * and a row id, with a JSON text form, a short "metaId:entityId" form and a binary form of two
 * ids. BGManyRelationsUtil turns table lists into id lists, turns ids back into tables, and checks
 * that a row comes from a related table. The single and multiple fields store BGRowRef values and
 * resolve them through the repo when read, so a reference to a deleted row stays stored but reads
 * as null or is skipped. Changing the related tables, or turning duplicates off, rewrites the
 * stored values of each row and then fires a structure change event.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A relation that may point to rows of several tables
    /// </summary>
    public interface BGManyTablesRelationI : BGAbstractRelationI
    {
        /// <summary>
        /// The tables the relation may point to. Setting a new list drops values pointing to tables not in it.
        /// </summary>
        List<BGMetaEntity> RelatedMetas { get; set; }
    }

    /// <summary>
    /// Reference to a row of any table: the table's id and the row's id.
    /// </summary>
    public class BGRowRef : IEquatable<BGRowRef>
    {
        /// <summary>
        /// ToJson writes these keys and JsonValue searches for them, so renaming either stops
        /// previously written JSON from parsing.
        /// </summary>
        private const string MetaIdKey = "metaId";
        private const string EntityIdKey = "entityId";

        public BGId MetaId { get; }
        public BGId EntityId { get; }

        public BGRowRef(BGId metaId, BGId entityId)
        {
            MetaId = metaId;
            EntityId = entityId;
        }

        /// <summary>
        /// Reference from its ToJson (or ToString) form, or from the short "metaId:entityId" form
        /// </summary>
        public BGRowRef(string value)
        {
            // A whitespace-only value passes this check, trims to empty, has no ':' and is
            // rejected below.
            if (string.IsNullOrEmpty(value)) throw new BGException("Can not parse row reference: value is empty");
            var trimmed = value.Trim();
            // The JSON form is recognised only by a leading brace after trimming; key order does
            // not matter because each key is searched for separately.
            if (trimmed.StartsWith("{", StringComparison.Ordinal))
            {
                MetaId = BGId.Parse(JsonValue(trimmed, MetaIdKey));
                EntityId = BGId.Parse(JsonValue(trimmed, EntityIdKey));
                return;
            }

            // The split is at the first colon, so "A:B" gives table id "A" and row id "B";
            // anything after that colon, including further colons, goes to the row id.
            var separator = trimmed.IndexOf(':');
            if (separator < 0) throw new BGException("Can not parse row reference [$]", value);
            MetaId = BGId.Parse(trimmed.Substring(0, separator));
            EntityId = BGId.Parse(trimmed.Substring(separator + 1));
        }

        /// <summary>
        /// A plain text scan, not a JSON parser: it finds the quoted key, then the first ':' after
        /// it, then the next pair of quotes. For {"metaId":"X","entityId":"Y"} and key metaId it
        /// returns X.
        /// </summary>
        private static string JsonValue(string json, string key)
        {
            var keyIndex = json.IndexOf("\"" + key + "\"", StringComparison.Ordinal);
            if (keyIndex < 0) throw new BGException("Can not parse row reference [$]: $ is missing", json, key);
            var start = json.IndexOf('"', json.IndexOf(':', keyIndex) + 1);
            var end = start < 0 ? -1 : json.IndexOf('"', start + 1);
            // When no opening quote is found, end is forced to -1, so the exception is thrown
            // before Substring can get a negative index.
            if (end < 0) throw new BGException("Can not parse row reference [$]: value of $ is missing", json, key);
            return json.Substring(start + 1, end - start - 1);
        }

        /// <summary>
        /// The row (null if the table or the row does not exist)
        /// </summary>
        public BGEntity GetEntity(BGRepo repo) => repo?.GetMeta(MetaId)?.GetEntity(EntityId);

        /// <summary>
        /// Does the reference point to the row?
        /// </summary>
        public bool IsMatch(BGEntity entity) => entity != null && entity.MetaId == MetaId && entity.Id == EntityId;

        /// <summary>
        /// {"metaId":"...","entityId":"..."}
        /// </summary>
        public string ToJson() => "{\"" + MetaIdKey + "\":\"" + MetaId + "\",\"" + EntityIdKey + "\":\"" + EntityId + "\"}";

        /// <summary>
        /// "metaId:entityId"
        /// </summary>
        public string ToShortString() => MetaId + ":" + EntityId;

        /// <summary>
        /// The default text form is the JSON one, which the string constructor accepts, so ToString
        /// output parses back.
        /// </summary>
        public override string ToString() => ToJson();

        /// <summary>
        /// Human readable form: table.row when found in the database
        /// </summary>
        public string ToString(BGRepo repo)
        {
            // Falls back in steps: an unknown table shows both ids in brackets, a known table with
            // a missing row shows the table name and the row id, and otherwise the row's FullName
            // is returned.
            var meta = repo?.GetMeta(MetaId);
            if (meta == null) return "[table " + MetaId + "].[row " + EntityId + "]";
            var entity = meta.GetEntity(EntityId);
            return entity == null ? meta.Name + ".[row " + EntityId + "]" : entity.FullName;
        }

        /// <summary>
        /// Value equality on both ids. HashSet, List.Contains, FindAll and Equals in the fields
        /// below all depend on it.
        /// </summary>
        public bool Equals(BGRowRef other) => !ReferenceEquals(other, null) && MetaId == other.MetaId && EntityId == other.EntityId;

        public override bool Equals(object obj) => obj is BGRowRef other && Equals(other);

        /// <summary>
        /// Multiplication binds tighter than XOR, so this is (MetaId hash * 397) ^ EntityId hash;
        /// equal references always get equal hashes, matching Equals.
        /// </summary>
        public override int GetHashCode() => MetaId.GetHashCode() * 397 ^ EntityId.GetHashCode();

        /// <summary>
        /// The binary form is exactly two ids, table first; Read must consume them in the same
        /// order.
        /// </summary>
        internal void Write(BGBinaryWriter writer)
        {
            writer.AddId(MetaId);
            writer.AddId(EntityId);
        }

        internal static BGRowRef Read(BGBinaryReader reader) => new BGRowRef(reader.ReadId(), reader.ReadId());
    }

    /// <summary>
    /// Settings shared by the relations to several tables: the related tables' ids
    /// </summary>
    internal static class BGManyRelationsUtil
    {
        /// <summary>
        /// Throws on a null or empty list and on a null table. Repeated tables are dropped in
        /// first-seen order, so [A, B, A] gives [A, B].
        /// </summary>
        internal static List<BGId> ToIds(BGField field, List<BGMetaEntity> metas)
        {
            if (metas == null || metas.Count == 0) throw new BGException("Relation $: at least one related table is required", field.Name);
            var result = new List<BGId>(metas.Count);
            foreach (var meta in metas)
            {
                if (meta == null) throw new BGException("Relation $: related table is null", field.Name);
                if (!result.Contains(meta.Id)) result.Add(meta.Id);
            }

            return result;
        }

        /// <summary>
        /// ToIds for a field being created: if the tables can not be related, deletes the field and throws.
        /// </summary>
        internal static List<BGId> ToIdsOfNewField(BGField field, List<BGMetaEntity> metas)
        {
            // Used from constructors: the field is deleted before the exception propagates, so a
            // field with invalid related tables is not left behind.
            try
            {
                return ToIds(field, metas);
            }
            catch
            {
                field.Delete();
                throw;
            }
        }

        /// <summary>
        /// Ids of tables no longer found in the repo are skipped, so the result can be shorter than
        /// ids; the id list itself is not changed.
        /// </summary>
        internal static List<BGMetaEntity> ToMetas(BGRepo repo, List<BGId> ids)
        {
            var result = new List<BGMetaEntity>(ids.Count);
            foreach (var id in ids)
            {
                var meta = repo.GetMeta(id);
                if (meta != null) result.Add(meta);
            }

            return result;
        }

        /// <summary>
        /// Comma-separated with no spaces; IdsFromString reads this format back.
        /// </summary>
        internal static string IdsToString(List<BGId> ids)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < ids.Count; i++)
            {
                if (i > 0) builder.Append(',');
                builder.Append(ids[i]);
            }

            return builder.ToString();
        }

        internal static List<BGId> IdsFromString(string value)
        {
            var result = new List<BGId>();
            if (string.IsNullOrEmpty(value)) return result;
            // Empty parts are removed, so "A,,B" yields two ids.
            foreach (var part in value.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)) result.Add(BGId.Parse(part));
            return result;
        }

        /// <summary>
        /// A null row gives a null reference. A row from another repo, or from a table isRelated
        /// rejects, throws; relatedMetas is a callback so table names are built only for the error
        /// message.
        /// </summary>
        internal static BGRowRef ToRef(BGField field, BGEntity entity, Predicate<BGId> isRelated, Func<List<BGMetaEntity>> relatedMetas)
        {
            if (entity == null) return null;
            if (entity.Repo != field.Repo || !isRelated(entity.MetaId))
                throw new BGException("Can not set value of relation $: row $ is not from tables [$]", field.FullName, entity.FullName, Names(relatedMetas()));
            return new BGRowRef(entity.MetaId, entity.Id);
        }

        internal static string Names(List<BGMetaEntity> metas)
        {
            var builder = new StringBuilder();
            foreach (var meta in metas)
            {
                if (builder.Length > 0) builder.Append(", ");
                builder.Append(meta.Name);
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Relation to one row of any of several tables. Stores a BGRowRef (table id and row id); a reference to a
    /// deleted row (or table) reads as null. Settings: the related tables' ids.
    /// </summary>
    [BGField.FieldDescriptor(Name = "manyRelationsSingle", Folder = "Relations", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerManyRelationsSingle")]
    public class BGFieldManyRelationsSingle : BGFieldCachedA<BGEntity, BGRowRef>, BGManyTablesRelationI, BGCustomSearchValueProviderI
    {
        /// <summary>
        /// Ids rather than table objects are kept; these are what the Config methods serialize.
        /// </summary>
        private List<BGId> relatedMetaIds = new List<BGId>();

        /// <summary>
        /// The tables the relation may point to
        /// </summary>
        public virtual List<BGMetaEntity> RelatedMetas
        {
            // Builds a new list on each call, so editing the returned list does not change the
            // field; assign through the setter instead.
            get => BGManyRelationsUtil.ToMetas(Repo, relatedMetaIds);
            set
            {
                // Validation runs first: if ToIds throws, neither the ids nor any row value has
                // changed.
                relatedMetaIds = BGManyRelationsUtil.ToIds(this, value);
                // Each row pointing to a table that is no longer related is cleared; with related
                // tables changed from [A, B] to [A], a row pointing into B becomes null.
                for (var i = 0; i < Meta.CountEntities; i++)
                {
                    var stored = GetStoredValue(i);
                    if (stored != null && !relatedMetaIds.Contains(stored.MetaId)) SetStoredValue(i, null);
                }

                Repo.Events.FireStructureChange(this);
            }
        }

        public BGFieldManyRelationsSingle(BGMetaEntity meta, string name, List<BGMetaEntity> relatedMetas) : base(meta, name)
        {
            relatedMetaIds = BGManyRelationsUtil.ToIdsOfNewField(this, relatedMetas);
        }

        public BGFieldManyRelationsSingle(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// For subclasses that find their related tables elsewhere
        /// </summary>
        protected BGFieldManyRelationsSingle(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        /// <summary>
        /// Public query; IsRelatedMeta below is the protected check ValueToStored uses, and
        /// subclasses may override each separately.
        /// </summary>
        public virtual bool IsRelatedTo(BGId metaId) => relatedMetaIds.Contains(metaId);

        /// <summary>
        /// May rows of the table be values?
        /// </summary>
        protected virtual bool IsRelatedMeta(BGId metaId) => relatedMetaIds.Contains(metaId);

        /// <summary>
        /// A deleted row or table reads as null while the stored reference is kept.
        /// </summary>
        protected override BGEntity StoredToValue(BGRowRef stored) => stored?.GetEntity(Repo);

        /// <summary>
        /// Every assigned row is checked against the related tables, so a row from another table
        /// throws here.
        /// </summary>
        protected override BGRowRef ValueToStored(BGEntity value) =>
            BGManyRelationsUtil.ToRef(this, value, IsRelatedMeta, () => RelatedMetas);

        protected override BGRowRef NewRowStoredValue() => null;

        /// <summary>
        /// Built from the value; ToString(int) below uses the stored reference instead, so it still
        /// prints references to missing rows.
        /// </summary>
        public override string ValueToString(BGEntity value) => value == null ? null : new BGRowRef(value.MetaId, value.Id).ToShortString();

        /// <summary>
        /// Search text: "table.name_" followed by the table's and the row's ids
        /// </summary>
        public string GetSearchValue(int entityIndex) => this[entityIndex] is BGEntity e ? e.Meta.Name + "." + e.Name + "_" + e.MetaId + e.Id : null;

        /// <summary>
        /// Accepts both the JSON and the short form; a reference to a missing row gives null.
        /// </summary>
        public override BGEntity ValueFromString(string value) => string.IsNullOrEmpty(value) ? null : new BGRowRef(value).GetEntity(Repo);

        /// <summary>
        /// "tableId:rowId" (kept for deleted rows too)
        /// </summary>
        public override string ToString(int entityIndex) => GetStoredValue(entityIndex)?.ToShortString();

        /// <summary>
        /// Stores the parsed reference directly, without the related-table check or row lookup done
        /// by ValueToStored.
        /// </summary>
        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, string.IsNullOrEmpty(value) ? null : new BGRowRef(value));

        protected override bool StoredValuesAreEqual(BGRowRef value1, BGRowRef value2) => Equals(value1, value2);

        /// <summary>
        /// A presence flag, then the two ids only when a reference exists; ReadStored reads the
        /// same layout.
        /// </summary>
        protected override void WriteStored(BGBinaryWriter writer, BGRowRef value)
        {
            writer.AddBool(value != null);
            value?.Write(writer);
        }

        protected override BGRowRef ReadStored(BGBinaryReader reader) => reader.ReadBool() ? BGRowRef.Read(reader) : null;

        /// <summary>
        /// Same comma-separated id list that ConfigFromString parses.
        /// </summary>
        public override string ConfigToString() => BGManyRelationsUtil.IdsToString(relatedMetaIds);

        /// <summary>
        /// Null or empty config gives an empty id list.
        /// </summary>
        public override void ConfigFromString(string config) => relatedMetaIds = BGManyRelationsUtil.IdsFromString(config);

        public override byte[] ConfigToBytes()
        {
            using (var writer = new BGBinaryWriter())
            {
                writer.AddArray(relatedMetaIds, writer.AddId);
                return writer.ToArray();
            }
        }

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            // Empty config leaves the current related tables unchanged.
            if (config.Array == null || config.Count == 0) return;
            var reader = new BGBinaryReader(config);
            // A null array read back is replaced by an empty list, so relatedMetaIds is not set to
            // null here.
            relatedMetaIds = reader.ReadArray(reader.ReadId) ?? new List<BGId>();
        }
    }

    /// <summary>
    /// Relation to a list of rows of several tables. Stores BGRowRefs; references to deleted rows are skipped
    /// when read. Settings: the related tables' ids and whether a row may be listed twice.
    /// </summary>
    [BGField.FieldDescriptor(Name = "manyRelationsMultiple", Folder = "Relations", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerManyRelationsMultiple")]
    public class BGFieldManyRelationsMultiple : BGFieldCachedA<List<BGEntity>, List<BGRowRef>>, BGManyTablesRelationI, BGCustomSearchValueProviderI
    {
        private List<BGId> relatedMetaIds = new List<BGId>();
        private bool allowDuplicates;

        /// <summary>
        /// May the same row be listed more than once? Turning it off removes the duplicates.
        /// </summary>
        public bool AllowDuplicates
        {
            get => allowDuplicates;
            set
            {
                // Setting the same value returns early, with no row scan and no event.
                if (allowDuplicates == value) return;
                allowDuplicates = value;
                // Only turning duplicates off rewrites values; turning them on leaves existing
                // lists as they are.
                if (!value)
                    for (var i = 0; i < Meta.CountEntities; i++)
                    {
                        var stored = GetStoredValue(i);
                        if (stored == null) continue;
                        // Keeps first occurrences in order, so [r1, r2, r1] becomes [r1, r2]; the
                        // stored value is replaced only when something was removed.
                        var unique = RemoveDuplicates(stored);
                        if (unique.Count != stored.Count) SetStoredValue(i, unique);
                    }

                Repo.Events.FireStructureChange(this);
            }
        }

        /// <summary>
        /// Sets the flag without touching values (settings being restored)
        /// </summary>
        protected void SetAllowDuplicatesSilently(bool value) => allowDuplicates = value;

        /// <summary>
        /// The tables the relation may point to
        /// </summary>
        public virtual List<BGMetaEntity> RelatedMetas
        {
            get => BGManyRelationsUtil.ToMetas(Repo, relatedMetaIds);
            set
            {
                relatedMetaIds = BGManyRelationsUtil.ToIds(this, value);
                for (var i = 0; i < Meta.CountEntities; i++)
                {
                    var stored = GetStoredValue(i);
                    if (stored == null) continue;
                    // Entries pointing to tables no longer related are filtered out: [A:1, B:2]
                    // with related tables now [A] becomes [A:1].
                    var kept = stored.FindAll(r => relatedMetaIds.Contains(r.MetaId));
                    if (kept.Count != stored.Count) SetStoredValue(i, kept);
                }

                Repo.Events.FireStructureChange(this);
            }
        }

        public BGFieldManyRelationsMultiple(BGMetaEntity meta, string name, List<BGMetaEntity> relatedMetas) : base(meta, name)
        {
            relatedMetaIds = BGManyRelationsUtil.ToIdsOfNewField(this, relatedMetas);
        }

        public BGFieldManyRelationsMultiple(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// For subclasses that find their related tables elsewhere
        /// </summary>
        protected BGFieldManyRelationsMultiple(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public virtual bool IsRelatedTo(BGId metaId) => relatedMetaIds.Contains(metaId);

        protected virtual bool IsRelatedMeta(BGId metaId) => relatedMetaIds.Contains(metaId);

        /// <summary>
        /// HashSet.Add returns false for a reference already seen, so FindAll keeps only first
        /// occurrences; this depends on BGRowRef's Equals and GetHashCode.
        /// </summary>
        private static List<BGRowRef> RemoveDuplicates(List<BGRowRef> refs)
        {
            var set = new HashSet<BGRowRef>();
            return refs.FindAll(r => set.Add(r));
        }

        /// <summary>
        /// References to missing rows are skipped, so the returned list can be shorter than the
        /// stored one; order is otherwise kept.
        /// </summary>
        protected override List<BGEntity> StoredToValue(List<BGRowRef> stored)
        {
            if (stored == null) return null;
            var result = new List<BGEntity>(stored.Count);
            foreach (var rowRef in stored)
            {
                var entity = rowRef.GetEntity(Repo);
                if (entity != null) result.Add(entity);
            }

            return result;
        }

        /// <summary>
        /// Null rows are dropped, each row is checked against the related tables, and when
        /// duplicates are not allowed a repeat is skipped by a linear Contains scan.
        /// </summary>
        protected override List<BGRowRef> ValueToStored(List<BGEntity> value)
        {
            if (value == null) return null;
            var result = new List<BGRowRef>(value.Count);
            foreach (var entity in value)
            {
                if (entity == null) continue;
                var rowRef = BGManyRelationsUtil.ToRef(this, entity, IsRelatedMeta, () => RelatedMetas);
                if (!allowDuplicates && result.Contains(rowRef)) continue;
                result.Add(rowRef);
            }

            return result;
        }

        protected override List<BGRowRef> NewRowStoredValue() => null;

        private static string Join(List<BGRowRef> refs)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < refs.Count; i++)
            {
                if (i > 0) builder.Append(',');
                builder.Append(refs[i].ToShortString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Null stays null while an empty string gives an empty list, so the two stay distinct.
        /// </summary>
        private static List<BGRowRef> Split(string value)
        {
            if (value == null) return null;
            var result = new List<BGRowRef>();
            // Each part goes through BGRowRef(string), so parts must use the short form; the JSON
            // form contains a comma and would be split apart.
            foreach (var part in value.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)) result.Add(new BGRowRef(part));
            return result;
        }

        public override string ValueToString(List<BGEntity> value) => value == null ? null : Join(value.ConvertAll(e => new BGRowRef(e.MetaId, e.Id)));

        /// <summary>
        /// Parsed references are resolved through StoredToValue, so those pointing to missing rows
        /// are dropped; no related-table check is made.
        /// </summary>
        public override List<BGEntity> ValueFromString(string value) => StoredToValue(Split(value));

        /// <summary>
        /// Search text: "table.name_" followed by the table's and the row's ids, for each related row, joined by '|'
        /// </summary>
        public string GetSearchValue(int entityIndex) =>
            this[entityIndex] is List<BGEntity> list ? string.Join("|", list.ConvertAll(e => e.Meta.Name + "." + e.Name + "_" + e.MetaId + e.Id)) : null;

        /// <summary>
        /// "tableId:rowId" items joined by ',' (kept for deleted rows too)
        /// </summary>
        public override string ToString(int entityIndex)
        {
            var stored = GetStoredValue(entityIndex);
            return stored == null ? null : Join(stored);
        }

        /// <summary>
        /// Stores the parsed list as is: no deduplication and no related-table filtering.
        /// </summary>
        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, Split(value));

        protected override bool StoredValuesAreEqual(List<BGRowRef> value1, List<BGRowRef> value2)
        {
            // Null and empty lists count as equal. Order matters, so [a, b] and [b, a] differ.
            if (value1 == null || value2 == null) return (value1 == null || value1.Count == 0) && (value2 == null || value2.Count == 0);
            if (value1.Count != value2.Count) return false;
            for (var i = 0; i < value1.Count; i++)
                if (!Equals(value1[i], value2[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// The list is copied but the references are shared; BGRowRef has only get-only properties,
        /// so they cannot change afterwards.
        /// </summary>
        protected override List<BGRowRef> CloneStoredValue(List<BGRowRef> value) => value == null ? null : new List<BGRowRef>(value);

        protected override void WriteStored(BGBinaryWriter writer, List<BGRowRef> value) => writer.AddArray(value, r => r.Write(writer));

        protected override List<BGRowRef> ReadStored(BGBinaryReader reader) => reader.ReadArray(() => BGRowRef.Read(reader));

        /// <summary>
        /// table ids joined by ',' then "|duplicates" if duplicates are allowed
        /// </summary>
        public override string ConfigToString() => BGManyRelationsUtil.IdsToString(relatedMetaIds) + (allowDuplicates ? "|duplicates" : "");

        /// <summary>
        /// The first part holds the ids; duplicates are allowed only when a second part is exactly
        /// "duplicates". Empty config leaves the settings unchanged.
        /// </summary>
        public override void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            var parts = config.Split('|');
            relatedMetaIds = BGManyRelationsUtil.IdsFromString(parts[0]);
            allowDuplicates = parts.Length > 1 && parts[1] == "duplicates";
        }

        public override byte[] ConfigToBytes()
        {
            using (var writer = new BGBinaryWriter())
            {
                writer.AddArray(relatedMetaIds, writer.AddId);
                writer.AddBool(allowDuplicates);
                return writer.ToArray();
            }
        }

        /// <summary>
        /// Reads the ids, then the flag, in the order ConfigToBytes writes them.
        /// </summary>
        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null || config.Count == 0) return;
            var reader = new BGBinaryReader(config);
            relatedMetaIds = reader.ReadArray(reader.ReadId) ?? new List<BGId>();
            allowDuplicates = reader.ReadBool();
        }
    }
}
