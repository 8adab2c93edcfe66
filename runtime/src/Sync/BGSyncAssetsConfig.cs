/*
 * Holds the settings for syncing asset fields with a spreadsheet: one global parameter set, plus
 * override entries kept in a list and keyed by the field id's string form. Every lookup converts
 * the BGId with ToString and scans the list. GetParameters returns a field's own set when an entry
 * exists and the global set otherwise. An override therefore replaces all of the global values at
 * once; nothing is merged. Entries are created by EnsureFieldSettings, start with default
 * parameters, and are removed by RemoveFieldSettings.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// How asset fields (images) move to/from Excel: as their address (link) or as the image itself (transfer),
    /// with global parameters and per field overrides
    /// </summary>
    [Serializable]
    public class BGSyncAssetsConfig
    {
        public enum BGSyncAssetsModeEnum
        {
            /// <summary>
            /// First member, so a new parameter set starts in link mode.
            /// </summary>
            link,
            transfer
        }

        /// <summary>
        /// What import does with an empty or invalid image reference
        /// </summary>
        public enum BGSyncAssetsInvalidReferenceEnum
        {
            /// <summary>
            /// First member, so onEmptyRef defaults to Ignore.
            /// </summary>
            Ignore,
            SetNull,
            Warning,
            Error
        }

        [Serializable]
        public class BGSyncAssetsConfigParameters
        {
            public BGSyncAssetsModeEnum mode;
            public bool disableImport;
            public bool disableExport;
            /// <summary>
            /// Defaults to true, unlike the other flags.
            /// </summary>
            public bool keepARatio = true;
            public BGSyncAssetsInvalidReferenceEnum onEmptyRef;
            /// <summary>
            /// The defaults differ: an invalid reference warns, while an empty one (onEmptyRef) is
            /// ignored.
            /// </summary>
            public BGSyncAssetsInvalidReferenceEnum onInvalidRef = BGSyncAssetsInvalidReferenceEnum.Warning;
            public string newAssetsFolder;

            public void CopyFrom(BGSyncAssetsConfigParameters other)
            {
                // A null source leaves every value unchanged.
                if (other == null) return;
                mode = other.mode;
                disableImport = other.disableImport;
                disableExport = other.disableExport;
                keepARatio = other.keepARatio;
                onEmptyRef = other.onEmptyRef;
                onInvalidRef = other.onInvalidRef;
                newAssetsFolder = other.newAssetsFolder;
            }
        }

        /// <summary>
        /// One field's own parameters
        /// </summary>
        [Serializable]
        public class BGSyncAssetsConfigField
        {
            public string fieldId;
            public BGSyncAssetsConfigParameters p = new BGSyncAssetsConfigParameters();
        }

        public BGSyncAssetsConfigParameters GlobalParameters = new BGSyncAssetsConfigParameters();
        public List<BGSyncAssetsConfigField> fields = new List<BGSyncAssetsConfigField>();

        public bool Has(BGId fieldId) => GetFieldSettings(fieldId) != null;

        public BGSyncAssetsConfigField GetFieldSettings(BGId fieldId)
        {
            var key = fieldId.ToString();
            // A null list gives null. If two entries share an id, the first one in the list is
            // returned.
            return fields?.Find(f => f.fieldId == key);
        }

        public BGSyncAssetsConfigField EnsureFieldSettings(BGId fieldId)
        {
            var result = GetFieldSettings(fieldId);
            if (result != null) return result;
            // Recreates the list when it is null, so adding an entry still works.
            if (fields == null) fields = new List<BGSyncAssetsConfigField>();
            // The new entry gets a fresh parameter set with the defaults above. It does not copy
            // GlobalParameters.
            result = new BGSyncAssetsConfigField { fieldId = fieldId.ToString() };
            fields.Add(result);
            return result;
        }

        public void RemoveFieldSettings(BGId fieldId)
        {
            var key = fieldId.ToString();
            // Removes every entry with this id, duplicates included. A null list is a no-op.
            fields?.RemoveAll(f => f.fieldId == key);
        }

        /// <summary>
        /// The parameters in effect for the field
        /// </summary>
        public BGSyncAssetsConfigParameters GetParameters(BGId fieldId) => GetFieldSettings(fieldId)?.p ?? GlobalParameters;
    }
}
