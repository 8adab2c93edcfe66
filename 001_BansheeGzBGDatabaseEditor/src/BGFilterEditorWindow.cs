/*
 * Hosts the filter editor as a Unity editor window: a header row with presets and Clear/Apply
 * buttons, above a split pane that edits the filter tree of the supplied root. A caller passes a
 * FilterWindowContext to Show, whose setter builds the split pane and the presets GUI from that
 * context; OnGUI then draws both each frame. The context's Root is edited in place, and the
 * OnApply and OnClear callbacks let the caller react. When no context is set, the window shows
 * only a re-open message.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Gui, representing filter
    /// Ui consists of two parts: left pane (list of filter functions) and right pane (detailed filter function representation)
    /// </summary>
    public class BGFilterEditorWindow : EditorWindow
    {
        #region Inner



        /// <summary>
        /// context, type of data that we can transfer to filter editor window
        /// </summary>
        public class FilterWindowContext
        {
            /// <summary>
            /// Table being filtered; its Id keys the default presets object when Presets is null.
            /// </summary>
            public readonly BGMetaEntity Meta;
            /// <summary>
            /// Filter tree edited in place by the split pane and overwritten when a preset is
            /// applied.
            /// </summary>
            public readonly BGFilterFunctionRoot Root;
            /// <summary>
            /// When set, it replaces the whole default header: the presets GUI and all Clear/Apply
            /// buttons are skipped.
            /// </summary>
            public Action HeaderRowAction;
            /// <summary>
            /// Optional; the "Clear &amp; Close" button is drawn only when this is set.
            /// </summary>
            public Action OnClear;
            public Action OnApply;
            public BGEntityFilterPresets Presets;

            /// <summary>
            /// Only Root and Meta are fixed here; the callbacks and Presets are assigned afterwards
            /// by the caller.
            /// </summary>
            public FilterWindowContext(BGFilterFunctionRoot root, BGMetaEntity meta)
            {
                Root = root;
                Meta = meta;
            }
        }

        #endregion

        #region Fields

        #region private
        private BGFilterEditorWindow.FilterWindowContext filterContext;

        private BGSplitPaneFilter splitPane;
        BGEntityFilterPresetsMainGui presetsGui;
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Setting the context must happen before OnGUI draws anything useful, because it creates
        /// both splitPane and presetsGui.
        /// </summary>
        public FilterWindowContext FilterContext
        {
            set
            {
                filterContext = value;
                SetupUi();
                // The first callback loads the current preset into the edited filter, and the
                // second saves the edited filter into the current preset.
                presetsGui = new BGEntityFilterPresetsMainGui(filterContext.Presets ?? new BGEntityFilterPresets(filterContext.Meta.Id)
                    , () =>
                    {
                        // The preset is copied into the existing Root rather than replacing it, so
                        // the caller's reference stays valid; the split pane is then rebuilt so
                        // its tree reflects the copied structure.
                        var filterFunctionRoot = presetsGui.Presets.Current;
                        filterContext.Root.CopyFrom(filterFunctionRoot);
                        SetupUi();
                        filterContext.OnApply?.Invoke();
                    }
                    , () =>
                    {
                        var filterFunctionRoot = presetsGui.Presets.Current;
                        filterFunctionRoot.CopyFrom(filterContext.Root);
                    }
                );
            }
        }

        /// <summary>
        /// Any previous split pane is discarded along with its tree and right-pane selection.
        /// </summary>
        private void SetupUi()
        {
            // Height is re-evaluated on each call and leaves 30 pixels below the current layout
            // point.
            splitPane = new BGSplitPaneFilter(filterContext.Root, () => BGEditorUtility.CalcRestHeightAtPoint(this, 0f) - 30f) { Window = this };            
        }
        #endregion

        #region EditorWindow
        public void OnDestroy()
        {
            // Detaches the delete callback from the right pane before the window goes away.
            splitPane?.AssignRight(null);
        }

        public static void Show(FilterWindowContext filterContext)
        {
            // GetWindow reuses an open filter window if one exists, so a second Show replaces its
            // context.
            BGFilterEditorWindow win = GetWindow<BGFilterEditorWindow>();
            win.FilterContext = filterContext;
            win.Show();
        }

        private BGFilterEditorWindow()
        {
            titleContent = new GUIContent("Filter Editor");
        }

        private void OnGUI()
        {
            // After a domain reload the non-serialized context and pane are lost, so the user must
            // reopen the window.
            if (filterContext == null || splitPane ==null || filterContext.Root == null)
            {
                BGEditorUtility.UniformStyle(() => GUILayout.Label("Please, re-open this window, cause context was lost.", BGStyle.Attention));
                return;
            }

            BGEditorUtility.UniformStyle(() =>
            {
                try
                {

                    BGEditorUtility.Horizontal(BGStyle.TableBack, () =>
                    {
                        if (filterContext.HeaderRowAction != null)
                        {
                            filterContext.HeaderRowAction();
                            return;
                        }
                        presetsGui.Gui();

                        GUILayout.FlexibleSpace();
                        if (filterContext.OnClear != null && GUILayout.Button("Clear & Close", BGStyle.Button))
                        {
                            filterContext.OnClear();
                            Close();
                        }

                        // Both Apply buttons appear only when the caller supplied OnApply.
                        if (filterContext.OnApply != null)
                        {
                            if (GUILayout.Button("Apply", BGStyle.Button))
                            {
                                filterContext.OnApply();
                            }
                            if (GUILayout.Button("Apply & Close", BGStyle.Button))
                            {
                                filterContext.OnApply();
                                Close();
                            }
                        }




                    });
                    // Small gap between the header row and the split pane.
                    GUILayout.Space(2f);
                    splitPane.Gui();
                }
                catch (ExitGUIException)
                {
                    // The split pane calls GUIUtility.ExitGUI after structure changes; the window
                    // repaints so the new layout is drawn, then rethrows so Unity ends the GUI
                    // pass normally.
                    Repaint();
                    throw;
                }
            });
        }
        #endregion

    }
}
