/*
 * Hosts the colorization editor window. It first checks that the database, settings and coloring
 * model are available. It then shows four tabs for metas, fields, entities and misc options, with
 * Reload, a saved/modified status and Save in the toolbar. The tabbed view is built lazily on
 * first draw and dropped when the window is destroyed. Other coloring panes call InitAll after a
 * change; it re-initializes the renderer providers and then the columns of the main window's
 * entity table.
 */
using System;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringWindow : EditorWindow
    {
        /// <summary>
        /// Created once on first use; its text color is chosen from the skin that is active at that
        /// moment.
        /// </summary>
        private static GUIStyle savedStyle;
        private BGTabbedViewCompact tabbedView;

        private static GUIStyle SavedStyle
        {
            get
            {
                if (savedStyle != null)
                {
                    return savedStyle;
                }

                savedStyle = new GUIStyle
                {
                    stretchWidth = true,
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 11,
                    normal =
                    {
                        textColor = BGStyle.GuiSkin == BGGuiSkin.Dark
                            ? new Color(0.38f, 0.38f, 0.38f)
                            : new Color(0.68f, 0.68f, 0.68f)
                    }
                };
                return savedStyle;
            }
        }


        public static void Open()
        {
            var window = GetWindow<BGColoringWindow>();
            window.titleContent = new GUIContent("BGColorization");
            window.Show();
        }

        private void OnGUI()
        {
            // Each guard shows a help box and stops, so Gui runs only with a loaded repo, loaded
            // settings and enabled coloring.
            if (!BGRepo.Ok)
            {
                BGEditorUtility.HelpBox(
                    "Database is not loaded. Refer to main BGDatabase window for more details",
                    MessageType.Info);
                return;
            }

            if (!BGSettingsEditor.Ok)
            {
                BGEditorUtility.HelpBox(
                    "Settings are not loaded",
                    MessageType.Info);
                return;
            }

            if (!BGColoringSettings.Enabled)
            {
                BGEditorUtility.HelpBox(
                    "Colorization is not enabled or not loaded (it can be enabled under Settings->Preferences)",
                    MessageType.Info);
                return;
            }


            try
            {
                BGEditorUtility.UniformStyle(Gui);
            }
            catch (ExitGUIException)
            {
                // ExitGUIException ends the current GUI pass early; the window asks for a repaint
                // and rethrows so the editor can unwind as it expects.
                Repaint();
                throw;
            }
        }

        private void Gui()
        {
            // Built on first draw rather than in OnEnable, after the guards in OnGUI have passed.
            if (tabbedView == null)
            {
                Init();
            }


            GUILayout.Space(2);

            tabbedView.Gui();
        }

        private void OnEnable()
        {
            // Loads coloring from disk if the file exists and nothing is loaded yet, so the tabs
            // can show without a manual Enable.
            BGColoringSettings.TryToLoad();
        }

        private void OnDestroy()
        {
            // Dropping the view means a reopened window rebuilds it with fresh sub-views.
            tabbedView = null;
        }

        private void Init()
        {
            // Tab titles and views are paired by position, so both arrays must keep the same
            // order.
            tabbedView =
                new BGTabbedViewCompact(new[] {"Metas", "Fields", "Entities", "Misc"},
                    new BGView[]
                    {
                        new BGColoringMetaView(this),
                        new BGColoringFieldView(this),
                        new BGColoringEntityMetaView(this),
                        new BGView.DefaultView(() =>
                        {
                            // The toggle writes straight into the model on every pass.
                            BGColoringSettings.Model.ApplyToSelectedMeta = EditorGUILayout.Toggle(
                                new GUIContent("Apply to selected table",
                                    "It affects selected table style only. By default, the selected table is shown with distinct selected style to distinguish it from other tables. If this toggle is on, colorization is also applied to selected table as well"),
                                BGColoringSettings.Model.ApplyToSelectedMeta, BGStyle.Editor_toggle);
                
                            if (BGEditorUtility.Button("View documentation", 180))
                            {
                                Application.OpenURL("https://www.bansheegz.example/BGDatabase/Misc/Colorization");
                            }
                            
                            BGEditorUtility.Horizontal(() =>
                            {
                                if (BGEditorUtility.Button("Re-apply config", 180))
                                {
                                    // Re-runs provider and table initialization from the current
                                    // model without touching the file.
                                    InitAll();
                                }

                                BGEditorUtility.Label("<-- try it in case of glitches");
                            });
                        })
                    })
                {
                    ExpandHeight = true,
                    OnAfterToolbarDraw = () =>
                    {
                        if (GUILayout.Button("Reload", BGStyle.Button, GUILayout.Height(19)))
                        {
                            // After confirmation, Reload replaces the in-memory model with the
                            // file's contents, so unsaved edits are lost; exceptions from Load are
                            // handled by CatchException.
                            if (BGEditorUtility.Confirm("All changes will be lost. Continue?"))
                            {
                                BGEditorUtility.CatchException(() =>
                                {
                                    BGColoringSettings.Load();
                                    InitAll();
                                    BGRepoWindow.RepaintInstance();
                                });
                            }
                        }

                        // The status comes from the static Dirty flag, which MarkDirty sets and
                        // Load and Save clear.
                        var message = BGColoringSettings.Dirty ? " Settings are modified." : "";

                        if (!String.IsNullOrEmpty(message))
                        {
                            GUILayout.Label(message, BGStyle.Attention,
                                GUILayout.ExpandWidth(true), GUILayout.Height(19));
                        }
                        else
                        {
                            GUILayout.Label("  Saved. ", SavedStyle,
                                GUILayout.ExpandWidth(true), GUILayout.Height(19));
                        }


                        if (GUILayout.Button("Save", BGStyle.Button, GUILayout.Height(19)))
                        {
                            BGEditorUtility.CatchException(BGColoringSettings.Save);
                        }
                    }
                };
        }

        public static void InitAll()
        {
            // The providers are re-initialized first, then the entity table's columns are rebuilt.
            InitProviders();
            InitDatabaseTable();
        }

        public static void InitProviders()
        {
            BGMetaListItemRendererProvider.Init();
            BGEntityCellRendererProvider.Init();
        }

        public static void InitDatabaseTable()
        {
            // Nothing happens when the main window is not active or its database pane's right view
            // is not an entity table.
            if (BGRepoWindow.Active)
            {
                var splitPane = BGRepoWindow.Instance.TabbedView.PaneDatabase;

                var tableEntities = splitPane.RightView?.Delegate as BGTableEntities;
                if (tableEntities != null)
                {
                    tableEntities.AddColumns();
                }
            }
        }
    }
}
