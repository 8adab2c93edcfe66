/*
 * Draws the modding addon's pane, which holds two flags and, when cell protection is on, a tree of
 * metas and their fields for editing protection settings. A meta row shows whether it has settings
 * and lets the user add or remove them, along with its add, delete and edit locks. A field row
 * shows a five-way setting, and that setting can be changed only once its meta has settings.
 * Structural edits end the current GUI pass so that the tree is not laid out against data that
 * changed part-way through drawing.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneModding : BGAddonPane<BGAddonModding>
    {
        /// <summary>
        /// Created on first use and then kept, together with the RepoProtection instance it was
        /// given at creation.
        /// </summary>
        private TreeViewDataProtection tree;

        public BGPaneModding()
        {
            UseScrollView = false;
        }

        protected override string Description => "Addon adds support for modding.";
        protected override string HelpUrl => "http://www.bansheegz.com/BGDatabase/Addons/Modding/";

        protected override void GuiEnabled(BGAddonModding addon)
        {
            BGEditorUtility.Toggle("In builds only", addon.InBuildsOnly,  b => addon.InBuildsOnly = b);
            // After the flag changes, the callback ends the GUI pass because the tree below
            // appears or disappears.
            BGEditorUtility.Toggle("Enable data protection", addon.EnableCellProtection, b =>
            {
                addon.EnableCellProtection = b;
                BGEditorUtility.ExitGui();
            });
            if (addon.EnableCellProtection)
            {
                // The tree lists fields as well as metas, and its height is five minimum rows less
                // than the split pane.
                tree ??= new TreeViewDataProtection(addon.RepoProtection, new BGTreeViewMeta.TreeConfig {IncludeFields = true}) {HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 5};
                tree.Gui();
            }
        }

        /// <summary>
        /// Tree view whose rows edit BGModdingRepoProtection: meta rows edit the meta-level locks,
        /// and field rows edit per-field edit protection.
        /// </summary>
        private class TreeViewDataProtection : BGTreeViewMeta
        {
            private readonly BGModdingRepoProtection repoProtection;

            public TreeViewDataProtection(BGModdingRepoProtection repoProtection, TreeConfig config) : base(config)
            {
                this.repoProtection = repoProtection;
                // The header draws a label and then places two buttons over the label's own
                // rectangle, obtained from GetLastRect.
                CustomHeader = () =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        GUILayout.Label("Data protection settings", BGStyle.CellHeader);
                        Rect toolBarRect = GUILayoutUtility.GetLastRect();
                        
                        // The buttons sit side by side: Expand All starts at x+5 and is 80 wide,
                        // and Collapse All starts at x+90 and is 82 wide.
                        if (GUI.Button(new Rect(toolBarRect) {x      = toolBarRect.x + 5,      width = 80, height = 16, y = toolBarRect.y + 2}, "Expand All",   BGStyle.Button))
                        {
                            // Only root nodes are changed; the collapsed state of child nodes is
                            // left as it is.
                            foreach (BGTreeNode<BGMetaObject> node in Roots)
                            {
                                node.Collapsed = false;
                            }
                            // Unity's ExitGUI aborts the rest of this GUI pass, so the next pass
                            // lays out the tree with its new collapsed state.
                            GUIUtility.ExitGUI();
                        }


                        if (GUI.Button(new Rect(toolBarRect) {x      = toolBarRect.x + 90,      width = 82, height = 16, y = toolBarRect.y + 2}, "Collapse All", BGStyle.Button))
                        {
                            foreach (BGTreeNode<BGMetaObject> node in Roots)
                            {
                                node.Collapsed = true;
                            }
                            GUIUtility.ExitGUI();
                        }
                    });
                };
            }

            /// <summary>
            /// Each row is either a BGMetaEntity or a BGField; anything that is not a meta is cast
            /// to BGField.
            /// </summary>
            protected override void ItemUi(BGMetaObject obj, GUIStyle guiStyle, bool isCurrent)
            {
                GUIStyle cell = BGStyle.Cell;
                GUIStyle cellIncluded = BGStyle.CellIncluded;
                GUIStyle cellToggle = BGStyle.CellToggleLB;
                if (obj is BGMetaEntity meta)
                {
                    BGModdingMetaProtection metaSettings = repoProtection.Get(meta.Id);
                    // A meta label is highlighted only when it has settings and ProtectedAny is
                    // true.
                    GUIStyle style = metaSettings != null && metaSettings.ProtectedAny ? cellIncluded : cell;
                    GUILayout.Label("Meta [" + meta.DisplayName + ("] " + meta.Name), style, GUILayout.ExpandWidth(true), BGEditorUtility.MinRowHeightOption);

                    if (metaSettings != null)
                    {
                        // Each of these toggles calls its setter only when the user changes the
                        // value.
                        FieldToggle(metaSettings.AddDisabled, "Adding disabled", "Turn it on to prevent adding new rows while delta mode is on. This parameter is final and can not be overriden.", b => metaSettings.AddDisabled = b);

                        FieldToggle(metaSettings.DeleteDisabled, "Deleting disabled",
                            "Turn it on to prevent deleting of existing rows while delta mode is on. You can override this setting at row level by marking individual rows as deletable/not deletable", b => metaSettings.DeleteDisabled = b);

                        FieldToggle(metaSettings.EditDisabled, "Editing disabled",
                            "Turn it on to prevent editing of existing rows while delta mode is on. You can override this setting at field/row/cell levels by marking individual fields/rows/cells as editable/non editable",
                            b => metaSettings.EditDisabled = b);
                        // Removing or adding meta settings changes the row's layout, so the GUI
                        // pass is ended right after each change.
                        if (GUILayout.Button(new GUIContent("Remove", "Remove custom settings for this meta"), BGStyle.CellButton, GUILayout.Width(80), BGEditorUtility.MinRowHeightOption))
                        {
                            repoProtection.Remove(meta.Id);
                            GUIUtility.ExitGUI();
                        }
                    }
                    else if (GUILayout.Button(new GUIContent("Add", "Add custom settings for this meta"), BGStyle.CellButton, GUILayout.Width(80), BGEditorUtility.MinRowHeightOption))
                    {
                        repoProtection.Ensure(meta.Id);
                        GUIUtility.ExitGUI();
                    }
                }
                else
                {
                    BGField field = (BGField) obj;

                    // Field settings are stored under the field's meta, so a meta without settings
                    // yields Inherited below.
                    BGModdingMetaProtection metaModding = repoProtection.Get(field.MetaId);

                    BGModdingRepoProtection.FieldSettingEnum fieldToggle = metaModding?.GetFieldEdit(field.Id) ?? BGModdingRepoProtection.FieldSettingEnum.Inherited;

                    BGModdingRepoProtection.FieldSettingEnum rowToggle = repoProtection.GetFieldEdit(field.MetaId, field.Id);
                    GUIStyle guiStyleF;
                    // Label style by field setting: Inherited follows the meta's EditDisabled
                    // flag, the two Protected values use the plain cell style, and the two
                    // NotProtected values use the highlighted style.
                    switch (fieldToggle)
                    {
                        case BGModdingRepoProtection.FieldSettingEnum.Inherited:
                            guiStyleF = metaModding != null  && metaModding.EditDisabled ? cellIncluded : cell;
                            break;
                        case BGModdingRepoProtection.FieldSettingEnum.Protected:
                        case BGModdingRepoProtection.FieldSettingEnum.ProtectedHight:
                            guiStyleF = cell;
                            break;
                        case BGModdingRepoProtection.FieldSettingEnum.NotProtected:
                        case BGModdingRepoProtection.FieldSettingEnum.NotProtectedHight:
                            guiStyleF = cellIncluded;
                            break;
                        default:
                            throw new System.Exception("This can not be!");
                    }

                    GUILayout.Label("Field: [" + field.DisplayName + "] " + obj.Name, guiStyleF, GUILayout.ExpandWidth(true), BGEditorUtility.MinRowHeightOption);
                    // Without meta settings there is nowhere to store a field setting, so only a
                    // hint is shown and no toggles are drawn.
                    if (metaModding == null)
                    {
                        GUILayout.Label("[create settings for the meta first]", guiStyleF, GUILayout.Width(200), BGEditorUtility.MinRowHeightOption);
                        return;
                    }

                    //inherited 
                    FieldToggle(fieldToggle, BGModdingRepoProtection.FieldSettingEnum.Inherited, "Inherited", metaModding, field.Id, 80);

                    //on
                    FieldToggle(fieldToggle, BGModdingRepoProtection.FieldSettingEnum.Protected, "Enabled", metaModding, field.Id, 80);

                    //on all
                    FieldToggle(fieldToggle, BGModdingRepoProtection.FieldSettingEnum.ProtectedHight, "Enabled (high)", metaModding, field.Id, 110);

                    //off
                    FieldToggle(fieldToggle, BGModdingRepoProtection.FieldSettingEnum.NotProtected, "Disabled", metaModding, field.Id, 80);

                    //off all
                    FieldToggle(fieldToggle, BGModdingRepoProtection.FieldSettingEnum.NotProtectedHight, "Disabled (high)", metaModding, field.Id, 110);
                }
            }

            /// <summary>
            /// Shared checkbox for the meta-level flags; the setter is called only when the toggle
            /// result differs from the current value.
            /// </summary>
            private static void FieldToggle(bool value, string message, string tooltip, System.Action<bool> setter)
            {
                bool set = GUILayout.Toggle(value, new GUIContent(message, tooltip), BGStyle.CellToggleLB, BGEditorUtility.MinRowHeightOption);
                if (set != value)
                {
                    setter(set);
                }
            }

            /// <summary>
            /// These five toggles act as a radio group. Each one shows as checked only when
            /// currentValue equals its own setting. A click that unchecks the active option goes to
            /// ExitOkIf with a hint to pick another toggle, and checking a different option stores
            /// that setting for the field through SetFieldEdit.
            /// </summary>
            private static void FieldToggle(BGModdingRepoProtection.FieldSettingEnum currentValue, BGModdingRepoProtection.FieldSettingEnum setting, string message,
                BGModdingMetaProtection moddingMetaSettings, BGId fieldId, int width)
            {
                bool value = currentValue == setting;
                bool set = GUILayout.Toggle(value, new GUIContent(message), BGStyle.CellToggleLB, GUILayout.Width(width), BGEditorUtility.MinRowHeightOption);
                if (set == value)
                    return;

                BGEditorUtility.ExitOkIf(!set, "Select other field's toggles to change this value");
                moddingMetaSettings.SetFieldEdit(fieldId, setting);
            }
        }
    }
}
