/*
 * Popup list for picking one of the given types, filtered by full name ignoring case. Its clear
 * button is disabled while nothing is selected. Display names shorten List and Nullable generics,
 * and all other types show their full name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    internal class BGFBTypesList: BGFBCloseableList<Type>
    {
        private readonly BGFBFilter<Type> filter = new BGFBFilter<Type>((type, s) => type.FullName.IndexOf(s, StringComparison.OrdinalIgnoreCase) != -1);

        public BGFBTypesList(List<Type> types, Type selected) : base("Type", null, selected)
        {
            // With an empty filter, the caller's own list is returned as it is.
            Provider = () => filter.DoFilter(types);
            CustomNameProvider = TypeNameProvider;
            Selected = selected;
            HeightProvider = () => 500;
        }

        /// <summary>
        /// Example: List&lt;int&gt; shows as "List&lt;System.Int32&gt;" and float? as
        /// "System.Single?". Other generic types keep their full name, and null shows as "None".
        /// </summary>
        private static string TypeNameProvider(Type t)
        {
            if (t == null) return "None";
            if (t.IsGenericType)
            {
                if (t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return "List<"+t.GetGenericArguments()[0].FullName+">";
                }
                if (t.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    return t.GetGenericArguments()[0].FullName+"?";
                }
            }
            return t.FullName;
        }

        public override void Gui()
        {
            using (BGUsingEditor.DisableGUI(Selected==null))
            {
                if (GUILayout.Button("Clear value", BGStyle.Button))
                {
                    Selected = null;
                }
            }
            filter.Gui();
            base.Gui();
        }
    }
}
