/*
 * The repo window's main view, with eight tabs whose names and views share one order. It keeps the
 * Database and Configuration tabs in step. Selecting a table in one pane records a request, which
 * is applied when the user switches to the other tab. Repo structure and batch events reset the
 * Configuration pane; these handlers are added on the first Toolbar call and removed in Dispose.
 * The sync can be turned off through editor prefs or DoNotSyncActiveTable.
 */
using BansheeGz.BGDatabase;
using JetBrains.Annotations;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGRepoTabbedView : BGTabbedView
    {
        private readonly BGSplitPaneDatabase paneDatabase;
        private readonly BGSplitPaneMeta paneConfig;
        private readonly BGMergeMasterPane mergePane;
        /// <summary>
        /// Tracks whether the repo event handlers are attached, so Toolbar adds them only once
        /// after construction or Dispose.
        /// </summary>
        private bool eventHandlersAdded;
        /// <summary>
        /// The last selection waiting to be mirrored into the other pane, or null when there is
        /// none.
        /// </summary>
        private CurrentMetaChangeRequest changeMetaRequest;

        public BGSplitPaneDatabase PaneDatabase => paneDatabase;
        public BGSplitPaneMeta PaneConfig => paneConfig;


        private bool doNotSyncActiveTable;
        public bool DoNotSyncActiveTable { set => doNotSyncActiveTable = value; }
        

        /// <summary>
        /// Eight names and eight view slots filled in the same order; TabChanged relies on Database
        /// being index 0 and Configuration index 1.
        /// </summary>
        public BGRepoTabbedView() : base(new[] {"Database", "Configuration", "Scene Explorer", "Merge Tool", "Export/Import", "Plugins", "Addons", "Settings"}, new BGView[8])
        {
            int index = 0;
            Views[index++] = paneDatabase = new BGSplitPaneDatabase();
            Views[index++] = paneConfig = new BGSplitPaneMeta();
            Views[index++] = new BGSplitPaneSceneExplorer();
            Views[index++] = mergePane = new BGMergeMasterPane();
            Views[index++] = new BGSplitPaneSync();
            Views[index++] = new BGSplitPanePlugins();
            Views[index++] = new BGSplitPaneAddon();
            Views[index++] = new BGSplitPaneSettings();

            OnChange += TabChanged;

            paneDatabase.OnChange += DatabaseMetaChanged;
            paneConfig.OnChange += ConfigMetaChanged;

            doNotSyncActiveTable = BGEditorPrefs.DoNotSyncActiveTable;
        }

        private void OnRepoChange([CanBeNull] object sender, BGEventArgsMeta e) => paneConfig.ResetRequest();
        private void OnBatch([CanBeNull] object sender, BGEventArgsBatch e)
        {
            // Only batches that change the structure reset the Configuration pane.
            if (!e.StructureChange) return;
            paneConfig.ResetRequest();
        }

        private void TabChanged()
        {
            if (doNotSyncActiveTable) return;

            switch (SelectedTab)
            {
                case 0: //database tab
                    // Only a selection made in the Configuration pane is mirrored when the
                    // Database tab opens.
                    if (changeMetaRequest?.isConfig == true)
                    {
                        BGMetaEntity entity = BGRepo.I.GetMeta(changeMetaRequest.metaId);
                        if (entity != null)
                        {
                            // Nested tables are walked up through their owners to the root table,
                            // at most 1000 steps. If a nested table is still reached after that,
                            // nothing is selected.
                            int watchDog = 0;
                            //find root
                            while (entity is BGMetaNested nested)
                            {
                                if (watchDog++ >= 1000) break;
                                entity = nested.Owner;
                            }

                            if (!(entity is BGMetaNested)) paneDatabase.Select(entity);
                        }
                    }

                    // Entering the Database tab drops any request, even one made in the Database
                    // pane itself.
                    changeMetaRequest = null;
                    break;
                case 1: //config tab
                    // Only a selection made in the Database pane is applied here; a request from
                    // the Configuration pane stays pending.
                    if (changeMetaRequest?.isConfig == false)
                    {
                        BGMetaEntity entity = BGRepo.I.GetMeta(changeMetaRequest.metaId);
                        if (entity != null) paneConfig.SelectAndNavigate(entity);
                        changeMetaRequest = null;
                    }

                    break;
            }
        }

        private void ConfigMetaChanged(BGMetaObject obj)
        {
            if (doNotSyncActiveTable) return;
            // Selections that are not table metas leave the pending request unchanged.
            if (!(obj is BGMetaEntity entity)) return;
            changeMetaRequest = new CurrentMetaChangeRequest {
                metaId = entity.Id,
                isConfig = true
            };
        }

        public void DatabaseMetaChanged(BGMetaEntity meta)
        {
            if (doNotSyncActiveTable) return;
            // Clearing the selection in the Database pane also drops any pending request.
            if (meta == null)
            {
                changeMetaRequest = null;
                return;
            }

            changeMetaRequest = new CurrentMetaChangeRequest {metaId = meta.Id};
        }

        public override void Dispose()
        {
            base.Dispose();
            OnChange -= TabChanged;
            paneDatabase.OnChange -= DatabaseMetaChanged;
            paneConfig.OnChange -= ConfigMetaChanged;
            // Repo handlers are removed unconditionally, and the flag is reset so a later Toolbar
            // call adds them again.
            BGRepo.I.Events.OnBatchUpdate -= OnBatch;
            BGRepo.I.Events.OnRepoStructureChange -= OnRepoChange;
            eventHandlersAdded = false;
        }

        public void OnReload()
        {
            mergePane?.OnReload();
        }

        public override void Toolbar() {
            // Repo event handlers are added on the first draw rather than in the constructor.
            if (!eventHandlersAdded)
            {
                eventHandlersAdded = true;
                BGRepo.I.Events.OnBatchUpdate += OnBatch;
                BGRepo.I.Events.OnRepoStructureChange += OnRepoChange;
            }

            base.Toolbar();
        }

        /// <summary>
        /// The id of the selected table and which pane made the selection; isConfig defaults to
        /// false, meaning the Database pane.
        /// </summary>
        private class CurrentMetaChangeRequest
        {
            public bool isConfig;
            public BGId metaId;
        }
    }
}
