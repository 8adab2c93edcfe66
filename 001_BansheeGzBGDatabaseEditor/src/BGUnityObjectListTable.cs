/*
 * Shows one entity's object-list field as a paged table whose rows are BGEntity objects supplied
 * by a BGUnityObjectListManager. The manager handles the data: it gives the rows, draws the value
 * cell, adds and deletes items, and is disposed together with the table. The pager counts the
 * values stored for the entity's index and cuts the manager's rows into pages of ten. The arrow
 * columns reorder rows by swapping entities inside the row's meta.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGUnityObjectListTable : BGTableView<BGEntity>
    {
        [NotNull] private readonly BGFieldUnityObjectList field;
        [NotNull] private readonly BGEntity entity;

        [NotNull] private readonly Column valueColumn;

        /// <summary>
        /// Starting width of the value column; SetWidth stores a new width when the user resizes
        /// the column.
        /// </summary>
        private float valueWidth = 320;

        [NotNull] private readonly BGPager<BGEntity> pager;

        private readonly BGUnityObjectListManager manager;

        [NotNull]
        public BGFieldUnityObjectList Field => field;
        [NotNull]
        public BGEntity Entity => entity;

        public BGUnityObjectListTable([NotNull] BGFieldUnityObjectList field, [NotNull] BGEntity entity) : base("Values", null)
        {
            this.entity = entity;
            this.field = field;

            UseScrollView = true;
            manager = new BGUnityObjectListManager(this.field, this.entity);
            // The row count comes from the field's stored values for this entity's index, and a
            // null or empty list counts as 0. The page size is fixed at 10 and the Go button is
            // hidden.
            pager = new BGPager<BGEntity>(() =>
            {
                List<string> storedValues = field.GetStoredValue(entity.Index);
                return BGUtil.IsEmpty(storedValues) ? 0 : storedValues.Count;
            }, null) {SizeGetter = () => 10, DisableGoButton = true};

            Provider = () =>
            {
                List<BGEntity> entities = manager.Provider();
                // A null or empty row list is returned as it is, without going through the pager.
                if (BGUtil.IsEmpty(entities)) return entities;

                //filter
                entities = pager.Filter(entities);

                return entities;
            };


            valueColumn = new Column("Value");
            valueColumn.Gui = (val, context) => { manager.Button(context, val); };
            
            Add(new Column("↑")
                {
                    Gui = (value, context) =>
                    {
                        if (GUILayout.Button("", BGStyle.Up, context.Options))
                        {
                            // Swaps the row with the one above it. The column is disabled for
                            // index 0, so Index - 1 is never negative.
                            value.Meta.SwapEntities(value.Index - 1, value.Index);
                        }
                    },
                    IsDisabled =value=>value.Index == 0,
                    GetWidth = () => BGEditorUtility.MinRowHeight
                }
            );
            
            Add(new Column("↓")
                {
                    Gui = (value, context) =>
                    {
                        if (GUILayout.Button("", BGStyle.Down, context.Options))
                        {
                            // Swaps the row with the one below it. The column is disabled on the
                            // last entity of the meta, so Index + 1 stays in range.
                            value.Meta.SwapEntities(value.Index, value.Index+1);
                        }
                    },
                    IsDisabled = value => value.Index == value.Meta.CountEntities - 1,
                    GetWidth = () => BGEditorUtility.MinRowHeight
                }
            );

            Add(new Column("#")
                {
                    Gui = (value, context) =>
                    {
                        // The row index is shown both as the label text and as its tooltip.
                        GUILayout.Label(new GUIContent("" + value.Index, "" + value.Index), BGStyle.CellLB, context.Options);
                    },
                    IsDisabled = value => true,
                    GetWidth = () => 3 * BGEditorUtility.MinRowHeight
                }
            );

            valueColumn.GetWidth = () => valueWidth;
            // Wiring up both the getter and the setter keeps the resized width across redraws.
            valueColumn.SetWidth = w => valueWidth = w;
            Add(valueColumn);


            {
                Add(new Column("D")
                    {
                        IsServiceColumn = true,
                        GetWidth = () => BGEditorUtility.MinRowHeight,
                        Gui = (val, context) =>
                        {
                            if (!GUILayout.Button("", BGStyle.RemoveNullableLB, context.Options)) return;
                            // Deletion goes through the manager, and then BGEditorUtility.ExitGui
                            // is called.
                            manager.Delete(val);
                            BGEditorUtility.ExitGui();
                        }
                    }
                );
            }

            // The table's add action is passed on to the manager.
            OnAdd = () => manager.New();


            //now ask to show itself
            Provider();
        }

        protected override void AdditionalHeader()
        {
            // Draws the pager in the extra header row, and the flexible space pushes it to the
            // left.
            BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack){padding = new RectOffset(0,0,1,1)}, () =>
            { 
                pager.Gui();
                GUILayout.FlexibleSpace();
            });
        }

        public override void Dispose()
        {
            // Only the manager holds resources to release here.
            manager.Dispose();
        }

        protected override void OnHeaderDraw()
        {
            // The manager's add area is handled each time the header is drawn.
            manager.ProcessAddArea();
        }
    }
}
