/*
 * Draws the multithreading addon's settings pane as four tabs: General, Meta List, Code Generation
 * and Merge. The tabbed view and the merge-settings editor are created lazily on first draw and
 * cached. Disable detaches the OnChange handlers that Merge attached and clears both caches. Edits
 * made through the meta table and the merge settings raise change events on the addon or the repo,
 * so the database registers them as changes.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneMT : BGAddonPane<BGAddonMT>
    {
        /// <summary>
        /// Full class name that the code-generation reset callback writes back into
        /// model.GeneratorClass.
        /// </summary>
        private const string DefaultRepoDnaGenerator = "BansheeGz.BGDatabase.Editor.BGMTGenerator";
        protected override string Description => "Multithreading addon creates data environment, which can be safely accessed from multiple threads simultaneously. Some alternatives are available, please, read addon's documentation before using it.";
        protected override string HelpUrl => "http://www.bansheegz.com/BGDatabase/Addons/Multithreading/";
        private BGTabbedView tabbed;
        private BGMergeSettingsEntityEditor mergeSettingsEditor;


        public BGPaneMT()
        {
            // The inner views set their own heights through HeightProvider, and the merge types
            // tree scrolls itself, so the pane has no outer scroll view.
            UseScrollView = false;
        }

        /// <summary>
        /// Handlers are removed only when the merge editor exists, because only Merge attaches
        /// them.
        /// </summary>
        protected override bool Disable()
        {
            if (mergeSettingsEditor != null)
            {
                BGAddonMT addon = Repo.Addons.Get<BGAddonMT>();
                addon?.MergeSettings?.ForEachSetting(settings =>
                {
                    settings.OnChange -= SettingsChanged;
                });
                addon?.MergeSettings?.ForEachSetting(settings =>
                {
                    settings.OnChange -= SettingsChanged;
                });
            }
            // The merge editor is dropped, so reopening the Merge tab attaches handlers again.
            mergeSettingsEditor = null;
            tabbed = null;
            return true;
        }


        protected override void GuiEnabled(BGAddonMT addon)
        {
            // The tabbed view is built once and reused, and the order of the tab names must match
            // the order of the views passed after them. Because the table inside is created at the
            // same time, its meta list is refreshed only after Disable clears this cache.
            if (tabbed == null)
            {
                MetaTable metaTable = new MetaTable(addon);
                tabbed = new BGTabbedViewCompact(new[] {"General", "Meta List", "Code Generation", "Merge"},
                    new BGView.DefaultView(() =>
                    {
                        // Writes the toggle result straight back into the addon on every GUI pass.
                        addon.MultithreadedUpdates = EditorGUILayout.Toggle(new GUIContent("Multi-threaded updates", "Allow updates to be run on multiple threads. Turning this on will speed up updates but make Lost updates possible"), addon.MultithreadedUpdates, BGStyle.Editor_Toggle);
                    }),
                    new BGView.DefaultView(() =>
                    {
                        BGEditorUtility.HelpBox("Mark metas you want to include to multi-threaded environment", MessageType.Info);
                        BGEditorUtility.Vertical(() => { metaTable.Gui(); }, GUILayout.ExpandHeight(true));
                    }),
                    new BGView.DefaultView(CodeGen),
                    new BGView.DefaultView(() => Merge(addon)))
                {ExpandHeight = true};
            }

            tabbed.Gui();
        }

        private void Merge(BGAddonMT addon)
        {
            addon.MergeOnSave = EditorGUILayout.Toggle(new GUIContent("Merge on save", "Should the changes from multi-threaded environment be auto-merged to main database before saving the game with SaveLoad add-on"), addon.MergeOnSave, BGStyle.Editor_Toggle);
            
            //merge settings
            if (mergeSettingsEditor == null)
            {
                BGMergeSettingsEntity settings = Repo.Addons.Get<BGAddonMT>().MergeSettings;
                // Only metas included in the addon and fields whose type BGMTFieldFactory supports
                // appear in the merge editor. The types tree is ten minimum rows shorter than the
                // split pane height, which leaves room for the controls above it.
                mergeSettingsEditor = new BGMergeSettingsEntityEditor(settings, meta => addon.HasMeta(meta.Id), field => BGMTFieldFactory.IsSupported(field.GetType())){TypesTree = {UseScrollView = true, HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 10}};
                settings.ForEachSetting(settings1 => { settings1.OnChange += SettingsChanged; });
                settings.ForEachSetting(settings1 => { settings1.OnChange += SettingsChanged; });
            }

            mergeSettingsEditor.Gui();
        }

        private void CodeGen()
        {
            BGCodeGenMTModel model = BGSettingsEditor.Model.CodeGenMT;
            BGPaneSettingsCodeGen.EditSettings("Multi-Threading classes", model, () =>
            {
                BGPaneSettingsCodeGen.EditSourceFile(model.SourceFile, s => { model.SourceFile = s; }, true);
            }, () =>
            {
                // Returns early when the generator is already the default, so FireChange runs only
                // on a real change.
                if (string.Equals(model.GeneratorClass, DefaultRepoDnaGenerator))
                {
                    return;
                }

                model.GeneratorClass = DefaultRepoDnaGenerator;
                BGSettingsEditor.FireChange();
            });
        }

        /// <summary>
        /// Forwards any merge-setting change to the repo-wide change event.
        /// </summary>
        private void SettingsChanged()
        {
            Repo.Events.FireAnyChange();
        }

        /// <summary>
        /// Table with one row per meta and an Include checkbox that adds the meta to the addon or
        /// removes it.
        /// </summary>
        private class MetaTable : BGTableView<BGMetaEntity>
        {
            public MetaTable(BGAddonMT addon) : base("Meta List", null)
            {
                HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 5;
                // The meta list is a snapshot taken once in the constructor, and Provider returns
                // that same list on every draw, so metas created later are not shown until the
                // table is rebuilt.
                List<BGMetaEntity> metas = new List<BGMetaEntity>();
                BGRepo.I.ForEachMeta(metaEntity => metas.Add(metaEntity));
                Provider = () => metas;
                Add(new ColumnString("Name", meta => meta.Name) {GetWidth = () => 300});
                // Each checkbox change updates the addon's meta set and then calls FireChange so
                // the addon registers the edit.
                Add(new ColumnBool("Include", meta => addon.HasMeta(meta.Id), (meta, value) =>
                {
                    if (value)
                    {
                        addon.AddMeta(meta.Id);
                    }
                    else
                    {
                        addon.RemoveMeta(meta.Id);
                    }
                    addon.FireChange();
                }) {GetWidth = () => 100});
            }
        }
    }
}
