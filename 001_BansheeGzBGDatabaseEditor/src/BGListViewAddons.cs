/*
 * Lists every registered addon type by name, pairing each with the view from its manager, and
 * marks the ones present in the main repo with an included icon. Gui builds the list on its first
 * call. Rebuild also refills the name-to-type map that ItemUi uses to find each row's type.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// List of addons.
    /// </summary>
    public class BGListViewAddons : BGListViewWithView
    {
        private bool rebuildRequested = true;

        public BGListViewAddons() : base("Addons", null)
        {
        }

        /// <summary>
        /// Rebuilds addons.
        /// </summary>
        public void Rebuild()
        {
            rebuildRequested = false;

            var list = new List<ListItemWithView>();
            Name2Type.Clear();
            foreach (var type in BGAddon.AddonTypes)
            {
                var name = type.GetName();
                list.Add(new ListItemWithView(name, BGAddonManagerA.GetManager(type).GetView()));
                // If two types share a name, both rows stay in the list but the map keeps only the
                // later type.
                Name2Type[name] = type;
            }

            Provider = () => list;
        }

        /// <summary>
        /// Displays list of addons
        /// </summary>
        public override void Gui()
        {
            if (rebuildRequested) Rebuild();
            base.Gui();
        }

        /// <summary>
        /// Static, so every instance shares it and a Rebuild on one clears entries made by another.
        /// </summary>
        static readonly Dictionary<string, Type> Name2Type = new Dictionary<string, Type>();
        
        /// <summary>
        /// Displays one addon
        /// </summary>
        protected override void ItemUi(ListItemWithView item, GUIStyle guiStyle, bool isCurrent)
        {
            GUILayout.Label(item.Name, guiStyle);
            // The label is laid out on every event, but the icon is drawn only during repaint.
            if (!BGEditorUtility.EventIsRepaint) return;
            bool included = BGRepo.I.Addons.Has(Name2Type[item.Name]);
            if (!included) return;
            GUI.DrawTexture(BGListViewPlugins.IncludedIconRect, BGListViewPlugins.GetIncludedTexture(isCurrent));
        }
    }
}
