/*
 * Shows a popup that lists Unity objects, each with a preview and a name button, and lets the user
 * pick one. Show keeps a filtered, optionally sorted copy of the input list and rebuilds it
 * through Filter whenever the sort toggle, the name filter or the clear button changes. The filter
 * text and scroll view are static, so they carry over between popups. Clicking a row passes the
 * object to onSelect and closes the popup, and rows whose name equals currentValue get a red frame
 * from HighlightCurrent.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGUnityObjectChooser
    {
        /// <summary>
        /// Static, so the scroll position and the filter below are shared by every popup opened
        /// from here.
        /// </summary>
        private static BGScrollView scrollView = new BGScrollView();
        private static string filter;

        private static Texture2D currentTexture;

        /// <summary>
        /// The frame colour comes from Color.red through BGEditorUtility.Texture1X1, with the
        /// result held in the currentTexture field.
        /// </summary>
        public static Texture2D CurrentTexture => BGEditorUtility.Texture1X1(ref currentTexture, () => Color.red);

        /// <summary>
        ///     Show
        /// </summary>
        public static void Show(List<Object> objects, string path, string currentValue,
            Action<BGPopup> additionalGui, Action<Object> onSelect)
        {
            // allObjects is captured by the GUI closure and reassigned inside it, so each later
            // GUI pass sees the latest filtered list.
            var allObjects = Filter(objects);

            var window = BGPopup.GetPopup("Choose a sub-asset from [" + path + "]", popup =>
            {
                BGEditorUtility.Horizontal(BGStyle.Editor_HelpBox, () =>
                {
                    //sort
                    BGEditorUtility.Toggle(new GUIContent("Sort alphabetical", "Sort assets alphabetical"),
                        BGEditorPrefs.SortSpritesAlphabetical,
                        b =>
                        {
                            BGEditorPrefs.SortSpritesAlphabetical = b;
                            allObjects = Filter(objects);
                        });

                    GUILayout.Space(4);

                    //filter
                    BGEditorUtility.Label("Filter");
                    // Filtering reruns only when the text changes. With filter still null, the
                    // first pass compares "" to null, sets filter to "" and filters once.
                    var newFilter = GUILayout.TextField(filter ?? "", BGStyle.Editor_textField,
                        GUILayout.Width(80));

                    if (!string.Equals(newFilter, filter))
                    {
                        filter = newFilter;
                        allObjects = Filter(objects);
                    }

                    var filterEmpty = string.IsNullOrEmpty(filter);

                    // The clear button is disabled while the filter is empty; clicking it resets
                    // filter to null and filters again.
                    using (BGUsingEditor.DisableGUI(filterEmpty))
                    {
                        var buttonStyle = filterEmpty ? BGStyle.ButtonClearFilter : BGStyle.ButtonClearFilterActive;
                        var size = 19;
                        buttonStyle = new GUIStyle(buttonStyle) {fixedHeight = size, fixedWidth = size};

                        if (GUILayout.Button("", buttonStyle, BGEditorUtility.GetOptions(size, size)))
                        {
                            filter = null;
                            allObjects = Filter(objects);
                        }
                    }

                    GUILayout.FlexibleSpace();
                });

                scrollView.Gui(() =>
                {
                    // For an empty list, the warning names the filter only when one is set.
                    if (allObjects == null || allObjects.Count == 0)
                    {
                        if (!string.IsNullOrEmpty(filter))
                        {
                            BGEditorUtility.HelpBox(
                                "No assets were found with name filter=[" + filter + "]", MessageType.Warning);
                            return;
                        }

                        BGEditorUtility.HelpBox(
                            "No assets were found", MessageType.Warning);
                        return;
                    }

                    var height = 32;

                    for (var i = 0; i < allObjects.Count; i++)
                    {
                        var asset = allObjects[i];

                        BGEditorUtility.Horizontal(BGStyle.TableBack, () =>
                        {
                            var assetName = asset.name;

                            // A 32-pixel square holds the preview: the asset preview when ready,
                            // otherwise the mini thumbnail, otherwise nothing.
                            var backgournd = GUILayoutUtility.GetRect(height, height, BGEditorUtility.GetOptions(height, height));

                            if (BGEditorUtility.EventIsRepaint)
                            {
                                var texture = AssetPreview.GetAssetPreview(asset);
                                if (texture == null)
                                    texture = AssetPreview.GetMiniThumbnail(asset);
                                
                                if(texture!=null) GUI.DrawTexture(BGEditorUtility.AddPadding(backgournd,2),texture);
                                
                            }

                            var click = GUILayout.Button(assetName, BGStyle.Button,
                                GUILayout.Height(height), GUILayout.ExpandWidth(true));

                            // A click runs onSelect first and then closes the popup.
                            if (!click) return;

                            onSelect(asset);
                            popup.Close();
                        }, GUILayout.Height(height));

                        // Matching is by name, so every row whose name equals currentValue is
                        // framed. This runs after the row, so GetLastRect returns that row's
                        // rectangle.
                        if (currentValue != null && string.Equals(currentValue, asset.name))
                        {
                            HighlightCurrent();
                        }
                    }
                });

                if (additionalGui != null)
                {
                    // The extra panel, and a 700-high window instead of 600, appear only when
                    // additionalGui is given.
                    BGEditorUtility.TabPanel("Current value", () => additionalGui(popup));
                }
            }, null, w => BGEditorUtility.SaveWindowPosition(w, "BGZ.D.WPASC"));

            // The position is saved and restored under the same key string, so both places must
            // keep it identical.
            BGEditorUtility.ShowWindowWithPosition(window, "BGZ.D.WPASC", 600, additionalGui == null ? 600 : 700);
        }

        private static void HighlightCurrent()
        {
            // During repaint only, draws four 2-pixel strips along the left, right, top and bottom
            // edges of the last laid-out rect.
            if (!BGEditorUtility.EventIsRepaint) return;

            var lastRect = GUILayoutUtility.GetLastRect();
            var wigth = 2;
            var textCoord = new Rect(0, 0, 1, 1);

            var currentTexture = CurrentTexture;

            GUI.DrawTextureWithTexCoords(new Rect(lastRect) { width = wigth }, currentTexture, textCoord);
            GUI.DrawTextureWithTexCoords(new Rect(lastRect) { x = lastRect.xMax - wigth, width = wigth }, currentTexture,
                textCoord);
            GUI.DrawTextureWithTexCoords(new Rect(lastRect) { height = wigth }, currentTexture, textCoord);
            GUI.DrawTextureWithTexCoords(new Rect(lastRect) { y = lastRect.yMax - wigth, height = wigth }, currentTexture,
                textCoord);
        }

        /// <summary>
        ///     Filter
        /// </summary>
        private static List<Object> Filter(List<Object> allAssets)
        {
            // Works on a copy, so the caller's list is not changed. With a filter set, objects
            // with empty names are dropped and the rest must contain the filter, ignoring case;
            // for example, "sw" keeps "Sword_01" and "BigSWORD".
            var assets = new List<Object>(allAssets);

            if (!string.IsNullOrEmpty(filter))
                assets.RemoveAll(asset =>
                {
                    var name = asset.name;
                    if (string.IsNullOrEmpty(name)) return true;
                    return name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0;
                });

            if (BGEditorPrefs.SortSpritesAlphabetical && assets.Count > 1)
                Sort(assets);

            return assets;
        }

        protected static void Sort(List<Object> list)
        {
            // Ordinal comparison goes by character code and is case-sensitive, so "Zed" sorts
            // before "apple".
            list.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
        }
    }
}
