/*
 * Links rows to rows of other tables through three field kinds. The single and multiple relations
 * store row ids and turn them back into rows on read by looking up the related table in the
 * repository each time. Setting row values checks that each row belongs to the related table. The
 * nested field stores nothing per row: its value is computed by scanning the nested table's owner
 * relation with GetRelatedIn, and the field creates, deletes and clones that nested table along
 * with itself. Each kind keeps its table link as settings, which round-trip through
 * ConfigToString/ConfigFromString and ConfigToBytes/ConfigFromBytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Relation to one row of another table (or the same table). Stores the related row's id.
    /// Settings: the related table's id.
    /// </summary>
    [BGField.FieldDescriptor(Name = "relationSingle", Folder = "Relations", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerRelationSingle")]
    public class BGFieldRelationSingle : BGFieldCachedA<BGEntity, BGId>, BGRelationI, BGCustomSearchValueProviderI
    {
        /// <summary>
        /// Id of the related table, set by SetRelated or by the Config* readers; ValueToStored
        /// compares each row's MetaId against it.
        /// </summary>
        private BGId relatedMetaId;

        /// <summary>
        /// The related table
        /// </summary>
        public BGMetaEntity RelatedMeta => Repo.GetMeta(relatedMetaId);

        /// <summary>
        /// The related table
        /// </summary>
        public BGMetaEntity To => RelatedMeta;

        /// <summary>
        /// Constructor for a new field: the related table must be given, and a null one throws
        /// before any id is taken.
        /// </summary>
        public BGFieldRelationSingle(BGMetaEntity meta, string name, BGMetaEntity relatedMeta) : base(meta, name)
        {
            SetRelated(relatedMeta);
        }

        /// <summary>
        /// Constructor for a field that already exists; relatedMetaId stays at its default until
        /// ConfigFromString or ConfigFromBytes fills it in.
        /// </summary>
        public BGFieldRelationSingle(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        private void SetRelated(BGMetaEntity relatedMeta)
        {
            // Throwing here, inside the constructor, stops a relation from being made without a
            // target table.
            if (relatedMeta == null) throw new BGException("Can not create relation $: related table is null", Name);
            relatedMetaId = relatedMeta.Id;
        }

        /// <summary>
        /// Compares table ids only, so the answer does not depend on the related table still being
        /// found in the repository.
        /// </summary>
        public bool IsRelatedTo(BGId metaId) => relatedMetaId == metaId;

        public override bool CanBeUsedAsKey => true;

        /// <summary>
        /// A null row gives null, otherwise the row's id text; this is the same form FromString and
        /// ValueFromString parse.
        /// </summary>
        public override string ValueToString(BGEntity value) => value == null ? null : value.Id.ToString();

        /// <summary>
        /// Null or empty text means no row; otherwise the id is parsed and resolved through
        /// StoredToValue against the related table.
        /// </summary>
        public override BGEntity ValueFromString(string value) => string.IsNullOrEmpty(value) ? null : StoredToValue(BGId.Parse(value));

        /// <summary>
        /// Writes the parsed id straight into storage without checking that a row with that id
        /// exists; empty text stores BGId.Empty, the no-row marker.
        /// </summary>
        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, string.IsNullOrEmpty(value) ? BGId.Empty : BGId.Parse(value));

        public override string ToString(int entityIndex)
        {
            // Reads the stored id rather than the resolved row, so an id with no matching row
            // still prints.
            var stored = GetStoredValue(entityIndex);
            // The empty id prints as null, which FromString reads back as BGId.Empty, so the round
            // trip holds.
            return stored.IsEmpty ? null : stored.ToString();
        }

        /// <summary>
        /// Search text: the related row's name and id ("name_id")
        /// </summary>
        public string GetSearchValue(int entityIndex) => this[entityIndex] is BGEntity e ? e.Name + "_" + e.Id : null;

        /// <summary>
        /// The empty id maps to null, and so does any id when the related table can not be found.
        /// </summary>
        protected override BGEntity StoredToValue(BGId stored) => stored.IsEmpty ? null : RelatedMeta?.GetEntity(stored);

        protected override BGId ValueToStored(BGEntity value)
        {
            // Null clears the link by storing BGId.Empty, the same value new rows start with.
            if (value == null) return BGId.Empty;
            // A row from any other table is rejected, so values set through rows always point into
            // the related table.
            if (value.MetaId != relatedMetaId) throw new BGException("Can not set value of relation $: row $ is not from table $", FullName, value.FullName, RelatedMeta?.Name);
            return value.Id;
        }

        /// <summary>
        /// New rows start with no related row.
        /// </summary>
        protected override BGId NewRowStoredValue() => BGId.Empty;

        /// <summary>
        /// Rows of this field's table that point to the row with the given id
        /// </summary>
        public List<BGEntity> GetRelatedIn(BGId relatedEntityId)
        {
            var result = new List<BGEntity>();
            // Linear scan over every row of this field's own table, comparing stored ids; cost
            // grows with the row count. Example: stored ids [A, Empty, A] and relatedEntityId A
            // give the rows at indexes 0 and 2. Passing BGId.Empty returns the rows that have no
            // link.
            for (var i = 0; i < Meta.CountEntities; i++)
                if (GetStoredValue(i) == relatedEntityId)
                    result.Add(Meta.GetEntity(i));
            return result;
        }

        /// <summary>
        /// Binary form is the id alone; ReadStored must read back exactly what this writes, or
        /// later values in the stream shift.
        /// </summary>
        protected override void WriteStored(BGBinaryWriter writer, BGId value) => writer.AddId(value);

        protected override BGId ReadStored(BGBinaryReader reader) => reader.ReadId();

        public override string ConfigToString() => relatedMetaId.ToString();

        public override void ConfigFromString(string config)
        {
            // Empty text leaves the current related table id unchanged.
            if (!string.IsNullOrEmpty(config)) relatedMetaId = BGId.Parse(config);
        }

        /// <summary>
        /// Settings bytes are the related table id's bytes, read back by ConfigFromBytes.
        /// </summary>
        public override byte[] ConfigToBytes() => relatedMetaId.ToByteArray();

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            // A null array or a segment shorter than 16 bytes is ignored and keeps the current id;
            // otherwise the id is built from the bytes at the segment's offset.
            if (config.Array != null && config.Count >= 16) relatedMetaId = new BGId(config.Array, config.Offset);
        }
    }

    /// <summary>
    /// Relation to a list of rows of another table. Stores the related rows' ids.
    /// Settings: the related table's id and whether a row may be listed twice.
    /// </summary>
    [BGField.FieldDescriptor(Name = "relationMultiple", Folder = "Relations", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerRelationMultiple")]
    public class BGFieldRelationMultiple : BGFieldCachedA<List<BGEntity>, List<BGId>>, BGRelationI, BGCustomSearchValueProviderI
    {
        /// <summary>
        /// Id of the related table that every row must belong to when a value is set through rows.
        /// </summary>
        private BGId relatedMetaId;

        /// <summary>
        /// May the same row be listed more than once?
        /// </summary>
        public bool AllowDuplicates { get; set; }

        /// <summary>
        /// Looked up in the repository on each access from relatedMetaId.
        /// </summary>
        public BGMetaEntity RelatedMeta => Repo.GetMeta(relatedMetaId);

        public BGMetaEntity To => RelatedMeta;

        public BGFieldRelationMultiple(BGMetaEntity meta, string name, BGMetaEntity relatedMeta) : base(meta, name)
        {
            // New-field constructor; checks the related table inline with the same message the
            // single relation uses.
            if (relatedMeta == null) throw new BGException("Can not create relation $: related table is null", name);
            relatedMetaId = relatedMeta.Id;
        }

        /// <summary>
        /// Constructor for a field that already exists; relatedMetaId and AllowDuplicates come
        /// later from the Config* readers.
        /// </summary>
        public BGFieldRelationMultiple(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public bool IsRelatedTo(BGId metaId) => relatedMetaId == metaId;

        /// <summary>
        /// A null list gives null, while an empty list gives an empty string, which Split turns
        /// back into an empty list rather than null.
        /// </summary>
        public override string ValueToString(List<BGEntity> value) => value == null ? null : Join(value.ConvertAll(e => e.Id));

        /// <summary>
        /// Parses comma-separated ids and resolves them; ids with no row in the related table are
        /// dropped by StoredToValue.
        /// </summary>
        public override List<BGEntity> ValueFromString(string value) => StoredToValue(Split(value));

        /// <summary>
        /// Stores the parsed ids as given, with no check of table, row existence or duplicates;
        /// null text stores null.
        /// </summary>
        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, Split(value));

        public override string ToString(int entityIndex)
        {
            // Prints the stored ids, including any that no longer resolve to rows.
            var stored = GetStoredValue(entityIndex);
            return stored == null ? null : Join(stored);
        }

        /// <summary>
        /// Search text: "name_id" of each related row, joined by '|'
        /// </summary>
        public string GetSearchValue(int entityIndex) => this[entityIndex] is List<BGEntity> list ? string.Join("|", list.ConvertAll(e => e.Name + "_" + e.Id)) : null;

        /// <summary>
        /// Comma-joins ids without a trailing separator; for example [A, B, C] becomes "A,B,C",
        /// each id in its ToString form.
        /// </summary>
        private static string Join(List<BGId> ids)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < ids.Count; i++)
            {
                if (i > 0) builder.Append(',');
                builder.Append(ids[i]);
            }

            return builder.ToString();
        }

        private static List<BGId> Split(string value)
        {
            // Null stays null so that the no-value state survives a text round trip.
            if (value == null) return null;
            var result = new List<BGId>();
            // RemoveEmptyEntries drops empty parts, so "A,,B" yields [A, B], and empty text or
            // text of only commas yields an empty list.
            foreach (var part in value.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)) result.Add(BGId.Parse(part));
            return result;
        }

        protected override List<BGEntity> StoredToValue(List<BGId> stored)
        {
            // A null stored list gives null.
            if (stored == null) return null;
            var related = RelatedMeta;
            var result = new List<BGEntity>(stored.Count);
            // With the related table missing, an empty list is returned instead of null.
            if (related == null) return result;
            foreach (var id in stored)
            {
                var entity = related.GetEntity(id);
                // Ids whose lookup gives null are skipped, so the row list can be shorter than the
                // stored id list.
                if (entity != null) result.Add(entity);
            }

            return result;
        }

        protected override List<BGId> ValueToStored(List<BGEntity> value)
        {
            // A null list stays null; null entries inside a list are skipped below.
            if (value == null) return null;
            var result = new List<BGId>(value.Count);
            foreach (var entity in value)
            {
                if (entity == null) continue;
                // One row from another table throws for the whole list, so nothing is stored.
                if (entity.MetaId != relatedMetaId) throw new BGException("Can not set value of relation $: row $ is not from table $", FullName, entity.FullName, RelatedMeta?.Name);
                // With duplicates off, repeats after the first are dropped and first-seen order is
                // kept: [r1, r2, r1] gives [id1, id2], or [id1, id2, id1] when AllowDuplicates is
                // on. List.Contains makes this check linear per row, so the whole conversion grows
                // quadratically with list length.
                if (!AllowDuplicates && result.Contains(entity.Id)) continue;
                result.Add(entity.Id);
            }

            return result;
        }

        /// <summary>
        /// New rows start with null rather than an empty list; StoredValuesAreEqual treats the two
        /// as equal.
        /// </summary>
        protected override List<BGId> NewRowStoredValue() => null;

        protected override bool StoredValuesAreEqual(List<BGId> value1, List<BGId> value2)
        {
            // If either side is null, the result is true only when each side is null or empty, so
            // null equals [] but not [A].
            if (value1 == null || value2 == null) return (value1 == null || value1.Count == 0) && (value2 == null || value2.Count == 0);
            // Otherwise lengths and order must match, so [A, B] and [B, A] differ.
            if (value1.Count != value2.Count) return false;
            for (var i = 0; i < value1.Count; i++)
                if (value1[i] != value2[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Copies the list so the clone and the source never share one List instance.
        /// </summary>
        protected override List<BGId> CloneStoredValue(List<BGId> value) => value == null ? null : new List<BGId>(value);

        /// <summary>
        /// Binary form is an array of ids written element by element with the id writer; ReadStored
        /// reads it back with the matching id reader.
        /// </summary>
        protected override void WriteStored(BGBinaryWriter writer, List<BGId> value) => writer.AddArray(value, writer.AddId);

        protected override List<BGId> ReadStored(BGBinaryReader reader) => reader.ReadArray(reader.ReadId);

        /// <summary>
        /// Settings text is the related table id, followed by "|duplicates" only when duplicates
        /// are allowed.
        /// </summary>
        public override string ConfigToString() => relatedMetaId + (AllowDuplicates ? "|duplicates" : "");

        public override void ConfigFromString(string config)
        {
            // Empty text leaves both settings unchanged.
            if (string.IsNullOrEmpty(config)) return;
            var parts = config.Split('|');
            relatedMetaId = BGId.Parse(parts[0]);
            // Only an exact second part "duplicates" turns duplicates on, so text with no second
            // part, or with any other second part, turns them off.
            AllowDuplicates = parts.Length > 1 && parts[1] == "duplicates";
        }

        public override byte[] ConfigToBytes()
        {
            using (var writer = new BGBinaryWriter())
            {
                // Binary settings are the id and then the bool, in this order; ConfigFromBytes
                // reads them in the same order.
                writer.AddId(relatedMetaId);
                writer.AddBool(AllowDuplicates);
                return writer.ToArray();
            }
        }

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            // A null array is ignored and both settings keep their current values.
            if (config.Array == null) return;
            var reader = new BGBinaryReader(config);
            relatedMetaId = reader.ReadId();
            AllowDuplicates = reader.ReadBool();
        }
    }

    /// <summary>
    /// Field whose value is the list of rows of a nested table (BGMetaNested) owned by the row.
    /// Creating it creates the nested table, named as the field; deleting it deletes that table.
    /// The value is computed from the nested table's owner relation and can not be set.
    /// </summary>
    [BGField.FieldDescriptor(Name = "nested", Folder = "Relations", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerNested")]
    public class BGFieldNested : BGField<List<BGEntity>>, BGRelationI
    {
        /// <summary>
        /// Id of the nested table, created by the constructor or CloneTo, or restored from
        /// settings.
        /// </summary>
        private BGId nestedMetaId;

        /// <summary>
        /// The nested table
        /// </summary>
        public BGMetaNested NestedMeta => Repo.GetMeta(nestedMetaId) as BGMetaNested;

        /// <summary>
        /// The nested table
        /// </summary>
        public BGMetaEntity RelatedMeta => NestedMeta;

        /// <summary>
        /// Compares ids only, whether or not the nested table still exists.
        /// </summary>
        public bool IsRelatedTo(BGId metaId) => nestedMetaId == metaId;

        /// <summary>
        /// Nested rows are edited in their own table
        /// </summary>
        public override bool ExcludedFromBatchUpdate() => true;

        /// <summary>
        /// The nested table's relation to its owner rows
        /// </summary>
        public BGFieldRelationSingle OwnerRelation => NestedMeta?.OwnerRelation;

        /// <summary>
        /// Reported as read-only because the indexer's setter throws on every call.
        /// </summary>
        public override bool ReadOnly => true;

        public BGFieldNested(BGMetaEntity meta, string name) : base(meta, name)
        {
            try
            {
                // Creates the nested table, named as this field and owned by meta, and keeps its
                // id.
                nestedMetaId = new BGMetaNested(meta.Repo, name, meta).Id;
            }
            catch
            {
                // On failure the field is deleted before the exception is rethrown.
                Delete();
                throw;
            }
        }

        /// <summary>
        /// Constructor for a field that already exists; nestedMetaId comes later from the Config*
        /// readers.
        /// </summary>
        public BGFieldNested(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override List<BGEntity> this[int entityIndex]
        {
            get
            {
                var relation = OwnerRelation;
                // Builds a fresh list on each read by scanning the owner relation for nested rows
                // pointing at this row's id. With no owner relation it returns an empty list, so
                // the getter never returns null.
                return relation == null ? new List<BGEntity>() : relation.GetRelatedIn(Meta.GetEntity(entityIndex).Id);
            }
            // Values can not be assigned; rows are added to the nested table instead.
            set => throw new BGException("Value of nested field $ can not be set: add rows to table $ instead", FullName, NestedMeta?.Name);
        }

        /// <summary>
        /// No per-row storage exists, so clearing has nothing to do and nested rows stay in their
        /// table.
        /// </summary>
        public override void ClearValue(int entityIndex)
        {
        }

        /// <summary>
        /// Comma-joins the ids of the given rows in list order; null gives null.
        /// </summary>
        public override string ValueToString(List<BGEntity> value)
        {
            if (value == null) return null;
            var builder = new StringBuilder();
            for (var i = 0; i < value.Count; i++)
            {
                if (i > 0) builder.Append(',');
                builder.Append(value[i].Id);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Nested rows can not be given in string form
        /// </summary>
        public override List<BGEntity> ValueFromString(string value) => throw new BGException("Value of nested field $ can not be set from a string", FullName);

        /// <summary>
        /// Ignored: string input never changes nested rows, unlike ValueFromString, which throws.
        /// </summary>
        public override void FromString(int entityIndex, string value)
        {
        }

        /// <summary>
        /// Nothing is copied between rows here; nested rows stay with their own owner row.
        /// </summary>
        public override void CopyValue(BGField fromField, BGId fromEntityId, int fromEntityIndex, BGId toEntityId)
        {
        }

        /// <summary>
        /// Always reports equal, since this field keeps no stored values to compare.
        /// </summary>
        public override bool AreStoredValuesEqual(BGField otherField, int entityIndex, int otherEntityIndex) => true;

        /// <summary>
        /// No per-row storage to resize, add, delete or swap, so the row hooks here do nothing.
        /// </summary>
        protected internal override void OnEntitiesCountChanged(int count)
        {
        }

        protected internal override void OnEntityAdded(int entityIndex)
        {
        }

        protected internal override void OnEntityDeleted(int entityIndex)
        {
        }

        protected internal override void OnEntitiesSwapped(int entityIndex1, int entityIndex2)
        {
        }

        /// <summary>
        /// Deletes the nested rows of the owner row
        /// </summary>
        protected internal override void OnBeforeEntityDeleted(BGEntity entity)
        {
            // Runs before the owner row is removed, while its id can still be matched.
            var relation = OwnerRelation;
            if (relation == null) return;
            var nested = relation.GetRelatedIn(entity.Id);
            // Nested rows pointing at the row are deleted in one call; nothing happens when there
            // are none.
            if (nested.Count > 0) NestedMeta.DeleteEntities(nested);
        }

        /// <summary>
        /// Values live in the nested table, so nothing is written or read per row; WriteValue and
        /// ReadValue stay symmetric by both doing nothing.
        /// </summary>
        public override void WriteValue(BGBinaryWriter writer, int entityIndex)
        {
        }

        public override void ReadValue(BGBinaryReader reader, int entityIndex)
        {
        }

        /// <summary>
        /// A copy with values in a database that has not got the nested table (the change-type window's new field, made in a throwaway database) gets a nested table of its own;
        /// a table's copy (no values) leaves the nested table to be copied by its caller
        /// </summary>
        public override BGField CloneTo(BGMetaEntity targetMeta, bool copyValues = true)
        {
            // The base clone copies settings, including nestedMetaId.
            var clone = (BGFieldNested) base.CloneTo(targetMeta, copyValues);
            // When values are copied and the target repository has no nested table under that id,
            // a new nested table named as this field is created in targetMeta's repository and the
            // clone points at it; its rows are not filled here.
            if (copyValues && clone.NestedMeta == null) clone.nestedMetaId = new BGMetaNested(targetMeta.Repo, Name, targetMeta).Id;
            return clone;
        }

        public override void Delete()
        {
            // An already deleted field returns early, so its nested table is not deleted a second
            // time.
            if (IsDeleted) return;
            // The nested table is fetched before base.Delete and deleted after it, so the field
            // goes first and its table second.
            var nestedMeta = NestedMeta;
            base.Delete();
            nestedMeta?.Delete();
        }

        /// <summary>
        /// The owner table was deleted: the nested table goes too
        /// </summary>
        protected internal override void OnMetaDeleted()
        {
            // Same order as Delete: fetch the nested table, let the base handle the owner table's
            // deletion, then delete the nested table.
            var nestedMeta = NestedMeta;
            base.OnMetaDeleted();
            nestedMeta?.Delete();
        }

        public override string ConfigToString() => nestedMetaId.ToString();

        public override void ConfigFromString(string config)
        {
            // Empty text leaves the current nested table id unchanged.
            if (!string.IsNullOrEmpty(config)) nestedMetaId = BGId.Parse(config);
        }

        /// <summary>
        /// Settings bytes are the nested table id's bytes, read back by ConfigFromBytes.
        /// </summary>
        public override byte[] ConfigToBytes() => nestedMetaId.ToByteArray();

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            // A null array or a segment shorter than 16 bytes is ignored; otherwise the id is
            // built from the bytes at the segment's offset.
            if (config.Array != null && config.Count >= 16) nestedMetaId = new BGId(config.Array, config.Offset);
        }
    }
}
