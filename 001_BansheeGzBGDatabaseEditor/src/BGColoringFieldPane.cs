/*
 * Edits the coloring setting of the field selected in BGColoringFieldTree. The tree's selection
 * callback stores the field, or clears it when a meta node is picked. Gui draws the field's full
 * name with a popup of field coloring modes and, when a setting exists, the priority control and
 * the editor for that mode. Settings have two levels: a BGColoringModelFields container per meta,
 * keyed by MetaId, holds per-field settings keyed by field Id, and both levels are created on
 * demand. Every mode change marks the settings dirty and calls BGColoringWindow.InitAll.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringFieldPane : BGColoringCellPane
    {
        private readonly BGColoringFieldTree tree;
        /// <summary>
        /// Selected field, or null when nothing or a meta node is selected; Gui shows the prompt
        /// while it is null.
        /// </summary>
        private BGField field;

        public BGColoringFieldPane(BGColoringWindow window, BGColoringFieldTree tree) : base(window)
        {
            this.tree = tree;

            // Tree nodes are metas or fields; the as-cast yields null for a meta, which resets the
            // pane.
            tree.OnSelect = m =>
            {
                //init
                BGField f = m as BGField;
                if (f != null)
                {
                    this.field = f;
                }
                else
                {
                    this.field = null;
                }
            };
        }

        private void ShowMode()
        {
            // Either level may be missing: with no container for the meta, none of its fields has
            // a setting, and the popup shows NoColor.
            BGColoringModelFields metaSetting = BGColoringSettings.Model.GetFieldsSetting(field.MetaId);
            BGColoringModelField setting = null;
            if (metaSetting != null)
            {
                setting = metaSetting.GetFieldSetting(field.Id);
            }


            BGColoringModelField.BGColoringModeEnum prev = setting != null ? setting.Mode : BGColoringModelField.BGColoringModeEnum.NoColor;
            BGColoringModelField.BGColoringModeEnum current = (BGColoringModelField.BGColoringModeEnum)EditorGUILayout.EnumPopup(prev, BGStyle.Editor_MiniPopup);

            if (prev != current)
            {
                switch (current)
                {
                    case BGColoringModelField.BGColoringModeEnum.NoColor:
                        // The per-meta container is kept even when this was its last field
                        // setting.
                        if (metaSetting != null) metaSetting.RemoveFieldSetting(field.Id);
                        break;
                    case BGColoringModelField.BGColoringModeEnum.SolidColor:
                    case BGColoringModelField.BGColoringModeEnum.EnumValueBased:
                    case BGColoringModelField.BGColoringModeEnum.SingleRelationBased:
                    case BGColoringModelField.BGColoringModeEnum.Code:
                    case BGColoringModelField.BGColoringModeEnum.Graph:
                        // Ensures the container first and then the field setting inside it,
                        // reusing either one that already exists.
                        metaSetting = metaSetting ?? BGColoringSettings.Model.EnsureFieldsSetting(field.MetaId);
                        setting = setting ?? metaSetting.EnsureFieldSetting(field.Id);

                        switch (current)
                        {
                            //this needs color initialization
                            case BGColoringModelField.BGColoringModeEnum.SolidColor:
                                setting.Mode = current;
                                // A new solid color defaults to red at 20% alpha (1, 0, 0, .2),
                                // translucent over the row; it also overwrites any color a reused
                                // setting had.
                                setting.Color = new Color(1, 0, 0, .2f);
                                break;
                            //no init is needed
                            case BGColoringModelField.BGColoringModeEnum.EnumValueBased:
                            case BGColoringModelField.BGColoringModeEnum.SingleRelationBased:
                            case BGColoringModelField.BGColoringModeEnum.Code:
                            case BGColoringModelField.BGColoringModeEnum.Graph:
                                // These modes change only the mode and keep whatever other data a
                                // reused setting holds.
                                setting.Mode = current;
                                break;
                        }
                        break;
                }
                BGColoringSettings.MarkDirty();

                BGColoringWindow.InitAll();
            }
        }

        public override void Gui()
        {
            //------plain or no field
            if (field == null)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("<- Select a field");
                    GUILayout.FlexibleSpace();
                });
                return;
            }

            //---first line
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label(field.FullName);

                //mode button
                ShowMode();

                GUILayout.FlexibleSpace();
            });

            //---second line, if needed
            BGColoringModelFields metaSetting = BGColoringSettings.Model.GetFieldsSetting(field.MetaId);
            if (metaSetting == null) return;
            BGColoringModelField setting = metaSetting.GetFieldSetting(field.Id);
            if (setting == null) return;

            ShowPriority(setting);

            switch (setting.Mode)
            {
                case BGColoringModelField.BGColoringModeEnum.SolidColor:
                    Color color = EditorGUILayout.ColorField(new GUIContent("Color"), setting.Color);
                    // The setting is written and marked dirty only on an actual edit, because
                    // ColorField returns the unchanged color on every quiet frame.
                    if (setting.Color != color)
                    {
                        setting.Color = color;
                        BGColoringSettings.MarkDirty();
                    }
                    break;
                case BGColoringModelField.BGColoringModeEnum.EnumValueBased:
                    ShowEnumGui(setting, field.Meta);
                    break;
                case BGColoringModelField.BGColoringModeEnum.SingleRelationBased:
                    ShowRelationGui(setting, field.Meta);
                    break;
                case BGColoringModelField.BGColoringModeEnum.Code:
                    ShowProviderGui(setting);
                    break;
                case BGColoringModelField.BGColoringModeEnum.Graph:
                    ShowGraphGui(setting);
                    break;
            }
        }
    }
}
