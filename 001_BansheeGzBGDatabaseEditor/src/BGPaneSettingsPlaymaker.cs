/*
 * Builds the editor pane for Playmaker action code generation. The constructor builds a methods
 * table once, then wraps a scroll view that draws the header fields, a generator-class check and
 * that table. The table has nine rows, one per generated action kind. Each row binds an enable
 * flag and four custom-code strings to BGSettingsEditor.Model.CodeGenPlaymaker through delegates,
 * and four popup columns edit those strings. Every edit made here ends with
 * BGSettingsEditor.FireChange, so callers only need to listen for that event.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneSettingsPlaymaker : BGVerticalPane, BGSettingsViewI
    {
        /// <summary>
        /// Constant value exposed through BGSettingsViewI; nothing in this class reads it.
        /// </summary>
        public int Order => 11;

        public string Name => "Playmaker";

        /// <summary>
        /// Built once in the constructor and reused on every draw; the added view only forwards to
        /// its Gui.
        /// </summary>
        private readonly BGScrollView.DefaultScrollView scrollView;

        public BGPaneSettingsPlaymaker()
        {
            // The table is created once per pane instance. Its row delegates re-read
            // BGSettingsEditor.Model on every call, so they keep working if the model object is
            // replaced later.
            var table = GetMethodsTable();

            scrollView = new BGScrollView.DefaultScrollView(() =>
            {
                //header
                GUILayout.Space(8);

                // Read again on each draw of the scroll view rather than captured at construction.
                var model = BGSettingsEditor.Model.CodeGenPlaymaker;
                // Takes a title, a callback that draws the extra fields, and a second callback
                // that pins the generator class.
                BGPaneSettingsCodeGen.EditSettings("Playmaker Actions", model, () =>
                {
                    BGPaneSettingsCodeGen.EditSourceFile(model.SourceFile, s => model.SourceFile = s);

                    BGSettingsEditor.TextField(new GUIContent("Action Category", "Action category for Playmaker's Actions Browser"), model.ActionCategory, s => model.ActionCategory = s);
                }, () =>
                {
                    // The early return keeps repeated calls from firing a change when the class
                    // name already matches. Without it, FireChange would run every time this
                    // callback is invoked.
                    if (string.Equals(model.GeneratorClass, "BansheeGz.BGDatabase.Editor.BGPlaymakerActionsGenerator")) return;
                    model.GeneratorClass = "BansheeGz.BGDatabase.Editor.BGPlaymakerActionsGenerator";
                    BGSettingsEditor.FireChange();

                });

                // The methods table is drawn inside a tab panel below the header.
                BGEditorUtility.TabPanel("Settings", () =>
                {
                    //edit settings
                    table.Gui();
                }
                );
            });

            // The pane's only child view, which hands all drawing to the scroll view.
            Add(new BGView.DefaultView(() =>
            {
                //scroll view
                scrollView.Gui();
            }));
        }

        /// <summary>
        /// Builds the nine method rows and the four custom-code columns that edit them. Each row's
        /// delegates touch only its own group of model properties, for example GenerateCount and
        /// CCCount*.
        /// </summary>
        private BGCodeGenMethodsTable<CodeGenMethodPlaymaker> GetMethodsTable()
        {
            var methods = new List<CodeGenMethodPlaymaker>();

            // Argument order matters: the name, tooltip, and enable getter and setter come first.
            // Then four getters follow in the order enter-start, enter-end, reset-start,
            // reset-end, and four setters follow in the same order. That order lines up with the
            // Before Enter, After Enter, Before Reset and After Reset columns, so swapping two
            // arguments would show and save text in the wrong column.
            methods.Add(NewMethod("GetById", "Generate actions, which allow to get entity fields by it's id",
                () => BGSettingsEditor.Model.CodeGenPlaymaker.GenerateGetById, v => { BGSettingsEditor.Model.CodeGenPlaymaker.GenerateGetById = v; },
                () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIdOnEnterStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIdOnEnterEnd, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIdResetStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIdResetEnd,
                s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIdOnEnterStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIdOnEnterEnd = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIdResetStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIdResetEnd = s
            ));

            methods.Add(NewMethod("GetByIndex", "Generate actions, which allow to get entity fields by it's index",
                () => BGSettingsEditor.Model.CodeGenPlaymaker.GenerateGetByIndex, v => { BGSettingsEditor.Model.CodeGenPlaymaker.GenerateGetByIndex = v; },
                () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIndexOnEnterStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIndexOnEnterEnd, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIndexResetStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIndexResetEnd,
                s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIndexOnEnterStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIndexOnEnterEnd = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIndexResetStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByIndexResetEnd = s
            ));

            methods.Add(NewMethod("GetByName", "Generate actions, which allow to get entity fields by it's name",
                () => BGSettingsEditor.Model.CodeGenPlaymaker.GenerateGetByName, v => { BGSettingsEditor.Model.CodeGenPlaymaker.GenerateGetByName = v; },
                () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByNameOnEnterStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByNameOnEnterEnd, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByNameResetStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByNameResetEnd,
                s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByNameOnEnterStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByNameOnEnterEnd = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByNameResetStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCGetByNameResetEnd = s
            ));

            methods.Add(NewMethod("SetById", "Generate actions, which allow to Set entity fields by it's id",
                () => BGSettingsEditor.Model.CodeGenPlaymaker.GenerateSetById, v => { BGSettingsEditor.Model.CodeGenPlaymaker.GenerateSetById = v; },
                () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIdOnEnterStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIdOnEnterEnd, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIdResetStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIdResetEnd,
                s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIdOnEnterStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIdOnEnterEnd = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIdResetStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIdResetEnd = s
            ));

            methods.Add(NewMethod("SetByIndex", "Generate actions, which allow to Set entity fields by it's index",
                () => BGSettingsEditor.Model.CodeGenPlaymaker.GenerateSetByIndex, v => { BGSettingsEditor.Model.CodeGenPlaymaker.GenerateSetByIndex = v; },
                () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIndexOnEnterStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIndexOnEnterEnd, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIndexResetStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIndexResetEnd,
                s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIndexOnEnterStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIndexOnEnterEnd = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIndexResetStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByIndexResetEnd = s
            ));

            methods.Add(NewMethod("SetByName", "Generate actions, which allow to Set entity fields by it's name",
                () => BGSettingsEditor.Model.CodeGenPlaymaker.GenerateSetByName, v => { BGSettingsEditor.Model.CodeGenPlaymaker.GenerateSetByName = v; },
                () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByNameOnEnterStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByNameOnEnterEnd, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByNameResetStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByNameResetEnd,
                s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByNameOnEnterStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByNameOnEnterEnd = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByNameResetStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCSetByNameResetEnd = s
            ));

            // Same shape as the get/set rows, bound to the Count properties.
            methods.Add(NewMethod("Count", "Generate actions, which allow to count the number of rows",
                () => BGSettingsEditor.Model.CodeGenPlaymaker.GenerateCount, v => { BGSettingsEditor.Model.CodeGenPlaymaker.GenerateCount = v; },
                () => BGSettingsEditor.Model.CodeGenPlaymaker.CCCountOnEnterStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCCountOnEnterEnd, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCCountResetStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCCountResetEnd,
                s => BGSettingsEditor.Model.CodeGenPlaymaker.CCCountOnEnterStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCCountOnEnterEnd = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCCountResetStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCCountResetEnd = s
            ));

            // Bound to the Create properties.
            methods.Add(NewMethod("Create", "Generate actions, which allow to Create new rows",
                () => BGSettingsEditor.Model.CodeGenPlaymaker.GenerateCreate, v => { BGSettingsEditor.Model.CodeGenPlaymaker.GenerateCreate = v; },
                () => BGSettingsEditor.Model.CodeGenPlaymaker.CCCreateOnEnterStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCCreateOnEnterEnd, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCCreateResetStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCCreateResetEnd,
                s => BGSettingsEditor.Model.CodeGenPlaymaker.CCCreateOnEnterStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCCreateOnEnterEnd = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCCreateResetStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCCreateResetEnd = s
            ));

            // Bound to the Delete properties.
            methods.Add(NewMethod("Delete", "Generate actions, which allow to delete rows by index",
                () => BGSettingsEditor.Model.CodeGenPlaymaker.GenerateDelete, v => { BGSettingsEditor.Model.CodeGenPlaymaker.GenerateDelete = v; },
                () => BGSettingsEditor.Model.CodeGenPlaymaker.CCDeleteOnEnterStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCDeleteOnEnterEnd, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCDeleteResetStart, () => BGSettingsEditor.Model.CodeGenPlaymaker.CCDeleteResetEnd,
                s => BGSettingsEditor.Model.CodeGenPlaymaker.CCDeleteOnEnterStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCDeleteOnEnterEnd = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCDeleteResetStart = s, s => BGSettingsEditor.Model.CodeGenPlaymaker.CCDeleteResetEnd = s
            ));

            // The factory returns the same list instance every time, so rows are neither rebuilt
            // nor reordered between draws.
            var table = new BGCodeGenMethodsTable<CodeGenMethodPlaymaker>(() => methods);

            // Each column reads and writes through the delegates stored on the row. The first
            // column pairs customEnterBeforeGet with customEnterBeforeSet, which NewMethod filled
            // from the CC*OnEnterStart properties.
            table.Add(new CustomCodeColumn("Before Enter", model => model.customEnterBeforeGet(), (model, s) => model.customEnterBeforeSet(s)));
            table.Add(new CustomCodeColumn("After Enter", model => model.customEnterAfterGet(), (model, s) => model.customEnterAfterSet(s)));
            table.Add(new CustomCodeColumn("Before Reset", model => model.customResetBeforeGet(), (model, s) => model.customResetBeforeSet(s)));
            table.Add(new CustomCodeColumn("After Reset", model => model.customResetAfterGet(), (model, s) => model.customResetAfterSet(s)));

            return table;
        }

        /// <summary>
        /// Only the enable setter is wrapped with FireChange here. The custom-code setters pass
        /// through unchanged, because CustomCodeColumn raises the change itself after calling them.
        /// </summary>
        private CodeGenMethodPlaymaker NewMethod(string name, string tooltip, Func<bool> isEnabled, Action<bool> setEnabled, Func<string> customEnterBeforeGet, Func<string> customEnterAfterGet, Func<string> customResetBeforeGet, Func<string> customResetAfterGet, Action<string> customEnterBeforeSet, Action<string> customEnterAfterSet, Action<string> customResetBeforeSet, Action<string> customResetAfterSet)
        {
            // The tooltip is set by an object initializer after the base constructor runs, so it
            // is not available during construction.
            return new CodeGenMethodPlaymaker(name, isEnabled, b =>
            {
                // The model is written first and the change is fired afterwards, so listeners see
                // the new value.
                setEnabled(b);
                BGSettingsEditor.FireChange();
            }, customEnterBeforeGet, customEnterAfterGet, customResetBeforeGet, customResetAfterGet, customEnterBeforeSet, customEnterAfterSet, customResetBeforeSet, customResetAfterSet) { tooltip = tooltip };
        }

        /// <summary>
        /// Extends the base method row with four getter/setter pairs for the custom code inserted
        /// around the generated enter and reset bodies. The fields are public readonly so that
        /// column lambdas can call them directly.
        /// </summary>
        private class CodeGenMethodPlaymaker : BGCodeGenMethodModel
        {
            public readonly Func<String> customEnterBeforeGet;
            public readonly Func<String> customEnterAfterGet;
            public readonly Func<String> customResetBeforeGet;
            public readonly Func<String> customResetAfterGet;

            public readonly Action<String> customEnterBeforeSet;
            public readonly Action<String> customEnterAfterSet;
            public readonly Action<String> customResetBeforeSet;
            public readonly Action<String> customResetAfterSet;

            public CodeGenMethodPlaymaker(string name, Func<bool> isEnabled, Action<bool> enabled, Func<string> customEnterBeforeGet, Func<string> customEnterAfterGet, Func<string> customResetBeforeGet, Func<string> customResetAfterGet, Action<string> customEnterBeforeSet, Action<string> customEnterAfterSet, Action<string> customResetBeforeSet, Action<string> customResetAfterSet) : base(name, isEnabled, enabled)
            {
                this.customEnterBeforeGet = customEnterBeforeGet;
                this.customEnterAfterGet = customEnterAfterGet;
                this.customResetBeforeGet = customResetBeforeGet;
                this.customResetAfterGet = customResetAfterGet;
                this.customEnterBeforeSet = customEnterBeforeSet;
                this.customEnterAfterSet = customEnterAfterSet;
                this.customResetBeforeSet = customResetBeforeSet;
                this.customResetAfterSet = customResetAfterSet;
            }
        }

        /// <summary>
        /// A table column that shows one custom-code string as a button and opens a popup text
        /// editor when it is clicked. The value is never cached: it is read through valGetter on
        /// every draw.
        /// </summary>
        private class CustomCodeColumn : BGTableView<CodeGenMethodPlaymaker>.Column
        {
            public CustomCodeColumn(string name, Func<CodeGenMethodPlaymaker, string> valGetter, Action<CodeGenMethodPlaymaker, string> valSetter) : base(name)
            {
                // Fixed width of 160 for every custom-code column.
                GetWidth = () => 160;
                Gui = (model, context) =>
                {
                    // Fetched fresh each frame, so the button label always shows the current model
                    // text.
                    var value = valGetter(model);
                    // Only the table's final column gets CellButton; every earlier one gets
                    // CellButtonLB. For example, with 6 columns, index 5 gets CellButton and
                    // indexes 0 to 4 get CellButtonLB.
                    var style = context.ColumnIndex == context.ColumnsCount - 1 ? BGStyle.CellButton : BGStyle.CellButtonLB;
                    // GUILayout.Button returns true only in the frame of a click; in all other
                    // frames the cell just draws its label.
                    if (!GUILayout.Button(value, style, context.Options)) return;

                    // Opens a 600 by 300 popup with an empty title. The text-area lambda captures
                    // model, valSetter and the local value for as long as the popup exists.
                    BGPopup.Popup("", 600, 300, popup =>
                    {
                        // The text area starts from the value captured when the button was
                        // clicked, and that value follows each saved edit, so later edits
                        // compare against the last saved text.
                        var result = EditorGUILayout.TextArea(value, new GUIStyle(BGStyle.Editor_textArea) { stretchHeight = true, stretchWidth = true });
                        // Unchanged text skips both the setter and the change event, so redraws
                        // without edits do nothing.
                        if (string.Equals(result, value)) return;
                        value = result;

                        // The model is written before the change event fires, the same order as
                        // the enable toggle.
                        valSetter(model, result);
                        BGSettingsEditor.FireChange();
                    });
                };
            }
        }
    }
}
