/*
 * Draws an entity picker for one meta. It offers a plain list or a full-field table, a simple
 * by-name filter or an advanced filter tree, an optional name sort and a pager. The list and the
 * table both pull their rows from Provider. Provider takes the base set, applies the caller's
 * predicate and the advanced filter, sorts, and lets the pager cut out the current page. Each
 * toggle writes its value to editor prefs and then calls BGEditorUtility.ExitGui. When Save is on,
 * paging and filter values are copied into one static state after every Gui call, and the
 * constructor reapplies them for the same meta.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityChoser : BGMetaManagerA.EntityChoser
    {
        /// <summary>
        /// Snapshot of pager and filter settings that outlives a single choser; metaId ties it to
        /// one meta, so a choser for another meta ignores it.
        /// </summary>
        public class BGEntityChoserState
        {
            public BGId metaId;
            public int page;
            public int pageSize;
            public string byNameFilter;
            public BGFilterFunctionRoot root;
        }

        /// <summary>
        /// One static slot shared by every choser: it holds whatever the last choser drawing with
        /// Save on stored, and any choser drawing with Save off sets it back to null.
        /// </summary>
        private static  BGEntityChoserState state;

        private static Texture2D greenTexture;
        private static Texture2D redTexture;

        /// <summary>
        /// The 1x1 textures are created lazily through the ref field and then reused; they paint
        /// the status strip left of the advanced filter text.
        /// </summary>
        public static Texture2D GreenTexture => BGEditorUtility.Texture1X1(ref greenTexture, () => new Color(0.02f, 0.71f, 0.12f));
        public static Texture2D RedTexture => BGEditorUtility.Texture1X1(ref redTexture, () => new Color(1, 0f, 0f, 1));

        private readonly BGEntityList list;
        private readonly BGPager<BGEntity> pager;
        private readonly BGMetaEntity meta;
        private readonly List<BGEntity> entities = new List<BGEntity>();
        private readonly BGEntityByNameFilter byNameFilter;

        /// <summary>
        /// Pushes the callback into both views so selection works whichever view Gui is drawing.
        /// </summary>
        public override Action<BGEntity> OnSelect
        {
            set
            {
                list.OnSelect = value;
                table.OnSelect = value;
            }
        }

        /// <summary>
        /// Besides marking the entity in both views, this hands the value and the meta's entity
        /// list, built with the reused entities list, to pager.Sync.
        /// </summary>
        public override BGEntity Selected
        {
            set
            {
                list.Selected = value;
                table.Selected = value;
                pager.Sync(value, meta.EntitiesToList(entities));
            }
        }

        /// <summary>
        /// Setter only: stores the mode, records it per meta in editor settings (the constructor
        /// reads it back) and exits the GUI pass so the next pass draws the other filter bar.
        /// </summary>
        private bool Advanced
        {
            set
            {
                advanced = value;
                BGSettingsEditor.Model.SetEntityChooserAdvanced(meta.Id, advanced);
                BGEditorUtility.ExitGui();
            }
        }

        private bool advanced;
        /// <summary>
        /// Predicate set by callers through Filter; null means no extra restriction in Provider.
        /// </summary>
        private Predicate<BGEntity> filter;
        private bool sortAlphabetically;
        private bool useTable;
        private bool save;

        public override Predicate<BGEntity> Filter
        {
            set { filter = value; }
        }

        /// <summary>
        /// Order matters: nameProvider must exist before the list is built, because it is passed as
        /// CustomNameProvider, and Restore must run after pager, byNameFilter and root exist,
        /// because it writes into them.
        /// </summary>
        public BGEntityChoser(BGMetaEntity meta)
        {
            this.meta = meta;

            advanced = BGSettingsEditor.Model.GetEntityChooserAdvanced(meta.Id);

            // Only metas with a custom name field get a provider; it reads that field's string
            // value in place of entity.Name.
            if (BGEditorUtility.IsMetaHasCustomNameField(meta))
            {
                nameProvider = entity => entity.Get<string>(BGSettingsEditor.Model.GetNameFieldId(meta.Id));
            }

            sortAlphabetically = BGEditorPrefs.SortNamesAlphabetical;

            list = new BGEntityList(meta, null) {ExitGuiOnSelect = false, CustomNameProvider = nameProvider};
            // The total is passed as a lambda, so the pager reads the current entity count each
            // time rather than a count taken at construction.
            pager = new BGPager<BGEntity>(()=>meta.CountEntities, null);

            byNameFilter = new BGEntityByNameFilter(meta);

            list.Provider = Provider;

            root = new BGFilterFunctionRoot(meta.Id);

            table = new BGEntityListTable(meta) {Provider = Provider};
            useTable = BGEditorPrefs.UseTableInEntitySelector;
            save = BGEditorPrefs.SaveEntitySelector;

            // save was just read from prefs, so Restore applies a stored state only when saving is
            // on and the state belongs to this meta.
            Restore();

            // Runs the provider once at construction; the returned list is not kept.
            Provider();
        }

        private readonly Func<BGEntity, string> nameProvider;
        private readonly BGEntityListTable table;

        /// <summary>
        /// Simple mode starts from the by-name filter result, advanced mode from all entities. Then
        /// come the external predicate, the filter tree and sorting. The filter tree is skipped
        /// while it reports an error, so a broken expression leaves the list unfiltered by it.
        /// pager.Filter runs last, so paging works on the already filtered and sorted list.
        /// </summary>
        private List<BGEntity> Provider()
        {
            var myEntities = advanced ? meta.EntitiesToList() : byNameFilter.Entities;

            if (filter != null)
            {
                myEntities = myEntities.Where(entity => filter(entity)).ToList();
            }

            if (advanced && root.Error == null)
            {
                myEntities = root.Filter(myEntities);
            }

            // The table's own sorter takes precedence over the name sort, which is why the Sort by
            // name toggle is disabled in table mode.
            if (useTable)
            {
                myEntities = table.Sorter.Sort(myEntities);
            }
            else if (sortAlphabetically)
            {
                // Ordinal comparison is case-sensitive: names "b", "a", "B" end up as "B", "a",
                // "b" because uppercase letters have lower codes.
                myEntities.Sort((e1, e2) =>
                {
                    var s1 = nameProvider == null ? e1.Name : nameProvider(e1);
                    var s2 = nameProvider == null ? e2.Name : nameProvider(e2);
                    return string.CompareOrdinal(s1, s2);
                });
            }

            return pager.Filter(myEntities);
        }

        private readonly BGFilterFunctionRoot root;
        private BGEntityFilterPresetsTableGui presetGui;

        /// <summary>
        /// Each GUI pass draws the controls row, then the simple or advanced filter bar, then the
        /// list or the table, and finally saves or drops the shared state.
        /// </summary>
        public override void Gui()
        {
            // Clear value sends null through the list's OnSelect callback, so OnSelect must be set
            // before Gui runs.
            if (!ClearValueDisabled && BGEditorUtility.Button("Clear value"))
            {
                list.OnSelect(null);
            }

            BGEditorUtility.Horizontal(() =>
            {
                using (BGUsingEditor.DisableGUI(useTable))
                {
                    BGEditorUtility.Toggle("Sort by name", sortAlphabetically, b =>
                    {
                        sortAlphabetically = b;
                        BGEditorPrefs.SortNamesAlphabetical = b;
                        BGEditorUtility.ExitGui();
                    });
                }

                BGEditorUtility.Toggle(new GUIContent("All fields", "Show all fields or Index+Name only"), useTable, b =>
                {
                    useTable = b;
                    BGEditorPrefs.UseTableInEntitySelector = b;
                    BGEditorUtility.ExitGui();
                });

                BGEditorUtility.Toggle(new GUIContent("Save", "If save is true, pager+filter states will be saved between sessions (e.g. between you close and open this window again)"), save, b =>
                {
                    save = b;
                    BGEditorPrefs.SaveEntitySelector = b;
                    BGEditorUtility.ExitGui();
                });

                GUILayout.FlexibleSpace();

                pager.Gui();
            });

            if (!advanced)
            {
                BGEditorUtility.Horizontal(BGStyle.TableBack, () =>
                {
                    byNameFilter.Gui();
                    if (BGEditorUtility.Button(new GUIContent("To advanced", "Switch to advanced filter"), 90)) Advanced = true;
                });
            }
            else
            {
                // The presets GUI is created on the first advanced draw. Picking a preset copies
                // it into root, so root remains the one filter object that Provider, the filter
                // window and Save all use.
                if (presetGui == null) presetGui = new BGEntityFilterPresetsTableGui(new BGEntityFilterPresets(meta.Id), () =>
                {
                    var filterFunctionRoot = presetGui.Presets.Current;
                    root.CopyFrom(filterFunctionRoot);
                });
                BGEditorUtility.Horizontal(BGStyle.TableBack, () =>
                {
                    BGEditorUtility.Label("Presets:", 60);

                    presetGui.Gui();

                    GUILayout.FlexibleSpace();

                    if (BGEditorUtility.Button(new GUIContent("Build filter", "Build filter"), 100))
                    {
                        // The filter window edits root directly: Apply only closes the window,
                        // while Clear & Apply empties root first.
                        var filterWindow = (BGFilterEditorWindow) EditorWindow.GetWindow(typeof(BGFilterEditorWindow), true, "filter");
                        filterWindow.FilterContext = new BGFilterEditorWindow.FilterWindowContext(root, meta)
                        {
                            HeaderRowAction = () =>
                            {
                                GUILayout.FlexibleSpace();

                                if (BGEditorUtility.Button("Clear & Apply"))
                                {
                                    root.Clear();
                                    filterWindow.Close();
                                }

                                if (BGEditorUtility.Button("Apply"))
                                {
                                    filterWindow.Close();
                                }
                            }
                        };

                        // Opens as a dropdown anchored at the mouse position, converted to screen
                        // coordinates, with an 800 by 300 size.
                        var pos = GUIUtility.GUIToScreenPoint(Event.current.mousePosition);
                        filterWindow.ShowAsDropDown(new Rect(pos.x, pos.y, 2, 2), new Vector2(800, 300));
                    }

                    if (BGEditorUtility.Button(new GUIContent("To simple", "Switch to simple filter"), 90)) Advanced = false;
                });

                // The expression text and its status strip appear only when root reports
                // HasFunction.
                if (root.HasFunction)
                {
                    BGEditorUtility.Vertical(() =>
                    {
                        BGEditorUtility.Horizontal(() =>
                        {
                            var rect1 = GUILayoutUtility.GetRect(8, 2, BGStyle.Editor_textArea, GUILayout.Width(8), GUILayout.ExpandHeight(true));
                            // The strip is painted only on Repaint events: red while root has an
                            // error, green otherwise.
                            if (BGEditorUtility.EventIsRepaint)
                            {
                                Texture2D texture = null;
                                if (root.Error != null)
                                {
                                    texture = RedTexture;
                                }
                                else if (root.HasFunction)
                                {
                                    texture = GreenTexture;
                                }

                                if (texture != null)
                                {
                                    
                                    GUI.DrawTextureWithTexCoords(rect1, texture,new Rect(0,0,1,1));
                                }
                            }

                            GUILayout.TextArea(root.ToString(), BGStyle.Editor_textArea);
                        });

                        GUILayout.Space(4);
                    });
                }
            }

            if (useTable) table.Gui();
            else list.Gui();

            GUILayout.FlexibleSpace();

            // With Save off the shared state is dropped, so a choser created later restores
            // nothing.
            if (save) Save();
            else state = null;
        }

        /// <summary>
        /// Stores a reference to this choser's root, so later edits to the filter show up in the
        /// state; Restore copies it into the new choser's own root.
        /// </summary>
        private void Save()
        {
            state = state ?? new BGEntityChoserState();

            state.metaId = meta.Id;
            state.page = pager.Page;
            state.pageSize = pager.PageSize;
            state.byNameFilter = byNameFilter.FilterValue;
            state.root = root;
        }

        /// <summary>
        /// Does nothing when saving is off, nothing was stored, or the state came from a choser for
        /// another meta.
        /// </summary>
        private void Restore()
        {
            if (!save || state == null || meta.Id != state.metaId) return;

            pager.Page = state.page;
            pager.PageSize = state.pageSize;
            byNameFilter.FilterValue = state.byNameFilter;
            if (state.root != null) root.CopyFrom(state.root);
        }
    }
}
