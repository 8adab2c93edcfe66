/*
 * Draws and edits enum-list fields in the database editor. Edit shows a button labelled by
 * GetButtonText, and clicking it opens a popup whose layout depends on the field's Mode. In Flags
 * mode a single BGEnumTable reads and writes the row's value. In the other modes a split pane
 * shows an included table and a not-included table. GetEditSettings returns a callback that opens
 * a settings popup: it changes the enum type or the mode, and its Tools menu strips duplicate
 * constants from every row. GetAddHandler supplies the handler used when a new field is created,
 * and that handler carries the chosen mode into the new field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{

    public class BGFieldManagerEnumListA<T> : BGFieldManagerA where T : struct, IComparable, IConvertible, IFormattable {

        /// <summary>
        /// Pixels subtracted from the split pane's left width when the included table's width is
        /// computed.
        /// </summary>
        private const int Spacer = 18;

        //how field look like
        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext) {
            // The cast throws InvalidCastException if this manager is paired with a field that is
            // not a BGFieldEnumListA<T>.
            var enumField = ((BGFieldEnumListA<T>) field);
            
            //button
            if (!Button(enumField, entity, fieldContext)) return;
            
            // Marks this field as last updated as soon as the button is clicked, before any value
            // in the popup changes.
            context.SetLastUpdatedFieldId(field.Id);
            
            
            if (enumField.Mode == BGFieldEnumListModeEnum.Flags) {
                // The getter and setter lambdas look up the row by entity.Index on every call, so
                // the table always works on the current stored value rather than a copy.
                var table = new BGEnumTable(enumField.EnumType,
                    () => enumField[entity.Index],
                    enums => enumField[entity.Index] = enums, null);

                BGPopup.Popup("Select enum values", 270, 400, popup => {
                    // Sets the row to null, which GetButtonText then shows as "None", and leaves
                    // the GUI pass through ExitGui.
                    if (BGEditorUtility.Button("Clear value", 0)) {
                        enumField[entity.Index] = null;
                        BGEditorUtility.ExitGui();
                    }

                    table.Gui(popup);
                });
            }
            else {
                //show 2 panel gui
                var table = new BGEnumTableIncluded<T>(enumField, entity) {HeightProvider = () => 300};
                var notIncludedTable = new BGEnumTableNotIncluded<T>(enumField, entity) {HeightProvider = () => 300};
                // The split pane is built inside the popup callback because OnClear needs the
                // popup instance in order to close it. The null check means it is built on the
                // first pass and then reused, so its state carries over between repaints.
                BGSplitPane<BGEnumTableIncluded<T>, BGEnumTableNotIncluded<T>> splitPane= null;
                
                BGPopup.Popup($"Select values for [{entity.Name}.{enumField.Name}]", 540, 300, popup => {

                    if(splitPane == null) {
                        table.OnClear = () => {
                            field.ClearValue(entity.Index);
                            context.SetLastUpdatedFieldId(field.Id);
                            popup.Close();
                        };
                        
                        //split panel sets proper width for its children components
                        splitPane = new BGSplitPane<BGEnumTableIncluded<T>, BGEnumTableNotIncluded<T>>(table, notIncludedTable) {HeightGetter =() => 300};
                        // The left pane starts 280 pixels wide (440 - 160) inside the 540-pixel
                        // popup.
                        splitPane.SetLeftWidth(440 - 160);
               
                        // The width follows the divider. For example, a left width of 280 gives
                        // the included table 262.
                        table.getWidth = () => (int) splitPane.GetLeftWidth() - Spacer;
                    }

                    splitPane.Gui();
                });
            }
        }

        /// <summary>
        /// Virtual, so subclasses can change how the trigger button is drawn. It returns true only
        /// on the click pass.
        /// </summary>
        protected virtual bool Button(BGFieldEnumListA<T> field, BGEntity entity, BGFieldViewContext fieldContext) {
            var text = GetButtonText(field, entity, out var hasValue);
            return  GUILayout.Button(text, BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, hasValue), fieldContext.Options);
        }

        /// <summary>
        /// Builds a label such as "[2] Red | Blue" for the values Red and Blue. Values that are not
        /// defined in the enum are skipped and not counted. If no defined value remains, the label
        /// falls back to "None" and hasValue is false.
        /// </summary>
        private string GetButtonText(BGFieldEnumListA<T> field, BGEntity entity, out bool hasValue) {
            hasValue = false;
            const string noneString = "None";

            string result = noneString;

            var enums = field[entity.Index];

            if (enums == null || enums.Count == 0) return result;

            result = "";
            hasValue = true;

            var count = 0;
            
            //add values one by one
            foreach (var e in enums) {
                if (!Enum.IsDefined(field.EnumType, e)) continue;
                
                if (count > 0) result += " | ";
                count++;
                result += Enum.GetName(field.EnumType, e);
            }

            if (count > 0) result = $"[{count}] " + result;
            else {
                hasValue = false;
                result = noneString;
            }

            return result;
        }
        
        
        public override Action<BGField> GetEditSettings() {
            return field => {
                var typed = (BGFieldEnumListA<T>) field;
                // The edited name is kept in a local captured by the popup closure, so typing
                // survives repaints until "Change enum type" is pressed.
                var enumTypeName = typed.EnumType.FullName;
                BGPopup.Popup("Edit settings", 500, 200,
                    popup => {
                        BGEditorUtility.TextField("Enum full type name", enumTypeName, s => enumTypeName = s);
                        BGEditorUtility.Horizontal(() => {
                            // The mode is written to the field on every pass, independently of the
                            // "Change enum type" button.
                            typed.Mode = BGFieldManagerEnumListA<T>.ShowEditMode(typed.Mode);
                            if (BGEditorUtility.Button("Tools >", 100)) ShowTools(typed);
                        });
                        
                        // Everything below runs only on the pass in which the button is clicked.
                        if (!BGEditorUtility.Button("Change enum type", 120)) return;
                            
                        // An empty name or an unchanged name is rejected through CloseIf with a
                        // message before the type is looked up.
                        popup.CloseIf(String.IsNullOrEmpty(enumTypeName), "Please, enter new enum type");
                        popup.CloseIf(String.Equals(enumTypeName, typed.EnumType.FullName),
                            "Enum type already set to $",
                            enumTypeName);

                        var enumType = BGUtil.GetType(enumTypeName);
                        // The resolved type is checked against the field's underlying type before
                        // it is assigned.
                        var error = BGFieldEnumA<T>.GetErrorForEnumType(enumType, typed.UnderlyingType);
                        popup.CloseIf(!String.IsNullOrEmpty(error), error);

                        // The EnumType setter may throw. Its message is passed to
                        // BGEditorUtility.Exit instead of propagating.
                        try {
                            typed.EnumType = enumType;
                        }
                        catch (Exception e) {
                            BGEditorUtility.Exit(e.Message);
                        }

                        popup.Close();
                    });
            };
        }

        private static BGFieldEnumListModeEnum ShowEditMode(BGFieldEnumListModeEnum mode) {
            return (BGFieldEnumListModeEnum) EditorGUILayout.EnumPopup(new GUIContent("Edit mode",
                "Edit mode affects how field editor looks like" + Environment.NewLine +
                "1) Flags - editor only allow you to turn constants on and off without reordering" +
                Environment.NewLine + "2) List - editor allow you to reorder constants, no duplicates allowed"+ Environment.NewLine + "3) ListWithDuplicates - editor allow you to reorder and add duplicate constants"),
                mode,
                BGStyle.Editor_MiniPopup);
        }

        private void ShowTools(BGFieldEnumListA<T> field) {
            var menu = new GenericMenu();
            menu.AddItem(new GUIContent("Delete all duplicate values"), false,() => {
                if (!BGEditorUtility.Confirm(
                    $"This tool will iterate all table rows, read field [{field.Name}] value and remove all duplicate constants if any. Are you sure?"
                )) return;

                var total = 0;
                var deleted = 0;
                for (var i = 0; i < field.Meta.CountEntities; i++) {
                    var enums = field[i];
                    // A row with fewer than two values cannot contain duplicates.
                    if(enums==null || enums.Count < 2) continue;
                    // For example, [A, B, A, A] becomes two values. deleted grows by 2 and total
                    // grows by 1.
                    var newEnums = enums.Distinct().ToList();
                    if (enums.Count == newEnums.Count) continue;
                    // Only rows that actually lost values are written back.
                    field[i] = newEnums;
                    total ++;
                    deleted += enums.Count - newEnums.Count;
                }

                if(total == 0) BGEditorUtility.ShowInfo("Finished ok! No duplicates found");
                else BGEditorUtility.ShowInfo($"Finished ok! {deleted} duplicates removed, {total} rows affected.");
            });
            
            menu.ShowAsContext();
        }

        public override AddHandler GetAddHandler() {
            return new AddHandlerEnum(typeof(T));
        }
        /// <summary>
        /// Reuses the base enum add handler but replaces its newField factory, so the created field
        /// is a BGFieldEnumList with the mode picked in OnGui.
        /// </summary>
        internal class AddHandlerEnum : BGFieldManagerEnumAbstract<T>.AddHandlerEnum {
            private bool allowReordering;
            private bool allowDuplicates;
            private BGFieldEnumListModeEnum mode = BGFieldEnumListModeEnum.Flags;
            
            /// <summary>
            /// The factory lambda reads the mode field when it is invoked, not when the handler is
            /// constructed, so the latest selection is used.
            /// </summary>
            public AddHandlerEnum(Type underlyingType) : base(null, underlyingType) {
                newField = (meta, name, enumType) =>
                    new BGFieldEnumList(meta, name, enumType) {Mode = mode};
            }

            /// <summary>
            /// Draws the base add-field controls first and then appends the edit-mode popup.
            /// </summary>
            public override void OnGui(BGMetaEntity meta, Type fieldType) {
                base.OnGui(meta, fieldType);
                
                mode = BGFieldManagerEnumListA<T>.ShowEditMode(mode);
            }
        }
    }

}
