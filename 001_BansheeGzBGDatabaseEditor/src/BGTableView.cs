/*
 * Draws an editable table in Unity's immediate-mode editor GUI: a header row of column labels,
 * then one row per item from Provider, where each column draws its own cell through delegates and
 * a BGFieldViewContext that holds that column's width and the row height. When HeightProvider is
 * set, only the rows inside the visible area are drawn, with spacers standing in for the rest, and
 * the headers follow the data's horizontal scroll. Header rectangles gathered while drawing feed
 * the width and height resizers, and a header press reaches OnHeaderClick only when no resize took
 * it. Subclasses hook in through the empty virtual methods called around headers, rows and data,
 * and Add, Delete and Clear keep the columns and contexts lists in step by index.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = System.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableView<T> : BGView
    {
        /// <summary>
        /// The width resizer ignores any drag that would make a column 40 pixels wide or less.
        /// </summary>
        public const int MinWidth = 40;

        /// <summary>
        /// When set, an add button is drawn in front of the first visible column header, and that
        /// header label loses MinRowHeight of its width to make room.
        /// </summary>
        public Action OnAdd;

        protected GUIStyle onAddStyle;
        /// <summary>
        /// Index of the row being drawn, set by ShowTheRow before EntityStarted; it stays -1 until
        /// the first row is drawn.
        /// </summary>
        protected int CurrentRow = -1;

        public string name;
        /// <summary>
        /// Called once per draw; a null list skips the rows and the BeforeShowData and
        /// AfterShowData hooks, but column OnComplete callbacks still run.
        /// </summary>
        public Func<List<T>> Provider;
        protected bool UseScrollView;
        /// <summary>
        /// A non-null value turns on dragging a header's bottom edge to change the row height, and
        /// receives the new clamped height.
        /// </summary>
        protected Action<float> SetRowHeight;
        /// <summary>
        /// Height of the visible data area in pixels; when set, rows are drawn virtually inside
        /// dataScrollView and the headers go into a scroll view that moves only horizontally.
        /// </summary>
        public Func<int> HeightProvider;
        /// <summary>
        /// Copied from dataScrollView only on Layout events, so that the Layout and Repaint passes
        /// of one frame draw the same rows; its x value also scrolls the header row.
        /// </summary>
        private Vector2 scrollViewPosition;

        /// <summary>
        /// Used as the height of every new context and as the starting height for row-height
        /// dragging.
        /// </summary>
        protected virtual float RowHeight => BGEditorUtility.MinRowHeight;

        //row height adjustment is supported as we have SetRowHeight method
        private bool RowHeightAdjustmentSupported => SetRowHeight != null;

        public BGTableView(string name = null, Func<List<T>> provider = null)
        {
            this.name = name;
            Provider = provider;
        }

        /// <summary>
        /// columns and contexts are parallel lists: contexts[i] always belongs to columns[i].
        /// </summary>
        private readonly List<Column> columns = new List<Column>();
        private readonly List<BGFieldViewContext> contexts = new List<BGFieldViewContext>();
        
        private readonly BGTableViewResizer<T> widthResizer = new BGTableViewResizer<T>();
        private readonly BGTableViewHeightResizer heightResizer = new BGTableViewHeightResizer();
        private readonly BGScrollView scrollView = new BGScrollView();
        private readonly BGScrollView dataScrollView = new BGScrollView();

        protected GUIContent onAddContent = new GUIContent("", "Press to add");

        protected void Clear()
        {
            columns.Clear();
            contexts.Clear();
        }


        /// <summary>
        /// The context starts at the column's current width; if the column can be resized, its
        /// SetWidth is wrapped so that the context takes the new width before the column's own
        /// setter runs.
        /// </summary>
        public void Add(Column column)
        {
            columns.Add(column);
            var context = new BGFieldViewContext(column.GetWidth(), RowHeight);
            if (column.SetWidth != null)
            {
                var setWidth = column.SetWidth;
                // Columns without SetWidth are kept in sync instead by the width check in
                // ShowColumnHeaders.
                column.SetWidth = w =>
                {
                    context.Set(w, RowHeight);
                    setWidth(w);
                };
            }
            contexts.Add(context);
        }

        public void Delete(int column)
        {
            columns.RemoveAt(column);
            contexts.RemoveAt(column);
        }

        /// <summary>
        /// The column must be in the table: IndexOf gives -1 otherwise, and RemoveAt then throws.
        /// </summary>
        public void Delete(Column column)
        {
            Delete(columns.IndexOf(column));
        }

        public Column GetColumn(int index)
        {
            return columns[index];
        }

        /// <summary>
        /// Returns the first match in column order; a null filter matches the first column, and an
        /// empty table gives null.
        /// </summary>
        public Column FindColumn(Predicate<Column> filter)
        {
            for (var i = 0; i < ColumnCount; i++)
            {
                var column = GetColumn(i);
                if (filter == null || filter(column)) return column;
            }

            return null;

        }
        public int ColumnCount => columns.Count;

        /// <summary>
        /// Pending resize drags are checked for cancellation before anything is drawn.
        /// </summary>
        public override void Gui()
        {
            widthResizer.CheckCancellation();
            heightResizer.CheckCancellation();

            if (UseScrollView) scrollView.Gui(ShowData);
            else ShowData();
        }

        /// <summary>
        /// Order matters here: the title row, then AdditionalHeader, then the column headers, then
        /// the rows, and last the OnComplete callbacks of visible columns, so that anything those
        /// callbacks draw comes after every row.
        /// </summary>
        private void ShowData()
        {
            if (name != null)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    DrawTableName();
                    OnHeaderDraw();
                    GUILayout.FlexibleSpace();
                });
            }

            AdditionalHeader();

            //set heights
            if (HeightProvider != null)
            {
                //beginscrollview/endscrollview 
                GUILayout.BeginScrollView(new Vector2(scrollViewPosition.x, 0f), GUIStyle.none, GUIStyle.none, GUILayout.Height(22f));
                ShowColumnHeaders();
                GUILayout.EndScrollView();
            }
            else
            {
                ShowColumnHeaders();
            }

            //get the data                  
            var data = Provider();
            if (data != null)
            {
                BeforeShowData();
                if (HeightProvider != null) dataScrollView.Gui(() => ShowTheData(data));
                else ShowTheData(data);
                AfterShowData();
            }


            //callback.
            for (var index = 0; index < columns.Count; index++)
            {
                var column = columns[index];
                if (column.OnComplete == null) continue;
                if (column.IsHidden != null && column.IsHidden()) continue;
                column.OnComplete();
            }

        }



        #region private

        //column headers
        private void ShowColumnHeaders()
        {
            BGEditorUtility.Horizontal(() =>
            {
                // TempRects gets exactly one entry per column, with an empty Rect for hidden or
                // zero-width ones, so TempRects[index] lines up with columns[index] in the resizer
                // loop below.
                TempRects.Clear();

                var columnToShowMenu = -1;
                var onAddDrawn = false;
                for (var i = 0; i < columns.Count; i++)
                {
                    var column = columns[i];
                    //skip
                    if (column.IsHidden != null && column.IsHidden())
                    {
                        TempRects.Add(new Rect());
                        continue;
                    }

                    var width = column.Width;

                    var context = contexts[i];
                    context.ColumnIndex = i;
                    context.ColumnsCount = columns.Count;

                    // A width that changed through the getter alone is copied into the context
                    // here; a difference of 0.1 pixel or less is ignored.
                    if (Math.Abs(context.Width - width) > 0.1) context.Set(width, context.Height);

                    if (!onAddDrawn && OnAdd != null)
                    {
                        onAddDrawn = true;
                        // Exceptions thrown by OnAdd are caught by CatchException, and AfterAdd
                        // runs only after OnAdd has run.
                        if (GUILayout.Button(onAddContent, onAddStyle ?? BGStyle.ButtonAdd)) BGEditorUtility.CatchException(() =>
                        {
                            OnAdd();
                            AfterAdd();
                        });

                        // For example, a first visible column 100 wide gets a label of 100 minus
                        // MinRowHeight; if that leaves nothing, the label is skipped and an empty
                        // Rect is recorded.
                        width -= BGEditorUtility.MinRowHeight;
                    }

                    if (width > 0)
                    {
                        // The header text is cut to the column's full Width, not to the width
                        // reduced for the add button.
                        var content = new GUIContent(GetHeader(column.Name, column.Width), column.Tooltip?.Invoke());
                        GUILayout.Label(content, GetTableHeaderStyle(i), BGEditorUtility.GetOptions(width, BGEditorUtility.MinRowHeight));
                        var lastRect = GUILayoutUtility.GetLastRect();

                        OnHeaderDraw(i, lastRect);
                        column.OnHeaderDraw?.Invoke(lastRect);

                        //context menus suppresses mouseUp, so do may null sorting for the first time.
                        if (Event.current.type == EventType.MouseDown && lastRect.Contains(Event.current.mousePosition))
                            columnToShowMenu = i;


                        TempRects.Add(GUILayoutUtility.GetLastRect());
                    }
                    else
                    {
                        TempRects.Add(new Rect());
                    }
                }

                // Each resizer's Process is called before the || test, so every visible column
                // gets its drag handling on every event, even after an earlier column reported a
                // resize.
                var resized = false;
                if (RowHeightAdjustmentSupported) heightResizer.Start(RowHeight);
                for (var index = 0; index < columns.Count; index++)
                {
                    var column = columns[index];
                    if (column.IsHidden != null && column.IsHidden()) continue;
                    if (RowHeightAdjustmentSupported)
                        resized = heightResizer.Process(AdjustRowHeight, TempRects[index]) || resized;
                    // Service columns and columns without SetWidth cannot be resized by dragging.
                    if (!column.IsServiceColumn && column.SetWidth != null)
                        resized = widthResizer.Process(columns[index], TempRects[index]) || resized;
                }

                // A header press opens OnHeaderClick only when the same event did not start or
                // continue a resize.
                if (columnToShowMenu >= 0 && !resized) OnHeaderClick(columnToShowMenu);
                TempRects.Clear();
            });
        }

        protected virtual void DrawTableName()
        {
            GUILayout.Label(name, BGStyle.TableName);
        }

        protected virtual void OnHeaderDraw()
        {

        }

        /// <summary>
        /// Every context keeps its width and takes the new height before SetRowHeight is called;
        /// SetRowHeight must be non-null, which holds when this is reached through the height
        /// resizer.
        /// </summary>
        protected void AdjustRowHeight(float height)
        {
            foreach (var context in contexts) context.Set(context.Width, height);

            SetRowHeight(height);
        }

        /// <summary>
        /// Without HeightProvider every row is drawn. With it, rows are assumed to be MinRowHeight
        /// tall: the first row drawn is taken from the scroll offset, the row count from the
        /// viewport height, and spacers above and below keep the scroll content at data.Count times
        /// MinRowHeight.
        /// </summary>
        protected virtual void ShowTheData(List<T> data)
        {
            if (HeightProvider == null)
            {
                for (var row = 0; row < data.Count; row++)
                {
                    var entity = data[row];
                    ShowTheRow(row, entity);
                }
                return;
            }

            if (BGEditorUtility.EventIsLayout) scrollViewPosition = dataScrollView.Position;
            

            // For example, with a row height of 20 and a scroll y of 55, offset is floor(2.75) =
            // 2, so rows 0 and 1 become a 40-pixel spacer; a scroll y under one row height gives
            // 0.
            var offset = scrollViewPosition.y < BGEditorUtility.MinRowHeight ? 0 : (int) Mathf.Floor(scrollViewPosition.y / BGEditorUtility.MinRowHeight);

            // Rounded up so a partly visible last row is still drawn: a 130-pixel viewport with
            // 20-pixel rows draws 7 rows.
            var count = (int) Mathf.Ceil(HeightProvider() / (float) BGEditorUtility.MinRowHeight);
            var toIndex = offset + count;

            if (offset > 0) GUILayout.Space(offset * BGEditorUtility.MinRowHeight);

            for (var row = offset; row < toIndex && row < data.Count; row++)
            {
                var entity = data[row];
                ShowTheRow(row, entity);
            }

            // The space below stands for every row past toIndex, so the scrollbar length matches
            // the full list.
            if (toIndex < data.Count) GUILayout.Space((data.Count - toIndex) * BGEditorUtility.MinRowHeight);
        }

        /// <summary>
        /// Each row is bracketed by EntityStarted and EntityFinished, and a trailing FlexibleSpace
        /// keeps the cells left-aligned.
        /// </summary>
        private void ShowTheRow(int row, T entity)
        {
            CurrentRow = row;
            EntityStarted(entity);
            BGEditorUtility.Horizontal(() =>
            {
                for (var i = 0; i < columns.Count; i++)
                {
                    var column = columns[i];

                    if (column.IsHidden != null && column.IsHidden()) continue;

                    var context = contexts[i];

                    var isDisabled = column.IsDisabled != null && column.IsDisabled(entity);
                    // Disabling applies to one cell, decided per column and entity.
                    using (BGUsingEditor.DisableGUI(isDisabled))
                    {
                        // With UseGuiMethod set, the cell is drawn by OnGui, which runs the
                        // actions queued by AddGui, and the Gui delegate is not used.
                        if (column.UseGuiMethod)
                            column.OnGui(entity, context);
                        else
                            column.Gui(entity, context);
                    }
                }
                GUILayout.FlexibleSpace();
            });
                
            EntityFinished(entity);
        }

       
        protected virtual void BeforeShowData()
        {

        }

        protected virtual void AfterShowData()
        {

        }

        protected virtual void AfterAdd()
        {
            
        }
        protected virtual void OnHeaderClick(int index)
        {

        }

        protected virtual void OnHeaderDraw(int index, Rect rect)
        {

        }

        protected virtual GUIStyle GetTableHeaderStyle(int index)
        {
            // The last column uses CellHeader; every other column uses CellHeaderLTB.
            return index == columns.Count - 1 ? BGStyle.CellHeader : BGStyle.CellHeaderLTB;
        }


        protected virtual void AdditionalHeader()
        {

        }

        protected virtual void EntityStarted(T entity)
        {

        }

        protected virtual void EntityFinished(T entity)
        {

        }

        protected static float CalcWidth(string text)
        {
            return GUI.skin.label.CalcSize(new GUIContent(text)).x;
        }

        /// <summary>
        /// Drops one character at a time from the end until the label's measured width fits; a name
        /// that cannot fit at all comes back as an empty string.
        /// </summary>
        internal static string GetHeader(string columnName, float columnWidth)
        {
            if (CalcWidth(columnName) <= columnWidth) return columnName;

            var header = columnName;
            while (CalcWidth(header) > columnWidth)
            {
                header = header.Substring(0, header.Length - 1);
                if (header.Length == 0) break;
            }

            return header;
        }

        /// <summary>
        /// Static, so it is shared by every table with the same T; it is cleared at the start and
        /// end of each header pass and holds data only during that pass.
        /// </summary>
        private static readonly List<Rect> TempRects = new List<Rect>();

        #endregion


        #region Column

        /// <summary>
        /// Describes one column through delegates: how to draw a cell, how to read and set its
        /// width, and optional hidden, disabled, tooltip and after-draw callbacks.
        /// </summary>
        public class Column
        {
            public string Name;
            public Action<T, BGFieldViewContext> Gui;
            public Func<float> GetWidth;
            public Action<float> SetWidth;
            public bool IsServiceColumn;
            public Action<Rect> OnHeaderDraw;


            public Predicate<T> IsDisabled;
            public Func<bool> IsHidden;
            public Func<string> Tooltip;
            public Action OnComplete;

            public bool UseGuiMethod;
            

            private List<Action<T, BGFieldViewContext>> postActions;

            /// <summary>
            /// Reading gives 100 when GetWidth is null; writing does nothing when SetWidth is null.
            /// </summary>
            public float Width
            {
                get => GetWidth?.Invoke() ?? 100;
                set => SetWidth?.Invoke(value);
            }

            public Column(string name)
            {
                Name = name;
            }

            /// <summary>
            /// With UseGuiMethod set, the action is queued for OnGui; otherwise it is chained after
            /// any existing Gui delegate, so drawers run in the order they were added.
            /// </summary>
            public void AddGui(Action<T, BGFieldViewContext> gui)
            {
                if (UseGuiMethod)
                {
                    postActions = postActions ?? new List<Action<T, BGFieldViewContext>>();
                    postActions.Add(gui);
                    return;
                }

                if (Gui == null)
                {
                    Gui = gui;
                    return;
                }

                var oldGui = Gui;
                Gui = (t, context) =>
                {
                    oldGui(t, context);
                    gui(t, context);
                };
            }

            public virtual void OnGui(T row, BGFieldViewContext context)
            {
                if (postActions == null) return;
                foreach (var action in postActions)
                    action(row, context);
            }
        }

        /// <summary>
        /// Draws a cell by reading the value through Getter, passing it to Edit, and writing the
        /// result back through Setter; Edit must be assigned before the first draw.
        /// </summary>
        public class ColumnWithType<TField> : Column
        {
            private readonly Func<T, TField> Getter;
            public  Action<T, TField> Setter;
            public  Func<TField, BGFieldViewContext, TField> Edit;

            public ColumnWithType(string name, Func<T, TField> getter, Action<T, TField> setter = null) : base(name)
            {
                Getter = getter;
                Setter = setter;

                Gui = (obj, context) =>
                {
                    // Without a Setter the editor is drawn disabled, and the Setter runs only when
                    // Equals reports that the edited value differs.
                    using (BGUsingEditor.DisableGUI(Setter == null))
                    {
                        var val1 = Getter(obj);
                        var val2 = Edit(val1, context);
                        if (Setter != null && !Equals(val1, val2)) Setter(obj, val2);
                    }
                };
            }
        }

        /// <summary>
        /// With IsDelayed set, DelayedTextField returns the new text only once editing ends, not on
        /// each keystroke.
        /// </summary>
        protected class ColumnString : ColumnWithType<string>
        {
            public bool IsDelayed;

            public ColumnString(string name, Func<T, string> getter, Action<T, string> setter = null) : base(name, getter,
                setter)
            {
                Edit = (val, context) =>
                {
                    var style = context.ColumnIndex == context.ColumnsCount - 1
                        ? BGStyle.Cell
                        : BGStyle.CellLB;

                    return IsDelayed
                        ? EditorGUILayout.DelayedTextField(val, style, context.Options)
                        : EditorGUILayout.TextField(val, style, context.Options);
                };
            }
        }

        /// <summary>
        /// Shows the id as a button that copies it to the clipboard; GUI.enabled is forced on so
        /// the copy still works in a disabled cell, restored afterwards, and the value is always
        /// returned unchanged.
        /// </summary>
        public class ColumnId : ColumnWithType<BGId>
        {
            public ColumnId(string name, Func<T, BGId> getter) : base(name, getter)
            {
                Edit = (val, context) =>
                {
                    var enabled = GUI.enabled;
                    GUI.enabled = true;

                    var click =
                        GUILayout.Button(new GUIContent(val.ToString(), "Copy Id to clipboard"), BGStyle.CellButtonLB, context.Options);

                    if (click) BGEditorUtility.CopyToClipboard(val.ToString());

                    GUI.enabled = enabled;
                    return val;
                };
            }
        }

        /// <summary>
        /// The toggle's rectangle is sized from the column's Width, not from the context.
        /// </summary>
        protected class ColumnBool : ColumnWithType<bool>
        {
            public ColumnBool(string name, Func<T, bool> getter, Action<T, bool> setter = null) : base(
                name, getter, setter)
            {
                Edit = (val, context) =>
                {
                    var style = context.ColumnIndex == context.ColumnsCount - 1
                        ? BGStyle.CellToggle
                        : BGStyle.CellToggleLB;

                    return EditorGUI.Toggle(
                        GUILayoutUtility.GetRect(Width, BGEditorUtility.MinRowHeight, style, GUILayout.Width(Width)),
                        val,
                        style);
                };
            }
        }

        /// <summary>
        /// Replaces the Gui delegate set by the base constructor with its own, so Edit is never
        /// used; without a setter the value is shown as a label.
        /// </summary>
        public class ColumnInt : ColumnWithType<int>
        {
            public ColumnInt(string name, Func<T, int> getter, Action<T, int> setter = null) : base(name, getter, setter)
            {
                Name = name;
                Gui = (obj, context) =>
                {
                    var val = getter(obj);

                    var style = context.ColumnIndex == context.ColumnsCount - 1
                        ? BGStyle.Cell
                        : BGStyle.CellLB;

                    if (setter != null)
                    {
                        var val2 = EditorGUILayout.IntField(val, style, context.Options);
                        if (val != val2) setter(obj, val2);
                    }
                    else
                    {
                        GUILayout.Label(val.ToString() ?? "", style, context.Options);
                    }
                };
            }
        }

        /// <summary>
        /// BeforeGui runs on every draw of a cell, while AfterGui runs only after the button was
        /// pressed and the action has run.
        /// </summary>
        public class ColumnWithButton : Column
        {
            public Action BeforeGui;
            public Action AfterGui;

            public ColumnWithButton(string name, Func<GUIStyle> styleProvider, Func<T, string> getter, Action<T> action) : base(name)
            {
                Gui = (obj, context) =>
                {
                    BeforeGui?.Invoke();
                    var content = getter(obj);
                    if (GUILayout.Button(content ?? "", styleProvider(), context.Options))
                    {
                        action(obj);
                        AfterGui?.Invoke();
                    }

                };
            }
        }

        /// <summary>
        /// Draws the id as a copy button with a small menu button at its right end; pressing
        /// LeftControl while the mouse is over the menu button also copies the id, and a floating
        /// effect marks each copy.
        /// </summary>
        public abstract class ColumnIdWithMenu : ColumnWithType<BGId>, BGIdColumnI
        {
            /// <summary>
            /// Menu button rectangles are recorded per id on Repaint events and read back on
            /// KeyDown events to hit-test the LeftControl shortcut.
            /// </summary>
            private readonly Dictionary<BGId, Rect> id2ButtonRect = new Dictionary<BGId, Rect>();
            protected readonly BGMetaEntity Meta;
            private GUIContent copyContent;
            protected bool RemoveHotControlRequest;
            private readonly BGEditorUtility.EditorFloatingEffect effect = new BGEditorUtility.EditorFloatingEffect();

            public Func<bool> IsGuiEnabled; //is it always enabled

            protected ColumnIdWithMenu(BGMetaEntity meta) : this("Id", meta)
            {
            }

            /// <summary>
            /// The getter casts each row object to BGObjectI to read its Id.
            /// </summary>
            protected ColumnIdWithMenu(string name, BGMetaEntity meta) : base(name, model => ((BGObjectI) model).Id)
            {
                Meta = meta;
                Edit = (val, context) =>
                {
                    BGEditorUtility.Assign(ref copyContent, () => new GUIContent("", "Press LeftMouse to open menu\nOR Press LeftControl to Copy Id to clipboard"));
                    // A pending request from a subclass is handled on the next cell draw by
                    // resetting the hot control, then cleared.
                    if (RemoveHotControlRequest)
                    {
                        BGEditorUtility.ResetHotControl();
                        RemoveHotControlRequest = false;
                    }

                    var enabled = GUI.enabled;
                    GUI.enabled = true;

                    var rect = GUILayoutUtility.GetRect(context.Width, context.Height, GUILayout.Width(context.Width), GUILayout.Height(context.Height));
                    // The menu button takes the last MinRowHeight pixels of the cell, and the id
                    // button takes the rest of the width.
                    var menuRect = new Rect(rect)
                    {
                        x = rect.xMax - BGEditorUtility.MinRowHeight,
                        width = BGEditorUtility.MinRowHeight,
                        height = context.Height,
                        y = rect.y
                    };
                    var idRect = new Rect(rect) {width = context.Width - BGEditorUtility.MinRowHeight};

                    var idContent = new GUIContent(val.ToString(), Tooltip);
                    if (ShowButton(idRect, idContent, meta, val, context))
                    {
                        BGEditorUtility.CopyToClipboard(val.ToString());
                        effect.Start(new Vector2(Event.current.mousePosition.x, rect.y));
                    }

                    if (Event.current.type == EventType.Repaint) id2ButtonRect[val] = menuRect;

                    // The id button above ignores disabling, but the menu button obeys
                    // IsGuiEnabled, and it is always enabled when that is null.
                    GUI.enabled = IsGuiEnabled == null || IsGuiEnabled();
                    if (GUI.Button(menuRect, copyContent, BGStyle.Menu))
                    {
                        var menu = new GenericMenu();
                        // The mouse position is captured now, because the menu callback runs later
                        // under a different Event.current.
                        var currentMousePosition = Event.current.mousePosition;
                        var screenPosition = GUIUtility.GUIToScreenPoint(currentMousePosition);
                        menu.AddItem(new GUIContent("Copy id to clipboard (shortcut=LeftControl)"), false, data =>
                        {
                            BGEditorUtility.CopyToClipboard(val.ToString());
                            effect.Start(currentMousePosition);
                        }, null);
                        menu.AddSeparator("");
                        AddMenuItems(val, screenPosition, menu);
                        menu.ShowAsContext();
                    }
                    else if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.LeftControl)
                    {
                        if (id2ButtonRect[val].Contains(Event.current.mousePosition))
                        {
                            BGEditorUtility.CopyToClipboard(val.ToString());
                            effect.Start(new Vector2(Event.current.mousePosition.x, rect.y));
                        }
                    }

                    GUI.enabled = enabled;
                    return val;
                };
                // The copy effect is advanced once per table draw, after all rows have been drawn.
                OnComplete = () => effect.Process();
            }

            protected abstract void AddMenuItems(BGId val, Vector2 mousePos, GenericMenu menu);

            protected virtual string Tooltip => "Press to copy id value to clipboard";

            /// <summary>
            /// Returns true when the id button is pressed, which triggers the copy; subclasses can
            /// draw it some other way.
            /// </summary>
            protected virtual bool ShowButton(Rect buttonRect, GUIContent buttonContent, BGMetaEntity metaEntity, BGId val, BGFieldViewContext fieldViewContext)
            {
                return GUI.Button(buttonRect, buttonContent, BGStyle.CellButtonLB);
            }

        }


    }
        #endregion
}
