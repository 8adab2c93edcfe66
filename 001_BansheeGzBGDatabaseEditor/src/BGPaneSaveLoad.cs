/*
 * Draws the SaveLoad addon's merge settings as tabs. The first tab, Default, edits
 * addon.MergeSettings, and there is one more tab for each named entry in addon.Name2Setting. A
 * plus button drawn over the toolbar creates a new named config. Each named tab can rename or
 * delete its config, and callbacks keep the tab labels in step with the dictionary keys. Named
 * panes subscribe to their settings' OnChange so that any edit fires the addon's change event, and
 * Disable unsubscribes them by disposing the tabbed view.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneSaveLoad : BGAddonPane<BGAddonSaveLoad>
    {
        /// <summary>
        /// Built on first draw and disposed in Disable, so the next draw rebuilds the tabs from the
        /// addon's current dictionary.
        /// </summary>
        private SettingsTabbedView tabbedView;
        public BGPaneSaveLoad()
        {
            UseScrollView = false;
        }
        protected override string Description => "Addon adds support for saving and loading some Repo data at playmode";

        protected override string HelpUrl => "http://www.bansheegz.com/BGDatabase/Addons/SaveLoad/";

        protected override bool Disable()
        {
            tabbedView?.Dispose();
            tabbedView = null;
            return true;
        }

        protected override void GuiEnabled(BGAddonSaveLoad addon)
        {
            tabbedView = tabbedView ?? new SettingsTabbedView(addon);
            tabbedView.Gui();
        }


        /// <summary>
        /// Owns the compact tabbed view and the add, rename and delete bookkeeping that keeps tab
        /// labels matched to Name2Setting keys.
        /// </summary>
        private class SettingsTabbedView
        {
            private readonly BGTabbedViewCompact tabbedView;
            private readonly BGAddonSaveLoad addon;

            public SettingsTabbedView(BGAddonSaveLoad addon)
            {
                this.addon = addon;

                List<string> names = new List<string> {"Default"};
                // The Default pane gets no name or callbacks, so it cannot be renamed or deleted
                // and attaches no OnChange handlers.
                List<BGView> views = new List<BGView> {new SettingsPane(addon, addon.MergeSettings)};

                // Named tabs follow the dictionary's enumeration order, starting at index 1.
                foreach (KeyValuePair<string, BGMergeSettingsEntity> pair in addon.Name2Setting)
                {
                    names.Add(pair.Key);
                    views.Add(new SettingsPane(addon, pair.Value, pair.Key, OnNameChange, OnDelete));
                }

                tabbedView = new BGTabbedViewCompact(names.ToArray(), views.ToArray()) {ExpandHeight = true};
                tabbedView.OnAfterToolbarDraw = AfterToolBarDraw;
            }

            /// <summary>
            /// Finds the tab by its label text, removes it and selects the tab to its left. Default
            /// sits at index 0 and has no delete button, so a deleted tab is at index 1 or higher,
            /// and the new selection is at least the Default tab.
            /// </summary>
            private void OnDelete(string name)
            {
                int index = Array.FindIndex(tabbedView.Options, content => content.text == name);
                tabbedView.Remove(index);
                tabbedView.SelectedTab = index - 1;
            }


            /// <summary>
            /// Relabels the tab in place. It is called before the dictionary is re-keyed, while the
            /// label still shows the old name.
            /// </summary>
            private void OnNameChange(string oldName, string newName)
            {
                int index = Array.FindIndex(tabbedView.Options, content => content.text == oldName);
                tabbedView.Options[index] = new GUIContent(newName);
            }


            private void AfterToolBarDraw()
            {
                Rect toolBarRect = GUILayoutUtility.GetLastRect();
                // A 19 by 19 add button drawn at the left edge of the toolbar rectangle that was
                // just laid out.
                if (GUI.Button(new Rect(toolBarRect.x + 1, toolBarRect.y, 19, 19), "", new GUIStyle(BGStyle.ButtonAdd) {fixedWidth = 19, fixedHeight = 19}))
                {
                    string name = GenerateNewName();
                    BGMergeSettingsEntity settings = new BGMergeSettingsEntity();
                    // The new entry is added to the dictionary before its tab is created, and the
                    // new tab becomes the selected one.
                    addon.Name2Setting.Add(name, settings);
                    tabbedView.Add(name, new SettingsPane(addon, settings, name, OnNameChange, OnDelete));
                    tabbedView.SelectedTab = tabbedView.Count - 1;
                    addon.FireChange();
                }
            }


            /// <summary>
            /// Returns the first free name from NewSettings0 to NewSettings49. For example, if
            /// NewSettings0 and NewSettings1 are taken, it returns NewSettings2. If all 50 are
            /// taken, it calls Exit with a message.
            /// </summary>
            private string GenerateNewName()
            {
                for (int i = 0; i < 50; i++)
                {
                    string name = "NewSettings" + i;
                    if (!addon.Name2Setting.ContainsKey(name))
                    {
                        return name;
                    }
                }

                BGEditorUtility.Exit("Can not generate a new name after 50 attempts");
                return null;
            }

            public void Gui()
            {
                tabbedView.Gui();
            }

            /// <summary>
            /// Disposes every tab's pane, which assumes every view in the tabbed view is a
            /// SettingsPane.
            /// </summary>
            public void Dispose()
            {
                foreach (BGView view in tabbedView.Views)
                {
                    ((SettingsPane) view).Dispose();
                }
            }
        }

        /// <summary>
        /// Editor for one merge settings entity. Named instances also show a rename field and a
        /// delete button, and they forward OnChange to the addon's change event.
        /// </summary>
        private class SettingsPane : BGView
        {
            private readonly BGMergeSettingsEntity settings;
            private BGMergeSettingsEntityEditor mergeSettingsEditor;
            private readonly BGAddonSaveLoad addon;
            private string name;
            public readonly Action<string, string> OnNameChange;
            public readonly Action<string> OnDelete;

            /// <summary>
            /// Reference comparison: a pane is the Default one only when it wraps the addon's own
            /// MergeSettings object.
            /// </summary>
            public bool IsDefault => addon.MergeSettings == settings;

            public SettingsPane(BGAddonSaveLoad addon, BGMergeSettingsEntity settings)
            {
                this.addon = addon;
                this.settings = settings;
            }

            public SettingsPane(BGAddonSaveLoad addon, BGMergeSettingsEntity settings, string name, Action<string, string> onNameChange, Action<string> onDelete) : this(addon, settings)
            {
                this.name = name;
                OnNameChange = onNameChange;
                OnDelete = onDelete;
                // Subscribes only in this constructor, and Dispose detaches the same handler.
                settings.ForEachSetting(s => { s.OnChange += SettingsChanged; });
            }


            private void SettingsChanged()
            {
                addon.FireChange();
            }

            public override void Dispose()
            {
                settings.ForEachSetting(s => { s.OnChange -= SettingsChanged; });
            }

            public override void Gui()
            {
                // The merge editor is created on first draw. The SaveLoad version check is turned
                // on, the header is hidden, and the types tree gets its own scroll area five rows
                // shorter than the split pane.
                if (mergeSettingsEditor == null)
                {
                    mergeSettingsEditor = new BGMergeSettingsEntityEditor(settings)
                        {CheckSaveLoadAddonVersionController = true, HideHeader = true, TypesTree = {HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 5, UseScrollView = true}};
                }

                if (!IsDefault)
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        // The rename is applied only after the trimmed name passes every check in
                        // order: it must not be empty, must not be the reserved Default name, must
                        // not already exist, and the current name must still map to a non-null
                        // entity.
                        BGEditorUtility.DelayedTextField("Config name", name, s =>
                        {
                            s = s?.Trim();
                            BGEditorUtility.ExitIf(string.IsNullOrEmpty(s), "The config name should not be empty!");
                            BGEditorUtility.ExitIf(s == "Default", "The 'Default' name is reserved for main settings, use another name!");
                            BGEditorUtility.ExitIf(addon.Name2Setting.ContainsKey(s), "The config with name $ already exists!", s);
                            BGEditorUtility.ExitIf(!addon.Name2Setting.TryGetValue(name, out BGMergeSettingsEntity sett) || sett == null, "Unexpected error- can not get setting by name $!", name);
                            
                            // The tab label is updated first, while it still holds the old name.
                            // The entry is then moved to the new key, and the pane's own name
                            // changes last.
                            OnNameChange?.Invoke(name, s);
                            
                            addon.Name2Setting.Remove(name);
                            addon.Name2Setting[s] = sett;
                            name   = s;
                            addon.FireChange();
                        });
                        if (GUILayout.Button("Delete config", BGStyle.Button, GUILayout.Width(130)))
                        {
                            // The tab is removed through the callback, and then the config leaves
                            // the dictionary.
                            OnDelete?.Invoke(name);
                            addon.Name2Setting.Remove(name);
                            addon.FireChange();
                        }
                    });
                }

                mergeSettingsEditor.Gui();
            }
        }
    }
}
