/*
 * Shows, as a one-column table under a text filter, the constants of an enum-list field's enum
 * type that the entity's list does not yet hold, and a click on a row appends that constant to the
 * list. The constructor collects and sorts every constant once. The Provider delegate rebuilds the
 * visible rows on each call by removing the constants already held (except in Dup mode) and the
 * ones that don't match the filter. Gui draws the filter row above the base table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEnumTableNotIncluded<T> : BGTableView<Enum> where T : struct, IComparable, IConvertible, IFormattable
    {
        /// <summary>
        /// Sorted once here; Provider copies from it, so rows keep this order after removals.
        /// </summary>
        private readonly List<Enum> allValues = new List<Enum>();
        /// <summary>
        /// Reused buffer that Provider returns; it is cleared and refilled on every call.
        /// </summary>
        private readonly List<Enum> values = new List<Enum>();
        private string filter = "";
        private float colWidth = 220;
        public BGEnumTableNotIncluded(BGFieldEnumListA<T> field, BGEntity entity) : base(null,null)
        {
            var t = Enum.GetValues(field.EnumType);
            if (t.Length > 0)
            {
                foreach (var value in t)
                {
                    allValues.Add((Enum)value);
                }
                allValues.Sort();
            }

            Provider = delegate
            {
                values.Clear();
                values.AddRange(allValues);
                // Constants already in the entity's list are removed only when the mode is not
                // Dup; a null list removes nothing.
                if (field.Mode != BGFieldEnumListModeEnum.Dup)
                {
                    var fieldValues = field[entity.Index]; 
                    if (fieldValues != null)
                    {
                        values.RemoveAll(@enum => fieldValues.Contains(@enum));
                    }
                }
                if (!string.IsNullOrEmpty(filter))
                {
                    // Case-insensitive substring match on the constant name, e.g. filter "re"
                    // keeps Red and Green but drops Blue.
                    values.RemoveAll(@enum => @enum.ToString().IndexOf(filter,StringComparison.OrdinalIgnoreCase)==-1);
                }

                return values;
            };
            Add(new Column("Not included constants")
            {
                Gui = delegate(Enum e, BGFieldViewContext context)
                {
                    GUILayout.Label(e.ToString(), BGStyle.CellLB, context.Options);
                    var lastRect = context.LastRect;
                    if (Event.current.type == EventType.MouseDown && lastRect.Contains(Event.current.mousePosition))
                    {
                        // Provider is called again so CurrentRow indexes the same filtered rows;
                        // an out-of-range row is ignored.
                        var currentValues = Provider();
                        if (CurrentRow < 0 || CurrentRow >= currentValues.Count)
                        {
                            return;
                        }
                        // A null list becomes a new one, and the list is assigned back so the
                        // field stores the change.
                        var fieldValues = field[entity.Index] ?? new List<Enum>();
                        fieldValues.Add(currentValues[CurrentRow]);
                        field[entity.Index] = fieldValues;
                        BGEditorUtility.ExitGui();
                    }
                },
                GetWidth = delegate { return colWidth; },
                SetWidth = delegate(float v) { colWidth = v; },
            });
        }

        public override void Gui()
        {
            BGEditorUtility.Horizontal(delegate
            {
                GUILayout.Label("Filter", BGStyle.Editor_label, GUILayout.Width(60));
                filter = GUILayout.TextField(filter, BGStyle.Editor_textField);

                var hasFilter = !string.IsNullOrEmpty(filter);
                using (BGUsingEditor.DisableGUI(!hasFilter))
                {
                    if (GUILayout.Button(new GUIContent("", "Clear filter value"),
                        hasFilter ? BGStyle.ButtonClearFilterActive : BGStyle.ButtonClearFilter, GUILayout.Width(21)))
                    {
                        // The clear button is disabled while the filter is empty.
                        filter = "";
                    }

                }
            });
            base.Gui();
        }
    }
}
