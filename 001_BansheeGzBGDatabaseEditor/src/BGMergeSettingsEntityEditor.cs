/*
 * Draws the IMGUI editor for entity merge settings: merge mode, a controller type name with a
 * status check, global add/remove/update flags, and a tree of metas and fields for per-meta
 * overrides. The constructor builds one TreeViewSettings that shares the same settings object and
 * filters, so every edit in either part writes straight into that object. Gui is called on each
 * editor pass and draws either bare or inside a tab panel. The tree's ItemUi draws one row per
 * meta or field, and any change to the structure calls GUIUtility.ExitGUI to end the current GUI
 * pass.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeSettingsEntityEditor
    {
        private readonly BGMergeSettingsEntity settings;
        private readonly TreeViewSettings typesTree;

        /// <summary>
        /// A null metaFilter or fieldFilter lets every meta or field through; a filter that returns
        /// false shows that row as unavailable with no controls.
        /// </summary>
        public BGMergeSettingsEntityEditor(BGMergeSettingsEntity settings, Predicate<BGMetaEntity> metaFilter = null, Predicate<BGField> fieldFilter = null)
        {
            this.settings = settings;

            // IncludeFields makes fields show up as child rows under each meta, which ItemUi
            // relies on to draw its field branch.
            typesTree = new TreeViewSettings(settings, metaFilter, fieldFilter, new BGTreeViewMeta.TreeConfig
            {
                IncludeFields = true,
            })
            {
                UseScrollView = false,
            };
        }

        /// <summary>
        /// When true, Gui draws the controls without the surrounding tab panel.
        /// </summary>
        public bool HideHeader;
        /// <summary>
        /// When true, the controller status report gets an extra section for the SaveLoad addon
        /// version controller.
        /// </summary>
        public bool CheckSaveLoadAddonVersionController;

        public BGMergeSettingsEntity Settings => settings;
        internal TreeViewSettings TypesTree => typesTree;

        public void Gui()
        {
            if (HideHeader)
            {
                GuiInternal();
                return;
            }
            BGEditorUtility.TabPanel("Merge settings", GuiInternal);
        }

        private void GuiInternal()
        {
            using (BGUsingEditor.LabelWidth(200))
            {
                BGEditorUtility.Horizontal(() =>
                {
                    // The type name is stored as typed; it is only resolved when Check status is
                    // pressed.
                    settings.ControllerType = EditorGUILayout.TextField(new GUIContent("Controller Type", "Controller Type is C# class, which allows row level control for merging operation"), settings.ControllerType, BGStyle.Editor_textField);
                    if (BGEditorUtility.Button("Check status", 110)) CheckControllerStatus();
                });
                settings.Mode = (BGMergeModeEnum)EditorGUILayout.EnumPopup("Merge Mode", settings.Mode, BGStyle.Editor_MiniPopup);

                // In Type mode the global flags and the whole tree are greyed out, but their
                // stored values are kept.
                using (BGUsingEditor.DisableGUI(settings.Mode == BGMergeModeEnum.Type))
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label("Global parameters", 200);

                        settings.AddMissing = GUILayout.Toggle(settings.AddMissing, "Add missing entities", BGStyle.Editor_Toggle);
                        GUILayout.Space(8f);
                        settings.RemoveOrphaned = GUILayout.Toggle(settings.RemoveOrphaned, "Remove orphaned entities", BGStyle.Editor_Toggle);
                        GUILayout.Space(8f);
                        settings.UpdateMatching = GUILayout.Toggle(settings.UpdateMatching, "Update matching entities", BGStyle.Editor_Toggle);

                        GUILayout.FlexibleSpace();
                    });

                    typesTree.Gui();
                }
            }
        }

        /// <summary>
        /// Builds a multi-line text report and shows it in an info dialog. With a blank type name,
        /// controllerType stays null, so the first line says the name is not set and every
        /// interface line reads not implemented.
        /// </summary>
        private void CheckControllerStatus()
        {
            var report = "";

            Type controllerType = null;
            if (string.IsNullOrWhiteSpace(settings.ControllerType)) report = "Controller type name is not set!";
            else
            {
                controllerType = BGUtil.GetType(settings.ControllerType);
                report = controllerType == null
                    ? "Error: controller type " + settings.ControllerType + " can not be found!"
                    : "Success: controller type is found!";
            }

            // Each entry becomes one numbered report line, starting from 0.
            Type[] types =
            {
                typeof(BGMergeSettingsEntity.IMergeReceiver),
                typeof(BGMergeSettingsEntity.IAddMissingReceiver),
                typeof(BGMergeSettingsEntity.IRemoveOrphanedReceiver),
                typeof(BGMergeSettingsEntity.IUpdateMatchingReceiver),
                typeof(BGMergeSettingsEntity.IUpdateMatchingFieldReceiver),
                typeof(BGMergeSettingsEntity.ISaveLoadAddonSavedEntityFilter),
                typeof(BGMergeSettingsEntity.ICopyValueProcessor),
            };
            for (var i = 0; i < types.Length; i++)
            {
                var interfaceType = types[i];
                // Produces lines such as "0) IMergeReceiver: " followed by the result.
                report += Environment.NewLine + i + ") " + interfaceType.Name + ": ";
                // IsAssignableFrom is true when the controller class implements the interface,
                // directly or through a base type.
                if (controllerType != null && interfaceType.IsAssignableFrom(controllerType)) report += "IMPLEMENTED!";
                else report += " not implemented";
            }

            if (CheckSaveLoadAddonVersionController)
            {
                report += Environment.NewLine;
                report += Environment.NewLine;
                report += "SaveLoad addon builtin controller status: ";
                // The provider is built against BGRepo.I rather than against the repo being
                // edited.
                var provider = new BGSaveLoadAddonVersionHandler.VersionProvider(BGRepo.I);
                var error = provider.Error;
                // Checks run in order and the first failure wins: a provider error, then settings
                // that leave out SYS_PROPERTY or its fields, and only then the count of affected
                // metas.
                if (error != null)
                {
                    report += " error, " + error;
                }
                else if (!provider.AreSettingsOk(settings))
                {
                    report += " error, meta SYS_PROPERTY (or its fields) is not included into settings";
                }
                else
                {
                    var providers = BGSaveLoadAddonVersionHandler.GetProviders(BGRepo.I, settings);
                    report += "ok! " + providers.Count + " metas affected";
                }
            }

            BGEditorUtility.ShowInfo(report, true);
        }

        /// <summary>
        /// Internal so that code using TypesTree can reach it; it draws the per-meta and per-field
        /// override rows.
        /// </summary>
        internal class TreeViewSettings : BGTreeViewMeta
        {
            /// <summary>
            /// Labels and tooltips, filled through BGEditorUtility.Assign at the start of every
            /// ItemUi call.
            /// </summary>
            GUIContent addMissingContent;
            GUIContent removeOrphanedContent;
            GUIContent updateMatchingContent;
            GUIContent addCustomContent;
            GUIContent removeCustomContent;
            GUIContent includeFieldContent;
            GUIContent choseFieldContent;

            private readonly BGMergeSettingsEntity settings;
            private readonly Predicate<BGMetaEntity> metaFilter;
            private readonly Predicate<BGField> fieldFilter;

            public TreeViewSettings(BGMergeSettingsEntity settings, Predicate<BGMetaEntity> metaFilter, Predicate<BGField> fieldFilter, TreeConfig config) : base(config)
            {
                this.settings = settings;
                this.metaFilter = metaFilter;
                this.fieldFilter = fieldFilter;

                // The header draws its two buttons over the label's rect: Expand All starts at x+5
                // and is 80 wide, ending at x+85, and Collapse All starts at x+90, leaving a
                // 5-pixel gap between them.
                CustomHeader = () =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        GUILayout.Label("Merge settings", BGStyle.CellHeader);

                        var rect = GUILayoutUtility.GetLastRect();
                        var toolButton = new Rect(rect) {x = rect.x + 5, width = 80, height = 16, y = rect.y + 2};
                        if (GUI.Button(toolButton, "Expand All", BGStyle.Button))
                        {
                            foreach (var treeRoot in Roots) treeRoot.Collapsed = false;
                            // Collapsing or expanding changes how many rows the pass draws, so
                            // ExitGUI ends the pass before the rest of the layout runs against the
                            // old row set.
                            GUIUtility.ExitGUI();
                        }
                        toolButton = new Rect(rect) {x = rect.x + 90, width = 82, height = 16, y = rect.y + 2};
                        if (GUI.Button(toolButton, "Collapse All", BGStyle.Button))
                        {
                            foreach (var treeRoot in Roots) treeRoot.Collapsed = true;
                            GUIUtility.ExitGUI();
                        }
                    });
                };
            }

            /// <summary>
            /// Called once for each visible tree row; obj is either a meta or, in every other case,
            /// a field.
            /// </summary>
            protected override void ItemUi(BGMetaObject obj, GUIStyle guiStyle, bool isCurrent)
            {
                BGEditorUtility.Assign(ref addMissingContent, () => new GUIContent("Add missing", "If Destination Repo does not have some entities of Source Repo, these entities are considered to be missing and can be added to Destination Repo"));
                BGEditorUtility.Assign(ref removeOrphanedContent, () => new GUIContent("Remove orphaned", "If Destination Repo has some entities, that does not exist in Source Repo, these entities are considered to be orphaned and can be removed from Destination Repo"));
                BGEditorUtility.Assign(ref updateMatchingContent, () => new GUIContent("Update matching", "If Destination Repo has the same entities, that exist in Source Repo, these entities are considered to be matching and can be updated in Destination Repo"));
                BGEditorUtility.Assign(ref addCustomContent, () => new GUIContent("Create custom settings", "Create custom settings for this particular meta, which will override common settings"));
                BGEditorUtility.Assign(ref removeCustomContent, () => new GUIContent("Remove custom settings", "Remove custom settings for this particular meta"));
                BGEditorUtility.Assign(ref includeFieldContent, () => new GUIContent("Include", "Include or exclude this particular field to/from merging. 'Update matching' should be enabled for this option to work"));
                BGEditorUtility.Assign(ref choseFieldContent, () => new GUIContent("Choose fields to update", "Chose which fields should be included. 'Update matching' should be enabled for this option to work"));
                var guiStyleField = BGStyle.Cell;
                var guiStyleMeta = BGStyle.CellLB;
                var guiStyleIncluded = BGStyle.CellIncluded;
                var guiStyleToggle = BGStyle.CellToggleLB;

                var meta = obj as BGMetaEntity;
                if (meta != null)
                {
                    // A meta rejected by the filter is drawn with the plain style and a "[not
                    // available]" label, and returns before any controls are drawn.
                    var notAllowed = metaFilter != null && !metaFilter(meta);
                    var style = !notAllowed && settings.IsMetaIncluded(meta.Id) ? guiStyleIncluded : guiStyleMeta;
                    GUILayout.Label("Meta [" + meta.DisplayName + "] " + meta.Name, style, GUILayout.ExpandWidth(true), GUILayout.Height(BGEditorUtility.MinRowHeight));

                    if (notAllowed)
                    {
                        GUILayout.Label(" [not available]", style, BGEditorUtility.MinRowHeightOption);
                        return;
                    }

                    // Metas with custom settings get their own three toggles plus the field
                    // chooser; metas without them get only the button that creates them.
                    if (settings.Has(meta.Id))
                    {
                        var metaSettings = settings.GetSettings(meta.Id);
                        metaSettings.AddMissing = GUILayout.Toggle(metaSettings.AddMissing, addMissingContent, guiStyleToggle, GUILayout.Height(BGEditorUtility.MinRowHeight));
                        metaSettings.RemoveOrphaned = GUILayout.Toggle(metaSettings.RemoveOrphaned, removeOrphanedContent, guiStyleToggle, GUILayout.Height(BGEditorUtility.MinRowHeight));
                        metaSettings.UpdateMatching = GUILayout.Toggle(metaSettings.UpdateMatching, updateMatchingContent, guiStyleToggle, GUILayout.Height(BGEditorUtility.MinRowHeight));
                        // Choosing fields is disabled unless matching updates are on for this
                        // meta, because the field list only applies to updates.
                        using (BGUsingEditor.DisableGUI(!settings.IsUpdatingMatching(meta.Id)))
                        {
                            metaSettings.UseIncludedFields = GUILayout.Toggle(metaSettings.UseIncludedFields, choseFieldContent, guiStyleToggle, GUILayout.Height(BGEditorUtility.MinRowHeight));
                        }

                        if (GUILayout.Button(removeCustomContent, BGStyle.CellButton, GUILayout.Width(160f), GUILayout.Height(BGEditorUtility.MinRowHeight)))
                        {
                            // Removing or adding custom settings changes which controls the row
                            // draws, hence ExitGUI right after.
                            settings.Remove(meta.Id);
                            GUIUtility.ExitGUI();
                        }
                    }
                    else
                    {
                        if (GUILayout.Button(addCustomContent, BGStyle.CellButton, GUILayout.Width(160f), GUILayout.Height(BGEditorUtility.MinRowHeight)))
                        {
                            settings.Ensure(meta.Id, false);
                            GUIUtility.ExitGUI();
                        }
                    }
                }
                else
                {
                    const string unsupported = "[not supported]";
                    const string notAvailable = " [not available]";
                    var unavailable = false;
                    var field = (BGField) obj;
                    // The meta filter is checked first and fieldFilter only when the meta passes.
                    // If the meta passes but the field is rejected, unavailable is true and the
                    // label reads "[not supported]"; if the meta is rejected, it reads " [not
                    // available]".
                    var notAllowed = metaFilter != null && !metaFilter(field.Meta);
                    if (!notAllowed)
                    {
                        var notSupported = fieldFilter != null && !fieldFilter(field);
                        unavailable = notSupported;
                        notAllowed = notSupported;
                    }

                    var style = !notAllowed && settings.IsFieldIncluded(field) ? guiStyleIncluded : guiStyleField;

                    GUILayout.Label("Field: [" + field.DisplayName + "] " + obj.Name, style, GUILayout.ExpandWidth(true), GUILayout.Height(BGEditorUtility.MinRowHeight));

                    if (notAllowed)
                    {
                        GUILayout.Label(unavailable?unsupported:notAvailable, style, GUILayout.Height(BGEditorUtility.MinRowHeight));
                        return;
                    }

                    // The include toggle appears only when the field's meta has custom settings
                    // and UseIncludedFields is on; otherwise the row is just a label.
                    if (settings.Has(field.MetaId))
                    {
                        var metaSettings = settings.GetSettings(field.Meta.Id);
                        if (metaSettings.UseIncludedFields)
                        {
                            var included = metaSettings.HasField(field.Id);
                            using (BGUsingEditor.DisableGUI(!settings.IsUpdatingMatching(field.MetaId)))
                            {
                                var includedNew = GUILayout.Toggle(included, includeFieldContent, guiStyleToggle, GUILayout.Width(100f), GUILayout.Height(BGEditorUtility.MinRowHeight));
                                // Only a real change edits the field list, so redrawing an
                                // unchanged toggle never adds or removes anything.
                                if (includedNew != included)
                                {
                                    if (includedNew) metaSettings.AddField(field.Id);
                                    else metaSettings.RemoveField(field.Id);

                                    GUIUtility.ExitGUI();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
