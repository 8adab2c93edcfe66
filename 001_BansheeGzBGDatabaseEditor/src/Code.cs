/*
 * Adds the code generation addon to the editor. The manager returns a pane whose Settings tab
 * draws one field per generator option, and each field writes its edit straight back to the addon
 * through a setter lambda. A Check button walks every meta and field of the live repo, resolves
 * the generated type and property names through the addon and reflection, and stops at the first
 * one it cannot find. The result is reported through the editor exit helpers, and failures are
 * also logged.
 */
using System;
using System.Reflection;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAddonManagerCodeGen : BGAddonManagerA
    {
        public override BGView GetView() => new BGPaneCodeGen();
    }

    public class BGPaneCodeGen : BGAddonPane<BGAddonCodeGen>
    {
        protected override string Description => "Code generation addon generates c# classes out of your metas and fields information. All these classes have properties with proper types to access database. This addon greatly simplifies access to the database and is highly recommended";

        protected override string HelpUrl => "http://www.docs.example/BGDatabase/Addons/CodeGeneration/";

        private bool referenceFoldout;

        /// <summary>
        /// Runs on each GUI pass while the addon is enabled, so every edit is written to the addon
        /// as soon as it is made.
        /// </summary>
        protected override void GuiEnabled(BGAddonCodeGen addon)
        {
            // The generator class field gets a reset action that restores the default generator
            // class name.
            BGEditorUtility.TabPanel("Settings", () =>
            {
                //Class
                BGPaneSettingsCodeGen.EditCodeGenerator(addon.GeneratorClass, s => addon.GeneratorClass = s, () => addon.GeneratorClass = "BansheeGz.BGDatabase.Editor.BGExtensionClassesGenerator");

                //Source file name
                BGPaneSettingsCodeGen.EditSourceFile(addon.SourceFile, s => addon.SourceFile = s);

                //Namespace
                BGPaneSettingsCodeGen.EditPackage(addon.Package, s => addon.Package = s);

                //Classes prefix
                BGPaneSettingsCodeGen.EditClassNamePrefix(addon.ClassesNamePrefix, s => addon.ClassesNamePrefix = s);

                //Field prefix
                BGPaneSettingsCodeGen.EditFieldNamePrefix(addon.FieldsNamePrefix, s => addon.FieldsNamePrefix = s);

                //Entities prefix
                BGEditorUtility.TextField(
                    new GUIContent("Entities prefix",
                        "If this prefix is defined, static properties for each entity will be generated, if meta has entities with unique names (Configuration->[meta]->Parameters->\"Entity name is unique\"). Max number of entities is 10000. Each entity name should be convertable to a valid c# identifier (spaces will be removed, but the rest characters must be letters or digits or underscore)"),
                    addon.EntitiesPrefix,
                    s => addon.EntitiesPrefix = s);

                //Readonly mode
                BGEditorUtility.EditorToggle(
                    new GUIContent("Readonly mode",
                        "If readonly is on, all setter methods new entity methods and delete methods will be skipped to ensure database in read-only mode"),
                    addon.ReadOnly, s => addon.ReadOnly = s);


                BGEditorUtility.Label("Reference classes (optional)");
                // The 220 label width covers only the three postfix fields inside this block,
                // which have long captions.
                using (BGUsingEditor.LabelWidth(220))
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        // The 22-pixel gap indents each postfix field under the "Reference
                        // classes" label.
                        GUILayout.Space(22);

                        BGEditorUtility.TextField(new GUIContent("Row reference classes postfix",
                                "If postfix is defined, additional classes will be generated, which can be used to reference table row from your scripts"),
                            addon.ReferenceClassPostfix,
                            s => addon.ReferenceClassPostfix = s);
                    });

                    BGEditorUtility.Horizontal(() =>
                    {
                        GUILayout.Space(22);

                        BGEditorUtility.TextField(new GUIContent("Rows list reference classes postfix",
                                "If postfix is defined, additional classes will be generated, which can be used to reference several table rows from your scripts"),
                            addon.ReferenceListClassPostfix,
                            s => addon.ReferenceListClassPostfix = s);
                    });
                    
                    BGEditorUtility.Horizontal(() =>
                    {
                        GUILayout.Space(22);

                        BGEditorUtility.TextField(new GUIContent("Field reference classes postfix",
                                "If postfix is defined, additional classes will be generated, which can be used to reference table field from your scripts"),
                            addon.FieldReferenceClassPostfix,
                            s => addon.FieldReferenceClassPostfix = s);
                    });
                }


                //Generate
                BGPaneSettingsCodeGen.EditGenerate(addon.GeneratorClass);
            });

            // Declared outside the lambda because the button is drawn inside the Horizontal
            // callback and its result is needed after that call.
            var check = false;
            BGEditorUtility.Horizontal(() =>
            {
                check = BGEditorUtility.Button(new GUIContent("Check", "Press to check if all generated classes are in sync with current database structure"), 80);
                BGEditorUtility.Label("Press to check if all generated classes are in sync with current database structure");
            });

            // The reflection check runs only on the GUI pass in which the button was pressed.
            if (!check) return;

            try
            {
                // Any BGException thrown inside the nested loops ends the whole walk, so only the
                // first missing type or property is reported.
                BGRepo.I.ForEachMeta(meta =>
                {
                    // The expected class name comes from the addon, which applies its naming
                    // settings, and is then looked up as a type.
                    var metaTypeWithPackage = addon.GetMetaTypeWithPackage(meta.Name);
                    var type = BGUtil.GetType(metaTypeWithPackage);
                    if (type == null) throw new BGException("Can not find type ($)", metaTypeWithPackage);

                    meta.ForEachField(field =>
                    {
                        // Each field name is mapped the same way and must exist as a property on
                        // the generated type; only presence is checked, not the property type.
                        var fieldName = addon.GetFieldName(field.Name);
                        var p = BGPrivate.GetProperty(type, fieldName);
                        //possible null, means field was renamed
                        if (p == null) throw new BGException("Can not find field ($) at type ($). meta = ($)", fieldName, type.FullName, meta.Name);
                    });
                });

                BGEditorUtility.ExitOk("All classes and fields are found. Fields types are not checked though.");
            }
            catch (Exception e)
            {
                // Unity's GUI abort exception, which the exit helpers may use, is passed on so it
                // does not show up as a check failure.
                if (e is ExitGUIException) throw;

                Debug.LogException(e);
                BGEditorUtility.Exit(e.Message);
            }
        }
    }
}
