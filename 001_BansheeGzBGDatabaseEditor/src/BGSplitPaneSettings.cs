/*
 * Split pane of the settings window. The left list holds one item per discovered BGSettingsViewI
 * implementation, sorted by Order, and selecting an item draws its view on the right. The left
 * width is kept in the settings model, and the selected pane is saved to and restored from the GUI
 * state by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSplitPaneSettings : BGSplitPaneWithDelegates, BGRepoGuiState.Statable
    {
        private readonly BGListViewSettings listView;

        public BGSplitPaneSettings()
        {
            var result = new List<BGListViewWithView.ListItemWithView>();

            //autodetect
            var views = BGUtil.GetAllImplementations(typeof(BGSettingsViewI), null);
            // Each type is instantiated through BGUtil.Create, then sorted ascending by Order.
            // List.Sort is not stable, so views sharing an Order may appear in any order.
            if (views.Count > 0)
            {
                var list = new List<BGSettingsViewI>(views.Count);

                foreach (var type in views)
                {
                    var instance = BGUtil.Create<BGSettingsViewI>(type);
                    list.Add(instance);
                }

                list.Sort((o1, o2) => o1.Order.CompareTo(o2.Order));

                // The as cast yields a null View for an implementation that is not a BGView.
                result.AddRange(list.Select(allPane => new BGListViewWithView.ListItemWithView(allPane.Name, allPane as BGView)));
            }

            //---------------------------------------------
            listView = new BGListViewSettings(result) {OnSelect = item =>
                {
                    // The right side is cleared first, so a null selection leaves it empty.
                    RightView.Delegate = null;
                    if(item == null) return;
                    
                    RightView.Delegate= new BGView.DefaultView(()=>
                    {
                        // Every pane except Main and Enumerations shows only a notice until both
                        // BGRepo and BGSettingsEditor report Ok.
                        if (!"Main".Equals(item.Name) && !"Enumerations".Equals(item.Name))
                        {
                            if (!BGRepo.Ok || !BGSettingsEditor.Ok)
                            {
                                EditorGUILayout.LabelField("Please, fix problems with Main settings first.");
                                return;
                            }    
                        }
                        item.View.Gui();
                    });
                }
            };
            LeftView.Delegate = listView;
        }


        //restore from/to model
        public override float GetLeftWidth()
        {
            // Falls back to 300 while the settings editor is not Ok.
            return BGSettingsEditor.Ok ? BGSettingsEditor.Model.SettingsLeftWidth : 300f;
        }

        public override void SetLeftWidth(float width)
        {
            // Without a valid settings editor, width changes are dropped instead of stored.
            if (!BGSettingsEditor.Ok) return;
            BGSettingsEditor.Model.SettingsLeftWidth = width;
            BGSettingsEditor.FireChange();
        }


        //----------------------------------------    state ----------------------------
        public void To(BGRepoGuiState state)
        {
            //settings
            if (listView != null)
            {
                var settingsSelected = listView.Selected;
                state.SettingsCurrent = settingsSelected?.Name;
            }
        }

        public void From(BGRepoGuiState state)
        {
            if (string.IsNullOrEmpty(state.SettingsCurrent)) return;

            //settings
            if (listView == null) return;

            try
            {
                // The saved name must match a list item's name exactly, case included.
                listView.Selected = listView.Provider().Find(view => view.Name.Equals(state.SettingsCurrent));
            }
            catch (ExitGUIException)
            {
                //ignore, it just rebuilds the list
            }
        }
    }
}
