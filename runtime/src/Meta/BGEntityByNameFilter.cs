using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Filters the rows of a table by a part of their name (case-insensitive), with a text field to type it in.
    /// </summary>
    public class BGEntityByNameFilter
    {
        private readonly BGMetaEntity meta;

        /// <summary>
        /// The part of the name to look for (empty: all rows)
        /// </summary>
        public string FilterValue { get; set; }

        public BGEntityByNameFilter(BGMetaEntity meta)
        {
            this.meta = meta;
        }

        /// <summary>
        /// Rows whose name contains FilterValue
        /// </summary>
        public List<BGEntity> Entities
        {
            get
            {
                if (string.IsNullOrEmpty(FilterValue)) return meta.EntitiesToList();
                var filter = FilterValue;
                return meta.FindEntities(entity => entity.Name != null && entity.Name.IndexOf(filter, System.StringComparison.OrdinalIgnoreCase) >= 0);
            }
        }

        /// <summary>
        /// Draws the "Name" text field for FilterValue
        /// </summary>
        public void Gui()
        {
            GUILayout.Label("Name", GUILayout.Width(40));
            FilterValue = GUILayout.TextField(FilterValue ?? "");
        }
    }
}
