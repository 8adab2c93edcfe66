/*
 * Holds the settings of a JSON file data source: its format, its transfer mode and which tables
 * are included. Each table can have its own inclusion entry, keyed by the string form of its id. A
 * table without an entry falls back to the Inclusion default, so entries are needed only for
 * tables that differ from it.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// JSON file data source (whole database or rows only, see BGJson)
    /// </summary>
    [BGDataSource.Descriptor(Name = "Json", SupportSettings = false)]
    public class BGDsJson : BGDsFileBased, BGJsonMetaFilterI
    {
        /// <summary>
        /// Are tables without their own setting included (EntitiesOnly mode)
        /// </summary>
        public enum InclusionEnum
        {
            Included,
            Excluded
        }

        /// <summary>
        /// One table's own inclusion setting
        /// </summary>
        [Serializable]
        public class MetaSettings
        {
            /// <summary>
            /// The table id is kept as its ToString form, and lookups compare against
            /// metaId.ToString().
            /// </summary>
            public string metaId;
            public bool Included;
        }

        public BGJsonFormatEnum Format;
        public BGJsonTransferModeEnum Mode;
        public InclusionEnum Inclusion;
        public List<MetaSettings> metaSettings = new List<MetaSettings>();

        public MetaSettings GetMetaSettings(BGId metaId)
        {
            var key = metaId.ToString();
            // A null settings list yields null here rather than throwing, so callers fall back to
            // the default.
            return metaSettings?.Find(s => s.metaId == key);
        }

        public MetaSettings EnsureMetaSettings(BGId metaId)
        {
            var result = GetMetaSettings(metaId);
            if (result != null) return result;
            if (metaSettings == null) metaSettings = new List<MetaSettings>();
            // A new entry starts from the current default, so creating it does not change whether
            // the table is included.
            result = new MetaSettings { metaId = metaId.ToString(), Included = Inclusion == InclusionEnum.Included };
            metaSettings.Add(result);
            return result;
        }

        public void RemoveMetaSettings(BGId metaId)
        {
            var key = metaId.ToString();
            metaSettings?.RemoveAll(s => s.metaId == key);
        }

        public bool IsMetaIncluded(BGId metaId)
        {
            var settings = GetMetaSettings(metaId);
            // For example, with Inclusion Excluded and no entry for the table, the result is
            // false.
            return settings?.Included ?? Inclusion == InclusionEnum.Included;
        }
    }
}
