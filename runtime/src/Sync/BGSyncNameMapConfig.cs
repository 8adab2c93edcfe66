/*
 * Keeps per-table and per-field name overrides, keyed by id strings, and resolves the sheet name
 * and column header used during sync, falling back to the table's or field's own name when an
 * entry is missing or has an empty Name. The Ensure methods create entries on demand and recreate
 * lists left null by deserialization. GetError resolves every name of the repository and reports
 * the first collision.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Names mapping: tables names to sheets names and fields names to column headers (keyed by table/field id)
    /// </summary>
    [Serializable]
    public class BGSyncNameMapConfig
    {
        /// <summary>
        /// One name (Name empty: no mapping)
        /// </summary>
        [Serializable]
        public class NameMap
        {
            public string Id;
            public string Name;

            /// <summary>
            /// An entry with a null or empty Name exists but overrides nothing, so resolution uses
            /// the object's own name.
            /// </summary>
            [JsonIgnore] public bool HasMapping => !string.IsNullOrEmpty(Name);
        }

        /// <summary>
        /// A table's sheet name and its fields' headers
        /// </summary>
        [Serializable]
        public class MetaNameMap : NameMap
        {
            public List<NameMap> fields = new List<NameMap>();

            public NameMap GetFieldMap(string fieldId) => fields?.Find(f => f.Id == fieldId);

            public NameMap EnsureFieldMap(string fieldId)
            {
                // Returns the existing entry or adds one with only Id set; its Name stays null, so
                // it maps nothing until a name is assigned.
                var result = GetFieldMap(fieldId);
                if (result != null) return result;
                if (fields == null) fields = new List<NameMap>();
                result = new NameMap { Id = fieldId };
                fields.Add(result);
                return result;
            }
        }

        public List<MetaNameMap> metas = new List<MetaNameMap>();

        /// <summary>
        /// Entries created by EnsureMetaMap without a name are not counted.
        /// </summary>
        [JsonIgnore] public int CountMetas => metas?.FindAll(m => m.HasMapping).Count ?? 0;

        [JsonIgnore]
        public int CountFields
        {
            get
            {
                var result = 0;
                if (metas != null)
                    foreach (var meta in metas)
                        if (meta.fields != null)
                            result += meta.fields.FindAll(f => f.HasMapping).Count;
                return result;
            }
        }

        public MetaNameMap GetMetaMap(string metaId) => metas?.Find(m => m.Id == metaId);

        public MetaNameMap EnsureMetaMap(string metaId)
        {
            var result = GetMetaMap(metaId);
            if (result != null) return result;
            if (metas == null) metas = new List<MetaNameMap>();
            result = new MetaNameMap { Id = metaId };
            metas.Add(result);
            return result;
        }

        /// <summary>
        /// The sheet name for the table
        /// </summary>
        public string GetSheetName(BGMetaEntity meta)
        {
            var map = GetMetaMap(meta.Id.ToString());
            return map != null && map.HasMapping ? map.Name : meta.Name;
        }

        /// <summary>
        /// The column header for the field
        /// </summary>
        public string GetHeader(BGField field)
        {
            // A missing table entry and a missing field entry both give null here, so either case
            // falls back to field.Name.
            var map = GetMetaMap(field.MetaId.ToString())?.GetFieldMap(field.Id.ToString());
            return map != null && map.HasMapping ? map.Name : field.Name;
        }

        /// <summary>
        /// Error if two tables (or two fields of a table) end up with the same name
        /// </summary>
        public string GetError(BGRepo repo)
        {
            // Ordinal comparison: "Items" and "items" are different sheets. A collision means
            // table A keeps its name "Items" while table B is mapped to "Items"; the message names
            // whichever table was visited first.
            var sheets = new Dictionary<string, string>(StringComparer.Ordinal);
            string error = null;
            repo.ForEachMeta(meta =>
            {
                // The lambdas can not break out of ForEachMeta, so each call returns at once after
                // the first error is found.
                if (error != null) return;
                var sheet = GetSheetName(meta);
                if (sheets.TryGetValue(sheet, out var other))
                {
                    error = BGUtil.Format("Tables [$] and [$] are mapped to the same sheet [$]", other, meta.Name, sheet);
                    return;
                }

                sheets[sheet] = meta.Name;
                // A new dictionary per table: the same header in two different tables is allowed.
                var headers = new Dictionary<string, string>(StringComparer.Ordinal);
                meta.ForEachField(field =>
                {
                    if (error != null) return;
                    var header = GetHeader(field);
                    if (headers.TryGetValue(header, out var otherField))
                    {
                        error = BGUtil.Format("Fields [$] and [$] of table [$] are mapped to the same column [$]", otherField, field.Name, meta.Name, header);
                        return;
                    }

                    headers[header] = field.Name;
                });
            });
            return error;
        }
    }
}
