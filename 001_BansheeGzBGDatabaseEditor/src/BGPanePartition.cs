/*
 * Draws the editor pane for the partition addon, with one tab for horizontal partitioning (the
 * DbPartition meta) and one for vertical partitioning (DbPartitionVertical). Init builds the views
 * on the first GUI call. Each tab first draws a status row through ShowStatus, which offers Enable
 * or Disable buttons and a temporary-disable toggle, and draws the rest of the tab only once its
 * meta exists. The horizontal tab holds three sub-tabs: two meta tables that rebuild each other on
 * change, and a tools panel that converts partition field types through BGPartitionTools and then
 * rebuilds both tables.
 */
using System;
using BansheeGz.BGDatabase;
using JetBrains.Annotations;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Allows you to manage partitions
    /// </summary>
    public class BGPanePartition : BGAddonPane<BGAddonPartition>
    {
        /// <summary>
        /// Lists metas that carry a partition field. Its Disable button raises OnRebuild, which
        /// Init wires to rebuild disabledMetasTable.
        /// </summary>
        private BGPartitionedMetaTable enabledMetasTable;
        private BGNotPartitionedMetaTable disabledMetasTable;

        /// <summary>
        /// Outer tabs for horizontal and vertical partitioning. Init treats null here as "views not
        /// built yet".
        /// </summary>
        private BGTabbedViewCompact tabbedView;
        /// <summary>
        /// Inner tabs shown inside the horizontal partitioning tab once DbPartition exists.
        /// </summary>
        private BGTabbedViewCompact hTabbedView;
        private BGScrollView.DefaultScrollView scrollView;


        /// <inheritdoc />
        protected override string Description => "This addon allows you to split database into several files. Manage your partitions at Database->DbPartition";

        /// <inheritdoc />
        protected override string HelpUrl => "http://www.docs.example/BGDatabase/Addons/Partition/";


        /// <summary>
        /// Constructor
        /// </summary>
        public BGPanePartition() => UseScrollView = false;

        /// <summary>
        /// Handler function called when user attempts to disable this addon
        /// </summary>
        /// <returns>if true pane is disabled</returns>
        protected override bool Disable()
        {
            // Confirmation is asked only when at least one partition meta exists. Declining
            // returns false and keeps the addon enabled.
            var hasH = Repo.HasMeta("DbPartition");
            var hasV = Repo.HasMeta("DbPartitionVertical");
            if (hasH || hasV)
            {
                var metas = "";
            
                if (hasH) metas += "DbPartition";
                // With both metas present the text reads "DbPartition DbPartitionVertical".
                if (hasV) metas += " DbPartitionVertical";
                
                if (!BGEditorUtility.Confirm("Disabling this addon will remove partition table(s) (" + metas +")! Are you sure??? Make sure to save database after disabling this addon!")) return false;
            }
            // Clearing tabbedView makes the next GuiEnabled call rebuild the views through Init.
            enabledMetasTable = null;
            tabbedView = null;
            return true;
        }

        /// <inheritdoc />
        protected override void GuiEnabled([NotNull] BGAddonPartition addon)
        {
            Init(addon);
            
            // The addon-wide temporary-disable toggle is greyed out in play mode, so it can only
            // be changed in edit mode.
            using (BGUsingEditor.DisableGUI(Application.isPlaying)) BGEditorUtility.Toggle(new GUIContent("Disable temporarily"+ (Application.isPlaying ? " (disabled in playmode)":"") , "Disable addon without deleting partitioning table/fields"),
                addon.DisableTemporarily, b => addon.DisableTemporarily = b);
            tabbedView.Gui();
        }
        private void Init([NotNull] BGAddonPartition addon)
        {
            // Views are built once, on first draw; Disable clears enabledMetasTable and
            // tabbedView, so a later draw rebuilds them.
            if (tabbedView != null) return;
            
            enabledMetasTable = new BGPartitionedMetaTable();
            disabledMetasTable = new BGNotPartitionedMetaTable();

            // Each table rebuilds the other when it raises OnRebuild, so a meta whose partition
            // field is removed shows up in the other list.
            enabledMetasTable.OnRebuild += () => disabledMetasTable.Rebuild();
            disabledMetasTable.OnRebuild += () => enabledMetasTable.Rebuild();


            // The Tools sub-tab content is drawn by PartitionsTools inside its own scroll view.
            scrollView = new BGScrollView.DefaultScrollView(PartitionsTools);
            hTabbedView = new BGTabbedViewCompact(new[] {"Partitioned metas", "Non partitioned metas", "Tools"},
                new BGView[] {enabledMetasTable, disabledMetasTable, scrollView}) {ExpandHeight = true};
            tabbedView = new BGTabbedViewCompact(new[] {"Horizontal partitioning", "Vertical partitioning"}, new BGView[]
            {
                new BGView.DefaultView(() =>
                {
                    // ShowStatus returns false while DbPartition is missing, so the sub-tabs are
                    // drawn only after horizontal partitioning is enabled.
                    if (!ShowStatus("DbPartition", () => BGAddonPartition.CreatePartitionMeta(Repo), () => BGAddonPartition.DeletePartitionMeta(Repo), addon.DisableHorizontalTemporarily, v => addon.DisableHorizontalTemporarily = v, addon.DisableTemporarily)) return;
                    hTabbedView.Gui();
                }),
                new BGView.DefaultView(() =>
                {
                    if (!ShowStatus("DbPartitionVertical", () =>
                    {
                        // Enabling vertical partitioning creates its metas, then makes sure the
                        // nested-tables field has an editor config entry, adding one if missing.
                        // It sets that entry to take its button text from
                        // BGButtonTextProviderNestedWithMetaReference.
                        var structure = BGAddonPartition.CreatePartitionVerticalMetas(Repo);
                        var id = structure.FieldNestedTables.Id;
                        if (!BGSettingsEditor.Model.Id2FieldConfig.TryGetValue(id, out var configModel))
                        {
                            configModel = new BGFieldConfigModel();
                            BGSettingsEditor.Model.Id2FieldConfig.Add(id, configModel);
                        }
                        configModel.BTMode=BGFieldConfigModel.BTModeEnum.Class;
                        configModel.BTProviderClass=typeof(BGButtonTextProviderNestedWithMetaReference).FullName;
                    }, () => BGAddonPartition.DeletePartitionVerticalMetas(Repo), addon.DisableVerticalTemporarily, v => addon.DisableVerticalTemporarily = v, addon.DisableTemporarily)) return;
                    BGEditorUtility.HelpBox("Manage your partitions under 'Database->DbPartitionVertical'", MessageType.Info);
                })
            }) {ExpandHeight = true};
        }

        /// <summary>
        /// Draws one status row and returns whether metaName exists. The status is "Not enabled "
        /// when the meta is missing and "Disabled temporarily " when either the per-kind flag or
        /// the addon-wide flag is set. Otherwise it reads, for example, "Ok. 3 partition(s) found"
        /// for a meta with 3 entities.
        /// </summary>
        private bool ShowStatus(string metaName, Action enableAction, Action disableAction, bool disabledTemp, Action<bool> setDisableTempAction, bool disabledGlobal)
        {
            var status  = "Ok.";
            var partitionMeta = BGRepo.I.GetMeta(metaName);
            if (partitionMeta == null) status = "Not enabled ";
            else if (disabledTemp || disabledGlobal) status = "Disabled temporarily ";
            else status += " " + partitionMeta.CountEntities + " partition(s) found";
            BGEditorUtility.Horizontal(()=>
            {
                BGEditorUtility.Label("Status");
                BGEditorUtility.Label(status);
                if (partitionMeta == null)
                {
                    if (BGEditorUtility.Button("Enable")) enableAction();
                }
                else
                {
                    // Deleting the meta requires confirmation; the temporary toggle is offered as
                    // the way to keep the data.
                    if (BGEditorUtility.Button("Disable") && BGEditorUtility.Confirm($"Disabling partitioning will remove {metaName} meta. Are you sure? Alternatively you can disable partitioning temporarily")) disableAction();
                    // While the whole addon is disabled temporarily, the per-kind toggle is
                    // hidden.
                    if(!disabledGlobal)
                        BGEditorUtility.Toggle(new GUIContent("Disable temporarily", "Disable partitioning without deleting partitioning table/fields"),
                            disabledTemp, setDisableTempAction);
                }
                GUILayout.FlexibleSpace();
            });
            return partitionMeta != null;
        }

        private void PartitionsTools()
        {
            BGEditorUtility.TabPanel("Simple fields to nullable ones", () =>
            {
                BGEditorUtility.HelpBox(
                    "This tool will convert all 'dbPartition' fields types from simple types (int, short, byte)to their nullable counterparts (int?, short?, byte?). " + Environment.NewLine +
                    " Data will also be converted (if it's valid, >=0) to keep existing references. " + Environment.NewLine +
                    " Note, the nullable fields have different referencing contract, null means no partition and the value means partition's physical index", MessageType.Info);
                if (BGEditorUtility.Button("Convert simple fields to nullable fields") && BGEditorUtility.Confirm("Are you sure?"))
                {
                    BGPartitionTools.SimpleToNullable();
                    // The conversion changes the partition field types, so both meta tables are
                    // rebuilt to show the new types.
                    enabledMetasTable.Rebuild();
                    disabledMetasTable.Rebuild();
                }
            });

            BGEditorUtility.TabPanel("Nullable fields to simple ones", () =>
            {
                BGEditorUtility.HelpBox(
                    "This tool will convert all 'dbPartition' fields types from nullable types (int?, short?, byte?)to their simple counterparts (int, short, byte). " + Environment.NewLine +
                    " Data will also be converted (if it's valid, >=0) to keep existing references. " + Environment.NewLine +
                    " Note, the simple fields have different referencing contract, 0 means no partition and any value bigger then 0 means partition's physical index - 1 (so value=1 referencing partition with index=0)", MessageType.Info);
                if (BGEditorUtility.Button("Convert nullable fields to simple fields") && BGEditorUtility.Confirm("Are you sure?"))
                {
                    BGPartitionTools.NullableToSimple();
                    enabledMetasTable.Rebuild();
                    disabledMetasTable.Rebuild();
                }
            });
        }
    }
}
