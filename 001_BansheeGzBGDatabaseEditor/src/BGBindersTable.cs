/*
 * Draws an editor table of data binders that belong to one BGDataBinderBatchGo. The table has a
 * header strip with a drop area that creates a binder from a dropped scene GameObject, then a row
 * of column headers, then one row per binder returned by the provider delegate. Columns are built
 * once in the constructor. Each Column has either a fixed pixel width or a ratio of the width left
 * after the fixed columns, plus a delegate that draws one cell. Subclasses supply the value type,
 * extra columns, result display, and add/delete. Each cell edit records an Undo on the batch
 * object before it changes a binder.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// T is the concrete binder type the provider returns. Cell delegates receive the base BGDBA
    /// and cast it back to T where a subclass hook needs it.
    /// </summary>
    public abstract class BGBindersTable<T> where T : BGDBA
    {
        /// <summary>
        /// Static, so the icon fetched by GameObjectField is shared by every table instance.
        /// </summary>
        private static Texture gameObjectIcon;

        /// <summary>
        /// Filled through BGEditorUtility.Assign while drawing, not in the constructor.
        /// </summary>
        private GUIStyle tableHeaderStyle;
        private GUIStyle dropAreaStyle;

        /// <summary>
        /// Undo is recorded on this object before each binder change, and its ShowResults flag
        /// decides whether result rows are drawn.
        /// </summary>
        protected readonly BGDataBinderBatchGo hpo;
        protected BGDataBinderBatchGo Batch => hpo;
        private readonly string header;
        private readonly Func<List<T>> provider;
        /// <summary>
        /// Share of the ratio-sized width given to the Target column. AddColumnsInternal receives
        /// 0.8 minus this, so the default 0.2 leaves 0.6 for subclass columns, next to the 0.2 GO
        /// column.
        /// </summary>
        private readonly float targetWidthRatio;

        /// <summary>
        /// List order is drawing order, and Gui builds a layout-options list indexed in parallel
        /// with it.
        /// </summary>
        protected readonly List<Column> columns = new List<Column>();


        /// <summary>
        /// Builds a new red-text copy of CellLB on every read.
        /// </summary>
        protected static GUIStyle ErrorStyle
        {
            get { return new GUIStyle(BGStyle.CellLB) {normal = {textColor = Color.red}}; }
        }

        private float TotalWidth
        {
            // Inspector view width less MinRowHeight and 2 more pixels.
            get { return EditorGUIUtility.currentViewWidth - BGEditorUtility.MinRowHeight - 2; }
        }

        /// <summary>
        /// Columns are built here, so AddColumnsInternal overrides run before the subclass
        /// constructor body and cannot rely on fields assigned there.
        /// </summary>
        protected BGBindersTable(string header, BGDataBinderBatchGo binder, Func<List<T>> provider,float targetRatio=0.2F)
        {
            this.header = header;
            hpo = binder;
            this.provider = provider;
            targetWidthRatio = targetRatio;
            AddColumns();
        }

        /// <summary>
        /// Fixed order: D, E, GO, S, P, Target, then the subclass columns, then L last.
        /// </summary>
        private void AddColumns()
        {
            columns.Add(new Column(BGEditorUtility.MinRowHeight, "D", "Press button to remove item",
                delegate(int i, BGDBA binder, GUILayoutOption[] options)
                {
                    if (GUILayout.Button("", BGStyle.RemoveNullableLB, options))
                    {
                        // Undo is recorded inside the confirmation callback, so a declined prompt
                        // records and deletes nothing.
                        BGEditorUtility.Confirm("Delete the binder?", () =>
                        {
                            Undo.RecordObject(hpo, "binder deleted");
                            Delete((T) binder);
                        });
                    }
                }));

            columns.Add(new Column(BGEditorUtility.MinRowHeight, "E", "Is there any error in parameters",
                delegate(int i, BGDBA binder, GUILayoutOption[] options)
                {
                    // Looks the binder up again by row index in the provider list.
                    T item = provider()[i];
                    string error = item.Error;
                    // A null Error means valid. The empty label keeps the cell occupied so later
                    // columns stay aligned.
                    if (error == null)
                    {
                        GUILayout.Label("", BGStyle.CellLB, options);
                    }
                    else
                    {
                        GUILayout.Label(new GUIContent(BGBinaryResources.BGNotValid.Texture, error), BGStyle.CellLB, options);
                    }
                }));

            columns.Add(new Column(0.2F, "GO", "Target GameObject. Drag GameObject from scene to change it",
                delegate(int i, BGDBA binder, GUILayoutOption[] options)
                {
                    // A new GameObject clears component, field and path, because the old target
                    // pointed into the previous object.
                    GameObjectField(hpo, binder, options, () =>
                    {
                        Undo.RecordObject(hpo, "GO change");
                        ClearTargets((T) binder);
                    });
                }));

            columns.Add(new Column(BGEditorUtility.MinRowHeight, "S", "Select Target GameObject",
                delegate(int i, BGDBA binder, GUILayoutOption[] options)
                {
                    GameObject go = binder.TargetGameObject;
                    if (go == null)
                    {
                        GUILayout.Label("", BGStyle.CellLB, options);
                    }
                    else if (GUILayout.Button("S", BGStyle.CellButtonLB, options))
                    {
                        Selection.activeGameObject = go;
                    }
                }));

            columns.Add(new Column(BGEditorUtility.MinRowHeight, "P", "Include private fields/properties",
                delegate(int i, BGDBA binder, GUILayoutOption[] options)
                {
                    bool value = binder.IncludePrivate;
                    // Toggle returns the new state, so a mismatch means the user clicked, and the
                    // stored flag is inverted after Undo is recorded.
                    if (value != GUILayout.Toggle(value, "", BGStyle.CellToggleLB, options))
                    {
                        Undo.RecordObject(hpo, "isPrivate change");
                        binder.IncludePrivate = !value;
                    }
                })
            );

            columns.Add(new Column(targetWidthRatio, "Target", "Target field/property",
                delegate(int i, BGDBA binder, GUILayoutOption[] options)
                {
                    // Shows an error label when there is no GameObject or the subclass reports no
                    // value type. Otherwise it shows a button with the current target, or [None]
                    // when no member resolves.
                    Type valueType = GetValueType((T) binder);
                    GameObject targetGo = binder.TargetGameObject;
                    if (targetGo == null)
                    {
                        GUILayout.Label("No GameObject", ErrorStyle, options);
                    }
                    else if (valueType == null)
                    {
                        GUILayout.Label("Choose field", ErrorStyle, options);
                    }
                    else
                    {
                        MemberInfo memberInfo = binder.TargetAsMember;
                        bool notSet = memberInfo == null;

                        if (GUILayout.Button(notSet
                            ? new GUIContent("[None]")
                            : new GUIContent(binder.TargetAsString, binder.TargetAsString),
                            notSet?BGStyle.CellButtonInvalidLB:BGStyle.CellButtonLB, options))
                       {
                            // Candidate targets are gathered only when the button is clicked, not
                            // on every repaint.
                            BGEditorDataBinderTargets targets = TargetsFromItem(binder);

                            targets.ShowAsDropDownMenu(delegate(BGEditorDataBinderTargets.TargetOption option)
                            {
                                Undo.RecordObject(hpo, "target change");
                                // A null option from the menu means clearing the target.
                                if (option == null)
                                {
                                    ClearTargets((T) binder);
                                }
                                else
                                {
                                    binder.TargetComponent = option.Component;
                                    binder.TargetFieldName = option.Field;
                                    binder.IsTargetProperty = option.IsProperty;

                                    // The path is replaced, not appended to.
                                    CopyPath(option, binder.Path);
                                }
                            });
                        }
                    }
                }));

            // Subclass ratio columns share what is left of 0.8 after the GO column and the Target
            // column.
            AddColumnsInternal(0.8f - targetWidthRatio);

            columns.Add(new Column(BGEditorUtility.MinRowHeight, "L",
                "Turn LiveUpdate on. Live update trace field value and inject it again in case of any change",
                delegate(int i, BGDBA binder, GUILayoutOption[] options)
                {
                    // The toggle is disabled while the application is playing.
                    using (BGUsingEditor.DisableGUI(Application.isPlaying))
                    {
                        bool value = binder.LiveUpdate;
                        if (value != GUILayout.Toggle(value, "", BGStyle.CellToggle, options))
                        {
                            Undo.RecordObject(hpo, "liveUpdate change");
                            binder.LiveUpdate = !value;
                        }
                    }
                }));
        }

        protected abstract Type GetValueType(T binder);

        /// <summary>
        /// Clears the binder's own list and refills it, so the binder keeps the same list instance.
        /// A null option path leaves it empty.
        /// </summary>
        private void CopyPath(BGEditorDataBinderTargets.TargetOption option, List<BGDataBinderGoA.PathItem> path)
        {
            List<BGDataBinderGoA.PathItem> items = option.Path;
            path.Clear();
            if (items != null) path.AddRange(items);
        }

        /// <summary>
        /// Public and static so other editors can reuse it. The drop target is the last layout
        /// rect, meaning the button or label just drawn. Prefab drops are rejected by ExitIf before
        /// any Undo is recorded. An ExitGUIException from the changed callback is swallowed, so the
        /// new GameObject assignment still stands.
        /// </summary>
        public static void GameObjectField(BGDataBinderBatchGo batchBinder, BGDBA binder, GUILayoutOption[] options,
            Action changed)
        {
            GameObject targetGo = binder.TargetGameObject;
            BGEditorUtility.Assign(ref gameObjectIcon, () => EditorGUIUtility.IconContent("GameObject Icon")?.image);

            if (targetGo != null)
            {
                if (GUILayout.Button(
                    new GUIContent(targetGo.name, gameObjectIcon),
                    new GUIStyle(BGStyle.CellButtonLB) {imagePosition = ImagePosition.ImageLeft},
                    options))
                {
                    EditorGUIUtility.PingObject(targetGo);
                }
            }
            else
            {
                GUILayout.Label("No GameObject", ErrorStyle, options);
            }

            BGEditorUtility.DragArea<GameObject>(GUILayoutUtility.GetLastRect(), delegate(GameObject go)
            {
                BGEditorUtility.ExitIf(BGUtil.IsPrefab(go), "Prefabs are not allowed");
                Undo.RecordObject(batchBinder, "GO change");
                binder.TargetGameObject = go;
                if (changed != null)
                {
                    try
                    {
                        changed();
                    }
                    catch (ExitGUIException)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// Chooses the type the target member must match: field type for BGDBField, TargetType for
        /// BGDBGraph, string for BGDBTemplate. Any other binder type throws.
        /// </summary>
        private static BGEditorDataBinderTargets TargetsFromItem(BGDBA item)
        {
            Type type;
            switch (item)
            {
                case BGDBField dbField:
                    type = dbField.FieldType;
                    break;
                case BGDBGraph dbGraph:
                    type = dbGraph.TargetType;
                    break;
                case BGDBTemplate _:
                    type = typeof(string);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("item");
            }

            BGEditorDataBinderTargets targets = new BGEditorDataBinderTargets();
            targets.Update(item.TargetGameObject, type, item.IncludePrivate, item.TargetComponent, item.TargetFieldName, item.Path);
            return targets;
        }

        /// <summary>
        /// Fixed widths are subtracted from TotalWidth first, and ratio columns share the rest. For
        /// example, with 500 px total and 100 px of fixed columns, a 0.2 column gets 0.2 × 400 = 80
        /// px.
        /// </summary>
        public void Gui()
        {
            float targetWidth = TotalWidth;
            float availableWidth = targetWidth;

            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Assign(ref tableHeaderStyle,
                    () => new GUIStyle(BGStyle.TableName) {fixedWidth = 0, fixedHeight = 18});
                GUILayout.Label(header, tableHeaderStyle, BGEditorUtility.GetOptions(160, 18));
                GUILayout.Space(4);

                AddItemDragNDrop();
            });

            //columns
            foreach (Column column in columns)
            {
                // Only columns with a positive Width are subtracted, because ratio columns leave
                // Width at 0.
                if (column.Width > 0) availableWidth -= column.Width;
            }

            // Options computed for the headers are reused for every row, so cells line up under
            // their headers.
            List<GUILayoutOption[]> options = new List<GUILayoutOption[]>();
            BGEditorUtility.Horizontal(() =>
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    Column column = columns[i];
                    GUILayoutOption[] option = BGEditorUtility.GetOptions(
                        column.Width > 0 ? column.Width : column.WidthRatio * availableWidth,
                        BGEditorUtility.MinRowHeight);
                    options.Add(option);

                    // The last header uses a different style from the others.
                    GUILayout.Label(column.Header, i == columns.Count - 1 ? BGStyle.CellHeader : BGStyle.CellHeaderLTB,
                        option);
                }
            });

            //Rows
            List<T> binders = provider();
            bool showResult = hpo.ShowResults;

            for (var i = 0; i < binders.Count; i++)
            {
                T item = binders[i];
                BGEditorUtility.Horizontal(() =>
                {
                    for (var j = 0; j < columns.Count; j++)
                    {
                        Column column = columns[j];
                        column.ItemGui(i, item, options[j]);
                    }
                });
                // With results hidden, each binder is just its cell row.
                if (!showResult) continue;

                string error = item.Error;
                // An error takes the full width in place of the subclass result display.
                if (error != null)
                {
                    GUILayout.Label(error, ErrorStyle, BGEditorUtility.GetOptions(targetWidth, BGEditorUtility.MinRowHeight));
                }
                else
                {
                    ShowResult(item, targetWidth);
                }
            }
        }

        protected abstract void ShowResult(T item, float totalWidth);
        protected abstract void AddColumnsInternal(float availableSpace);

        /// <summary>
        /// Draws a 16 px full-width strip. The hint texture is centred when the strip is wider than
        /// it: a 300 px strip and a 100 px texture shift x by 100 and set width to 100. Otherwise
        /// the texture fills the strip.
        /// </summary>
        public void AddItemDragNDrop()
        {
            BGEditorUtility.Assign(ref dropAreaStyle,
                () => new GUIStyle(BGStyle.TableName) {fixedWidth = 0, stretchWidth = true});

            //table
            Rect dropArea = GUILayoutUtility.GetRect(0.0f, 16f, GUILayout.ExpandWidth(true));
            GUI.Box(dropArea, "", dropAreaStyle);
            
            //drag n' drop image
            Texture2D texture = BGBinaryResources.BGDragHere.Texture;
            Rect pastePosition = new Rect(dropArea);
            if (pastePosition.width > texture.width)
            {
                float spaceShift = pastePosition.width - texture.width;
                pastePosition.x += spaceShift * 0.5f;
                pastePosition.width = texture.width;
            }

            GUI.DrawTexture(pastePosition, texture);

            BGEditorUtility.DragArea<GameObject>(dropArea, delegate(GameObject go)
            {
                BGEditorUtility.ExitIf(BGUtil.IsPrefab(go), "Prefabs are not allowed");
                // Undo is recorded before Add, so the new binder and its GameObject are undone
                // together.
                Undo.RecordObject(hpo, "binder added");
                T item = Add();
                item.TargetGameObject = go;
            });
        }

        /// <summary>
        /// Resets both flags, then the target fields. The GameObject is kept.
        /// </summary>
        protected virtual void ClearAll(T item)
        {
            item.IncludePrivate = false;
            item.LiveUpdate = false;

            ClearTargets(item);
        }

        /// <summary>
        /// Leaves TargetGameObject untouched and clears the path list in place.
        /// </summary>
        protected void ClearTargets(T item)
        {
            item.TargetComponent = null;
            item.TargetFieldName = null;
            item.IsTargetProperty = false;
            item.Path.Clear();
        }

        protected abstract T Add();
        protected abstract void Delete(T binder);

        /// <summary>
        /// Exactly one of width or widthRatio is set by the public constructors; the other stays 0.
        /// Gui treats Width &gt; 0 as fixed.
        /// </summary>
        protected class Column
        {
            private readonly GUIContent header;
            private readonly float widthRatio;
            private readonly int width;
            /// <summary>
            /// Called with the row index, the binder, and the layout options computed for this
            /// column's header.
            /// </summary>
            public Action<int, BGDBA, GUILayoutOption[]> ItemGui;

            public GUIContent Header
            {
                get { return header; }
            }

            public float WidthRatio
            {
                get { return widthRatio; }
            }

            public int Width
            {
                get { return width; }
            }

            private Column(string name, string tooltip, Action<int, BGDBA, GUILayoutOption[]> ItemGui)
            {
                header = new GUIContent(name, tooltip);
                this.ItemGui = ItemGui;
            }

            public Column(float widthRatio, string name, string tooltip, Action<int, BGDBA, GUILayoutOption[]> ItemGui) :
                this(name, tooltip, ItemGui)
            {
                this.widthRatio = widthRatio;
            }

            public Column(int width, string name, string tooltip, Action<int, BGDBA, GUILayoutOption[]> ItemGui) :
                this(name, tooltip, ItemGui)
            {
                this.width = width;
            }
        }
    }
}
