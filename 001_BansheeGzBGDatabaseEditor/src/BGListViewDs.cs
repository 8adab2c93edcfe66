/*
 * Lists the settings model's data sources, drawing one label per item with the source's type name
 * in brackets, then its name.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// List of the data sources (Export/Import -> Data Sources tab)
    /// </summary>
    public class BGListViewDs : BGListView<BGDataSourceModel>
    {
        public BGListViewDs() : base("Data Sources", null)
        {
            Provider = () => BGSettingsEditor.Model.DataSourceList;
        }

        protected override void ItemUi(BGDataSourceModel item, GUIStyle guiStyle, bool isCurrent)
        {
            var typeName = "unknown";
            // If the source is missing or its type name can't be read, the label shows "unknown"
            // and the list still draws.
            try
            {
                if (item.DataSource != null) typeName = BGAttribute.GetName(item.DataSource.GetType());
            }
            catch (Exception)
            {
                // ignore
            }

            GUILayout.Label("[" + typeName + "] " + item.Name, guiStyle);
        }
    }
}
