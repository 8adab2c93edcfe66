/*
 * Settings pane for a nested table: duplication is turned off, and a menu tool reorders the
 * table's rows so they are grouped by their owner row's index.
 */
using UnityEditor;
using UnityEngine;
using System.Linq;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneNestedMeta : BGPaneEntityMeta
    {
        public BGPaneNestedMeta(BGMetaNested meta) : base(meta)
        {
        }

        protected override bool DuplicateSupported
        {
            get { return false; }
        }

        protected override void AddMetaTools(GenericMenu menu)
        {
            menu.AddItem(new GUIContent("Sort rows, according to parent row index"), false,
                () =>
                {
                    var entities = Meta.FindEntities();

                    var meta = (BGMetaNested) Meta;
                    var relation = meta.OwnerRelation;
                    // Rows without an owner come first, then rows ordered by owner index, with
                    // ties kept in their own index order. For rows e0 (owner 2), e1 (no owner) and
                    // e2 (owner 0), the order is e1, e2, e0.
                    entities.Sort((e1, e2) =>
                    {
                        var owner1 = relation[e1.Index];
                        var owner2 = relation[e2.Index];

                        if (owner1 == null && owner2 == null) return e1.Index.CompareTo(e2.Index);
                        if (owner1 == null) return -1;
                        if (owner2 == null) return 1;
                        if (owner1.Index == owner2.Index) return e1.Index.CompareTo(e2.Index);

                        return owner1.Index.CompareTo(owner2.Index);
                    });

                    // The list keeps the sorted rows as objects, and each step reads the row's
                    // current Index, so a row moved by an earlier swap is still found.
                    for (var i = 0; i < entities.Count; i++)
                    {
                        var entity = entities[i];
                        if (entity.Index != i)
                            Meta.SwapEntities(entity.Index, i);
                    }

                    // The "$" is filled with the row count.
                    BGEditorUtility.ShowInfo("$ rows are sorted successfully", entities.Count);
                });
        }
    }
}
