/*
 * Shows every constant of an enum type as a sorted two-column table, a name column and an "On"
 * checkbox column, so the user can pick which constants belong to a list. The list is never held
 * here: the On column reads it through the getter on every draw and writes it back through the
 * setter after each toggle. Gui(popup) draws the table and then resizes the popup to fit the
 * column widths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEnumTable : BGTableView<Enum>
    {
        private const float OnWidth = 40f;

        
        /// <summary>
        /// Starts at 250; the Constant column reads it through GetWidth and overwrites it through
        /// SetWidth.
        /// </summary>
        private float valueWidth = 250;
        private readonly List<Enum> enumConstants = new List<Enum>();
        private readonly ColumnString valueColumn;
        private readonly Type enumType;

        public BGEnumTable(Type enumType, Func<List<Enum>> getter, Action<List<Enum>> setter,
            Func<Enum, bool> isDisabled=null)
            :base("Enum values")
        {
            UseScrollView = true;

            this.enumType = enumType;
            //table content

            Provider = () => enumConstants;

            //populate rows
            Array enumValues = Enum.GetValues(enumType);
            if (enumValues.Length > 0)
            {
                foreach (var v in enumValues)
                {
                    enumConstants.Add((Enum) v);
                }

                // Enum comparison uses the underlying numeric values, so rows appear in value
                // order rather than declaration or name order.
                enumConstants.Sort();
            }

            //column 1
            valueColumn = new ColumnString("Constant", @enum => Enum.GetName(enumType, @enum))
            {
                    GetWidth = () => valueWidth,
                    SetWidth = f => valueWidth = f
            };
            Add(valueColumn);

            //column 2
            Add(new ColumnBool("On",
                @enum =>
                {
                    var c = getter();
                    // A null list from the getter means no constant is switched on.
                    return c != null && c.Contains(@enum);
                },
                (@enum, b) =>
                {
                    List<Enum> list = getter();
                    if (b)
                    {
                        //set flag on
                        if (list == null) list = new List<Enum>();
                        list.Add(@enum);
                        setter(list);
                    }
                    else
                    {
                        //set flag off
                        if (list != null)
                        {
                            list.RemoveAll(e => Equals(e,@enum));
                            // Removing the last constant stores null instead of an empty list,
                            // which keeps "nothing selected" as a single state.
                            setter(list.Count==0?null:list);
                        }
                    }
                })
            {
                    GetWidth = () => OnWidth,
                    IsDisabled = @enum => isDisabled?.Invoke(@enum)??false
            });
        }

        public void Gui(BGPopup popup)
        {
            //get size as max
            var size = popup.position;
            Vector2 popupSize = new Vector2(size.width, size.height);

            // The 10 is padding on top of the two column widths. For example, a 250 value column
            // gives 250 + 40 + 10 = 300.
            var fullWith = valueColumn.GetWidth() + OnWidth + 10;
            
            Gui();

            //remember original size and change it
            if (Math.Abs(popupSize.x - fullWith) > 0.1)
            {
                popupSize.x = fullWith;
                popup.maxSize = popupSize;
                popup.minSize = popup.maxSize;
            }
        }
    }
}
