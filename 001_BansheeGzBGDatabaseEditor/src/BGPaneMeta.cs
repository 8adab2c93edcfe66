using System;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Base for the pane that configures one table in the Configuration tab (the pane a meta
    /// manager's GetMetaView returns). The tree of tables beside it is reachable through
    /// MetaStructure, so the pane can ask it to follow structure changes.
    /// </summary>
    public abstract class BGPaneMeta : BGView
    {
        /// <summary>
        /// The tables tree this pane is shown beside; set by the tree when the pane is created, null
        /// when the pane is shown on its own.
        /// </summary>
        public MetaStructureI MetaStructure { get; set; }

        /// <summary>
        /// With the case-insensitive table name check on (Settings), returns an error when another
        /// table has the same name ignoring case, e.g. "test" when "Test" exists; otherwise null.
        /// </summary>
        public static string CheckMetaNameCaseInsensitive(string name)
        {
            return CheckMetaNameCaseInsensitive(name, null);
        }

        /// <summary>
        /// Same as CheckMetaNameCaseInsensitive(name), but the given table (being renamed) is not
        /// compared with itself.
        /// </summary>
        protected static string CheckMetaNameCaseInsensitive(string name, BGMetaEntity exclude)
        {
            if (!BGEditorPrefs.CaseInsensitiveCheck || string.IsNullOrEmpty(name)) return null;

            string error = null;
            BGRepo.I.ForEachMeta(meta =>
            {
                if (error != null || Equals(meta, exclude)) return;
                if (!string.Equals(meta.Name, name, StringComparison.OrdinalIgnoreCase)) return;
                error = "Table with name [" + meta.Name + "] already exists (case-insensitive table name check is on, see Settings)";
            });
            return error;
        }

        /// <summary>
        /// The tables tree as a meta pane sees it.
        /// </summary>
        public interface MetaStructureI
        {
            /// <summary>
            /// Rebuilds the tree on the next pass, e.g. after a table was renamed.
            /// </summary>
            void UpdateTree();

            /// <summary>
            /// Selects the given table after the next tree rebuild, e.g. a table just created.
            /// </summary>
            BGMetaEntity Current { set; }
        }
    }
}
