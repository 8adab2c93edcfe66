/*
 * Custom inspector for the database preloader component. Each redraw makes sure the default
 * repository is loaded, then shows two toggles and four buttons that open paged popup tables. All
 * four tables are created in OnEnable around the same preloader instance, read metas, keys,
 * indexes and relation fields from the repository, and write the user's choices back into the
 * preloader's settings lists. Every edit goes through RecordUndo, which first drops settings whose
 * target no longer resolves and then records an Undo snapshot. Undoing an edit therefore returns
 * to the pruned lists, not to the stale entries.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomEditor(typeof(BGDatabasePreloaderGo), true)]
    public class BGEditorDatabasePreloaderGo : UnityEditor.Editor
    {
        /// <summary>
        /// Inspected component, cast once in OnEnable; the setter callbacks of all four tables
        /// change this same instance.
        /// </summary>
        private BGDatabasePreloaderGo preloader;

        private MetaSettingsTable metaTable;
        private KeySettingsTable keyTable;
        private IndexSettingsTable indexTable;
        private ReverseRelationSettingsTable reverseRelationsTable;

        /// <summary>
        /// Plain editor state, not serialized, so the help panel starts hidden each time the
        /// inspector is re-created.
        /// </summary>
        private bool showHelp;

        /// <summary>
        /// The key, index and reverse-relation tables fill their row lists in their constructors,
        /// so those lists reflect the repository as it was when this ran; only the meta table
        /// rebuilds its rows on every access.
        /// </summary>
        protected virtual void OnEnable()
        {
            preloader = (BGDatabasePreloaderGo) target;
            metaTable = new MetaSettingsTable(preloader);
            keyTable = new KeySettingsTable(preloader);
            indexTable = new IndexSettingsTable(preloader);
            reverseRelationsTable = new ReverseRelationSettingsTable(preloader);
        }


        public override void OnInspectorGUI()
        {
            // During the switch into play mode with timing enabled, drawing stops here, before the
            // BGRepo.Load call below. The inspector therefore does not load the database during
            // the transition, which the Print loading time tooltip lists as spoiling the
            // measurement.
            if (preloader.PrintLoadingTime && !EditorApplication.isPlaying && EditorApplication.isPlayingOrWillChangePlaymode)
            {
                BGEditorUtility.UniformStyle(delegate { BGEditorUtility.Label("Entering playmode, please, wait..."); }
                );
                return;
            }

            // The BGRepo.Ok check and the tables below need the default repository, so it is
            // loaded on demand from the inspector.
            if (!BGRepo.DefaultRepoLoaded) BGRepo.Load();

            BGEditorUtility.UniformStyle(delegate
            {
                BGEditorUtility.Horizontal(delegate
                    {
                        BGEditorUtility.HelpBox("Loads the database and optionally initialize keys/indexes", MessageType.Info);
                        if (GUILayout.Button(showHelp ? "Hide help" : "Show help", BGStyle.Button, GUILayout.ExpandHeight(true)))
                        {
                            showHelp = !showHelp;
                        }
                    }
                );

                if (showHelp)
                    GUILayout.TextArea(
                        "1) ID key (system key) - is internal data structure, used for retrieving a row by it's ID. This key is also used by relational fields to retrieve related row(s)." + Environment.NewLine +
                        "2) Name key (system key) - is a internal data structure, used for retrieving a row by it's name" + Environment.NewLine +
                        "3) User-defined keys - are the keys, created by a user (under Configuration->TableName->Keys)" + Environment.NewLine +
                        "4) User-defined indexes - are the indexes, created by a user (under Configuration->TableName->Indexes)" + Environment.NewLine +
                        "5) Reverse relation key - is the key, which is used to get the list of entities, referencing particular row, i.e. in reverse relation direction." + Environment.NewLine + Environment.NewLine +
                        "All keys, used by database internally are initialized automatically. Select keys/indexes only if you use them",
                        BGStyle.Editor_textArea,
                        GUILayout.ExpandHeight(true)
                    );

                // This return only leaves the UniformStyle delegate, so when the database failed
                // to load, nothing after the error box is drawn.
                if (!BGRepo.Ok)
                {
                    BGEditorUtility.HelpBox("Database is not loaded properly!", MessageType.Error);
                    return;
                }

                // The callback runs only when the value changes. RecordUndo is called before the
                // assignment so that the Undo snapshot holds the old value.
                BGEditorUtility.EditorToggle(new GUIContent("Do not initialize keys/indexes", "Load database but skip keys and indexes"),
                    preloader.DoNotInitializeKeys,
                    delegate(bool v)
                    {
                        RecordUndo(preloader, "DoNotInitializeKeys changed");
                        preloader.DoNotInitializeKeys = v;
                    }
                );


                BGEditorUtility.EditorToggle(new GUIContent("Print loading time", "Measure database loading period and print result to the console." +
                                                                                  "To get the accurate result:" + Environment.NewLine +
                                                                                  "1) Make sure the database is not accessed before this script Awake method is executed" + Environment.NewLine +
                                                                                  "2) Do not select GameObjects with database components (like data binders or MonoBehaviour classes) in the Inspector " + Environment.NewLine +
                                                                                  "3) In some rare cases you need to close BGDatabase window- otherwise it may load the database before Awake method is called"),
                    preloader.PrintLoadingTime,
                    delegate(bool v)
                    {
                        RecordUndo(preloader, "PrintLoadingTime changed");
                        preloader.PrintLoadingTime = v;
                    }
                );


                BGEditorUtility.TabPanel("Keys and indexes", delegate
                    {
                        // When key initialization is switched off, the buttons are greyed out, but
                        // the stored key and index settings are kept.
                        using (BGUsingEditor.DisableGUI(preloader.DoNotInitializeKeys))
                        {
                            if (GUILayout.Button("System keys", BGStyle.Button))
                            {
                                // Each popup redraws its table through the table's own Gui, so
                                // paging state survives between openings.
                                BGPopup.Popup("System keys", 400, 340, popup => { metaTable.Gui(); });
                            }

                            if (GUILayout.Button("User-defined keys", BGStyle.Button))
                            {
                                BGPopup.Popup("User-defined keys", 600, 340, popup => { keyTable.Gui(); });
                            }

                            if (GUILayout.Button("User-defined indexes", BGStyle.Button))
                            {
                                BGPopup.Popup("User-defined indexes", 500, 340, popup => { indexTable.Gui(); });
                            }

                            if (GUILayout.Button("Reverse relations keys", BGStyle.Button))
                            {
                                BGPopup.Popup("Reverse relations keys", 500, 340, popup => { reverseRelationsTable.Gui(); });
                            }
                        }
                    }
                );
            });
        }


        /// <summary>
        /// Prunes dangling settings before the Undo snapshot: meta settings whose meta is gone, key
        /// and index settings whose target is null, and reverse-relation settings whose field is no
        /// longer a relation.
        /// </summary>
        private static void RecordUndo(BGDatabasePreloaderGo preloader, string reason)
        {
            // The meta settings are iterated over a copy, because RemoveMetaSetting changes the
            // preloader's own list while the loop runs.
            var list = new List<BGDatabasePreloaderGo.PreloaderMetaSetting>(preloader.TableSettings);
            foreach (var preloaderMetaSetting in list)
            {
                // The entry is removed by the id parsed from its stored MetaId; an entry whose
                // MetaId does not parse is left in place.
                if (preloaderMetaSetting.Meta == null && BGId.TryParse(preloaderMetaSetting.MetaId, out var metaId)) preloader.RemoveMetaSetting(metaId);
            }


            var keys = preloader.Keys;
            // The loop walks backwards so that RemoveAt never shifts an unvisited item. For [a,
            // null, b], i=2 keeps b, i=1 removes the null, and i=0 still sees a.
            for (var i = keys.Count - 1; i >= 0; i--)
            {
                if (keys[i].Key == null) keys.RemoveAt(i);
            }

            var indexes = preloader.Indexes;
            for (var i = indexes.Count - 1; i >= 0; i--)
            {
                if (indexes[i].Index == null) indexes.RemoveAt(i);
            }

            var relations = preloader.ReverseRelations;
            for (var i = relations.Count - 1; i >= 0; i--)
            {
                // A null Field also fails the type test, so entries with no field are removed as
                // well.
                if (!(relations[i].Field is BGAbstractRelationI)) relations.RemoveAt(i);
            }


            // Recorded after pruning, so the change the caller makes next is the one registered
            // under this undo name.
            Undo.RecordObject(preloader, reason);
        }


        /// <summary>
        /// Base class for the four popup tables. Subclasses supply Total and Data, and the pager
        /// slices Data into the page currently shown.
        /// </summary>
        private abstract class TableWithPager<T> : BGTableView<T>
        {
            private readonly BGPager<T> pager;

            /// <summary>
            /// Must match the length of Data; the pager uses this count to work out how many pages
            /// exist.
            /// </summary>
            protected abstract int Total { get; }

            protected abstract List<T> Data { get; }

            public TableWithPager(string name) : base(name)
            {
                UseScrollView = true;
                // The page size is fixed at 10 rows, and the Go button of the pager is hidden.
                pager = new BGPager<T>(() => Total)
                {
                    SizeGetter = () => 10,
                    DisableGoButton = true
                };

                // Provider is evaluated by the base view whenever it needs rows, so Data is read
                // again on each draw.
                Provider = () => pager.Filter(Data);
            }

            protected override void AdditionalHeader()
            {
                // Pager controls sit left-aligned in a header row with one pixel of vertical
                // padding.
                BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, delegate
                    {
                        pager.Gui();
                        GUILayout.FlexibleSpace();
                    }
                );
            }
            
        }

        /// <summary>
        /// One row per meta, pairing the meta with its preloader setting, or with null when none is
        /// stored. A setting exists only while at least one of its two flags is true.
        /// </summary>
        private class MetaSettingsTable : TableWithPager<Tuple<BGMetaEntity, BGDatabasePreloaderGo.PreloaderMetaSetting>>
        {
            /// <summary>
            /// Reused buffer, so no new list is allocated on each draw.
            /// </summary>
            private readonly List<Tuple<BGMetaEntity, BGDatabasePreloaderGo.PreloaderMetaSetting>> data = new List<Tuple<BGMetaEntity, BGDatabasePreloaderGo.PreloaderMetaSetting>>();
            private readonly BGDatabasePreloaderGo preloader;

            protected override List<Tuple<BGMetaEntity, BGDatabasePreloaderGo.PreloaderMetaSetting>> Data
            {
                get
                {
                    // Cleared and refilled on every access from the live repository, so metas that
                    // were added or removed and settings that changed show up at once.
                    data.Clear();
                    BGRepo.I.ForEachMeta(meta => { data.Add(Tuple.Create(meta, preloader.GetMetaSetting(meta.Id))); }
                    );
                    return data;
                }
            }

            protected override int Total => BGRepo.I.CountMeta;

            public MetaSettingsTable(BGDatabasePreloaderGo preloader) : base("Meta settings")
            {
                this.preloader = preloader;

                Add(
                    new ColumnString("Meta name", tuple => tuple.Item1.Name)
                    {
                        GetWidth = () => 200
                    }
                );

                // The box shows as checked, and is locked by IsDisabled, when the meta is used by
                // relations, because relational fields depend on the ID key.
                Add(
                    new ColumnBool("Init ID key", tuple => preloader.IsUsedByRelations(tuple.Item1) || (tuple.Item2 != null && tuple.Item2.IdIndex),
                            delegate(Tuple<BGMetaEntity, BGDatabasePreloaderGo.PreloaderMetaSetting> tuple, bool newValue)
                            {
                                RecordUndo(preloader, "meta settings change");

                                var (meta, metaSetting) = tuple;
                                // A setting is created only when a flag is first turned on.
                                // Turning a flag off removes the whole setting once both flags are
                                // false. For example, with IdIndex true and NameIndex false,
                                // unchecking ID leaves both false, so the setting is removed.
                                if (newValue)
                                {
                                    if (metaSetting != null) metaSetting.IdIndex = true;
                                    else preloader.AddMetaSetting(meta).IdIndex = true;
                                }
                                else
                                {
                                    if (metaSetting != null)
                                    {
                                        metaSetting.IdIndex = false;
                                        if (!metaSetting.IdIndex && !metaSetting.NameIndex) preloader.RemoveMetaSetting(meta.Id);
                                    }
                                }
                            }
                        )
                        {
                            GetWidth = () => 90,
                            IsDisabled = tuple => preloader.IsUsedByRelations(tuple.Item1)
                        }
                );
                
                // Same add-or-remove pattern as the ID column, but never locked, since nothing
                // forces the name key on.
                Add(
                    new ColumnBool("Init Name key", tuple => tuple.Item2 != null && tuple.Item2.NameIndex,
                            delegate(Tuple<BGMetaEntity, BGDatabasePreloaderGo.PreloaderMetaSetting> tuple, bool newValue)
                            {
                                RecordUndo(preloader, "meta settings change");
                                var (meta, metaSetting) = tuple;

                                if (newValue)
                                {
                                    if (metaSetting != null) metaSetting.NameIndex = true;
                                    else preloader.AddMetaSetting(meta).NameIndex = true;
                                }
                                else
                                {
                                    if (metaSetting != null)
                                    {
                                        metaSetting.NameIndex = false;
                                        if (!metaSetting.IdIndex && !metaSetting.NameIndex) preloader.RemoveMetaSetting(meta.Id);
                                    }
                                }
                            }
                        )
                        {
                            GetWidth = () => 90
                        }
                );
            }
        }

        /// <summary>
        /// Three columns act like radio buttons over one stored state. No setting means Do not
        /// init, a setting with IncludePartialKeys false means Init full key, and a setting with
        /// IncludePartialKeys true means Init all keys. Each setter ignores newValue and simply
        /// selects its own state.
        /// </summary>
        private class KeySettingsTable : TableWithPager<BGKey>
        {
            private readonly List<BGKey> keys = new List<BGKey>();

            public KeySettingsTable(BGDatabasePreloaderGo preloader) : base("Keys settings")
            {
                // Snapshot of every key of every meta, taken once when the table is built.
                BGRepo.I.ForEachMeta(meta => { meta.ForEachKey(key => { keys.Add(key); }); }
                );

                Add(
                    new ColumnString("Key name", key => key.FullName)
                    {
                        GetWidth = () => 300
                    }
                );

                Add(
                    new ColumnBool("Do not init", key => preloader.GetKeySetting(key.Id) == null,
                            delegate(BGKey key, bool newValue)
                            {
                                RecordUndo(preloader, "change key setting");

                                // Removing the setting is what makes this key count as not
                                // initialized.
                                preloader.RemoveKeySetting(key.Id);
                            }
                        )
                        {
                            GetWidth = () => 90
                        }
                );

                Add(
                    new ColumnBool("Init full key", key =>
                            {
                                var keySettings = preloader.GetKeySetting(key.Id);
                                return keySettings != null && !keySettings.IncludePartialKeys;
                            },
                            delegate(BGKey key, bool newValue)
                            {
                                RecordUndo(preloader, "change key setting");

                                // Reuses the existing setting or creates one, so switching between
                                // the full and all modes only flips the flag.
                                var keySettings = preloader.GetKeySetting(key.Id) ?? preloader.AddKeySetting(key);
                                keySettings.IncludePartialKeys = false;
                            }
                        )
                        {
                            GetWidth = () => 90
                        }
                );


                Add(
                    new ColumnBool("Init all keys", key =>
                            {
                                var keySettings = preloader.GetKeySetting(key.Id);
                                return keySettings != null && keySettings.IncludePartialKeys;
                            },
                            delegate(BGKey key, bool newValue)
                            {
                                RecordUndo(preloader, "change key setting");
                                var keySettings = preloader.GetKeySetting(key.Id) ?? preloader.AddKeySetting(key);
                                keySettings.IncludePartialKeys = true;
                            }
                        )
                        {
                            GetWidth = () => 90
                        }
                );
            }

            protected override int Total => keys.Count;
            protected override List<BGKey> Data => keys;
        }

        /// <summary>
        /// One row per user index. The Init column adds a setting when checked and removes it when
        /// unchecked.
        /// </summary>
        private class IndexSettingsTable : TableWithPager<BGIndex>
        {
            private readonly List<BGIndex> indexes = new List<BGIndex>();

            protected override int Total => indexes.Count;
            protected override List<BGIndex> Data => indexes;

            public IndexSettingsTable(BGDatabasePreloaderGo preloader) : base("Indexes settings")
            {
                // Snapshot of every index of every meta, taken once when the table is built.
                BGRepo.I.ForEachMeta(meta => { meta.ForEachIndex(index => { indexes.Add(index); }); }
                );

                Add(
                    new ColumnString("Index name", index => index.FullName)
                    {
                        GetWidth = () => 300
                    }
                );

                Add(
                    new ColumnBool("Init", index => preloader.GetIndexSetting(index.Id) != null,
                            delegate(BGIndex index, bool newValue)
                            {
                                RecordUndo(preloader, "change index setting");

                                if (newValue) preloader.AddIndexSetting(index);
                                else preloader.RemoveIndexSetting(index.Id);
                            }
                        )
                        {
                            GetWidth = () => 90
                        }
                );
            }
        }

        /// <summary>
        /// Lists only fields that implement BGAbstractRelationI, matching the type test RecordUndo
        /// uses to prune reverse-relation settings.
        /// </summary>
        private class ReverseRelationSettingsTable : TableWithPager<BGField>
        {
            private readonly List<BGField> relations;


            public ReverseRelationSettingsTable(BGDatabasePreloaderGo preloader) : base("Reverse relations settings")
            {
                relations = new List<BGField>();
                BGRepo.I.ForEachMeta(meta => { meta.ForEachField(index => { relations.Add(index); }, field => field is BGAbstractRelationI); }
                );

                Add(
                    new ColumnString("Relation name", key => key.FullName)
                    {
                        GetWidth = () => 300
                    }
                );

                // Shows as checked, and is locked, when the preloader reports the relation as used
                // by a nested meta, whether or not an explicit setting is stored.
                Add(
                    new ColumnBool("Init", relation => preloader.IsUsedByNestedMeta(relation) || preloader.GetReverseRelationSetting(relation.Id) != null,
                            delegate(BGField relation, bool newValue)
                            {
                                RecordUndo(preloader, "change relations setting");

                                if (newValue) preloader.AddReverseRelationSetting(relation);
                                else preloader.RemoveReverseRelationSetting(relation.Id);
                            }
                        )
                        {
                            GetWidth = () => 90,
                            IsDisabled = preloader.IsUsedByNestedMeta
                        }
                );
            }


            protected override int Total => relations.Count;
            protected override List<BGField> Data => relations;
        }
    }
}
