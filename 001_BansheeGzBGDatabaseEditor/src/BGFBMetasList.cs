/*
 * Popup list for picking a meta from the default repo, with a clear button and a name filter. On
 * each call the provider fetches the metas that pass the optional predicate. It keeps those whose
 * name contains the filter text, ignoring case, and sorts them by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    internal class BGFBMetasList: BGFBCloseableList<BGMetaEntity>
    {
        private readonly BGFBFilter<BGMetaEntity> filter = new BGFBFilter<BGMetaEntity>((meta, s) => meta.Name.IndexOf(s, StringComparison.OrdinalIgnoreCase) != -1);

        public BGFBMetasList(BGMetaEntity selected, Predicate<BGMetaEntity> metaFilter = null) : base("Meta", null, selected)
        {
            Provider = () =>
            {
                var list = BGRepo.I.FindMetas((List<BGMetaEntity>) null, metaFilter);
                list = filter.DoFilter(list);
                // An ordinal comparison sorts by character code, so "Zone" comes before "alpha".
                list.Sort((m1, m2) => string.CompareOrdinal(m1.Name, m2.Name));
                return list;
            };
            CustomNameProvider = MetaNameProvider;
            Selected = selected;
            HeightProvider = () => 500;
        }

        private static string MetaNameProvider(BGMetaEntity t)
        {
            return t == null ? "None" : t.Name;
        }

        public override void Gui()
        {
            // Clear value stays disabled while nothing is selected.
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
