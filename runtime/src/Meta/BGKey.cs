/*
 * Defines table keys and indexes that find rows of one table by field values. A key holds an
 * ordered, duplicate-free list of that table's fields and groups the rows by their combined field
 * text in a lookup built on demand; a search then compares each group's first row with the given
 * values. An index sorts the rows that have a non-null value in one comparable field and filters
 * them by an inclusive range. Both register with the table in their constructor, rebuild their
 * lookup when the table's DataVersion differs from the one they stored, and fire a
 * structure-change event on creation, field changes and deletion.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A key of a table: an ordered set of its fields whose combined values find rows (unique or not).
    /// Adding it to the table happens in the constructor.
    /// </summary>
    public class BGKey : BGMetaObject
    {
        private readonly BGMetaEntity meta;
        private readonly List<BGField> fields = new List<BGField>();
        private bool deleted;

        public BGMetaEntity Meta => meta;
        public override BGRepo Repo => meta.Repo;
        public string FullName => meta.Name + "." + Name;
        public bool IsDeleted => deleted;

        /// <summary>
        /// Must each combination of values belong to one row at most?
        /// </summary>
        public bool IsUnique { get; set; }

        public int CountFields => fields.Count;

        public BGKey(string name, params BGField[] fields) : this(BGId.NewId, name, fields)
        {
        }

        public BGKey(BGId id, string name, params BGField[] fields) : base(id, name)
        {
            if (fields == null || fields.Length == 0) throw new BGException("Can not create key $: no fields", name);
            // The table comes from the first field; SetFieldsInternal then rejects any field from
            // another table, so every field of a key shares this meta.
            meta = fields[0].Meta;
            SetFieldsInternal(fields);
            // AddKey runs the table's name check, so a name already used by a field, key or index
            // throws here, after the fields are set.
            meta.AddKey(this);
            Repo.Events.FireStructureChange(this);
        }

        /// <summary>
        /// Keys share one name space with the table's fields, keys and indexes, so a rename goes
        /// through the table's field-name check.
        /// </summary>
        protected override void CheckNewName(string newName) => meta.CheckFieldName(newName);

        private void SetFieldsInternal(IEnumerable<BGField> newFields)
        {
            // The input is copied and fully checked before the current fields are cleared, so a
            // failing check leaves the key's fields unchanged.
            var list = new List<BGField>(newFields);
            if (list.Count == 0) throw new BGException("Key $ must have at least one field", Name);
            foreach (var field in list)
            {
                if (field.Meta != meta) throw new BGException("Field $ does not belong to table $", field.FullName, meta.Name);
                // Each field is counted across the whole list, so [a, b, a] throws when the loop
                // reaches the first a.
                if (list.FindAll(f => f == field).Count > 1) throw new BGException("Field $ is used twice in key $", field.Name, Name);
            }

            fields.Clear();
            fields.AddRange(list);
        }

        public void SetFields(IEnumerable<BGField> newFields)
        {
            SetFieldsInternal(newFields);
            Repo.Events.FireStructureChange(this);
        }

        public BGField GetField(int index) => fields[index];

        public bool HasField(BGId fieldId) => fields.Exists(field => field.Id == fieldId);

        public List<BGField> FindFields(List<BGField> result = null, Predicate<BGField> filter = null)
        {
            result = result ?? new List<BGField>();
            result.Clear();
            foreach (var field in fields)
                if (filter == null || filter(field))
                    result.Add(field);
            return result;
        }

        public void ForEachField(Action<BGField> action)
        {
            // Iterates over a copy, so the action may call SetFields without breaking the loop.
            foreach (var field in fields.ToArray()) action(field);
        }

        /// <summary>
        /// Maps the joined text of a row's key values to the rows sharing that text, in table
        /// order; cacheVersion holds the DataVersion it was built for.
        /// </summary>
        private Dictionary<string, List<BGEntity>> cache;
        private int cacheVersion;

        /// <summary>
        /// Drops the key's lookup table; it is rebuilt on the next search
        /// </summary>
        public void MarkDirty() => cache = null;

        private string CacheKey(int entityIndex)
        {
            var builder = new StringBuilder();
            foreach (var field in fields) builder.Append(field.ToString(entityIndex)).Append('\u0001');
            return builder.ToString();
        }

        /// <summary>
        /// Rows whose values of the key's fields equal the given values (in the key's field order)
        /// </summary>
        public List<BGEntity> FindEntities(params object[] values)
        {
            if (values == null || values.Length != fields.Count) throw new BGException("Key $ needs $ values", Name, fields.Count);
            // A rebuild happens on the first search, after MarkDirty, or once any row or value
            // change has raised the table's DataVersion.
            if (cache == null || cacheVersion != meta.DataVersion)
            {
                cacheVersion = meta.DataVersion;
                cache = new Dictionary<string, List<BGEntity>>();
                meta.ForEachEntity(entity =>
                {
                    var cacheKey = CacheKey(entity.Index);
                    if (!cache.TryGetValue(cacheKey, out var list)) cache[cacheKey] = list = new List<BGEntity>();
                    list.Add(entity);
                });
            }

            var result = new List<BGEntity>();
            // Every group is checked, not looked up by text; the first row stands for its group
            // because all its rows share the same text.
            foreach (var list in cache.Values)
            {
                var first = list[0];
                if (first.IsDeleted) continue;
                var matches = true;
                // object.Equals compares the stored value with the given one, so their runtime
                // types must match: a boxed int 5 does not equal a long 5.
                for (var i = 0; i < fields.Count && matches; i++) matches = Equals(fields[i].GetValue(first.Index), values[i]);
                if (matches) result.AddRange(list.FindAll(e => !e.IsDeleted));
            }

            return result;
        }

        public override void Delete()
        {
            // A second Delete does nothing, so the table is not asked twice and no second event
            // fires.
            if (deleted) return;
            meta.RemoveKey(this);
            deleted = true;
            Repo.Events.FireStructureChange(this);
        }

        /// <summary>
        /// "unique|fieldId1,fieldId2"
        /// </summary>
        public string ConfigToString()
        {
            var builder = new StringBuilder();
            // A unique key on two fields gives "unique|<id1>,<id2>"; a non-unique key starts with
            // "notUnique".
            builder.Append(IsUnique ? "unique" : "notUnique").Append('|');
            for (var i = 0; i < fields.Count; i++)
            {
                if (i > 0) builder.Append(',');
                builder.Append(fields[i].Id);
            }

            return builder.ToString();
        }

        public void ConfigFromString(string config)
        {
            // A null or empty config leaves the key as it is.
            if (string.IsNullOrEmpty(config)) return;
            var parts = config.Split('|');
            if (parts.Length != 2) throw new BGException("Invalid key config: $", config);
            var newFields = new List<BGField>();
            foreach (var id in parts[1].Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)) newFields.Add(meta.GetField(BGId.Parse(id)));
            // Any first part other than "unique" makes the key non-unique; the flag is set before
            // SetFields fires the structure-change event.
            IsUnique = parts[0] == "unique";
            SetFields(newFields);
        }

        /// <summary>
        /// Copy of this key (same id, name, settings) in the other table, on its fields with the same ids
        /// </summary>
        public BGKey CloneTo(BGMetaEntity targetMeta)
        {
            var targetFields = fields.ConvertAll(field => targetMeta.GetField(field.Id));
            // The initializer sets IsUnique and the other settings after the constructor has
            // already registered the copy and fired its structure-change event.
            return new BGKey(Id, Name, targetFields.ToArray()) {IsUnique = IsUnique, System = System, Addon = Addon, Comment = Comment, ControllerType = ControllerType};
        }
    }

    /// <summary>
    /// An index of a table on one field: finds rows by value ranges
    /// </summary>
    public class BGIndex : BGMetaObject
    {
        private readonly BGMetaEntity meta;
        private readonly BGField indexField;
        private bool deleted;

        public BGMetaEntity Meta => meta;
        public BGField Field => indexField;
        public override BGRepo Repo => meta.Repo;
        public string FullName => meta.Name + "." + Name;
        public bool IsDeleted => deleted;

        public BGIndex(string name, BGField field) : this(BGId.NewId, name, field)
        {
        }

        public BGIndex(BGId id, string name, BGField field) : base(id, name)
        {
            // meta is taken from the field, and AddIndex then applies the same name check as for
            // keys.
            indexField = field ?? throw new BGException("Can not create index $: field is null", name);
            meta = field.Meta;
            meta.AddIndex(this);
            Repo.Events.FireStructureChange(this);
        }

        protected override void CheckNewName(string newName) => meta.CheckFieldName(newName);

        private List<BGEntity> sorted;
        private int sortedVersion;

        /// <summary>
        /// Can an index be built on the field (values are comparable)?
        /// </summary>
        public static bool IsFieldSupportedAsIndex(BGField field) =>
            field != null && !field.ReadOnly && typeof(IComparable).IsAssignableFrom(Nullable.GetUnderlyingType(field.ValueType) ?? field.ValueType);

        /// <summary>
        /// Drops the index's sorted rows; they are sorted again on the next search
        /// </summary>
        public void MarkDirty() => sorted = null;

        /// <summary>
        /// Rows whose value is within [from, to] (bounds are optional: null means no bound), in value order
        /// </summary>
        public List<BGEntity> FindEntities(IComparable from, IComparable to)
        {
            if (sorted == null || sortedVersion != meta.DataVersion)
            {
                sortedVersion = meta.DataVersion;
                // Rows whose value is null are left out of the sorted list, so no search ever
                // returns them.
                sorted = meta.FindEntities(entity => indexField.GetValue(entity.Index) != null);
                sorted.Sort((e1, e2) => ((IComparable) indexField.GetValue(e1.Index)).CompareTo(indexField.GetValue(e2.Index)));
            }

            // The whole sorted list is filtered, so results keep value order; both bounds are
            // inclusive: from 5 to 10 returns rows with 5, 7 and 10.
            return sorted.FindAll(entity =>
            {
                if (entity.IsDeleted) return false;
                var value = indexField.GetValue(entity.Index);
                if (from != null && from.CompareTo(value) > 0) return false;
                if (to != null && to.CompareTo(value) < 0) return false;
                return true;
            });
        }

        public override void Delete()
        {
            if (deleted) return;
            meta.RemoveIndex(this);
            deleted = true;
            Repo.Events.FireStructureChange(this);
        }

        /// <summary>
        /// Indexes have no settings besides the field
        /// </summary>
        public string ConfigToString() => null;

        public void ConfigFromString(string config)
        {
        }

        public BGIndex CloneTo(BGMetaEntity targetMeta) =>
            new BGIndex(Id, Name, targetMeta.GetField(indexField.Id)) {System = System, Addon = Addon, Comment = Comment, ControllerType = ControllerType};
    }
}
