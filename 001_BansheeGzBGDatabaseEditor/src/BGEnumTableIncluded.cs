/*
 * Edits an entity's enum-list field value as a one-column table of the constants it contains. The
 * table has row buttons to move a constant up or down, a column to select rows, and a toolbar for
 * clearing the list, clearing the selection and moving every selected row at once. Provider reads
 * the list from the field each time, and every change is written back through setter. The
 * index-based selection has to be moved in step with each removal and swap so that it keeps
 * pointing at the same constants. Gui calls selection.Comply before and after the toolbar, and it
 * marks the table pass with InsideTableGui.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEnumTableIncluded<T> : BGTableView<Enum> where T : struct,IComparable, IConvertible, IFormattable
    {
        public Action OnClear;
        public Func<int> getWidth;
        private readonly BGFieldEnumListA<T> field;
        private readonly BGEntity entity;
        private readonly BGTableSelectionByIndex selection;

        public BGEnumTableIncluded(BGFieldEnumListA<T> field, BGEntity entity) : base(null, null)
        {
            this.field = field;
            this.entity = entity;

            Provider = () => field[entity.Index];

            // The row count comes from the field's current list. A null list counts as 0 rows.
            selection = new BGTableSelectionByIndex(() => Provider()?.Count??0);

            Add(new Column("Included constants")
            {
                Gui = (e, context) =>
                {
                    // The shared selection object learns which row is being drawn so that
                    // IsSelected(e) and later index calls refer to this row.
                    selection.CurrentRow = CurrentRow;

                    GUILayout.Label(e.ToString(), BGStyle.CellLB, context.Options);

                    Rect rect = context.LastRect;
                    if (selection.IsSelected(e))
                    {
                        GUI.DrawTextureWithTexCoords(context.LastRect, BGTableEntityRowHighlighter.SelectedTexture,
                            new Rect(0, 0, 1, 1));
                    }

                    // Clicking the label removes that constant. The matching selection index is
                    // removed too, so the selection of the following rows stays aligned.
                    if (Event.current.type == EventType.MouseDown && rect.Contains(Event.current.mousePosition))
                    {
                        List<Enum> array = Provider();
                        if (CurrentRow < 0 || CurrentRow >= array.Count) return;

                        array.RemoveAt(CurrentRow);
                        selection.RemoveAt(CurrentRow);
                        setter(array);
                        // The list has changed in the middle of a layout pass, so the rest of this
                        // GUI pass is abandoned.
                        BGEditorUtility.ExitGui();
                    }
                },
                GetWidth=()=>getWidth==null?100:getWidth()-BGEditorUtility.MinRowHeight*3.3f
            });
            Add(new MoveColumnUp(this));
            Add(new MoveColumnDown(this));
            Add(new SelectColumn(selection));


            Provider();
        }

        private void setter(List<Enum> list)
        {
            field[entity.Index] = list;
        }

        public override void Gui()
        {
            // Brings the selection in line with the list's current row count before the toolbar
            // reads selection.Count and selection.Get.
            selection.Comply();

            BGEditorUtility.Horizontal(() =>
                {
                    List<Enum> arr = Provider();
                    using (BGUsingEditor.DisableGUI(arr == null || arr.Count == 0))
                    {
                        //clear
                        if (BGEditorUtility.Button(
                            new GUIContent("Clear values",
                                "Remove all rows from value and close the popup window")))
                        {
                            // The selection is cleared here; the list itself is left to the
                            // OnClear handler.
                            selection.Clear();

                            OnClear?.Invoke();
                            GUIUtility.ExitGUI();
                        }
                    }

                    GUILayout.FlexibleSpace();
                    var count = selection.Count;
                    GUILayout.Label(" Selected ["+count+"]", BGStyle.Editor_label);

                    
                    //clear filter
                    using (BGUsingEditor.DisableGUI(count == 0))
                    {
                        if (GUILayout.Button(new GUIContent("", "Clear selection"),
                            count == 0
                                ? BGStyle.ButtonClearFilter
                                : BGStyle.ButtonClearFilterActive))
                        {
                            selection.DeselectAll();
                        }
                    }

                    // Moving up is disabled when row 0 is selected, because the block cannot move
                    // past the top. MoveSelectedUp has the same rule.
                    using (BGUsingEditor.DisableGUI(count == 0 || selection.Get(0)))
                    {
                        //move up
                        if (GUILayout.Button(new GUIContent("", "Move selected rows up"), BGStyle.ButtonMoveUp))
                        {
                            MoveSelectedUp();
                        }
                    }

                    // Moving down is disabled for a single row or when the last row is selected.
                    using (BGUsingEditor.DisableGUI(count == 0 || arr == null || arr.Count == 1 ||
                                                    selection.Get(arr.Count - 1)))
                    {
                        //move down
                        if (GUILayout.Button(new GUIContent("", "Move selected rows down"), BGStyle.ButtonMoveDown))
                        {
                            MoveSelectedDown();
                        }
                    }
                }
            );

            // The flag is set only while the base table draws rows, so the selection can tell
            // table-pass calls apart from toolbar calls.
            selection.InsideTableGui = true;

            //process selection - again, cause it is new list instance again
            selection.Comply();

            base.Gui();

            selection.InsideTableGui = false;
        }

        /// <summary>
        /// Moves each selected row up one place, scanning from the top so that adjacent selected
        /// rows move as a block. For example, with [A,B,C] and rows {1,2} selected: i=1 gives
        /// [B,A,C] and selection {0,2}, then i=2 gives [B,C,A] and selection {0,1}.
        /// </summary>
        public void MoveSelectedUp()
        {
            List<Enum> array = Provider();
            if (array == null || array.Count < 2) return;

            // If the first row is selected, nothing moves, so the relative order of the selected
            // rows is kept.
            if (selection.Get(0)) return;

            for (var i = 1; i < array.Count; i++)
            {
                if (selection.Get(i))
                {
                    (array[i], array[i - 1]) = (array[i - 1], array[i]);
                    selection.Swap(i - 1, i);
                }
            }

            setter(array);
        }

        /// <summary>
        /// Mirrors MoveSelectedUp. It scans from the second-last row downward and swaps each
        /// selected row with the row after it, so a selected block moves down together.
        /// </summary>
        public void MoveSelectedDown()
        {
            List<Enum> array = Provider();
            if (array == null || array.Count < 2) return;

            if (selection.Get(array.Count - 1)) return;

            for (var i = array.Count - 2; i >= 0; i--)
            {
                if (selection.Get(i))
                {
                    (array[i], array[i + 1]) = (array[i + 1], array[i]);
                    selection.Swap(i + 1, i);
                }
            }

            setter(array);
        }

        /// <summary>
        /// A narrow service column where clicking or dragging toggles row selection. All the
        /// behaviour is in selection.ColumnGui.
        /// </summary>
        private class SelectColumn : Column
        {
            private readonly BGTableSelectionByIndex selection;

            public SelectColumn(BGTableSelectionByIndex selection) : base("S")
            {
                this.selection = selection;
                GetWidth = () => BGEditorUtility.MinRowHeight;
                UseGuiMethod = true;
                IsServiceColumn = true;

                Tooltip = () => "Click or Click-And-Drag over this column to select/deselect rows ";
            }

            public override void OnGui(Enum row, BGFieldViewContext context)
            {
                selection.ColumnGui(row, context, true);
            }
        }

        /// <summary>
        /// A per-row button that swaps the row being drawn with the row at To. Subclasses supply
        /// the target index, the style and when the button is enabled.
        /// </summary>
        private abstract class MoveColumn : Column
        {
            protected readonly BGEnumTableIncluded<T> table;
            protected readonly bool last;

            public MoveColumn(string header, BGEnumTableIncluded<T> table, bool last) :
                base(header)
            {
                this.table = table;
                this.last = last;
                UseGuiMethod = true;
                GetWidth = () => BGEditorUtility.MinRowHeight;
            }

            public override void OnGui(Enum row, BGFieldViewContext context)
            {
                List<Enum> array = table.Provider();
                // The empty label reserves the cell in the layout, and the button is then drawn
                // over that rect. Both subclasses pass last=false, so CellLB is used.
                GUILayout.Label("", last ? BGStyle.Cell : BGStyle.CellLB, context.Options);
                if (!Enabled(array)) return;
                if (!GUI.Button(GUILayoutUtility.GetLastRect(), "", Style)) return;

                (array[table.CurrentRow], array[To]) = (array[To], array[table.CurrentRow]);
                table.selection.Swap(table.CurrentRow, To);
                table.setter(array);
                BGEditorUtility.ExitGui();
            }

            public abstract bool Enabled(List<Enum> entities);
            protected abstract int To { get; }
            protected abstract GUIStyle Style { get; }
        }

        private class MoveColumnUp : MoveColumn
        {
            public MoveColumnUp(BGEnumTableIncluded<T> table) : base("↑", table, false)
            {
            }

            protected override GUIStyle Style
            {
                get { return BGStyle.ButtonMoveUp; }
            }

            public override bool Enabled(List<Enum> list)
            {
                // Row 0 has no row above it, and CurrentRow must still be inside the list.
                return table.CurrentRow >= 1 && table.CurrentRow < list.Count;
            }

            protected override int To
            {
                get { return table.CurrentRow - 1; }
            }
        }

        private class MoveColumnDown : MoveColumn
        {
            public MoveColumnDown(BGEnumTableIncluded<T> table) : base("↓", table, false)
            {
            }

            protected override GUIStyle Style
            {
                get { return BGStyle.ButtonMoveDown; }
            }

            public override bool Enabled(List<Enum> list)
            {
                // The last row (Count - 1) has no row below it.
                return table.CurrentRow >= 0 && table.CurrentRow < list.Count - 1;
            }

            protected override int To
            {
                get { return table.CurrentRow + 1; }
            }
        }
    }
}
