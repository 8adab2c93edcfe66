/*
 * Edits the color rule for the enum constant selected in the left list. Selecting a constant sets
 * the Off/On toggle from whether the cell model already has a setting for it. Turning the toggle
 * On creates a setting with a default color, and Off removes it. Gui shows a color field only
 * while a setting exists.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringEnumPane : BGView
    {
        private readonly BGColoringModelCell model;
        private readonly BGButtonGroup group;
        /// <summary>
        /// Set only through the list's OnSelect; while it is null, Gui shows a prompt instead of
        /// the toggle.
        /// </summary>
        public Enum current;

        public BGColoringEnumPane(BGColoringEnumList list, BGColoringModelCell model)
        {
            this.model = model;
            group = new BGButtonGroup(new[] {new GUIContent("Off"), new GUIContent("On")}, new[] {60, 60},
                OnModeChange);
            list.OnSelect = @enum =>
            {
                current = @enum;
                if (current != null)
                {
                    // Index 0 is Off and 1 is On, matching the two buttons built above.
                    group.Current = model.EnumModelNotNull.GetEnumSetting(current) == null ? 0 : 1;
                }
            };
        }

        private void OnModeChange()
        {
            var value = group.Current;
            switch (value)
            {
                //off
                case 0:
                    model.EnumModelNotNull.RemoveEnumSetting(current);
                    break;

                //on
                case 1:
                    var settings = model.EnumModelNotNull.EnsureEnumSetting(current);
                    // New settings start as translucent red (alpha 0.2) until the user picks a
                    // color.
                    settings.Color = new Color(1, 0, 0, 0.2f);
                    BGColoringSettings.MarkDirty();
                    break;
            }
        }


        public override void Gui()
        {
            if (current == null)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("<- Select enum constant");
                    GUILayout.FlexibleSpace();
                });
            }
            else
            {
                group.Gui(-1);
                var settings = model.EnumModelNotNull.GetEnumSetting(current);
                if (settings != null)
                {
                    var color = EditorGUILayout.ColorField(new GUIContent("Color"), settings.Color);
                    // The color is written and MarkDirty is called only on an actual color change.
                    if (settings.Color != color)
                    {
                        settings.Color = color;
                        BGColoringSettings.MarkDirty();
                    }
                }
            }
        }
    }
}
