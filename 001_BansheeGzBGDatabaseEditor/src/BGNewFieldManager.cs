/*
 * Builds two editor views over one meta: a popup for adding a new field and a table for reordering
 * its existing fields. Open gathers the selectable field types into sorted folders through
 * GetFieldDescriptors and builds one scroll view. The popup redraws that view on every GUI pass,
 * and it reads and writes the class's static state: the typed name, the chosen type, the type
 * filter, the manager and add handler for that type, and the last error. Clicking a type in
 * ShowFolder goes through SetCurrentField, which looks up the matching manager and add handler. In
 * BGReorderFieldsTable, the toolbar buttons and the per-row arrows all reorder the meta through
 * BGTableFieldsSelection.Swap, which calls meta.SwapFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// All state is held in static fields, so only one add-field dialog state exists at a time.
    /// Open resets only executionError, so the typed name, the filter and the chosen type carry
    /// over from one opening to the next.
    /// </summary>
    public class BGNewFieldManager
    {
        /// <summary>
        /// Groups field types under one folder label; types whose descriptor has no folder go into
        /// the folder named "".
        /// </summary>
        public class FolderWithFieldsDescription
        {
            public readonly List<FieldDescription> Fields = new List<FieldDescription>();
            public readonly string Name;

            public FolderWithFieldsDescription(string name) => Name = name;
        }

        /// <summary>
        /// One selectable field type: its unique display name, the field class to create, and the
        /// manager type string copied from its descriptor.
        /// </summary>
        public class FieldDescription
        {
            public readonly Type FieldType;
            public readonly string ManagerType;
            public readonly string Name;

            public FieldDescription(string name, Type fieldType, string managerType)
            {
                Name = name;
                FieldType = fieldType;
                ManagerType = managerType;
            }
        }

        /// <summary>
        /// Width is both the popup width and the row width at which ShowFolder wraps field cells;
        /// the two parameter columns add up to it (319 + 2 + 479).
        /// </summary>
        private const int Width = 800;
        private const int Height = 620;

        private static string newFieldName;
        private static FieldDescription currentField;
        /// <summary>
        /// Case-insensitive substring that type display names must contain to be shown; null or
        /// empty shows all types.
        /// </summary>
        private static string fieldTypeFilter;
        private static Texture2D separatorTexture;
        /// <summary>
        /// Set only together with currentField by SetCurrentField; a null manager disables the Add
        /// button.
        /// </summary>
        private static BGFieldManagerA manager;
        private static BGFieldManagerA.AddHandler addHandler;
        /// <summary>
        /// Error from the last failed add. While it is set it replaces the name and type validation
        /// message. It is cleared by editing the name, by a change in the handler GUI, by picking a
        /// type, and by Open.
        /// </summary>
        private static string executionError;

        public static BGFieldManagerA Manager => manager;

        public static BGFieldManagerA.AddHandler AddHandler => addHandler;

        public static FieldDescription CurrentField
        {
            get => currentField;
            set => SetCurrentField(value);
        }

        /// <summary>
        /// Lazily creates a 1x1 texture cached in separatorTexture, blue for the light skin and
        /// white otherwise.
        /// </summary>
        private static Texture2D SeparatorTexture
            => BGEditorUtility.Texture1X1(ref separatorTexture, () => BGStyle.GuiSkin == BGGuiSkin.Light ? Color.blue : Color.white);

        public static void Open(BGTableMetaFields table, BGMetaEntity meta, Func<Type, bool> filter = null)
        {
            executionError = null;
            if (filter != null)
            {
                // Drops a previously chosen type that the new filter rejects, so the dialog never
                // starts with a type that is not listed.
                if (currentField?.FieldType != null && !filter(currentField.FieldType)) currentField = null;
            }

            // Folders are computed once per Open; the GUI closure reuses this list on every
            // redraw, so the set of types is fixed while the popup stays open.
            var folders = GetFieldDescriptors(filter);
            // The folder column gets the width of the widest folder label, with 10 as a floor;
            // labels measuring 60 and 85 give 85.
            var maxWidth = 10f;
            foreach (var folder in folders)
            {
                var width = BGStyle.TableBack.CalcSize(new GUIContent(folder.Name)).x;
                if (width > maxWidth) maxWidth = width;
            }

            var transferFocus = new BGTableFocusController.TransferFocus(true);
            // Set by the Add button inside the scroll view. The popup callback checks it before
            // drawing and closes on its next pass.
            var closeRequest = false;
            var scrollView = new BGScrollView.DefaultScrollView(() =>
            {
                BGEditorUtility.Vertical(() =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        var spacing = 2;
                        BGEditorUtility.Vertical(() =>
                        {
                            BGEditorUtility.Horizontal(() =>
                            {
                                GUILayout.Label("Main parameters", BGStyle.TableName);
                                GUILayout.FlexibleSpace();
                            });
                            BGEditorUtility.Vertical(BGStyle.TableBack, () =>
                            {
                                using (BGUsingEditor.LabelWidth(50))
                                {
                                    transferFocus.Start();
                                    var name = EditorGUILayout.TextField("Name", newFieldName, BGStyle.Editor_textField);
                                    // A changed name clears the stored add error, so validation
                                    // below runs again on the new name.
                                    if (!string.Equals(name, newFieldName))
                                    {
                                        newFieldName = name;
                                        executionError = null;
                                    }

                                    transferFocus.End();

                                    BGEditorUtility.Horizontal(() =>
                                    {
                                        GUILayout.Label("Type", BGStyle.Editor_label, GUILayout.Width(50f));
                                        GUIStyle typeStyle;
                                        if (currentField != null) typeStyle = BGStyle.Editor_label;
                                        else
                                        {
                                            // Copies the shared label style before turning it red,
                                            // so the global style stays unchanged.
                                            typeStyle = new GUIStyle(BGStyle.Editor_label);
                                            typeStyle.normal.textColor = Color.red;
                                        }

                                        var typeName = currentField == null ? "None [Select field type below ↓]" : currentField.Name;
                                        GUILayout.Label(typeName, typeStyle);
                                    });

                                    BGEditorUtility.Horizontal(() =>
                                    {
                                        GUIStyle filterStyle;
                                        if (!string.IsNullOrEmpty(fieldTypeFilter))
                                        {
                                            filterStyle = new GUIStyle(BGStyle.Editor_label);
                                            filterStyle.normal.textColor = Color.red;
                                        }
                                        else filterStyle = BGStyle.Editor_label;

                                        GUILayout.Label(new GUIContent("Field type filter", "This filter allows to filter out field types below by their names"), filterStyle, GUILayout.Width(100f));
                                        var newFilter = EditorGUILayout.TextField(fieldTypeFilter, BGStyle.Editor_textField, GUILayout.ExpandWidth(true));
                                        // A changed filter changes which folders and cells are
                                        // drawn, so the current GUI pass is ended and the next
                                        // pass lays out the new set.
                                        if (!string.Equals(newFilter, fieldTypeFilter))
                                        {
                                            fieldTypeFilter = newFilter;
                                            GUIUtility.ExitGUI();
                                        }

                                        using (BGUsingEditor.DisableGUI(string.IsNullOrEmpty(fieldTypeFilter)))
                                        {
                                            if (BGEditorUtility.Button("Clear", 60))
                                            {
                                                fieldTypeFilter = "";
                                                BGEditorUtility.ExitGui();
                                            }
                                        }

                                        GUILayout.FlexibleSpace();
                                    });
                                }
                            });
                        }, GUILayout.Width(320 - spacing / 2));

                        GUILayout.Space(spacing);

                        BGEditorUtility.Vertical(() =>
                        {
                            BGEditorUtility.Horizontal(() =>
                            {
                                GUILayout.FlexibleSpace();
                                GUILayout.Label("Additional parameters", BGStyle.TableName);
                            });
                            BGEditorUtility.Vertical(BGStyle.TableBack, () =>
                            {
                                // The handler's own settings are shown only when a type is chosen
                                // and its handler has a GUI; otherwise an empty label keeps the
                                // box drawn.
                                if (manager != null && addHandler != null && addHandler.HasGUI && currentField != null)
                                {
                                    EditorGUI.BeginChangeCheck();
                                    addHandler.OnGui(meta, currentField.FieldType);
                                    if (EditorGUI.EndChangeCheck()) executionError = null;
                                }
                                else GUILayout.Label("", BGStyle.Editor_label);
                            });
                        }, GUILayout.Width(480 - spacing / 2));
                    });

                    BGEditorUtility.Horizontal(() =>
                    {
                        string error;
                        if (executionError != null) error = executionError;
                        else
                        {
                            // Checks run in order and the first message wins: the stored add
                            // error, then the two name checks, then a duplicate name on the meta,
                            // then a missing type.
                            error = BGMetaObject.CheckName(newFieldName) ?? BGUtil.CheckNameForNewMetaObject(newFieldName);
                            if (error == null)
                            {
                                if (meta.HasField(newFieldName)) error = "Field with such name already exist";
                                else if (currentField == null) error = "Field type is not selected";
                            }
                        }

                        if (error != null) GUILayout.Label(error, BGStyle.Attention);
                        else GUILayout.FlexibleSpace();

                        // The button also needs a manager, which exists only after a type has been
                        // selected.
                        using (BGUsingEditor.DisableGUI(error != null || manager == null))
                        {
                            if (GUILayout.Button("Add field", BGStyle.Button, GUILayout.Width(80f)))
                            {
                                try
                                {
                                    // A type whose manager has an add handler is created by that
                                    // handler, which may use its extra GUI settings; otherwise the
                                    // field is created directly on the meta by type.
                                    if (addHandler != null) addHandler.AddField(meta, newFieldName, currentField.FieldType);
                                    else BGUtil.Create<BGField>(currentField.FieldType, false, meta, newFieldName);

                                    table.FieldWasAdded = true;
                                    closeRequest = true;
                                }
                                catch (Exception e)
                                {
                                    // Unity's GUI abort must propagate, so it is rethrown instead
                                    // of being shown as an add error.
                                    if (e is ExitGUIException) throw;
                                    executionError = BGEditorUtility.GetMessage(e);
                                    Debug.LogException(e);
                                }
                            }
                        }
                    });

                    GUILayout.Space(1f);

                    for (var i = 0; i < folders.Count; i++)
                    {
                        ShowFolder(folders[i], maxWidth, currentField, field =>
                        {
                            executionError = null;
                            SetCurrentField(field);
                            Event.current.Use();
                            BGEditorUtility.ExitGui();
                        });
                    }

                    GUILayout.FlexibleSpace();
                });
            }, false, false);

            BGPopup.Popup("Add field to [" + meta.Name + "]", Width, Height, popup =>
            {
                if (closeRequest)
                {
                    popup.Close();
                    return;
                }

                scrollView.Gui();
            }, null, null, null);
        }

        /// <summary>
        /// Null clears the type, manager and handler together. Otherwise the manager comes from
        /// GetManager(type, false), and addHandler may still be null, in which case Add creates the
        /// field directly.
        /// </summary>
        private static void SetCurrentField(FieldDescription field)
        {
            if (field == null)
            {
                manager = null;
                addHandler = null;
                currentField = null;
                return;
            }

            manager = BGFieldManagerA.GetManager(field.FieldType, false);
            addHandler = manager.GetAddHandler();
            currentField = field;
        }

        /// <summary>
        /// Scans every registered field type and keeps those with a descriptor that has a non-empty
        /// name, no deprecation note, and approval from the optional filter. Display names must be
        /// unique among the kept types or a BGException is thrown. Folders are sorted by ordinal
        /// name, and fields inside a folder keep the order of BGField.FieldTypes.
        /// </summary>
        public static List<FolderWithFieldsDescription> GetFieldDescriptors(Func<Type, bool> filter = null)
        {
            var name2Folder = new Dictionary<string, FolderWithFieldsDescription>();
            var checkUniqueNameset = new HashSet<string>();
            BGField.FieldTypes.ForEach(type =>
            {
                if (!BGUtil.HasAttribute<BGField.FieldDescriptor>(type, false)) return;

                var descriptor = BGEditorUtility.GetAttribute<BGField.FieldDescriptor>(type);
                if (string.IsNullOrEmpty(descriptor.Name)) return;
                if (!string.IsNullOrEmpty(descriptor.DeprecatedNote)) return;
                if (filter != null && !filter(type)) return;

                var displayName = descriptor.Name;
                // Only types that passed every skip above take part in this check, so a rejected
                // type may share a name.
                if (!checkUniqueNameset.Add(displayName)) throw new BGException("Display name ($) for field ($) is not unique", displayName, type.FullName);

                // A null folder maps to "", which sorts first under the ordinal comparison.
                var folderName = descriptor.Folder ?? "";
                if (!name2Folder.TryGetValue(folderName, out var folder))
                {
                    folder = new FolderWithFieldsDescription(folderName);
                    name2Folder.Add(folderName, folder);
                }

                folder.Fields.Add(new FieldDescription(displayName, type, descriptor.ManagerType));
            });

            var result = name2Folder.Values.ToList();
            // Ordinal comparison orders by character code, so "" comes first and uppercase names
            // come before lowercase ones.
            result.Sort((f1, f2) => string.CompareOrdinal(f1.Name, f2.Name));
            return result;
        }

        /// <summary>
        /// Draws one folder as a row: a folder label cell, then one clickable cell per field,
        /// wrapping onto new rows when a row would exceed Width. With a filter set, a folder in
        /// which no field matches is not drawn at all.
        /// </summary>
        public static void ShowFolder(FolderWithFieldsDescription folder, float folderWidth, FieldDescription cField, Action<FieldDescription> onSelect)
        {
            var filterOn = !string.IsNullOrEmpty(fieldTypeFilter);
            if (filterOn)
            {
                if (folder.Fields.All(description => !ComplyToFilter(description))) return;
            }

            BGEditorUtility.Horizontal(() =>
            {
                var height = GUILayout.Height(BGEditorUtility.MinRowHeight);
                var folderStyle = BGStyle.TableBack;
                GUILayout.Label("", folderStyle, GUILayout.Width(folderWidth), height);
                var folderRect = GUILayoutUtility.GetLastRect();
                // The folder cell already takes up folderWidth of the first row.
                var currentWidth = folderWidth;
                var rows = 1;
                foreach (var field in folder.Fields)
                {
                    if (filterOn && !ComplyToFilter(field)) continue;

                    var fieldWidth = BGStyle.CellButtonNoValueLB.CalcSize(new GUIContent(field.Name)).x;
                    var newWidth = currentWidth + fieldWidth;
                    // Wrap example: folderWidth 100, currentWidth 760, a 60-wide cell gives 820 >
                    // 800. The row is padded with a 40-wide empty cell, a new row starts with a
                    // blank folder cell, and currentWidth becomes 160. A single cell wider than
                    // the space left on a fresh row still goes on that row.
                    if (newWidth > Width)
                    {
                        rows++;
                        GUILayout.Label("", BGStyle.CellNoValue, GUILayout.Width(Width - currentWidth), height);
                        // Closes the current horizontal row and opens the next one inside the same
                        // Horizontal callback; the callback's own end closes the last row.
                        EditorGUILayout.EndHorizontal();
                        EditorGUILayout.BeginHorizontal();
                        GUILayout.Label("", folderStyle, GUILayout.Width(folderWidth), height);
                        currentWidth = folderWidth + fieldWidth;
                    }
                    else currentWidth = newWidth;

                    // Matches by display name, which GetFieldDescriptors keeps unique.
                    var selected = cField != null && string.Equals(field.Name, cField.Name);
                    var style = BGStyle.CellLB;
                    if (selected) style = BGStyle.CellSelected;

                    GUILayout.Label(field.Name, style, GUILayout.Width(fieldWidth), height);
                    var rect = GUILayoutUtility.GetLastRect();
                    EditorGUIUtility.AddCursorRect(rect, MouseCursor.Link);
                    // A click selects only when the cell is not already the current type, compared
                    // by reference with the static currentField.
                    if (Event.current.type == EventType.MouseDown && rect.Contains(Event.current.mousePosition) && currentField != field) onSelect(field);
                }

                // Pads the last row with an empty cell out to the full Width.
                if (currentWidth < Width) GUILayout.Label("", BGStyle.CellNoValue, GUILayout.Width(Width - currentWidth), height);

                // The folder label is drawn last, over the first blank cell, stretched to cover
                // every row of the folder; 3 rows give 3 × MinRowHeight.
                folderRect.height = BGEditorUtility.MinRowHeight * rows;
                GUI.Label(folderRect, folder.Name, folderStyle);
            });
        }

        /// <summary>
        /// Only called while the filter is non-empty.
        /// </summary>
        private static bool ComplyToFilter(FieldDescription description)
        {
            return description.Name.IndexOf(fieldTypeFilter, StringComparison.OrdinalIgnoreCase) != -1;
        }
    }

    /// <summary>
    /// Lists the meta's fields from meta.FindFields(null, null) with a name column, up and down
    /// arrows, and a selection column. Every move is applied to the meta through selection.Swap.
    /// </summary>
    public class BGReorderFieldsTable : BGTableView<BGField>
    {
        internal readonly BGTableFieldsSelection selection;
        internal readonly BGMetaEntity meta;

        public BGReorderFieldsTable(BGMetaEntity meta) : base(null, () => meta.FindFields(null, null))
        {
            this.meta = meta;
            UseScrollView = true;
            selection = new BGTableFieldsSelection(this);
            Add(new Column("Name")
            {
                GetWidth = () => 200f,
                Gui = (field, context) =>
                {
                    GUILayout.Label(field.Name, BGStyle.CellLB, context.Options);
                    // The selection highlight is drawn only during repaint events, over the name
                    // cell just laid out.
                    if (BGEditorUtility.EventIsRepaint && selection.IsSelected(field))
                        GUI.DrawTextureWithTexCoords(context.LastRect, BGTableEntityRowHighlighter.SelectedTexture, new Rect(0f, 0f, 1f, 1f));
                }
            });
            Add(new MoveColumnUp(this));
            Add(new MoveColumnDown(this));
            Add(new SelectColumn(this));
        }

        public override void Gui()
        {
            BGEditorUtility.Horizontal(() =>
            {
                var fields = Provider();
                GUILayout.FlexibleSpace();
                var count = selection.Count;
                GUILayout.Label(" Selected [" + count + "]", BGStyle.Editor_label);
                using (BGUsingEditor.DisableGUI(count == 0))
                {
                    if (GUILayout.Button(new GUIContent("", "Clear selection"), count == 0 ? BGStyle.ButtonClearFilter : BGStyle.ButtonClearFilterActive)) selection.Clear();
                }

                // Moving up is blocked once the first field is selected, because the selected
                // block cannot move past the top; the down button mirrors this at the last field.
                using (BGUsingEditor.DisableGUI(count == 0 || fields.Count == 0 || selection.IsSelected(fields[0])))
                {
                    if (GUILayout.Button(new GUIContent("", "Move selected rows up"), BGStyle.ButtonMoveUp)) MoveSelectedUp();
                }

                using (BGUsingEditor.DisableGUI(count == 0 || fields.Count == 0 || selection.IsSelected(fields[fields.Count - 1])))
                {
                    if (GUILayout.Button(new GUIContent("", "Move selected rows down"), BGStyle.ButtonMoveDown)) MoveSelectedDown();
                }
            });
            // InsideTableGui is true only while the table body draws.
            selection.InsideTableGui = true;
            base.Gui();
            selection.InsideTableGui = false;
        }

        /// <summary>
        /// Walks forward from index 1 and swaps each selected field with the one before it, so a
        /// group of selected fields moves together. With A,B,C,D and B,C selected: swap(0,1) gives
        /// B,A,C,D, then swap(1,2) gives B,C,A,D.
        /// </summary>
        public void MoveSelectedUp()
        {
            var fields = Provider();
            if (fields == null || fields.Count < 2) return;
            // Nothing moves if the first field is selected, even when other selected fields could
            // move.
            if (selection.IsSelected(fields[0])) return;

            for (var i = 1; i < fields.Count; i++)
            {
                var field = fields[i];
                if (selection.IsSelected(field)) selection.Swap(i - 1, i);
            }
        }

        /// <summary>
        /// The mirror of MoveSelectedUp, walking backward from Count - 2. With A,B,C,D and B,C
        /// selected: swap(3,2) gives A,B,D,C, then swap(2,1) gives A,D,B,C.
        /// </summary>
        public void MoveSelectedDown()
        {
            var fields = Provider();
            if (fields == null || fields.Count < 2) return;
            if (selection.IsSelected(fields[fields.Count - 1])) return;

            for (var i = fields.Count - 2; i >= 0; i--)
            {
                var field = fields[i];
                if (selection.IsSelected(field)) selection.Swap(i + 1, i);
            }
        }

        internal class BGTableFieldsSelection : BGTableSelection
        {
            private readonly BGReorderFieldsTable table;
            public bool InsideTableGui;
            public int CurrentRow;

            public BGTableFieldsSelection(BGReorderFieldsTable table)
            {
                this.table = table;
            }

            /// <summary>
            /// Indices refer to the meta's field order.
            /// </summary>
            public void Swap(int i1, int i2)
            {
                table.meta.SwapFields(i1, i2);
            }
        }

        /// <summary>
        /// Per-row arrow button. It swaps the row at table.CurrentRow with the row at To, both in
        /// the list from Provider and in the meta, then ends the GUI pass.
        /// </summary>
        private abstract class MoveColumn : Column
        {
            protected readonly BGReorderFieldsTable table;

            public abstract bool Enabled(List<BGField> entities);

            protected abstract int To { get; }

            protected abstract GUIStyle Style { get; }

            public MoveColumn(string header, BGReorderFieldsTable table) : base(header)
            {
                this.table = table;
                UseGuiMethod = true;
                GetWidth = () => BGEditorUtility.MinRowHeight;
            }

            public override void OnGui(BGField row, BGFieldViewContext context)
            {
                var fields = table.Provider();
                // The empty cell is drawn on every row so the layout stays the same whether or not
                // the button appears.
                GUILayout.Label("", BGStyle.CellLB, context.Options);
                if (!Enabled(fields)) return;
                if (!GUI.Button(GUILayoutUtility.GetLastRect(), "", Style)) return;

                var current = fields[table.CurrentRow];
                fields[table.CurrentRow] = fields[To];
                fields[To] = current;
                table.selection.Swap(table.CurrentRow, To);
                BGEditorUtility.ExitGui();
            }
        }

        private class MoveColumnUp : MoveColumn
        {
            public MoveColumnUp(BGReorderFieldsTable table) : base("↑", table)
            {
            }

            protected override GUIStyle Style => BGStyle.ButtonMoveUp;

            /// <summary>
            /// With 4 fields, the up arrow shows on rows 1–3 and the down arrow on rows 0–2.
            /// </summary>
            public override bool Enabled(List<BGField> list) => table.CurrentRow >= 1 && table.CurrentRow < list.Count;

            protected override int To => table.CurrentRow - 1;
        }

        private class MoveColumnDown : MoveColumn
        {
            public MoveColumnDown(BGReorderFieldsTable table) : base("↓", table)
            {
            }

            protected override GUIStyle Style => BGStyle.ButtonMoveDown;

            public override bool Enabled(List<BGField> list) => table.CurrentRow >= 0 && table.CurrentRow < list.Count - 1;

            protected override int To => table.CurrentRow + 1;
        }

        /// <summary>
        /// Service column that hands click and drag selection of rows to the selection object.
        /// </summary>
        private class SelectColumn : Column
        {
            private readonly BGReorderFieldsTable table;

            public SelectColumn(BGReorderFieldsTable table) : base("S")
            {
                this.table = table;
                GetWidth = () => BGEditorUtility.MinRowHeight;
                UseGuiMethod = true;
                IsServiceColumn = true;
                Tooltip = () => "Click or Click-And-Drag over this column to select/deselect rows ";
            }

            public override void OnGui(BGField row, BGFieldViewContext context)
            {
                table.selection.ColumnGui(row, context, true);
            }
        }
    }
}
