/*
 * Serializable snapshot of the repo window's UI: the active tab, the selected table in several
 * panes, the filter, the page numbers and the positions of open nested tables. Views implementing
 * Statable write into it through To and restore from it through From.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class BGRepoGuiState
    {
        public int ActiveTab;

        public string DatabaseCurrentMetaId;

        public string DatabaseFilter;

        public int DatabasePage;

        public NestedTableInfo[] Nested;

        public string ConfigCurrentMetaId;

        public int MergePage;
        public string SyncCurrentId;
        public string DatasourceCurrentMetaId;
        public bool JobsSelected;
        public string AddonCurrent;
        public string SettingsCurrent;

        /// <summary>
        /// Parses an id stored as a string; any exception from the BGId constructor is swallowed
        /// and BGId.Empty is returned, so restoring stale or malformed state does not throw.
        /// </summary>
        public BGId GetId(string stringId)
        {
            BGId id = BGId.Empty;
            try
            {
                id = new BGId(stringId);
            }
            catch (Exception)
            {
                //ignore
            }
            return id;
        }

        /// <summary>
        /// One entry per open nested table: its table id, current page and owner id.
        /// </summary>
        [Serializable]
        public class NestedTableInfo
        {
            public string MetaId;
            public int Page;
            public string OwnerId;
        }

        public interface Statable
        {
            void To(BGRepoGuiState state);
            void From(BGRepoGuiState state);
        }
    }
}
