/*
 * Edits the meta coloring setting of the meta selected in BGColoringMetaList. The list's selection
 * callback stores the meta. Gui draws the meta's name with a popup of meta coloring modes and,
 * while the mode is SolidColor, a color field. Choosing NoColor removes the meta setting; choosing
 * SolidColor creates or reuses one and gives it a default color.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringMetaPane : BGView
    {
        private readonly BGListView<BGMetaEntity> list;
        /// <summary>
        /// Selected meta; while it is null, Gui shows the selection prompt.
        /// </summary>
        private BGMetaEntity meta;

        public BGColoringMetaPane(BGListView<BGMetaEntity> list)
        {
            this.list = list;

            list.OnSelect = m =>
            {
                //init
                meta = m;
            };

        }

        /// <summary>
        /// The popup starts at the stored mode, or NoColor without a setting; meta must be set,
        /// which Gui checks first.
        /// </summary>
        private void ShowMode()
        {
            BGColoringModelMeta setting = BGColoringSettings.Model.GetMetaSetting(meta.Id);

            BGColoringModelMeta.BGColoringModeEnum prev = setting != null ? setting.Mode : BGColoringModelMeta.BGColoringModeEnum.NoColor;
            BGColoringModelMeta.BGColoringModeEnum current = (BGColoringModelMeta.BGColoringModeEnum)EditorGUILayout.EnumPopup(prev, BGStyle.Editor_MiniPopup);
            if (prev != current)
            {
                switch (current)
                {
                    case BGColoringModelMeta.BGColoringModeEnum.NoColor:
                        BGColoringSettings.Model.RemoveMetaSetting(meta.Id);
                        break;
                    case BGColoringModelMeta.BGColoringModeEnum.SolidColor:
                        setting = setting ?? BGColoringSettings.Model.EnsureMetaSetting(meta.Id);
                        setting.Mode = BGColoringModelMeta.BGColoringModeEnum.SolidColor;
                        // Each switch to SolidColor resets the color to red at 20% alpha (1, 0, 0,
                        // .2), even when an existing setting is reused.
                        setting.Color = new Color(1, 0, 0, .2f);

                        BGColoringSettings.MarkDirty();
                        break;
                }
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
            BGColoringModelMeta setting = BGColoringSettings.Model.GetMetaSetting(meta.Id);
            if (setting == null || setting.Mode != BGColoringModelMeta.BGColoringModeEnum.SolidColor)
                return;

            Color color = EditorGUILayout.ColorField(new GUIContent("Color"), setting.Color);
            // Marks the settings dirty only when the user actually picked a different color.
            if (setting.Color != color)
            {
                setting.Color = color;
                BGColoringSettings.MarkDirty();
            }
        }
    }
}
