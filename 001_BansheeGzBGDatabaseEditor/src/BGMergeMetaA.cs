/*
 * Base for merge steps on one meta, plus static helpers that key, index and view steps also call.
 * Check rejects system or addon-owned objects. CloneMeta copies a meta into a repository, drops
 * relation fields whose targets are absent there, and clones nested fields afterwards through
 * CloneNestedField, which calls CloneMeta again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeMetaA : BGMergeModelA
    {
        private readonly BGMetaEntity meta;

        public BGMetaEntity Meta
        {
            get { return meta; }
        }

        public override SourceEnum Source
        {
            get { return SourceEnum.Meta; }
        }

        public override string SourceName
        {
            get { return meta.Name; }
        }

        public override string SourceId
        {
            get { return Meta.Id.ToString(); }
        }

        public override int Order
        {
            get { return 10; }
        }

        protected BGMergeMetaA(BGRepo repo, BGRepo repo2, BGMetaEntity meta) : base(repo, repo2)
        {
            this.meta = meta;
        }

        //Check that meta object is not system and does not belong to an addon
        public static void Check(BGMetaObject metaObject, string name)
        {
            if (metaObject.System) throw new BGException("Can not add/remove system " + name);
            if (!string.IsNullOrEmpty(metaObject.Addon))
                throw new BGException(
                    "This " + name + " belongs to addon $. Remove addon to remove this " + name,
                    metaObject.Addon);
        }

        //clone meta, excluding relation fields to missing metas; nested fields are cloned separately
        public static void CloneMeta(BGRepo repo, BGMetaEntity metaEntity, Predicate<BGField> fieldFilter = null,
            Action<BGField> onAfterFieldCreate = null)
        {
            // Collects the ids of fields left out of the first clone pass. Only relation and
            // many-tables fields are visited, per the predicate given to ForEachField.
            var excludeIds = new HashSet<BGId>();
            var nestedFields = new List<BGFieldNested>();
            metaEntity.ForEachField(field =>
            {
                BGRelationI relation = field as BGRelationI;
                if (relation != null)
                {
                    var relatedMeta = relation.RelatedMeta;
                    var nestedField = relation as BGFieldNested;
                    // Nested fields are held back and cloned onto the new meta once it exists.
                    if (nestedField != null)
                    {
                        excludeIds.Add(field.Id);
                        nestedFields.Add(nestedField);
                        return;
                    }


                    // A plain relation is kept only when its related meta exists in the target
                    // repo. For example, a relation to a meta absent from repo is excluded.
                    if (relatedMeta != null && repo.HasMeta(relatedMeta.Id)) return;

                    excludeIds.Add(field.Id);
                    return;
                }

                var manyTablesField = field as BGManyTablesRelationI;
                if (manyTablesField != null)
                {
                    var metas = manyTablesField.RelatedMetas;
                    // One null or absent related meta is enough to exclude the whole many-tables
                    // field.
                    foreach (var meta in metas)
                    {
                        if (meta == null || !repo.HasMeta(meta.Id))
                        {
                            excludeIds.Add(field.Id);
                            return;
                        }
                    }

                    return;
                }
            }, field => field is BGRelationI || field is BGManyTablesRelationI);


            // With no exclusions, the caller's filter is passed on as is. Otherwise a field must
            // be outside excludeIds and, when a filter was given, must also pass it.
            var context = new BGCloneContextMeta(repo, null,
                excludeIds.Count == 0
                    ? fieldFilter
                    : field => !excludeIds.Contains(field.Id) && (fieldFilter == null || fieldFilter(field)), true)
            {
                OnAfterFieldCreated = onAfterFieldCreate
            };

            var metaEntity2 = metaEntity.CloneTo(context);

            if (nestedFields.Count > 0)
                foreach (var nestedField in nestedFields)
                {
                    CloneNestedField(metaEntity2, nestedField);
                }
        }

        public static void CloneNestedField(BGMetaEntity metaEntity, BGFieldNested nestedField)
        {
            // The nested meta is cloned into the repo first, with no field filter or callback, and
            // then the field itself is cloned into metaEntity. Nested fields inside that meta go
            // through the same recursion.
            CloneMeta(metaEntity.Repo, nestedField.NestedMeta);

            nestedField.CloneTo(metaEntity, true);
        }

        public static string TwoMetaSourceName(BGMetaEntity meta, BGMetaEntity meta2)
        {
            // Example: names Items and Goods give Items(Goods), and equal names give just Items.
            return !string.Equals(meta.Name, meta2.Name) ? meta.Name + "(" + meta2.Name + ")" : meta.Name;
        }
    }
}
