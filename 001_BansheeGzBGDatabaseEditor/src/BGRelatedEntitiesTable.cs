/*
 * Shows the entities returned by getter as an editable table and pushes every change back through
 * setter. Each Provider call refills one reused list from getter. Each edit mutates that list and
 * then hands it to setter: removing a clicked row, swapping a row with the arrow columns, or
 * moving all selected rows. A BGTableSelectionByIndex, sized by the provider's row count, is
 * swapped or shifted with every move and removal so its marks stay on the same entities. The
 * header bar clears values, shows and resets the selection count, and moves the selected block.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    //Example - when you need to do something with bunch of entities/rows from the same dataset (e.g. assets of entities)
    //Renders entities table with "remove" button
    //Basically, it is a fixed BGEntityTable with predefined column wrapper, service column for click-on-entity case, service column for remove button
    public class BGRelatedEntitiesTable : BGTableView<BGEntity>
    {
        //For e.g. cleanup purpose in case you're rendering entity-refs for table->entities-menu
        [CanBeNull] public Action OnClear;
        /// <summary>
        /// May return null or an empty list; both show as an empty table.
        /// </summary>
        private readonly Func<List<BGEntity>> getter;
        private readonly Action<List<BGEntity>> setter;

        /// <summary>
        /// Refilled on every Provider call, so an edit survives only if it is passed to setter
        /// before the next call.
        /// </summary>
        private readonly List<BGEntity> value = new List<BGEntity>();
        private readonly BGEntityViewContext entityViewContext;
        [PublicAPI] public bool IncludeMetaName;
        /// <summary>
        /// The entity column gets this width minus 3.3 minimum row heights, leaving room for the
        /// up, down and select columns. For example, width 300 with MinRowHeight 20 gives 300 - 66
        /// = 234.
        /// </summary>
        [PublicAPI] [NotNull] public Func<int> getWidth;
        //Whether to intercept/overtake right-click and do something else. When returned true, built-in "remove from list" will NOT be executed
        [PublicAPI] [CanBeNull] public Func<BGEntity, bool> RightClickInterceptor;

        private readonly BGTableSelectionByIndex @selection;
        public BGRelatedEntitiesTable(Func<List<BGEntity>> getter, Action<List<BGEntity>> setter, Func<int> getWidthTemp, BGEntityViewContext entityViewContext) : base(null,null)
        {
            this.getter = getter;
            this.setter = setter;
            this.entityViewContext = entityViewContext;
            getWidth = getWidthTemp;

            UseScrollView = true;
            Provider = () =>
            {
                value.Clear();
                var temp = getter();
                if (temp != null && temp.Count > 0) value.AddRange(temp);
                return value;
            };
            // The selection's size follows the current row count, which is 0 when Provider returns
            // null.
            @selection = new BGTableSelectionByIndex(() => Provider()?.Count ?? 0);
            //cell
            Add(new Column("Included Entities")
            {
                Gui = (e, context) =>
                {
                    @selection.CurrentRow = CurrentRow;
                    GUILayout.Label((IncludeMetaName? e.MetaName + "." : "") + BGEditorUtility.GetEntityName(e), BGStyle.CellLB, context.Options);
                    var rect = context.LastRect;
                    
                    if(@selection.IsSelected(e)) GUI.DrawTextureWithTexCoords(context.LastRect,BGTableEntityRowHighlighter.SelectedTexture,new Rect(0,0,1,1));
                    // A mouse-down of any button on the label removes that row, unless
                    // RightClickInterceptor returns true.
                    if (Event.current.type == EventType.MouseDown && rect.Contains(Event.current.mousePosition))
                    {
                        if (RightClickInterceptor?.Invoke(e) ?? false) return;
                        var list = Provider();
                        // Guards against a row index that no longer fits the freshly refilled
                        // list.
                        if (CurrentRow < 0 || CurrentRow >= list.Count) return;
                        list.RemoveAt(CurrentRow);
                        // The selection is shifted in step so the marks on later rows stay on
                        // their entities.
                        @selection.RemoveAt(CurrentRow);
                        setter(list);
                        // Exits the GUI pass, because the rows changed in the middle of drawing.
                        BGEditorUtility.ExitGui();
                    }
                },
                GetWidth = () => getWidth() - BGEditorUtility.MinRowHeight*3.3f
            });
            Add(new MoveColumnUp(this));
            Add(new MoveColumnDown(this));

            Add(new SelectColumn(this));                        

            //In case list is presented - ensure it has at least single element
            Provider();
        }

        public override void Gui()
        {
            // The selection is aligned before the header reads its count, and again before the
            // table draws, after header buttons may have moved rows.
            @selection.Comply();
            BGEditorUtility.Horizontal(() =>
            {
                var list = Provider();
                // This button only clears the selection and calls OnClear; emptying the value
                // itself is left to the OnClear handler.
                using(BGUsingEditor.DisableGUI(list == null || list.Count == 0))
                    if (BGEditorUtility.Button(new GUIContent("Clear values","Remove all rows from value and close the popup window"), 0))
                    {
                        @selection.Clear();
                        OnClear?.Invoke();
                        GUIUtility.ExitGUI();
                    }
                
                GUILayout.FlexibleSpace();
                
                //deselect all
                var selected = @selection.Count;
                GUILayout.Label(" Selected [" + selected+"]", BGStyle.Editor_label);
                using(BGUsingEditor.DisableGUI(selected == 0))
                    if (GUILayout.Button(new GUIContent("","Clear selection"), 
                        selected == 0? BGStyle.ButtonClearFilter : BGStyle.ButtonClearFilterActive)) @selection.DeselectAll();
                
                //move up
                using(BGUsingEditor.DisableGUI(selected == 0 || @selection.Get(0)))
                    if (GUILayout.Button(new GUIContent("","Move selected rows up"), BGStyle.ButtonMoveUp)) MoveSelectedUp();
                
                //move down
                using (BGUsingEditor.DisableGUI(selected == 0 || list == null || list.Count == 1 || @selection.Get(list.Count - 1)))
                    if (GUILayout.Button(new GUIContent("","Move selected rows down"), BGStyle.ButtonMoveDown)) MoveSelectedDown();
            });
            // The flag is true only while the base table draws its rows.
            @selection.InsideTableGui = true;
            @selection.Comply();
            base.Gui();
            @selection.InsideTableGui = false;
        }

        /// <summary>
        /// Swaps each selected row with the one above, in ascending order, so a block moves as a
        /// whole. With rows {2,3} of 5 selected: i=2 swaps with 1, moving the mark to 1; then i=3
        /// swaps with 2, giving {1,2}.
        /// </summary>
        public void MoveSelectedUp()
        {
            var list = Provider();
            if(list == null || list.Count < 2) return;
            if (@selection.Get(0)) return;
            for (var i = 1; i < list.Count; i++)
            {
                if (!@selection.Get(i)) continue;
                (list[i], list[i - 1]) = (list[i - 1], list[i]);
                @selection.Swap(i-1,i);
            }
            setter(list);
        }

        /// <summary>
        /// Mirror of MoveSelectedUp. It walks downward from the second-last row so a selected block
        /// moves down together, and it does nothing if the last row is selected.
        /// </summary>
        public void MoveSelectedDown()
        {
            var list = Provider();
            if(list == null || list.Count < 2) return;
            if (@selection.Get(list.Count - 1)) return;
            for (var i = list.Count - 2; i >= 0; i--)
            {
                if (!@selection.Get(i)) continue;
                (list[i], list[i + 1]) = (list[i + 1], list[i]);
                @selection.Swap(i+1,i);
            }
            setter(list);
        }

        /// <summary>
        /// Base class for the per-row arrow buttons. Each swaps the current row with the row at To,
        /// swaps the selection marks, and saves through setter.
        /// </summary>
        private abstract class MoveColumn : Column
        {
            protected readonly BGRelatedEntitiesTable table;
            protected readonly bool last;

            public abstract bool Enabled(List<BGEntity> entities);
            protected abstract int To { get; }
            protected abstract GUIStyle Style { get; }

            public MoveColumn(string header, BGRelatedEntitiesTable table, bool last) : base(header)
            {
                this.table = table;
                this.last = last;
                UseGuiMethod = true;
                GetWidth = () => BGEditorUtility.MinRowHeight;
            }

            public override void OnGui(BGEntity row, BGFieldViewContext context)
            {
                var list = table.Provider();
                // The empty label reserves the cell rect; the button is then drawn over that same
                // rect.
                GUILayout.Label("",last?BGStyle.Cell : BGStyle.CellLB,context.Options);
                // Enabled keeps To within the list: up needs CurrentRow ≥ 1, and down needs
                // CurrentRow ≤ Count - 2.
                if(!Enabled(list))return;
                if(!GUI.Button(GUILayoutUtility.GetLastRect(),"",Style))return;
                (list[table.CurrentRow], list[To]) = (list[To], list[table.CurrentRow]);
                // The marks move with the rows, so a selected entity stays selected after the
                // swap.
                table.selection.Swap(table.CurrentRow, To);
                table.setter(list);
                BGEditorUtility.ExitGui();
            }
        }
        private class MoveColumnUp : MoveColumn
        {
            public MoveColumnUp(BGRelatedEntitiesTable table) : base("↑",table, false)
            {
            }
            protected override GUIStyle Style => BGStyle.ButtonMoveUp;

            public override bool Enabled(List<BGEntity> list) => table.CurrentRow >= 1 && table.CurrentRow < list.Count;

            protected override int To => table.CurrentRow - 1;
        }
        private class MoveColumnDown : MoveColumn
        {
            public MoveColumnDown(BGRelatedEntitiesTable table) : base("↓",table, false)
            {
            }
            protected override GUIStyle Style => BGStyle.ButtonMoveDown;

            public override bool Enabled(List<BGEntity> list) => table.CurrentRow >= 0 && table.CurrentRow < list.Count - 1;

            protected override int To => table.CurrentRow + 1;
        }
        private class SelectColumn : Column
        {
            private readonly BGRelatedEntitiesTable table;

            public SelectColumn(BGRelatedEntitiesTable table) : base("S")
            {
                this.table = table;
                GetWidth = () => BGEditorUtility.MinRowHeight;
                UseGuiMethod = true;
                IsServiceColumn = true;
                Tooltip = () => "Click or Click-And-Drag over this column to select/deselect rows ";
            }

            public override void OnGui(BGEntity row, BGFieldViewContext context)
            {
                // Click or drag handling over this column is delegated to the selection object.
                table.selection.ColumnGui(row, context, true);
            }
        }
    }
}
