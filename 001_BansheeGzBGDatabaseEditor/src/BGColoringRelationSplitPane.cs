/*
 * Pairs a relation list for the given meta with a relation pane that edits the given cell model.
 * The pane shares the list so it follows the list's selection, and the left side is 160 pixels
 * wide.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringRelationSplitPane : BGSplitPane<BGColoringRelationList, BGColoringRelationPane>
    {
        public BGColoringModelCell model;
        public BGMetaEntity meta;

        /// <summary>
        /// The base receives null views that are assigned right after the list is built, because
        /// the pane needs that list to subscribe to its selection.
        /// </summary>
        internal BGColoringRelationSplitPane(BGColoringModelCell model, BGMetaEntity meta) : base(null, null)
        {
            this.model = model;
            this.meta = meta;

            BGColoringRelationList list = new BGColoringRelationList(meta);
            this.LeftView = list;
            this.RightView = new BGColoringRelationPane(list, model);

            SetLeftWidth(160);
        }
    }
}
