/*
 * Base for editing list fields: the cell button opens a popup with a paged table of the list's
 * items, one row per item with its index, a value editor and a delete button, plus an add action.
 * The table is built once per entity and field and reused while both stay the same. Subclasses
 * choose how a value is drawn: Show returns an edited value that the table writes back by index,
 * or, with UseCustomGui, CustomGui does its own writing and reports whether anything changed. Each
 * change records the field as last updated on the entity context before the list is written.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFieldManagerListA<T> : BGFieldManagerWithButtonA
    {
        /// <summary>
        /// Index is the item's position in the whole list, not its row on the current page, so
        /// edits and deletes reach the right element.
        /// </summary>
        protected class ListItemValue
        {
            public readonly T Value;
            public readonly int Index;

            public ListItemValue(T value, int index)
            {
                Value = value;
                Index = index;
            }
        }

        protected override UnityEngine.Vector2 PopupSize => new UnityEngine.Vector2(428, 300);

        protected override string WindowKey => "BGZ.D.WPLS";

        protected virtual bool UseCustomGui => false;

        protected override string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            // Fields with custom string formatting supply their own text; otherwise the list goes
            // to the shared button-text helper.
            if (field.CustomStringFormatSupported) return BGUtil.ToString(field, entity.Index);
            var fieldTyped = (BGFieldCachedListA<T>) field;
            var value = fieldTyped[entity.Index];
            return BGEditorUtility.GetButtonText(value);
        }

        protected override bool HasValue(BGField field, BGEntity entity)
        {
            var value = ((BGFieldCachedListA<T>) field)[entity.Index];
            return value != null && value.Count > 0;
        }

        protected override void PopupGui(BGEntity entity, BGField field)
        {
            var fieldTyped = (BGFieldCachedListA<T>) field;
            // A new table is built only when none exists or the popup now shows another entity or
            // field; otherwise the existing one keeps its page and column width.
            if (table == null || !table.Comply(entity, fieldTyped))
                table = new ValuesTable(entityContext, entity, fieldTyped, UseCustomGui,
                    Show, CustomGui);
            table.Gui(popup);
        }


        /// <summary>
        /// Used only when UseCustomGui is true; returning true makes the value column mark the
        /// field as last updated.
        /// </summary>
        protected virtual bool CustomGui(BGFieldViewContext context, BGEntity entity, BGField field, ListItemValue value)
        {
            throw new NotImplementedException("You should implement this method if you use UseCustomGui=true");
        }

        /// <summary>
        /// Used only when UseCustomGui is false; receives an item value and returns the possibly
        /// edited value.
        /// </summary>
        protected virtual T Show(T value, BGFieldViewContext fieldContext)
        {
            throw new NotImplementedException("You should implement this method if you use UseCustomGui=false");
        }

        private ValuesTable table;


        private class ValuesTable : BGTableView<ListItemValue>
        {
            private readonly BGFieldCachedListA<T> field;
            private readonly BGEntity entity;
            private readonly BGEntityViewContext entityContext;
            private readonly Column valueColumn;
            private readonly BGPager<T> pager;

            private float valueWidth = 320;
            private readonly List<ListItemValue> data = new List<ListItemValue>();

            public ValuesTable(BGEntityViewContext entityContext, BGEntity entity, BGFieldCachedListA<T> field,
                bool useCustom, Func<T, BGFieldViewContext, T> show,
                Func<BGFieldViewContext, BGEntity, BGField, ListItemValue, bool> customGui)
                : base("Values", null)
            {
                this.entityContext = entityContext;
                this.entity = entity;
                this.field = field;
                UseScrollView = true;
                // The pager counts the items in the current list, counting an empty list as zero,
                // and shows 10 per page.
                pager = new BGPager<T>(() =>
                {
                    var values = field[entity.Index];
                    return BGUtil.IsEmpty(values) ? 0 : values.Count;
                })
                {SizeGetter = () => 10, DisableGoButton = true};
                Provider = () =>
                {
                    data.Clear();
                    var values = field[entity.Index];
                    if (BGUtil.IsEmpty(values)) return data;
                    // Filter narrows the list to the current page, so full-list indices are
                    // rebuilt from the page start: on page 2 with 10 per page, firstIndex is 20
                    // and the third row gets index 22.
                    values = pager.Filter(values);
                    var firstIndex = pager.Page * pager.PageSize;

                    for (var i = 0; i < values.Count; i++)
                    {
                        var val = values[i];
                        data.Add(new ListItemValue(val, firstIndex + i));
                    }

                    return data;
                };
                if (useCustom)
                    valueColumn = new Column("Value")
                    {
                        Gui = (val, context) =>
                        {
                            if (customGui(context, entity, field, val))
                                entityContext.SetLastUpdatedFieldId(field.Id);
                        }
                    };
                else
                    valueColumn = new Column("Value")
                    {
                        Gui = (val, context) =>
                        {
                            var newValue = show(val.Value, context);
                            // An unchanged value leaves the field alone, so simply viewing records
                            // no update.
                            if (Equals(newValue, val.Value)) return;

                            entityContext.SetLastUpdatedFieldId(field.Id);

                            // The list is read fresh, the item is replaced at its full-list index
                            // and the list is assigned back through the field's indexer.
                            var value = field[entity.Index];
                            value[val.Index] = newValue;
                            field[entity.Index] = value;
                        }
                    };

                Add(new Column("#")
                {
                    Gui = (value, context) => UnityEngine.GUILayout.Label(new UnityEngine.GUIContent($"{value.Index}", $"{value.Index}"), BGStyle.CellLB, context.Options),
                    IsDisabled = value => true,
                    GetWidth = () => BGEditorUtility.MinRowHeight * 3
                });
                // The value column's width is kept in valueWidth, starting at 320, so a resize
                // lasts across frames and also sets the popup width in Gui.
                valueColumn.GetWidth = () => valueWidth;
                valueColumn.SetWidth = w => { valueWidth = w; };
                Add(valueColumn);
                Add(new Column("D")
                {
                    IsServiceColumn = true,
                    GetWidth = () => BGEditorUtility.MinRowHeight,
                    Gui = (val, context) =>
                    {
                        if (!UnityEngine.GUILayout.Button("", BGStyle.RemoveNullableLB, context.Options)) return;
                        entityContext.SetLastUpdatedFieldId(field.Id);
                        var value = field[entity.Index];
                        // Removes by full-list index, then assigns the list back through the
                        // indexer as the value column does.
                        value.RemoveAt(val.Index);
                        field[entity.Index] = value;
                    }
                });
                OnAdd = () =>
                {
                    var value = field[entity.Index];
                    // A missing or empty list is first made through EnsureValue so the new default
                    // item has a list to go into.
                    if (BGUtil.IsEmpty(value)) value = BGFieldCachedListA<T>.EnsureValue(field, entity.Index);
                    entityContext.SetLastUpdatedFieldId(field.Id);
                    value.Add(default(T));
                    field[entity.Index] = value;
                };
            }

            protected override void AdditionalHeader()
            {
                BGEditorUtility.Horizontal(new UnityEngine.GUIStyle(BGStyle.TableBack)
                    {padding = new UnityEngine.RectOffset(0, 0, 1, 1)}, () =>
                {
                    pager.Gui();
                    UnityEngine.GUILayout.FlexibleSpace();
                });
            }

            /// <summary>
            /// True when this table was built for the same entity and field, compared with ==.
            /// </summary>
            public bool Comply(BGEntity entity, BGFieldCachedListA<T> field)
            {
                return this.field == field && this.entity == entity;
            }

            public void Gui(UnityEditor.EditorWindow popup)
            {
                var value = field[entity.Index];

                // If the list has shrunk below the start of the current page, paging returns to
                // the first page: 15 items while on page 2 (start 20) resets to page 0.
                if (!BGUtil.IsEmpty(value) && value.Count < pager.Page * pager.PageSize)
                    pager.Page = 0;
                var rect = popup.position;
                var minSize = new UnityEngine.Vector2(rect.width, rect.height);
                // Target width is the value column, plus the delete column (one row height), the
                // index column (three row heights) and 20 more.
                var targetWidth = valueColumn.GetWidth() + BGEditorUtility.MinRowHeight + BGEditorUtility.MinRowHeight * 3 + 20;

                Gui();
                // Setting min and max size to the same width fixes the popup's width and keeps its
                // current height; this runs only when the width is more than 0.1 off.
                if (Math.Abs(minSize.x - targetWidth) > 0.1)
                {
                    minSize.x = targetWidth;
                    popup.maxSize = minSize;
                    popup.minSize = popup.maxSize;
                }
            }
        }
    }
}
