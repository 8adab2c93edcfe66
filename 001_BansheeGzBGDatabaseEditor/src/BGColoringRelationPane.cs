/*
 * Edits one row of BGColoringRelationList within a cell model's relation-based coloring. The
 * list's selection callback maps the row to an id and syncs an Off/On button group with whether a
 * relation setting exists for that id. Clicking the group removes or creates the setting, and
 * while a setting exists Gui shows a color field for it.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringRelationPane : BGView
    {
        private readonly BGColoringModelCell model;
        private readonly BGButtonGroup group;
        /// <summary>
        /// Id of the selected row: the entity's id, NoValueId for the placeholder row, or empty
        /// when nothing usable is selected.
        /// </summary>
        private BGId currentId;

        public BGColoringRelationPane(BGColoringRelationList list, BGColoringModelCell model)
        {
            this.model = model;

            group = new BGButtonGroup(new[] { new GUIContent("Off"), new GUIContent("On") }, new[] { 60, 60 }, OnModeChange);

            list.OnSelect = m =>
            {
                //init
                BGEntity entity = (m as BGEntity);
                if (entity != null) currentId = entity.Id;
                else if (m == BGColoringRelationList.NoValue) currentId = BGCellColorRendererRelation.NoValueId;
                else currentId = BGId.Empty;

                // The buttons are synced only for a non-empty id; for an empty one Gui shows the
                // prompt instead.
                if (currentId.IsEmpty == false)
                {
                    BGColoringModelCell.BGColoringModelRelationBased setting = model.RelationModelNotNull.GetRelationSetting(currentId);
                    group.Current = setting != null ? 1 : 0;
                }
            };
        }

        /// <summary>
        /// Callback from the button group; index 0 is Off and 1 is On.
        /// </summary>
        private void OnModeChange()
        {
            int newMode = group.Current;
            switch (newMode)
            {
                case 0:
                    model.RelationModelNotNull.RemoveRelationSetting(currentId);
                    break;
                case 1:
                    BGColoringModelCell.BGColoringModelRelationBased entityBased = model.RelationModelNotNull.EnsureRelationSetting(currentId);
                    // Turning On sets red at 20% alpha, replacing the color of any setting that
                    // EnsureRelationSetting returns.
                    entityBased.Color = new Color(1, 0, 0, .2f);

                    BGColoringSettings.MarkDirty();
                    break;
            }
        }

        public override void Gui()
        {
            if (currentId.IsEmpty)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("<- Select entity");
                    GUILayout.FlexibleSpace();
                });
                return;
            }

            //---first line
            //mode button
            group.Gui();

            // Read after the buttons are drawn, so the color field reflects the setting's current
            // state.
            BGColoringModelCell.BGColoringModelRelationBased setting = model.RelationModelNotNull.GetRelationSetting(currentId);

            if (setting != null)
            {
                Color color = UnityEditor.EditorGUILayout.ColorField(new GUIContent("Color"), setting.Color);
                if (setting.Color != color)
                {
                    setting.Color = color;
                    BGColoringSettings.MarkDirty();
                }
            }
        }
    }
}
