/*
 * Lays out the plugins tab: a toolbar row with the update button, the time of the last list
 * download and a browser link, above a split pane. The split pane has the plugin list on the left
 * and, on the right, a detail pane for the selected plugin. The left pane's width is read from and
 * saved to the editor settings.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSplitPanePlugins : BGSplitPaneWithDelegates, BGRepoGuiState.Statable
    {
        private BGListViewPlugins list;
        public BGSplitPanePlugins()
        {
            list = new BGListViewPlugins();
            // A new detail pane is built on each selection, so its version and location lookups
            // run again; clearing the selection empties the right side.
            list.OnSelect += model => { RightView.Delegate = model == null ? null : new BGPanePlugin(model); };
            LeftView.Delegate = list;

            // The pane fills the window height below the last laid-out control, less a margin of
            // 75.
            HeightGetter = () => BGRepoWindow.Instance.position.height - GUILayoutUtility.GetLastRect().yMax - 75;
        }

        public override void Gui()
        {
            BGEditorUtility.Horizontal(BGStyle.Editor_HelpBox, () =>
            {
                GUILayout.FlexibleSpace();

                // While a download is running the button is drawn disabled, so the layout stays
                // the same. Otherwise the button forces a download that ignores the 24-hour limit.
                if (BGPluginsManager.Updating)
                {
                    GUILayout.Label("updating..", BGStyle.Editor_label);
                    using (BGUsingEditor.DisableGUI(true))
                    {
                        BGEditorUtility.Button("Update now");
                    }
                }
                else
                {
                    GUILayout.Label("", BGStyle.Editor_label);
                    if (BGEditorUtility.Button("Update now")) BGPluginsManager.RemoteUpdate(true);
                }

                var list = BGPluginsManager.List;
                var text = "";
                if (list != null)
                {
                    // readTime holds ticks, so new DateTime turns it back into the local download
                    // time.
                    text += "Plugins list is updated at " + new DateTime(list.readTime).ToString("g") + ". ";
                }

                BGEditorUtility.Label(text);

                if (BGEditorUtility.Button("View in browser"))
                {
                    Application.OpenURL(BGPluginsManager.BrowUrl);
                }

                GUILayout.FlexibleSpace();
            });


            base.Gui();
        }

        public override float GetLeftWidth()
        {
            return BGSettingsEditor.Model.PluginsLeftWidth;
        }

        public override void SetLeftWidth(float width)
        {
            BGSettingsEditor.Model.PluginsLeftWidth = width;
            BGSettingsEditor.FireChange();
        }

        public void To(BGRepoGuiState state)
        {
            
        }

        public void From(BGRepoGuiState state)
        {
            
        }
    }
}
