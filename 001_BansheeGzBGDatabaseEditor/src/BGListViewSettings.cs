/*
 * Wraps a list of items with views under the fixed title "Settings", passing both to the base list
 * view.
 */
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace BansheeGz.BGDatabase.Editor
{
    public class BGListViewSettings : BGListViewWithView
    {

        public BGListViewSettings(List<ListItemWithView> list) : base("Settings", list)
        {
        }
    }
}
