/*
 * Edits the entity coloring setting of the meta selected in the entity-coloring list. The list's
 * selection callback stores the meta. Gui then draws the meta's name with a mode popup and, when a
 * setting exists, the priority control and the editor for that mode inherited from
 * BGColoringCellPane. Changing the mode creates, updates or removes the setting in
 * BGColoringSettings.Model, marks the settings dirty and calls BGColoringWindow.InitAll.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringEntityMetaPane : BGColoringCellPane
    {
        private readonly BGListView<BGMetaEntity> list;
        /// <summary>
        /// Selected meta; while it is null, Gui shows the selection prompt instead of any controls.
        /// </summary>
        private BGMetaEntity meta;

        public BGColoringEntityMetaPane(BGListView<BGMetaEntity> list, BGColoringWindow window) : base(window)
        {
            this.list = list;

            // Assigning OnSelect replaces any earlier handler, making this pane the receiver of
            // the list's selection.
            list.OnSelect = m =>
            {
                //init
                meta = m;
            };
        }

        /// <summary>
        /// The popup starts at the stored mode, or NoColor when there is no setting; meta must be
        /// non-null, which Gui checks before calling.
        /// </summary>
        private void ShowMode()
        {
            BGColoringModelEntity setting = BGColoringSettings.Model.GetEntitySetting(meta.Id);

            BGColoringModelEntity.BGColoringModeEnum prev = setting != null ? setting.Mode : BGColoringModelEntity.BGColoringModeEnum.NoColor;
            BGColoringModelEntity.BGColoringModeEnum current = (BGColoringModelEntity.BGColoringModeEnum)EditorGUILayout.EnumPopup(prev, BGStyle.Editor_MiniPopup);

            // The model changes only when the user picks a different mode, so redraws without a
            // change leave it untouched.
            if (prev != current)
            {
                switch (current)
                {
                    case BGColoringModelEntity.BGColoringModeEnum.NoColor:
                        // Choosing NoColor deletes the setting; Gui reads the setting again right
                        // after ShowMode, so the detail controls vanish in the same pass.
                        BGColoringSettings.Model.RemoveEntitySetting(meta.Id);
                        break;
                    case BGColoringModelEntity.BGColoringModeEnum.EnumValueBased:
                    case BGColoringModelEntity.BGColoringModeEnum.SingleRelationBased:
                    case BGColoringModelEntity.BGColoringModeEnum.Code:
                    case BGColoringModelEntity.BGColoringModeEnum.Graph:
                        // An existing setting is reused and only its mode switched; otherwise one
                        // is created, so moving between two coloring modes keeps the rest of the
                        // setting's data.
                        setting = setting ?? BGColoringSettings.Model.EnsureEntitySetting(meta.Id);
                        setting.Mode = current;

                        BGColoringSettings.MarkDirty();
                        break;
                }
                BGColoringSettings.MarkDirty();

                BGColoringWindow.InitAll();
            }
        }

        public override void Gui()
        {
            //------plain or no meta
            if (meta == null)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("<- Select a meta");
                    GUILayout.FlexibleSpace();
                });
                return;
            }

            //---first line
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label(meta.Name);

                //mode button
                ShowMode();

                GUILayout.FlexibleSpace();
            });

            //---second line, if needed
            BGColoringModelEntity setting = BGColoringSettings.Model.GetEntitySetting(meta.Id); ;
            if (setting == null) return;

            ShowPriority(setting);

            switch (setting.Mode)
            {
                case BGColoringModelEntity.BGColoringModeEnum.EnumValueBased:
                    ShowEnumGui(setting, meta);
                    break;
                case BGColoringModelEntity.BGColoringModeEnum.SingleRelationBased:
                    ShowRelationGui(setting, meta);
                    break;
                case BGColoringModelEntity.BGColoringModeEnum.Code:
                    ShowProviderGui(setting);
                    break;
                case BGColoringModelEntity.BGColoringModeEnum.Graph:
                    ShowGraphGui(setting);
                    break;
            }
        }
    }
}
