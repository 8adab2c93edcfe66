/*
 * Lists the plugin entries held by the plugins manager and, during repaint, draws a status icon at
 * the right end of each installed plugin's row. The icon is an update icon when the listed version
 * is newer than the installed one; otherwise it is an included icon, with a different texture for
 * the current row. The icon rectangle comes from the last layout rect, so it must be read right
 * after the base row has been drawn.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGListViewPlugins : BGListView<BGPluginsManager.PluginModel>
    {
        public BGListViewPlugins() : base("Plugins")
        {
            Provider = () =>
            {
                var data = BGPluginsManager.List;
                // Falls back to an empty list when nothing is cached or the plugin array is
                // missing, so the view never receives null.
                return data != null ? (data.plugins ?? new System.Collections.Generic.List<BGPluginsManager.PluginModel>()) : new System.Collections.Generic.List<BGPluginsManager.PluginModel>();
            };
        }

        protected override void ItemUi(BGPluginsManager.PluginModel item, GUIStyle guiStyle, bool isCurrent)
        {
            base.ItemUi(item, guiStyle, isCurrent);

            // Icons are drawn only during repaint, where the last layout rect holds the row that
            // was just drawn.
            if (!BGEditorUtility.EventIsRepaint) return;

            var version = BGPluginsManager.GetInstalled(item);
            // A null installed version means the plugin is not installed, and no icon is drawn.
            if (version == null) return;
            var versionAvailable = BGPluginsManager.GetAvailable(item);

            var available = versionAvailable.UpdateAvailable(version);
            if (available)
            {
                GUI.DrawTexture(IncludedIconRect, BGBinaryResources.BGUpdateAvailable.Texture);
            }
            else
            {
                var texture = GetIncludedTexture(isCurrent);
                GUI.DrawTexture(IncludedIconRect, texture);
            }
        }

        public static Texture GetIncludedTexture(bool isCurrent)
        {
            return !isCurrent ? BGBinaryResources.BGIncluded.Texture : BGBinaryResources.BGIncludedSelected.Texture;
        }

        public static Rect IncludedIconRect
        {
            get
            {
                var lastRect = GUILayoutUtility.GetLastRect();
                // A square MinRowHeight wide, aligned to the row's right edge and as tall as the
                // row, then padded by 2.
                var iconRect = new Rect
                {
                    x = lastRect.max.x - BGEditorUtility.MinRowHeight,
                    y = lastRect.y,
                    width = BGEditorUtility.MinRowHeight,
                    height = lastRect.height
                };
                iconRect = BGEditorUtility.AddPadding(iconRect, 2);
                return iconRect;
            }
        }
    }
}
