/*
 * Draws a Unity IMGUI editor table of entities through a virtual viewport: only the rows and
 * columns in view are laid out, and spaces stand in for the rest. Columns are kept in two lists.
 * Pinned columns are drawn in a fixed block on the left, the rest inside a scroll view, and one
 * global index covers both with pinned columns first. Rebuild fills the lists and moves the
 * columns on the persisted pin list into the pinned block. Render then runs on each GUI event: it
 * sizes the viewport, picks the visible columns on Layout, and draws the headers (with width and
 * height drag resizers, and clicks passed to the table) and then the rows. The pinned block's
 * vertical scroll is kept in step with the data scroll view.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableEntitiesRenderer
    {
        private readonly BGTableEntities table;

        /// <summary>
        /// Handles dragging of column widths in the header row; each resizable column is processed
        /// against its header rect.
        /// </summary>
        private readonly BGTableViewResizer<BGEntity> widthResizer = new BGTableViewResizer<BGEntity>();
        /// <summary>
        /// Handles dragging of the shared row height, applied through AdjustRowHeight.
        /// </summary>
        private readonly BGTableViewHeightResizer heightResizer = new BGTableViewHeightResizer();

        /// <summary>
        /// Computes, on each Reset, the visible row and column range and the space needed before
        /// and after it, so hidden rows and columns cost no layout work.
        /// </summary>
        private readonly BGVirtualTableViewPort viewPort;
        private readonly BGScrollView dataScrollView;

        /// <summary>
        /// tableScrollPosAtLayout holds the scroll position seen on Layout, so that Repaint can
        /// detect a change made between the two events and request one more frame.
        /// </summary>
        private Vector2 tableScrollPos, tableScrollPosAtLayout;

        /// <summary>
        /// Ids of pinned columns for this table, read from the editor settings model; the order of
        /// the ids also gives the order of the pinned block.
        /// </summary>
        private readonly List<string> pinnedList;

        private Texture2D splitTexture;

        /// <summary>
        /// Lazily builds a 3x1 fading strip drawn as a divider at the right edge of the pinned
        /// block. It is white on the dark skin and black otherwise.
        /// </summary>
        private Texture2D SplitTexture
        {
            get
            {
                if (splitTexture != null) return splitTexture;

                splitTexture = new Texture2D(3, 1);
                var pixel = BGStyle.GuiSkin == BGGuiSkin.Dark
                    ? new Color(1, 1, 1, 0.4f)
                    : new Color(0, 0, 0, 0.4f);

                // Alpha drops by a third of 0.4 per pixel, giving 0.4, about 0.267 and about 0.133
                // across the three pixels.
                float step = pixel.a / splitTexture.width;
                for (int i = 0; i < splitTexture.width; i++)
                {
                    splitTexture.SetPixel(i, 0, new Color(pixel.r, pixel.g, pixel.b, pixel.a));
                    pixel.a -= step;
                }

                // Apply uploads the SetPixel changes; without it the texture would not show the
                // gradient.
                splitTexture.Apply();

                return splitTexture;
            }
        }

        /// <summary>
        /// Rect of the pinned header row, captured in ShowHeaders and used in Render to place the
        /// divider strip.
        /// </summary>
        private Rect lastPinnedHeader;

        //column lists
        private readonly List<BGTableEntitiesColumn> scrollableVisibleColumns = new List<BGTableEntitiesColumn>();
        /// <summary>
        /// Global column index = position in pinnedColumns, then pinnedColumns.Count + position in
        /// columns.
        /// </summary>
        private readonly List<BGTableEntitiesColumn> pinnedColumns = new List<BGTableEntitiesColumn>();
        private readonly List<BGTableEntitiesColumn> columns = new List<BGTableEntitiesColumn>();

        public BGTableEntitiesRenderer(BGTableEntities table)
        {
            this.table = table;
            dataScrollView = new BGScrollView();
            // Any scroll change drops keyboard focus; the viewport gets the same callback.
            dataScrollView.OnChange += BGEditorUtility.ResetKeyboardControl;
            viewPort = new BGVirtualTableViewPort(dataScrollView, BGEditorUtility.ResetKeyboardControl);

            var model = BGSettingsEditor.Model;
            pinnedList = model.GetPinnedColumns(table.Meta.Id);
        }

        /// <summary>
        /// Scratch list of header rects, one per column in the call, shared by all instances and
        /// cleared before and after each ShowHeaders pass.
        /// </summary>
        private static readonly List<Rect> TempRects = new List<Rect>();

        public void Render()
        {
            widthResizer.CheckCancellation();
            heightResizer.CheckCancellation();

            var repoWindow = BGRepoWindow.Instance;

            // The width left after the database side panel, less a 14 px margin; the height is the
            // split pane less 74 px, and 50 px more when the filter bar is shown.
            float viewPortWidth = repoWindow.position.size.x - BGSettingsEditor.Model.DatabaseLeftWidth - 14;
            int viewPortHeight = repoWindow.SplitPaneHeight - 74;
            if (table.filterEnabled) viewPortHeight -= 50;

            var data = table.Provider();

            viewPort.Reset(GetRowHeight(table.Meta.Id), viewPortWidth, viewPortHeight, columns, pinnedColumns,
                data.Count);

            // The visible column set changes only on Layout, because IMGUI needs the same controls
            // on the Layout event and the Repaint event that follows it.
            if (BGEditorUtility.EventIsLayout)
            {
                scrollableVisibleColumns.Clear();
                // toColumn is capped at columns.Count. For example, fromColumn 3 and toColumn 10
                // with 8 columns gives 5 columns, 3 through 7.
                int count = Math.Min(viewPort.toColumn, columns.Count) - viewPort.fromColumn;
                if (count > 0) scrollableVisibleColumns.AddRange(columns.GetRange(viewPort.fromColumn, count));
            }

            tableScrollPos = dataScrollView.Position;
            if (BGEditorUtility.EventIsLayout) tableScrollPosAtLayout = tableScrollPos;

            var options = BGEditorUtility.GetOptions(viewPortWidth, viewPortHeight + BGEditorUtility.MinRowHeight);

            BGEditorUtility.Vertical(() =>
            {
                ShowHeaders();
                table.BeforeShowData();
                ShowTheData(data, viewPort.viewPortWidth, viewPortWidth, viewPortHeight);
                table.AfterShowData();


                // The divider is only drawn on Repaint, at the right edge of the pinned header and
                // 26 px taller than the viewport so it also spans the header row.
                if (pinnedColumns.Count > 0 && BGEditorUtility.EventIsRepaint)
                {
                    Rect rect =
                        new Rect(lastPinnedHeader.xMax, lastPinnedHeader.y, SplitTexture.width,
                            viewPortHeight + 26);
                    GUI.DrawTextureWithTexCoords(rect, SplitTexture, new Rect(0, 0, 1, 1));
                }
            }, options);


            // If the scroll moved after Layout, this frame was laid out for stale rows, so another
            // repaint is requested.
            if (BGEditorUtility.EventIsRepaint && tableScrollPosAtLayout != tableScrollPos)
                repoWindow.Repaint();
        }

        private void ShowHeaders()
        {
            // With pinned columns, the pinned header block and the scrolling header block sit side
            // by side in one horizontal group. The matching End calls close that group at the end
            // of the method.
            if (pinnedColumns.Count > 0)
            {
                EditorGUILayout.BeginHorizontal();
                EditorGUILayout.BeginVertical();
                EditorGUILayout.BeginHorizontal();
                ShowHeaders(0, pinnedColumns, false, false);
                lastPinnedHeader = GUILayoutUtility.GetLastRect();
                EditorGUILayout.EndHorizontal();
                EditorGUILayout.EndVertical();
                EditorGUILayout.BeginVertical();
            }

            // A header scroll view with no scroll bars, offset horizontally by the data scroll
            // position, so the headers follow the data without their own scrolling.
            GUILayout.BeginScrollView(new Vector2(tableScrollPos.x, 0),
                GUIStyle.none, GUIStyle.none, GUILayout.Height(22));
            BGEditorUtility.Horizontal(() =>
            {
                if (viewPort.spaceLeft > 0) GUILayout.Space(viewPort.spaceLeft);
                // The start index skips the pinned columns and the columns scrolled out on the
                // left, so the indices stay global. The height resizer is handled only once, on
                // the pinned row, when pinned columns exist.
                ShowHeaders(pinnedColumns.Count + viewPort.fromColumn, scrollableVisibleColumns, true,
                    pinnedColumns.Count > 0);
            });
            GUILayout.EndScrollView();

            if (pinnedColumns.Count > 0)
            {
                EditorGUILayout.EndVertical();
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
            }
        }

        private void ShowHeaders(int startIndex, List<BGTableEntitiesColumn> cols, bool isScroll,
            bool skipHeightResizer)
        {
            TempRects.Clear();
            // If several headers report a click, the last one wins.
            int clickedColumnIndex = -1;
            for (int i = 0; i < cols.Count; i++)
            {
                int j = i + startIndex;
                var headerClicked = ColumnHeaderGui(cols[i], j, isScroll);
                if (headerClicked) clickedColumnIndex = j;
            }

            // 20 px of padding after the scrolling headers.
            if (isScroll) GUILayout.Space(20);

            bool anyDragged = false;
            if (!skipHeightResizer)
            {
                // The height drag area is the union of the header rects from the first to the
                // last. The resizer GUI is processed only on MouseDown.
                heightResizer.Start(GetRowHeight(table.Meta.Id));
                if (TempRects.Count > 0)
                {
                    var processGui = Event.current.type == EventType.MouseDown;
                    Rect first = new Rect(TempRects[0]), last = new Rect(TempRects[TempRects.Count - 1]);
                    anyDragged = heightResizer.Process(AdjustRowHeight,
                        new Rect(first.x, first.y, last.xMax - first.x, last.yMax - first.y), processGui);
                }
            }

            for (int i = 0; i < cols.Count; i++)
            {
                int j = i + startIndex;
                // GetColumn(j) resolves to the same column as cols[i], because startIndex is the
                // global offset of cols.
                var column = GetColumn(j).column;
                if (column.IsHidden != null && column.IsHidden()) continue;

                if (column.IsServiceColumn || column.SetWidth == null) continue;
                // TempRects[i] lines up with cols[i], because ColumnHeaderGui adds exactly one
                // rect for each column, hidden ones included.
                anyDragged |= widthResizer.Process(column, TempRects[i]);
            }

            // A click that ended in a resize drag is not passed on as a header click.
            if (clickedColumnIndex >= 0 && !anyDragged)
            {
                table.OnHeaderClick(clickedColumnIndex);
            }

            TempRects.Clear();
        }


        private bool ColumnHeaderGui(BGTableEntitiesColumn tableColumn, int index, bool isScroll)
        {
            bool clicked = false;

            var column = tableColumn.column;
            var context = tableColumn.context;

            if (column.IsHidden != null && column.IsHidden())
            {
                // Hidden columns add an empty placeholder, so TempRects stays aligned with the
                // column indices.
                TempRects.Add(new Rect());
                return false;
            }

            float width = column.Width;

            context.ColumnIndex = index;
            context.ColumnsCount = ColumnCount;

            // The column context is updated only when its width differs by more than 0.1, to avoid
            // churn from tiny float differences.
            if (Math.Abs(context.Width - width) > 0.1)
            {
                context.Set(width, context.Height);
            }

            if (width > 0)
            {
                var content = new GUIContent(BGTableView<BGEntity>.GetHeader(column.Name, width), column.Tooltip?.Invoke());
                GUILayout.Label(content, GetTableHeaderStyle(index), BGEditorUtility.GetOptions(width, 22));
                var rect = GUILayoutUtility.GetLastRect();

                //draw pin
                if (!isScroll && BGEditorUtility.EventIsRepaint)
                {
                    var texture = BGBinaryResources.BGPinned.Texture;
                    GUI.DrawTexture(new Rect(rect.x + 2, rect.y + 2, texture.width, texture.height), texture);
                }

                table.OnHeaderDraw(index, rect);
                column.OnHeaderDraw?.Invoke(rect);

                // Clicks are recognised on MouseDown inside the header rect; ShowHeaders decides
                // whether they count.
                if (Event.current.type == EventType.MouseDown && rect.Contains(Event.current.mousePosition))
                {
                    clicked = true;
                }
            }

            TempRects.Add(GUILayoutUtility.GetLastRect());

            return clicked;
        }

        private void ShowTheData(List<BGEntity> data, float viewPortWidth, float totalWidth, float viewPortHeight)
        {
            // On Layout, the per-column state of the columns about to be drawn is reset.
            if (BGEditorUtility.EventIsLayout)
            {
                foreach (var column in pinnedColumns) column.Reset();
                foreach (var column in scrollableVisibleColumns) column.Reset();
            }

            if (pinnedColumns.Count > 0)
            {
                EditorGUILayout.BeginHorizontal();
                EditorGUILayout.BeginVertical(GUILayout.Width(PinnedColumnsWidth));
                // A bar-less scroll view holds the pinned rows at the data's vertical position. If
                // Layout reports a different y (for example a wheel scroll over the pinned block),
                // the new y is copied back into the data scroll view so both stay in step.
                var s = EditorGUILayout.BeginScrollView(new Vector2(0, tableScrollPos.y),
                    GUIStyle.none, GUIStyle.none,
                    GUILayout.Width(PinnedColumnsWidth));
                if (BGEditorUtility.EventIsLayout && Math.Abs(s.y - tableScrollPos.y) > 0.1f)
                {
                    tableScrollPos = new Vector2(tableScrollPos.x, s.y);
                    dataScrollView.Position = new Vector2(dataScrollView.Position.x, tableScrollPos.y);
                }

                ShowData(data, pinnedColumns, false);
                GUILayout.Space(20);
                EditorGUILayout.EndScrollView();
                EditorGUILayout.EndVertical();
                EditorGUILayout.BeginVertical();
            }

            // The scrolling data area is drawn only when the full width leaves more than 20 px
            // beyond the pinned block.
            if (totalWidth > viewPort.pinnedWidth + 20)
            {
                dataScrollView.Gui(
                    () =>
                    {
                        ShowData(data, scrollableVisibleColumns, true);
                        BGEntityNavigation.ProcessEffect(BGEntityNavigation.EffectOrigin.TableRelation);
                    }, false,
                    false,
                    BGEditorUtility.GetOptions(viewPortWidth, viewPortHeight));
            }

            if (pinnedColumns.Count > 0)
            {
                EditorGUILayout.EndVertical();

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
            }
        }

        private void ShowData(List<BGEntity> data, List<BGTableEntitiesColumn> cols, bool addHorizontalSpaces)
        {
            // The spaces above and below the visible rows stand in for the rows outside the
            // viewport, so the scroll extent still matches the full data count.
            if (viewPort.spaceTop > 0) SpaceVertical(viewPort.totalWidth, viewPort.spaceTop);

            // In VerticalTab mode each column becomes a vertical stack of its cells (column by
            // column); otherwise each entity is one horizontal row.
            if (table.VerticalTab)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    if (addHorizontalSpaces && viewPort.spaceLeft > 0) GUILayout.Space(viewPort.spaceLeft);
                    ShowVerticalData(data, cols);
                    if (addHorizontalSpaces && viewPort.spaceRight > 0) GUILayout.Space(viewPort.spaceRight);
                    else GUILayout.FlexibleSpace();
                });
            }
            else ShowHorizontalData(data, cols, addHorizontalSpaces);

            if (viewPort.spaceBottom > 0) SpaceVertical(viewPort.totalWidth, viewPort.spaceBottom);

            // After the rows, every non-hidden column with an OnComplete callback gets it invoked
            // once.
            foreach (var tableColumn in cols)
            {
                var column = tableColumn.column;
                if (column.OnComplete != null && !(column.IsHidden != null && column.IsHidden()))
                {
                    column.OnComplete();
                }
            }
        }

        private void ShowVerticalData(List<BGEntity> data, List<BGTableEntitiesColumn> cols)
        {
            for (int i = 0; i < cols.Count; i++)
            {
                var tableColumn = cols[i];
                var column = tableColumn.column;
                if (column.IsHidden != null && column.IsHidden()) continue;
                BGEditorUtility.Vertical(() =>
                {
                    // Rows run from fromRow up to toRow, capped at data.Count. EntityStarted and
                    // EntityFinished wrap each cell here, so they fire once per entity for every
                    // visible column.
                    for (int j = viewPort.fromRow; j < data.Count && j < viewPort.toRow; j++)
                    {
                        var entity = data[j];
                        
                        table.EntityStarted(entity);

                        BGEditorUtility.Horizontal(() => { tableColumn.Show(entity); });
                        
                        table.EntityFinished(entity);
                    }
                }, tableColumn.context.Options);
            }
        }

        private void ShowHorizontalData(List<BGEntity> data, List<BGTableEntitiesColumn> cols,
            bool addHorizontalSpaces)
        {
            // Each visible entity is wrapped in EntityStarted and EntityFinished once, around the
            // whole row.
            for (int i = viewPort.fromRow; i < data.Count && i < viewPort.toRow; i++)
            {
                var entity = data[i];
                table.EntityStarted(entity);


                BGEditorUtility.Horizontal(
                    () =>
                    {
                        if (addHorizontalSpaces && viewPort.spaceLeft > 0) GUILayout.Space(viewPort.spaceLeft);

                        //time to show them all
                        foreach (var tableColumn in cols)
                        {
                            var column = tableColumn.column;
                            if (column.IsHidden != null && column.IsHidden()) continue;

                            tableColumn.Show(entity);
                        }

                        if (addHorizontalSpaces)
                        {
                            if (viewPort.spaceRight > 0) GUILayout.Space(viewPort.spaceRight);
                            else GUILayout.FlexibleSpace();
                        }
                    });

                table.EntityFinished(entity);
            }
        }

        private static void SpaceVertical(float width, float height)
        {
            // The rect is always reserved so the layout matches between events; it is filled with
            // solid black (dark skin) or white only on Repaint.
            var rect = GUILayoutUtility.GetRect(width, height, BGEditorUtility.GetOptions(width, height));
            if (!BGEditorUtility.EventIsRepaint) return;

            GUI.DrawTexture(rect,
                BGStyle.GuiSkin == BGGuiSkin.Dark ? Texture2D.blackTexture : Texture2D.whiteTexture);
        }

        public void SetOffset(int rows)
        {
            // Scrolls so that the given row is at the top, resetting x. For example, 5 rows at a
            // height of 20 px gives y = 100.
            dataScrollView.Position =
                new Vector2(0, GetRowHeight(table.Meta.Id) * rows);
        }

        //#87
        private GUIStyle GetTableHeaderStyle(int index)
        {
            // When the filter is on, the sorter style is bypassed; otherwise the sorter may supply
            // a style for the column, with the default style as the fallback.
            if (table.filterEnabled) return GetTableHeaderStyleInternal(index);

            var tableColumn = GetColumn(index);
            var tableHeaderStyle = table.sorter.GetTableHeaderStyle(tableColumn.column);
            if (tableHeaderStyle != null)
                return tableHeaderStyle;

            return GetTableHeaderStyleInternal(index);
        }

        private GUIStyle GetTableHeaderStyleInternal(int index)
        {
            // index is compared with columns.Count - 1; that index gets CellHeader and every other
            // index gets CellHeaderLTB.
            return index != columns.Count - 1 ? BGStyle.CellHeaderLTB : BGStyle.CellHeader;
        }


        //#23.0
        internal static float GetRowHeight(BGId metaId)
        {
            // The per-table height from the settings is clamped by the height resizer's limits.
            return BGTableViewHeightResizer.ClampedHeight(BGSettingsEditor.Model.GetRowHeight(metaId));
        }

        public void Clear()
        {
            // Only the scrolling list is emptied; AddingColumnsFinished empties and refills the
            // pinned list.
            columns.Clear();
        }

        public void Rebuild()
        {
            Clear();
            var tableColumns = new BGColumnsProvider(table, table.ColumnProvider).GetColumns();

            //persisted columns order
            var settingsGui = table.settingsGui;
            // Applies the persisted column order before the columns are added, so the global
            // indices follow it.
            settingsGui.ColumnOrder.Sort(tableColumns);

            foreach (var tableColumn in tableColumns)
            {
                Add(tableColumn);
                // Columns that are not field columns get an extra GUI callback that runs the row
                // highlighter's post-processing for each cell.
                if (tableColumn is BGFieldColumnI) continue;
                tableColumn.AddGui((entity, c) => table.rowHighLighter.FieldPostProcess(entity, c, tableColumn));
            }

            AddingColumnsFinished();
        }

        private void AddingColumnsFinished()
        {
            pinnedColumns.Clear();
            //#25 - move to pinned
            for (int i = columns.Count - 1; i >= 0; i--)
            {
                var tableColumn = columns[i];
                if (!IsPinned(tableColumn)) continue;

                columns.RemoveAt(i);
                pinnedColumns.Add(tableColumn);
            }

            if (pinnedColumns.Count > 1)
            {
                // Pinned columns are ordered by where their id sits in pinnedList; an id missing
                // from the list gives -1 and sorts first.
                pinnedColumns.Sort((c1, c2) =>
                    pinnedList.IndexOf(BGEntityColumnOrder.GetColumnId(table.Meta, c1.column).ToString())
                        .CompareTo(pinnedList.IndexOf(BGEntityColumnOrder.GetColumnId(table.Meta, c2.column).ToString())));
            }
        }

        private bool IsPinned(BGTableEntitiesColumn column)
        {
            // Hidden columns are never pinned, even when their id is on the list.
            if (pinnedList == null || pinnedList.Count == 0) return false;
            if(column.column.IsHidden?.Invoke() ?? false) return false;

            string s;
            // Field columns are matched by field id, other columns by their column id from the
            // column order helper.
            if (column.column is BGFieldColumnI ic) s = ic.Field.Id.ToString();
            else s = BGEntityColumnOrder.GetColumnId(table.Meta, column.column).ToString();

            for (int i = 0; i < pinnedList.Count; i++)
            {
                string s1 = pinnedList[i];
                if (s1 == s) return true;
            }

            return false;
        }

        private void AdjustRowHeight(float height)
        {
            // The new height goes to the contexts of every column, pinned and scrolling, and is
            // saved per table.
            foreach (var column in pinnedColumns)
                column.context.Set(column.context.Width, height);
            foreach (var column in columns)
                column.context.Set(column.context.Width, height);
            BGSettingsEditor.Model.SetRowHeight(table.Meta.Id, height);
        }

        //properties
        public int ColumnCount => pinnedColumns.Count + columns.Count;
        /// <summary>
        /// Sums the widths after truncating each to int; for example, 80.6 and 40.7 give 120.
        /// </summary>
        private int PinnedColumnsWidth
        {
            get
            {
                int width = 0;
                foreach (var tableColumn in pinnedColumns)
                {
                    width += (int)tableColumn.column.GetWidth();
                }

                return width;
            }
        }

        /// <summary>
        /// True if any pinned or scrolling field column points to a field marked as deleted; a null
        /// field does not count.
        /// </summary>
        public bool HasColumnWithDeletedField
        {
            get
            {
                foreach (var tableColumn in columns)
                {
                    if (tableColumn.column is BGColumnField cf && cf.Field?.IsDeleted == true) return true;
                }

                foreach (var tableColumn in pinnedColumns)
                {
                    if (tableColumn.column is BGColumnField cf && cf.Field?.IsDeleted == true) return true;
                }

                return false;
            }
        }


        public BGTableEntitiesColumn GetColumn(int index)
        {
            // Maps a global index onto the two lists. For example, with 2 pinned columns, index 1
            // is pinnedColumns[1] and index 3 is columns[1]. Delete uses the same mapping.
            return pinnedColumns.Count > index ? pinnedColumns[index] : columns[index - pinnedColumns.Count];
        }

        public BGTableEntitiesColumn Add(BGTableView<BGEntity>.Column column)
        {
            var tableColumn = new BGTableEntitiesColumn(table.Meta, column);
            columns.Add(tableColumn);

            return tableColumn;
        }

        public void Delete(int index)
        {
            if (pinnedColumns.Count > index) pinnedColumns.RemoveAt(index);
            else columns.RemoveAt(index - pinnedColumns.Count);
        }

        public void ResetHeight()
        {
            // Returns to the top row and keeps the horizontal scroll.
            tableScrollPos = new Vector2(tableScrollPos.x, 0);
            dataScrollView.Position = tableScrollPos;
        }
    }
}
