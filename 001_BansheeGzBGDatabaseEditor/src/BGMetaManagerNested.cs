/*
 * Editor manager for nested tables: it names the type, refuses direct deletion, supplies the
 * settings pane and the nested row chooser, and moves nested metas under their owners in the meta
 * tree.
 */
using System;
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMetaManagerNested : BGMetaManagerA
    {
        public override string MetaTypeName => "Nested";
        public override string CanBeDeleted => "Nested meta can not be deleted directly. Delete nested field to delete this meta.";
        public override BGPaneMeta GetMetaView(BGMetaEntity meta) => new BGPaneNestedMeta((BGMetaNested) meta);

        public override void PostProcess(BGTreeViewMeta metaTree)
        {
            //fix owner/child nodes
            metaTree.ForEachRoot(node =>
                {
                    // Each root node whose model is a nested meta gets as its parent the node
                    // whose model equals that meta's owner.
                    node.Parent = metaTree.Find(meta => Equals(meta, ((BGMetaNested) node.Model).Owner));
                }, node => node.Model is BGMetaNested);
        }

        public override BGView GetEntityView(BGMetaEntity meta, BGEntityViewContext entityViewContext)
        {
            // Nested rows are never listed on their own, so asking for a row view throws.
            throw new NotImplementedException("Nested should not show up in the objects list");
        }

        public override EntityChoser GetEntityChoser(BGMetaEntity meta)
        {
            return new BGEntityNestedChoser(meta);
        }
    }
}
