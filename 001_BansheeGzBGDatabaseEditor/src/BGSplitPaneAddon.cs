/*
 * Split pane with the addon list on the left and the selected addon's settings view on the right.
 * Init creates the list once, and Gui, From and Reset call it before they use the list. The left
 * width is kept in editor settings, and the selected addon's name is saved to and restored from
 * the GUI state.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGSplitPaneAddon : BGSplitPaneWithDelegates, BGRepoGuiState.Statable
	{
        readonly GUIStyle errorStyle;
        private string newName;
        private int newIndex;
        
        public override float GetLeftWidth() => BGSettingsEditor.Model.AddonLeftWidth;

        public override void SetLeftWidth(float width)
        {
            BGSettingsEditor.Model.AddonLeftWidth = width;
            BGSettingsEditor.FireChange();
        }

        private BGListViewAddons listView;
        private void Init()
        {
            if (listView != null) return;

            listView = new BGListViewAddons
            {
                OnSelect = model =>
                {
                    // Clears the right view first, so a null selection leaves the right side
                    // empty.
                    RightView.Delegate = null;
                    if (model == null) return;
                    RightView.Delegate = model.View;
                }
            };

            LeftView.Delegate = listView;
        }

        public override void Gui()
        {
            Init();
            base.Gui();
        }

        public void To(BGRepoGuiState state)
        {
            if(listView==null) return;
            var selected = listView.Selected;
            state.AddonCurrent = selected?.Name;
        }

        public void From(BGRepoGuiState state)
        {
            Init();
            if (String.IsNullOrEmpty(state.AddonCurrent)) return;
            try
            {
                var list = listView.Provider();
                if (list != null) listView.Selected = list.Find(view => view.Name.Equals(state.AddonCurrent));
            }
            catch (ExitGUIException)
            {
            }
        }
        public override void Reset()
        {
            Init();
            base.Reset();
            var old = listView.Selected;
            listView.Rebuild();
            // Reselects by name because the rebuilt list holds new items; when no name matches,
            // the selection becomes null.
            listView.Selected = old == null ? null : listView.Provider().Find(view => view.Name.Equals(old.Name));
        }
    }
}
