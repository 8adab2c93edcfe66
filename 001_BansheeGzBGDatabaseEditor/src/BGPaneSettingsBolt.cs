/*
 * Edits the settings for generating Visual Scripting units, held in
 * BGSettingsEditor.Model.CodeGenBolt, inside a scroll view. The source file, unit category and
 * target platform are edited through the shared BGPaneSettingsCodeGen helpers. Each change is
 * written to the model, and BGSettingsEditor.FireChange is raised where this code calls it.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneSettingsBolt : BGVerticalPane, BGSettingsViewI
    {
        private readonly BGScrollView.DefaultScrollView scrollView;
        private readonly BGButtonGroup target;

        public BGPaneSettingsBolt()
        {
            // The widths 100, 150 and 90 pair with the three labels in order.
            target = new BGButtonGroup(new[] {new GUIContent("Infer platform", "Infer platform means Bolt for Unity 2018-2020 and VisualScripting for Unity >= 2021 "), new GUIContent("Unity Visual Scripting", "New Unity scripting package for Unity 2021"),  new GUIContent("Bolt (legacy)", "Bolt for Unity 2018-2020")}, new[] {100, 150, 90},
                () =>
                {
                    var boltModel = BGSettingsEditor.Model.CodeGenBolt;
                    // The group's current value is cast straight to BoltCodeGenTarget, so the
                    // button order has to line up with that enum's order.
                    boltModel.TargetPlatform = (BGCodeGenBoltModel.BoltCodeGenTarget)target.Current;
                    BGSettingsEditor.FireChange();
                });
            
            scrollView = new BGScrollView.DefaultScrollView(() =>
            {
                GUILayout.Space(8);

                // The model is fetched on every draw pass rather than stored in a field.
                var boltModel = BGSettingsEditor.Model.CodeGenBolt;
                BGPaneSettingsCodeGen.EditSettings("Visual Scripting units", boltModel, () =>
                {
                    BGPaneSettingsCodeGen.EditSourceFile(boltModel.SourceFile, s => boltModel.SourceFile = s);
                    BGSettingsEditor.TextField(new GUIContent("Unit Category", "Unit category for Visual Scripting Units Browser"), boltModel.UnitCategory, s => boltModel.UnitCategory = s);
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label(new GUIContent("Target platform", "'Infer platform' means Bolt for Unity 2018-2020 and VisualScripting for Unity >= 2021"),(int) EditorGUIUtility.labelWidth);
                        // Shows the platform the model calculates, so when "Infer platform" is
                        // chosen the resolved target is visible next to the buttons.
                        BGEditorUtility.Label(boltModel.CalculatedTargetPlatform.ToString(), 120);
                        GUILayout.Space(12);

                        target.Gui();
                        
                        GUILayout.FlexibleSpace();
                    });
                }, () =>
                {
                    // Pins GeneratorClass to the units generator. It compares first, so FireChange
                    // is raised only when the stored name actually differs.
                    if (String.Equals(boltModel.GeneratorClass, "BansheeGz.BGDatabase.Editor.BGBoltUnitsGenerator")) return;
                    boltModel.GeneratorClass = "BansheeGz.BGDatabase.Editor.BGBoltUnitsGenerator";
                    BGSettingsEditor.FireChange();
                });
            }, true, true);
            
            // The scroll view is wrapped in a view and added as this vertical pane's content.
            Add(new BGView.DefaultView(() =>
            {
                scrollView.Gui();
            }));
        }

        public int Order => 10;

        public String Name => "Visual Scripting (ex-Bolt)";
    }
}
