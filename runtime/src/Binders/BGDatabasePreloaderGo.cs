/*
 * Awake loads the default database if it is not yet loaded, logs an error and stops if loading
 * failed, and otherwise runs InitializeKeys unless doNotInitializeKeys is set, optionally logging
 * the two timings. Settings for tables, keys, indexes and reverse relations are stored as id
 * strings. The Add methods return an existing entry for the same id instead of adding a duplicate,
 * and the Remove methods drop every entry with that id. Each setting resolves its id to a live
 * object on each access by scanning the default database, giving null when the string is not a
 * valid id or nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Loads the default database in Awake (optionally printing the loading time) and initializes the chosen keys and indexes,
    /// so the first searches at runtime do not build them.
    /// </summary>
    public class BGDatabasePreloaderGo : MonoBehaviour
    {
        /// <summary>
        /// System keys of one table to initialize
        /// </summary>
        [Serializable]
        public class PreloaderMetaSetting
        {
            public string MetaId;
            public bool IdIndex;
            public bool NameIndex;

            /// <summary>
            /// Null when MetaId does not parse as an id; otherwise whatever GetMeta returns for it.
            /// </summary>
            public BGMetaEntity Meta => BGId.TryParse(MetaId, out var id) ? BGRepo.I.GetMeta(id) : null;
        }

        /// <summary>
        /// A user-defined key to initialize
        /// </summary>
        [Serializable]
        public class PreloaderKeySetting
        {
            public string KeyId;
            public bool IncludePartialKeys;

            public BGKey Key => FindKey(KeyId);
        }

        /// <summary>
        /// A user-defined index to initialize
        /// </summary>
        [Serializable]
        public class PreloaderIndexSetting
        {
            public string IndexId;

            public BGIndex Index => FindIndex(IndexId);
        }

        /// <summary>
        /// A relation whose reverse direction (rows referencing a row) to initialize
        /// </summary>
        [Serializable]
        public class PreloaderReverseRelationSetting
        {
            public string FieldId;

            public BGField Field => FindField(FieldId);
        }

        [SerializeField] private bool doNotInitializeKeys;
        [SerializeField] private bool printLoadingTime;
        [SerializeField] private List<PreloaderMetaSetting> tableSettings = new List<PreloaderMetaSetting>();
        [SerializeField] private List<PreloaderKeySetting> keys = new List<PreloaderKeySetting>();
        [SerializeField] private List<PreloaderIndexSetting> indexes = new List<PreloaderIndexSetting>();
        [SerializeField] private List<PreloaderReverseRelationSetting> reverseRelations = new List<PreloaderReverseRelationSetting>();

        /// <summary>
        /// Load the database but skip keys and indexes
        /// </summary>
        public bool DoNotInitializeKeys
        {
            get => doNotInitializeKeys;
            set => doNotInitializeKeys = value;
        }

        /// <summary>
        /// Print the loading time to the console
        /// </summary>
        public bool PrintLoadingTime
        {
            get => printLoadingTime;
            set => printLoadingTime = value;
        }

        /// <summary>
        /// Each list getter recreates its list if the serialized field is null, so callers and the
        /// Add/Remove methods never see null.
        /// </summary>
        public List<PreloaderMetaSetting> TableSettings => tableSettings ?? (tableSettings = new List<PreloaderMetaSetting>());
        public List<PreloaderKeySetting> Keys => keys ?? (keys = new List<PreloaderKeySetting>());
        public List<PreloaderIndexSetting> Indexes => indexes ?? (indexes = new List<PreloaderIndexSetting>());
        public List<PreloaderReverseRelationSetting> ReverseRelations => reverseRelations ?? (reverseRelations = new List<PreloaderReverseRelationSetting>());

        //================================================================================================
        //                                              Settings
        //================================================================================================
        public PreloaderMetaSetting GetMetaSetting(BGId metaId) => TableSettings.Find(s => s.MetaId == metaId.ToString());

        /// <summary>
        /// Matching compares id strings, so an entry is found only if its stored string equals
        /// meta.Id.ToString(); a second call for the same table returns the first entry unchanged.
        /// </summary>
        public PreloaderMetaSetting AddMetaSetting(BGMetaEntity meta)
        {
            var setting = GetMetaSetting(meta.Id);
            if (setting != null) return setting;
            setting = new PreloaderMetaSetting {MetaId = meta.Id.ToString()};
            TableSettings.Add(setting);
            return setting;
        }

        public void RemoveMetaSetting(BGId metaId) => TableSettings.RemoveAll(s => s.MetaId == metaId.ToString());

        public PreloaderKeySetting GetKeySetting(BGId keyId) => Keys.Find(s => s.KeyId == keyId.ToString());

        public PreloaderKeySetting AddKeySetting(BGKey key)
        {
            var setting = GetKeySetting(key.Id);
            if (setting != null) return setting;
            setting = new PreloaderKeySetting {KeyId = key.Id.ToString()};
            Keys.Add(setting);
            return setting;
        }

        public void RemoveKeySetting(BGId keyId) => Keys.RemoveAll(s => s.KeyId == keyId.ToString());

        public PreloaderIndexSetting GetIndexSetting(BGId indexId) => Indexes.Find(s => s.IndexId == indexId.ToString());

        public PreloaderIndexSetting AddIndexSetting(BGIndex index)
        {
            var setting = GetIndexSetting(index.Id);
            if (setting != null) return setting;
            setting = new PreloaderIndexSetting {IndexId = index.Id.ToString()};
            Indexes.Add(setting);
            return setting;
        }

        public void RemoveIndexSetting(BGId indexId) => Indexes.RemoveAll(s => s.IndexId == indexId.ToString());

        public PreloaderReverseRelationSetting GetReverseRelationSetting(BGId fieldId) => ReverseRelations.Find(s => s.FieldId == fieldId.ToString());

        public PreloaderReverseRelationSetting AddReverseRelationSetting(BGField relation)
        {
            var setting = GetReverseRelationSetting(relation.Id);
            if (setting != null) return setting;
            setting = new PreloaderReverseRelationSetting {FieldId = relation.Id.ToString()};
            ReverseRelations.Add(setting);
            return setting;
        }

        public void RemoveReverseRelationSetting(BGId fieldId) => ReverseRelations.RemoveAll(s => s.FieldId == fieldId.ToString());

        /// <summary>
        /// Do relation fields point to the table? (then its ID key is always initialized)
        /// </summary>
        public bool IsUsedByRelations(BGMetaEntity meta)
        {
            var used = false;
            // The filter passes only while used is false, so the action runs at most once and
            // every later field is filtered out after a relation to the table is found.
            BGRepo.I.ForEachField(field => used = true, field => !used && field is BGAbstractRelationI relation && relation.IsRelatedTo(meta.Id));
            return used;
        }

        /// <summary>
        /// Is the relation the owner relation of a nested table? (then its reverse direction is always initialized)
        /// </summary>
        public bool IsUsedByNestedMeta(BGField relation) => relation.Meta is BGMetaNested nested && nested.OwnerRelationId == relation.Id;

        //================================================================================================
        //                                              Loading
        //================================================================================================
        private void Awake()
        {
            var stopwatch = Stopwatch.StartNew();
            // Loads only when no default database is loaded yet, so an earlier load is not
            // repeated; the first timing then measures little more than this check.
            if (!BGRepo.DefaultRepoLoaded) BGRepo.Load();
            var loaded = stopwatch.ElapsedMilliseconds;

            // Also reached when the database was loaded earlier but is not Ok; keys are then not
            // initialized and no timing is printed.
            if (!BGRepo.Ok)
            {
                Debug.LogError("BGDatabasePreloaderGo: database is not loaded: " + BGRepo.DefaultRepoErrorOnLoad);
                return;
            }

            // With doNotInitializeKeys the database is still loaded, but keys and indexes are left
            // for the first runtime searches to build.
            if (!doNotInitializeKeys) InitializeKeys();

            stopwatch.Stop();
            // The second figure is total time minus load time; for example, 120 ms to load and 150
            // ms in total print 120 and 30.
            if (printLoadingTime)
                Debug.Log(BGUtil.Format("BGDatabasePreloaderGo: database loaded in $ ms, keys and indexes initialized in $ ms", loaded, stopwatch.ElapsedMilliseconds - loaded));
        }

        /// <summary>
        /// Builds the lookup tables of the chosen keys and indexes. Row lookups by id, by name and in reverse relation
        /// direction need no lookup table in this runtime, so the table and reverse relation settings need no work here.
        /// </summary>
        public void InitializeKeys()
        {
            foreach (var setting in Keys)
            {
                var key = setting.Key;
                // Skips keys that no longer resolve and tables with no rows, since the sample
                // values below are read from row index 0.
                if (key == null || key.Meta.CountEntities == 0) continue;
                var values = new object[key.CountFields];
                for (var i = 0; i < values.Length; i++) values[i] = key.GetField(i).GetValue(0);
                // The search result is discarded; the call is made so the key builds its lookup
                // now, using the first row's own values, instead of during the first runtime
                // search.
                key.FindEntities(values);
            }

            // Searching each index with null arguments is likewise done only for its side effect;
            // settings whose id no longer resolves are skipped by the null check.
            foreach (var setting in Indexes) setting.Index?.FindEntities(null, null);
        }

        private static BGKey FindKey(string idString)
        {
            if (!BGId.TryParse(idString, out var id)) return null;
            BGKey result = null;
            // Visits every key of every table; if several keys share the id, the last one visited
            // is kept.
            BGRepo.I.ForEachMeta(meta => meta.ForEachKey(key =>
            {
                if (key.Id == id) result = key;
            }));
            return result;
        }

        private static BGIndex FindIndex(string idString)
        {
            if (!BGId.TryParse(idString, out var id)) return null;
            BGIndex result = null;
            // As in FindKey, every index is visited and the last match is kept.
            BGRepo.I.ForEachMeta(meta => meta.ForEachIndex(index =>
            {
                if (index.Id == id) result = index;
            }));
            return result;
        }

        private static BGField FindField(string idString)
        {
            if (!BGId.TryParse(idString, out var id)) return null;
            BGField result = null;
            // Unlike FindKey, the filter stops matching once a field is found, so the first field
            // with the id is kept.
            BGRepo.I.ForEachField(field => result = field, field => result == null && field.Id == id);
            return result;
        }
    }
}
