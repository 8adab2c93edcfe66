using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Base editor manager for relation fields that may point into several tables. Adding a field
    /// picks one related table (as for plain relations); its settings popup then edits the list of
    /// related tables and any settings the subclass adds.
    /// </summary>
    public abstract class BGFieldManagerManyRelationsA : BGFieldManagerRelationA
    {
        public override Action<BGField> GetEditSettings()
        {
            return field =>
            {
                var relation = (BGManyTablesRelationI) field;
                BGPopup.Popup("Edit settings", 400, 300, popup =>
                {
                    GUILayout.Label("Related tables", BGStyle.Editor_label);

                    // Every table is listed by name with a toggle; a toggle that flips rewrites
                    // the related tables list.
                    var related = relation.RelatedMetas;
                    foreach (var meta in SortedMetas)
                    {
                        var included = related.Contains(meta);
                        var newIncluded = GUILayout.Toggle(included, meta.Name, BGStyle.Editor_toggle);
                        if (newIncluded == included) continue;

                        var newList = new List<BGMetaEntity>(related);
                        if (newIncluded) newList.Add(meta);
                        else
                        {
                            // A relation needs at least one table to point to.
                            BGEditorUtility.ExitIf(newList.Count == 1, "At least one related table is required");
                            newList.Remove(meta);
                        }

                        relation.RelatedMetas = newList;
                        BGEditorUtility.ExitGui();
                    }

                    GUILayout.Space(4);
                    EditSettingsGui(relation);
                });
            };
        }

        /// <summary>
        /// Extra settings drawn in the settings popup below the related tables; nothing by default.
        /// </summary>
        protected virtual void EditSettingsGui(BGManyTablesRelationI relation)
        {
        }

        private static List<BGMetaEntity> SortedMetas
        {
            get
            {
                var metas = new List<BGMetaEntity>();
                BGRepo.I.ForEachMeta(m => metas.Add(m));
                return metas.OrderBy(meta => meta.Name).ToList();
            }
        }
    }
}
