/*
 * Holds the lists of table names and per-table field names that sync leaves out. Either list may
 * be null, and each query treats null as nothing disabled. Names are compared exactly and
 * case-sensitively, so a renamed table or field no longer matches its entry.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Tables (by name) and fields (by table name and field name) that export/import skips
    /// </summary>
    [Serializable]
    public class BGSyncDisabledConfig
    {
        /// <summary>
        /// A table's disabled fields
        /// </summary>
        [Serializable]
        public class MetaMap
        {
            public string MetaName;
            public List<string> Fields;

            public MetaMap()
            {
            }

            public MetaMap(string metaName)
            {
                MetaName = metaName;
            }
        }

        public List<string> IgnoreTables;
        public List<MetaMap> IgnoreFields;

        public bool HasTableWithFields(string metaName) => IgnoreFields != null && IgnoreFields.Exists(m => string.Equals(m.MetaName, metaName));

        public bool IsTableDisabled(string metaName) => IgnoreTables != null && IgnoreTables.Contains(metaName);

        /// <summary>
        /// Several MetaMap entries may share a table name; each one is checked, and a null Fields
        /// list matches nothing.
        /// </summary>
        public bool IsFieldDisabled(string metaName, string fieldName)
        {
            if (IgnoreFields == null) return false;
            foreach (var map in IgnoreFields)
                if (string.Equals(map.MetaName, metaName) && map.Fields != null && map.Fields.Contains(fieldName))
                    return true;
            return false;
        }
    }
}
