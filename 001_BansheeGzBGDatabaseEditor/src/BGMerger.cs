using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// 2-way merge: lists the differences between database #1 and database #2 as changes which, applied one by one, make #1 like #2
    /// (add-ons, tables, views, fields, keys, indexes, rows added/deleted/changed and, on request, changed order).
    /// Also holds the comparison helpers the 3-way merge and the custom mergers use.
    /// </summary>
    public class BGMerger
    {
        /// <summary>
        /// Custom mergers of the 2-way merge: found by reflection, called with the list of changes to adjust it.
        /// </summary>
        public interface CustomMergerI
        {
            void Process(BGRepo repo, BGRepo repo2, List<BGMergeModelA> result);
        }

        private static List<BGCustomMergerI> customMergers;

        /// <summary>
        /// One instance of each class implementing BGCustomMergerI (checks, changes processing, save/load hooks).
        /// </summary>
        public static List<BGCustomMergerI> CustomMergers => customMergers ?? (customMergers = CreateAll<BGCustomMergerI>());

        private static List<CustomMergerI> customMergers2Way;

        private static List<CustomMergerI> CustomMergers2Way => customMergers2Way ?? (customMergers2Way = CreateAll<CustomMergerI>());

        private readonly bool showChangedOrder;

        public BGMerger(bool showChangedOrder)
        {
            this.showChangedOrder = showChangedOrder;
        }

        /// <summary>
        /// Changes to apply to repo to make it like repo2.
        /// </summary>
        public List<BGMergeModelA> Merge(BGRepo repo, BGRepo repo2)
        {
            var list = new List<BGMergeModelA>();

            MergeAddons(repo, repo2, list);
            MergeMetas(repo, repo2, list);
            MergeViews(repo, repo2, list);
            ForEachMatchingMeta(repo, repo2, (meta, meta2) =>
            {
                MergeFields(meta, meta2, list);
                MergeEntities(meta, meta2, list);
            });

            // stable: keeps tables, fields and rows in database order within each kind
            var sorted = list.OrderBy(model => model.Order).ToList();
            list.Clear();
            list.AddRange(sorted);

            // custom mergers adjust the sorted list (they may put their changes first)
            var result = new BGMergeResult(list);
            foreach (var merger in CustomMergers) merger.Process(new BGCustomMergerProcessContext {repo1 = repo, repo2 = repo2, result = result});
            foreach (var merger in CustomMergers2Way) merger.Process(repo, repo2, list);

            return list;
        }

        private static void MergeAddons(BGRepo repo, BGRepo repo2, List<BGMergeModelA> list)
        {
            Iterate<BGAddon, Type>(repo.Addons.ForEachAddon, repo2.Addons.ForEachAddon, addon => addon.GetType(), repo2.Addons.Get,
                (addon, addon2) => string.Equals(addon.ConfigToString(), addon2.ConfigToString()),
                addon2 => list.Add(new BGMergeAddonAdded(repo, repo2, addon2)),
                addon => list.Add(new BGMergeAddonDeleted(repo, repo2, addon)),
                (addon, addon2) => list.Add(new BGMergeAddonChanged(repo, repo2, addon, addon2)));
        }

        private void MergeMetas(BGRepo repo, BGRepo repo2, List<BGMergeModelA> list)
        {
            // nested tables come with their nested fields; system and add-on tables are the add-ons' business
            Iterate<BGMetaEntity, BGId>(action => repo.ForEachMeta(action, IsUserMeta), action => repo2.ForEachMeta(action, IsUserMeta), meta => meta.Id, repo2.GetMeta,
                AreMetasEqual,
                meta2 => list.Add(new BGMergeMetaAdded(repo, meta2)),
                meta => list.Add(new BGMergeMetaDeleted(repo2, meta)),
                (meta, meta2) => list.Add(new BGMergeMetaChanged(meta, meta2)));

            if (showChangedOrder && IsOrderChanged<BGRepo, BGMetaEntity>(repo, repo2, r => r.CountMeta, (r, i) => r.GetMeta(i), (r, id) => r.HasMeta(id)))
                list.Add(new BGMergeMetaOrderChanged(repo, repo2));
        }

        private static void MergeViews(BGRepo repo, BGRepo repo2, List<BGMergeModelA> list)
        {
            Predicate<BGMetaView> filter = view => !view.System && string.IsNullOrEmpty(view.Addon);
            Iterate<BGMetaView, BGId>(action => repo.ForEachView(action, filter), action => repo2.ForEachView(action, filter), view => view.Id, repo2.GetView,
                (view, view2) => string.Equals(view.Name, view2.Name) && string.Equals(view.Comment, view2.Comment) && string.Equals(view.ControllerType, view2.ControllerType)
                                 && string.Equals(view.ConfigToString(), view2.ConfigToString()) && string.Equals(view.Mappings.MappingsToString(), view2.Mappings.MappingsToString()),
                view2 => list.Add(new BGMergeViewAdded(repo, view2)),
                view => list.Add(new BGMergeViewDeleted(repo2, view)),
                (view, view2) => list.Add(new BGMergeViewChanged(view, view2)));
        }

        private void MergeFields(BGMetaEntity meta, BGMetaEntity meta2, List<BGMergeModelA> list)
        {
            var repo = meta.Repo;
            var repo2 = meta2.Repo;

            Predicate<BGField> fieldFilter = field => !field.System && string.IsNullOrEmpty(field.Addon);
            Iterate<BGField, BGId>(action => meta.ForEachField(action, fieldFilter), action => meta2.ForEachField(action, fieldFilter), field => field.Id,
                id => meta2.GetField(id, false),
                (field, field2) => field.GetType() == field2.GetType() && AreFieldsEqual(field, field2),
                field2 => list.Add(new BGMergeFieldAdded(repo, field2)),
                field => list.Add(new BGMergeFieldDeleted(repo2, field)),
                (field, field2) =>
                {
                    // a changed type comes first; the settings are compared once the types are the same
                    if (field.GetType() != field2.GetType()) list.Add(new BGMergeFieldTypeChanged(field, field2));
                    else list.Add(new BGMergeFieldChanged(field, field2));
                });

            Predicate<BGKey> keyFilter = key => !key.System && string.IsNullOrEmpty(key.Addon);
            Iterate<BGKey, BGId>(action => meta.ForEachKey(action, keyFilter), action => meta2.ForEachKey(action, keyFilter), key => key.Id,
                id => meta2.GetKey(id, false), AreKeysEqual,
                key2 => list.Add(new BGMergeKeyAdded(repo, key2)),
                key => list.Add(new BGMergeKeyDeleted(repo2, key)),
                (key, key2) => list.Add(new BGMergeKeyChanged(key, key2)));

            Predicate<BGIndex> indexFilter = index => !index.System && string.IsNullOrEmpty(index.Addon);
            Iterate<BGIndex, BGId>(action => meta.ForEachIndex(action, indexFilter), action => meta2.ForEachIndex(action, indexFilter), index => index.Id,
                id => meta2.GetIndex(id, false),
                (index, index2) => string.Equals(index.Name, index2.Name) && string.Equals(index.Comment, index2.Comment) && string.Equals(index.ControllerType, index2.ControllerType)
                                   && string.Equals(index.ConfigToString(), index2.ConfigToString()),
                index2 => list.Add(new BGMergeIndexAdded(repo, index2)),
                index => list.Add(new BGMergeIndexDeleted(repo2, index)),
                (index, index2) => list.Add(new BGMergeIndexChanged(index, index2)));

            if (showChangedOrder && IsOrderChanged<BGMetaEntity, BGField>(meta, meta2, m => m.CountFields, (m, i) => m.GetField(i), (m, id) => m.HasField(id)))
                list.Add(new BGMergeFieldOrderChanged(meta, meta2));
        }

        private void MergeEntities(BGMetaEntity meta, BGMetaEntity meta2, List<BGMergeModelA> list)
        {
            var hasFields = false;
            ForEachMatchingField(meta, meta2, (field, field2) => hasFields = true);
            if (!hasFields) return;

            var added = new List<BGEntity>();
            var deleted = new List<BGEntity>();
            var changed = new List<BGEntity>();
            var changed2 = new List<BGEntity>();
            Iterate<BGEntity, BGId>(new IteratorForEntities(meta).ForEach, new IteratorForEntities(meta2).ForEach, entity => entity.Id, meta2.GetEntity,
                (entity, entity2) => AreEqual(entity, entity2, null),
                entity2 => added.Add(entity2),
                entity => deleted.Add(entity),
                (entity, entity2) =>
                {
                    changed.Add(entity);
                    changed2.Add(entity2);
                });

            if (deleted.Count > 0) list.Add(new BGMergeEntityDeleted(meta, meta2, deleted));
            if (added.Count > 0) list.Add(new BGMergeEntityAdded(meta, meta2, added));
            if (changed.Count > 0) list.Add(new BGMergeEntityChanged<BGId>(meta, meta2, changed, changed2, entity => entity.Id));

            if (showChangedOrder && IsOrderChanged<BGMetaEntity, BGEntity>(meta, meta2, m => m.CountEntities, (m, i) => m.GetEntity(i), (m, id) => m.HasEntity(id)))
                list.Add(new BGMergeEntityOrderChanged(meta, meta2));
        }

        //================================================================================================
        //                                              Comparison helpers
        //================================================================================================

        /// <summary>
        /// Calls the action for each table of repo that repo2 has too (matched by id), nested and system tables included.
        /// </summary>
        public static void ForEachMatchingMeta(BGRepo repo, BGRepo repo2, Action<BGMetaEntity, BGMetaEntity> action)
        {
            repo.ForEachMeta(meta =>
            {
                var meta2 = repo2.GetMeta(meta.Id);
                if (meta2 != null) action(meta, meta2);
            });
        }

        /// <summary>
        /// Calls the action for each pair of fields with the same id (or found by getMatchingField) and the same type;
        /// nested fields (their value is the nested table's rows) are left out.
        /// </summary>
        public static void ForEachMatchingField(BGMetaEntity meta, BGMetaEntity meta2, Action<BGField, BGField> action, Func<BGMetaEntity, BGField, BGField> getMatchingField = null)
        {
            meta.ForEachField(field =>
            {
                if (field is BGFieldNested) return;
                var field2 = getMatchingField != null ? getMatchingField(meta2, field) : meta2.GetField(field.Id, false);
                if (field2 == null || field.GetType() != field2.GetType()) return;
                action(field, field2);
            });
        }

        /// <summary>
        /// Are the values of the two rows equal in every matching field (cells the filter ignores are not compared)?
        /// </summary>
        public static bool AreEqual(BGEntity entity, BGEntity entity2, Func<BGMetaEntity, BGField, BGField> getMatchingField, BGMergeEntityChangedFilter filter = null)
        {
            var equal = true;
            ForEachMatchingField(entity.Meta, entity2.Meta, (field, field2) =>
            {
                if (!equal) return;
                if (!AreEqual(field, field2, entity, entity2, filter)) equal = false;
            }, getMatchingField);
            return equal;
        }

        /// <summary>
        /// Is the cell of field/entity equal to the cell of field2/entity2? A cell the filter ignores, or one without a match, counts as equal (nothing to apply).
        /// </summary>
        public static bool AreEqual(BGField field, BGField field2, BGEntity entity, BGEntity entity2, BGMergeEntityChangedFilter filter)
        {
            if (filter != null && filter.IsIgnored(field.Id, entity.Id)) return true;
            if (field2 == null || entity2 == null) return true;
            return field.AreStoredValuesEqual(field2, entity.Index, entity2.Index);
        }

        /// <summary>
        /// Rows by key.
        /// </summary>
        public static Dictionary<T, BGEntity> Hash<T>(List<BGEntity> entities, Func<BGEntity, T> getKey)
        {
            var result = new Dictionary<T, BGEntity>();
            if (entities == null) return result;
            foreach (var entity in entities) result[getKey(entity)] = entity;
            return result;
        }

        /// <summary>
        /// Do the children both parents have come in a different order?
        /// </summary>
        public static bool IsOrderChanged<T, TChild>(T t1, T t2, Func<T, int> getCount, Func<T, int, TChild> getByIndex, Func<T, BGId, bool> hasChild) where TChild : BGObject
        {
            if (t1 == null || t2 == null) return false;
            var order1 = CommonOrder(t1, t2, getCount, getByIndex, hasChild);
            var order2 = CommonOrder(t2, t1, getCount, getByIndex, hasChild);
            if (order1.Count != order2.Count) return true;
            for (var i = 0; i < order1.Count; i++)
                if (order1[i] != order2[i])
                    return true;
            return false;
        }

        private static List<BGId> CommonOrder<T, TChild>(T t, T other, Func<T, int> getCount, Func<T, int, TChild> getByIndex, Func<T, BGId, bool> hasChild) where TChild : BGObject
        {
            var result = new List<BGId>();
            var count = getCount(t);
            for (var i = 0; i < count; i++)
            {
                var child = getByIndex(t, i);
                if (hasChild(other, child.Id)) result.Add(child.Id);
            }

            return result;
        }

        /// <summary>
        /// Walks both collections by key: an item only the second has goes to added, an item only the first has to deleted,
        /// and an item both have but areEqual finds different to changed (first, second).
        /// </summary>
        public static void Iterate<T, TKey>(Action<Action<T>> forEach, Action<Action<T>> forEach2, Func<T, TKey> getKey, Func<TKey, T> get2, Func<T, T, bool> areEqual,
            Action<T> added, Action<T> deleted, Action<T, T> changed) where T : class
        {
            var keys = new HashSet<TKey>();
            forEach(t =>
            {
                var key = getKey(t);
                keys.Add(key);
                var t2 = get2(key);
                if (t2 == null) deleted(t);
                else if (!areEqual(t, t2)) changed(t, t2);
            });
            forEach2(t2 =>
            {
                if (!keys.Contains(getKey(t2))) added(t2);
            });
        }

        /// <summary>
        /// Iterate for fields (the tables' ForEachField passed as method groups, from which T can not be inferred).
        /// </summary>
        public static void Iterate<TKey>(Action<Action<BGField>> forEach, Action<Action<BGField>> forEach2, Func<BGField, TKey> getKey, Func<TKey, BGField> get2,
            Func<BGField, BGField, bool> areEqual, Action<BGField> added, Action<BGField> deleted, Action<BGField, BGField> changed)
        {
            Iterate<BGField, TKey>(forEach, forEach2, getKey, get2, areEqual, added, deleted, changed);
        }

        /// <summary>
        /// A table's rows as an Action&lt;Action&lt;BGEntity&gt;&gt; (for Iterate).
        /// </summary>
        public class IteratorForEntities
        {
            private readonly BGMetaEntity meta;

            /// <summary>
            /// Calls the action for each row of the table. A delegate (not a method), so generic Iterate can infer its type from it.
            /// </summary>
            public readonly Action<Action<BGEntity>> ForEach;

            public IteratorForEntities(BGMetaEntity meta)
            {
                this.meta = meta;
                ForEach = action => this.meta.ForEachEntity(action);
            }
        }

        //================================================================================================
        //                                              Support
        //================================================================================================
        private static bool IsUserMeta(BGMetaEntity meta) => !(meta is BGMetaNested) && !meta.System && string.IsNullOrEmpty(meta.Addon);

        private static bool AreMetasEqual(BGMetaEntity meta, BGMetaEntity meta2) =>
            string.Equals(meta.Name, meta2.Name) && meta.EmptyName == meta2.EmptyName && meta.UniqueName == meta2.UniqueName && meta.Singleton == meta2.Singleton
            && meta.UserDefinedReadonly == meta2.UserDefinedReadonly && string.Equals(meta.ControllerType, meta2.ControllerType) && string.Equals(meta.Comment, meta2.Comment);

        private static bool AreFieldsEqual(BGField field, BGField field2) =>
            string.Equals(field.Name, field2.Name) && string.Equals(field.DefaultValue, field2.DefaultValue) && string.Equals(field.Comment, field2.Comment)
            && string.Equals(field.ControllerType, field2.ControllerType) && string.Equals(field.ConfigToString(), field2.ConfigToString());

        private static bool AreKeysEqual(BGKey key, BGKey key2)
        {
            if (!string.Equals(key.Name, key2.Name) || !string.Equals(key.Comment, key2.Comment) || !string.Equals(key.ControllerType, key2.ControllerType)
                || key.IsUnique != key2.IsUnique || !string.Equals(key.ConfigToString(), key2.ConfigToString())) return false;
            if (key.CountFields != key2.CountFields) return false;
            for (var i = 0; i < key.CountFields; i++)
                if (key.GetField(i).Id != key2.GetField(i).Id)
                    return false;
            return true;
        }

        private static List<T> CreateAll<T>() where T : class
        {
            var result = new List<T>();
            foreach (var type in BGUtil.GetAllImplementations(typeof(T)))
            {
                if (type.GetConstructor(Type.EmptyTypes) == null) continue;
                result.Add((T) Activator.CreateInstance(type));
            }

            return result;
        }
    }
}
