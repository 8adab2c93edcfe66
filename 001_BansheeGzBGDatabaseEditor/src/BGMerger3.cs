/*
 * Computes a three-way merge of database repositories: repo0 acts as the common base, and repo1
 * and repo2 are the two sides being reconciled. Merge runs the addon, meta and view passes, then
 * fields, keys, indexes and entity values for each meta pair from BGMerger.ForEachMatchingMeta,
 * then any registered custom mergers, and finally sorts the result. Each pass uses Iterate to pair
 * items by key and sort them into added, deleted or matching, and the base decides which side made
 * a change. Changes made on repo2's side go through result.Add, changes on repo1's side go through
 * AddLocal, and cases where both sides changed become conflicts. CheckOrder applies the same base
 * comparison to the order of items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMerger3
    {
        //3-way merge
        private readonly BGRepo repo0, repo1, repo2;
        public BGRepo Repo0 => repo0;
        public BGRepo Repo1 => repo1;
        public BGRepo Repo2 => repo2;

        /// <summary>
        /// repo0 is the base that the get0 lookups and order checks compare against, and repo1 and
        /// repo2 are the two sides. The references are stored as given and are not checked here, so
        /// all three must be non-null before Merge runs.
        /// </summary>
        public BGMerger3(BGRepo repo0, BGRepo repo1, BGRepo repo2)
        {
            this.repo0 = repo0;
            this.repo1 = repo1;
            this.repo2 = repo2;
        }

        /// <summary>
        /// Each call builds a fresh BGMergeResult, so calling Merge again on the same instance does
        /// not add to earlier results. Custom mergers run after every built-in pass, so they see
        /// all changes already collected, and SortChanges runs last so their additions are sorted
        /// too.
        /// </summary>
        public BGMergeResult Merge()
        {
            var result = new BGMergeResult();
            MergeAddons(result);
            MergeMetas(result);
            MergeViews(result);

            MergeFields(result);
            MergeEntities(result);

            ProcessCustom(result);

            result.SortChanges();

            return result;
        }


        /// <summary>
        /// Every custom merger in BGMerger.CustomMergers gets the same context, which holds the
        /// three repos and the shared result. An exception thrown by one of them stops the ones
        /// after it.
        /// </summary>
        private void ProcessCustom(BGMergeResult result)
        {
            var context = new BGCustomMergerProcessContext {repo0 = repo0, repo1 = repo1, repo2 = repo2, result = result};

            foreach (var custom in BGMerger.CustomMergers)
            {
                custom.Process(context);
            }
        }


        private void MergeViews(BGMergeResult result)
        {
            // Only user views are merged: system views and views owned by an addon are filtered
            // out on both sides. Views are keyed by id and looked up in repo0 for the base and in
            // repo2 for the other side. A view found only in repo2 and absent from the base is
            // reported as added. A view missing from repo2 but present in the base is reported as
            // deleted on repo2's side.
            Iterate<BGMetaView, BGId>(repo1.ForEachView, repo2.ForEachView, t => !t.System && string.IsNullOrEmpty(t.Addon), t => t.Id, repo0.GetView, repo2.GetView, t => result.Add(new BGMergeViewAdded(repo1, t)), t => result.Add(new BGMergeViewDeleted(repo2, t)),
                t => result.AddLocal(new BGMergeViewAdded(repo1, t)), t => result.AddLocal(new BGMergeViewDeleted(repo2, t)),
                (t0, t1, t2) =>
                {
                    // The three lambdas build records from a property name: one change with
                    // arguments (t1, t2), one with (t2, t1), and one conflict carrying all three
                    // versions. The Check calls below choose which view properties get compared.
                    var merger = new BGMerger3FieldManager<BGMetaView, BGMerge3ViewChanged.TypeEnum>(result, t0, t1, t2, name => new BGMerge3ViewChanged(t1, t2, name), name => new BGMerge3ViewChanged(t2, t1, name),
                        name => new BGMergeConflictViewChanged(t0, t1, t2, name));

                    //two-way
                    merger.Check(m => m.Name, BGMerge3ViewChanged.TypeEnum.Name);
                    merger.Check(m => m.ControllerType, BGMerge3ViewChanged.TypeEnum.ControllerType);
                    merger.Check(m => m.Comment, BGMerge3ViewChanged.TypeEnum.Comment);
                    // Config and mappings are compared through their string forms, so any
                    // difference in the serialized text counts as a change.
                    merger.Check(m => m.ConfigToString(), BGMerge3ViewChanged.TypeEnum.Config);
                    merger.Check(m => m.Mappings.MappingsToString(), BGMerge3ViewChanged.TypeEnum.Mappings);
                });
        }


        private void MergeAddons(BGMergeResult result)
        {
            // Addons carry no id, so they are keyed by their runtime type, and no filter is
            // applied. Both the added and the deleted records receive repo1 and repo2 in that same
            // order.
            Iterate<BGAddon, Type>(repo1.Addons.ForEachAddon, repo2.Addons.ForEachAddon, null, t => t.GetType(), repo0.Addons.Get, repo2.Addons.Get,
                t => result.Add(new BGMergeAddonAdded(repo1, repo2, t)), t => result.Add(new BGMergeAddonDeleted(repo1, repo2, t)),
                t => result.AddLocal(new BGMergeAddonAdded(repo1, repo2, t)), t => result.AddLocal(new BGMergeAddonDeleted(repo1, repo2, t)),
                (t0, t1, t2) =>
                {
                    // The whole addon configuration is compared as one string, so any changed
                    // setting produces a single addon change or conflict, not one per setting.
                    var merger = new BGMerger3FieldManager<BGAddon>(result, t0, t1, t2);

                    //two-way merge
                    merger.Check(m => m.ConfigToString(), () => new BGMergeAddonChanged(repo1, repo2, t1, t2), () => new BGMergeAddonChanged(repo2, repo1, t2, t1),
                        () => new BGMergeConflictAddonChanged(t0, t1, t2));
                });
        }

        private void MergeMetas(BGMergeResult result)
        {
            // Nested metas, system metas and metas owned by an addon are excluded, so they are
            // neither reported as added or deleted nor compared here.
            Iterate<BGMetaEntity, BGId>(repo1.ForEachMeta, repo2.ForEachMeta, t => !(t is BGMetaNested) && !t.System && string.IsNullOrEmpty(t.Addon), t => t.Id, repo0.GetMeta, repo2.GetMeta, t => result.Add(new BGMergeMetaAdded(repo1, t)),
                t => result.Add(new BGMergeMetaDeleted(repo2, t)),
                t => result.AddLocal(new BGMergeMetaAdded(repo1, t)), t => result.AddLocal(new BGMergeMetaDeleted(repo2, t)),
                (t0, t1, t2) =>
                {
                    var merger = new BGMerger3FieldManager<BGMetaEntity, BGMerge3MetaChanged.TypeEnum>(result, t0, t1, t2, name => new BGMerge3MetaChanged(t1, t2, name), name => new BGMerge3MetaChanged(t2, t1, name),
                        name => new BGMergeConflictMetaChanged(t0, t1, t2, name));

                    //two-way
                    merger.Check(m => m.Name, BGMerge3MetaChanged.TypeEnum.Name);
                    merger.Check(m => m.ControllerType, BGMerge3MetaChanged.TypeEnum.ControllerType);
                    merger.Check(m => m.Comment, BGMerge3MetaChanged.TypeEnum.Comment);
                    // Unlike views, metas also compare the user read-only flag and the EmptyName
                    // and UniqueName settings.
                    merger.Check(m => m.UserDefinedReadonly, BGMerge3MetaChanged.TypeEnum.UserDefinedReadonly);
                    merger.Check(m => m.EmptyName, BGMerge3MetaChanged.TypeEnum.EmptyName);
                    merger.Check(m => m.UniqueName, BGMerge3MetaChanged.TypeEnum.UniqueName);
                });
            // Meta order is checked after the per-meta pass, with repo0 as the base. CheckOrder
            // decides whether a reordering belongs to one side or becomes a conflict.
            CheckOrder(repo0, repo1, repo2, r => r.CountMeta, (r, i) => r.GetMeta(i), (r, id) => r.HasMeta(id), () => result.Add(new BGMergeMetaOrderChanged(repo1, repo2)), () => result.Add(new BGMergeMetaOrderChanged(repo2, repo1)),
                () => result.AddConflict(new BGMergeConflictMetaOrder(repo1, repo2)));
        }

        private void MergeFields(BGMergeResult result)
        {
            // m0 is null when the base has no meta with m1's id. In that case the m0?. lookups
            // return null, so every matched field, key and index has no base version.
            BGMerger.ForEachMatchingMeta(repo1, repo2, (m1, m2) =>
            {
                var m0 = repo0.GetMeta(m1.Id);

                Iterate<BGField, BGId>(m1.ForEachField, m2.ForEachField, t => !t.System && string.IsNullOrEmpty(t.Addon), t => t.Id, id => m0?.GetField(id, false), id => m2.GetField(id, false), t => result.Add(new BGMergeFieldAdded(repo1, t)),
                    t => result.Add(new BGMergeFieldDeleted(repo2, t)), t => result.AddLocal(new BGMergeFieldAdded(repo1, t)), t => result.AddLocal(new BGMergeFieldDeleted(repo2, t)), (t0, t1, t2) => ProcessMatchingFields(result, t0, t1, t2));
                // Keys and indexes use the same Iterate pattern as fields, skipping system and
                // addon-owned items, and compare four properties, with config compared as a
                // string.
                Iterate<BGKey, BGId>(m1.ForEachKey, m2.ForEachKey, t => !t.System && string.IsNullOrEmpty(t.Addon), t => t.Id, id => m0?.GetKey(id, false), id => m2.GetKey(id, false), t => result.Add(new BGMergeKeyAdded(repo1, t)),
                    t => result.Add(new BGMergeKeyDeleted(repo2, t)), t => result.AddLocal(new BGMergeKeyAdded(repo1, t)), t => result.AddLocal(new BGMergeKeyDeleted(repo2, t)), (t0, t1, t2) =>
                    {
                        var merger = new BGMerger3FieldManager<BGKey, BGMerge3KeyChanged.TypeEnum>(result, t0, t1, t2, name => new BGMerge3KeyChanged(t1, t2, name), name => new BGMerge3KeyChanged(t2, t1, name),
                            name => new BGMergeConflictKeyChanged(t0, t1, t2, name));

                        //two-way
                        merger.Check(m => m.Name, BGMerge3KeyChanged.TypeEnum.Name);
                        merger.Check(m => m.ControllerType, BGMerge3KeyChanged.TypeEnum.ControllerType);
                        merger.Check(m => m.Comment, BGMerge3KeyChanged.TypeEnum.Comment);
                        merger.Check(m => m.ConfigToString(), BGMerge3KeyChanged.TypeEnum.Config);
                    });
                Iterate<BGIndex, BGId>(m1.ForEachIndex, m2.ForEachIndex, t => !t.System && string.IsNullOrEmpty(t.Addon), t => t.Id, id => m0?.GetIndex(id, false), id => m2.GetIndex(id, false), t => result.Add(new BGMergeIndexAdded(repo1, t)),
                    t => result.Add(new BGMergeIndexDeleted(repo2, t)), t => result.AddLocal(new BGMergeIndexAdded(repo1, t)), t => result.AddLocal(new BGMergeIndexDeleted(repo2, t)), (t0, t1, t2) =>
                    {
                        var merger = new BGMerger3FieldManager<BGIndex, BGMerge3IndexChanged.TypeEnum>(result, t0, t1, t2, name => new BGMerge3IndexChanged(t1, t2, name), name => new BGMerge3IndexChanged(t2, t1, name),
                            name => new BGMergeConflictIndexChanged(t0, t1, t2, name));

                        //two-way
                        merger.Check(m => m.Name, BGMerge3IndexChanged.TypeEnum.Name);
                        merger.Check(m => m.ControllerType, BGMerge3IndexChanged.TypeEnum.ControllerType);
                        merger.Check(m => m.Comment, BGMerge3IndexChanged.TypeEnum.Comment);
                        merger.Check(m => m.ConfigToString(), BGMerge3IndexChanged.TypeEnum.Config);
                    });

                //fields order
                CheckOrder(m0, m1, m2, r => r.CountFields, (r, i) => r.GetField(i), (r, id) => r.HasField(id), () => result.Add(new BGMergeFieldOrderChanged(m1, m2)), () => result.Add(new BGMergeFieldOrderChanged(m2, m1)),
                    () => result.AddConflict(new BGMergeConflictFieldOrder(m1, m2)));
            });
        }


        /// <summary>
        /// Entity values are merged per matching meta. Entities are paired by id and their values
        /// compared field by field, and each non-empty list of added, deleted or changed entities
        /// becomes one record per direction for that meta.
        /// </summary>
        private void MergeEntities(BGMergeResult result)
        {
            BGMerger.ForEachMatchingMeta(repo1, repo2, (m1, m2) =>
            {
                //all changes are for the meta
                var m0 = repo0.GetMeta(m1.Id);

                // Only fields present on both sides are compared. When there are none, the meta is
                // skipped entirely, including its entity order check.
                var fields = GetMatchingFields(m0, m1, m2);

                //no fields, no need to check
                if (fields.Count == 0) return;

                //got fields
                //delta
                var deleted = new List<BGEntity>();
                var added = new List<BGEntity>();
                //change1: receiving changes
                var changed = new List<BGEntity>();
                var changed2 = new List<BGEntity>();
                //change2: sending changes
                var deletedLocal = new List<BGEntity>();
                var addedLocal = new List<BGEntity>();
                var changedLocal = new List<BGEntity>();
                var changed2Local = new List<BGEntity>();

                //conflict
                var conflicts = new BGMergeConflictEntitiesChanged(m0, m1, m2);
                //change filter
                var filter = new BGMergeEntityChangedFilterDefault(conflicts);
                //local change filter
                var filterLocal = new BGMergeEntityChangedFilterDefault(conflicts);


                // Entities are not filtered. Both filters share the one conflicts record.
                // ProcessMatchingEntities adds to filter the cells changed only on repo2 and to
                // filterLocal the cells changed only on repo1.
                Iterate(new BGMerger.IteratorForEntities(m1).ForEach, new BGMerger.IteratorForEntities(m2).ForEach, null, t => t.Id, tKey => m0?.GetEntity(tKey), m2.GetEntity, t => added.Add(t), t => deleted.Add(t), t => addedLocal.Add(t),
                    t => deletedLocal.Add(t),
                    (t0, t1, t2) => ProcessMatchingEntities(fields, t0, t1, t2, filter, filterLocal, () =>
                    {
                        // changed receives repo1's entity and changed2 receives repo2's, added
                        // together so that equal positions refer to the same entity; the Local
                        // pair follows the same rule.
                        changed.Add(t1);
                        changed2.Add(t2);
                    }, () =>
                    {
                        changedLocal.Add(t1);
                        changed2Local.Add(t2);
                    }, (f0, f1, f2) => { conflicts.Add(new BGMergeConflictEntityChanged(f0, f1, f2, t0, t1, t2)); }));
                // Each non-empty list becomes a single record for the whole meta with DisableApply
                // set. Records sent through Add take (m1, m2), while those sent through AddLocal
                // take (m2, m1).
                if (deleted.Count > 0) result.Add(new BGMergeEntityDeleted(m1, m2, deleted) {DisableApply = true});
                if (added.Count > 0) result.Add(new BGMergeEntityAdded(m1, m2, added) {DisableApply = true});
                if (changed.Count > 0) result.Add(new BGMergeEntityChanged<BGId>(m1, m2, changed, changed2, entity => entity.Id, filter) {DisableApply = true});

                if (deletedLocal.Count > 0) result.AddLocal(new BGMergeEntityDeleted(m2, m1, deletedLocal) {DisableApply = true});
                if (addedLocal.Count > 0) result.AddLocal(new BGMergeEntityAdded(m2, m1, addedLocal) {DisableApply = true});
                if (changedLocal.Count > 0) result.AddLocal(new BGMergeEntityChanged<BGId>(m2, m1, changedLocal, changed2Local, entity => entity.Id, filterLocal) {DisableApply = true});


                // Field conflicts for every entity of this meta are gathered into one record,
                // which is reported only when at least one was added.
                if (conflicts.Count > 0) result.AddConflict(conflicts);

                // Entity order is checked last. m0 may be null here, and then any order difference
                // between the sides becomes a conflict.
                CheckOrder(m0, m1, m2, r => r.CountEntities, (r, i) => r.GetEntity(i), (r, id) => r.HasEntity(id), () => result.Add(new BGMergeEntityOrderChanged(m1, m2)),
                    () => result.Add(new BGMergeEntityOrderChanged(m2, m1)), () => result.AddConflict(new BGMergeConflictEntityOrder(m1, m2)));
            });
        }

        /// <summary>
        /// Sorts the differences of one entity triple. A field is skipped when repo1 and repo2 hold
        /// equal stored values. If the entity is missing from the base, every remaining difference
        /// is a conflict. Otherwise the side whose value differs from the base made the change, and
        /// a difference on both sides is a conflict. Example: with base A=1,B=1, repo1 A=2,B=1 and
        /// repo2 A=1,B=3, A is a repo1-side change stored in filterLocal and B a repo2-side change
        /// stored in filter.
        /// </summary>
        public static void ProcessMatchingEntities(List<Tuple<BGField, BGField, BGField>> fields, BGEntity t0, BGEntity t1, BGEntity t2, BGMergeEntityChangedFilterDefault filter, BGMergeEntityChangedFilterDefault filterLocal,
            Action addChange, Action addLocalChange, Action<BGField, BGField, BGField> addConflict)
        {
            var addedReceive = false;
            var addedSend = false;
            foreach (var (f0, f1, f2) in fields)
            {
                // Each entity supplies its own Index within its own meta, so rows are compared by
                // identity, not by shared position.
                if (f1.AreStoredValuesEqual(f2, t1.Index, t2.Index)) continue;

                var conflict = false;
                if (t0 == null)
                {
                    conflict = true;
                }
                else
                {
                    //two-way merge
                    var notEqual0 = !f1.AreStoredValuesEqual(f0, t1.Index, t0.Index);
                    var notEqual1 = !f2.AreStoredValuesEqual(f0, t2.Index, t0.Index);
                    if (notEqual0 && notEqual1)
                        conflict = true;
                    else if (notEqual1)
                    {
                        // Only repo2 moved away from the base, so the cell is recorded in filter
                        // under repo1's field and entity ids.
                        addedSend = true;
                        //modify target
                        filter.AddTarget(f1.Id, t1.Id);
                    }
                    else if (notEqual0)
                    {
                        addedReceive = true;
                        //modify source
                        filterLocal.AddTarget(f1.Id, t1.Id);
                    }
                }

                if (conflict)
                {
                    //conflict
                    addConflict(f0, f1, f2);
                }
            }

            // The callbacks are invoked after the loop, so each fires at most once per entity
            // however many of its fields differ.
            if (addedSend) addChange();
            if (addedReceive) addLocalChange();
        }

        /// <summary>
        /// Builds (base, repo1, repo2) field triples for the pairs that
        /// BGMerger.ForEachMatchingField yields from m1 and m2. The base field is looked up by f1's
        /// id in m0 unless getMatchingField is supplied, and that getter is also passed to
        /// ForEachMatchingField. Without a getter, the base entry is null when m0 is null or lacks
        /// the field.
        /// </summary>
        public static List<Tuple<BGField, BGField, BGField>> GetMatchingFields(BGMetaEntity m0, BGMetaEntity m1, BGMetaEntity m2, Func<BGMetaEntity, BGField, BGField> getMatchingField = null)
        {
            var fields = new List<Tuple<BGField, BGField, BGField>>();
            BGMerger.ForEachMatchingField(m1, m2, (f1, f2) => { fields.Add(Tuple.Create(getMatchingField == null ? m0?.GetField(f1.Id, false) : getMatchingField(m0, f1), f1, f2)); }, getMatchingField);
            return fields;
        }

        /// <summary>
        /// Pairs items by key in two passes. The first pass walks repo1: if repo2 lacks the key,
        /// the item counts as deleted on repo2's side when the base has the key, or added on
        /// repo1's side when it does not; if repo2 has the key, matchingAction gets the triple with
        /// a base that may be null. The second pass handles repo2 keys not yet seen: added on
        /// repo2's side when the base lacks them, otherwise deleted on repo1's side.
        /// </summary>
        public static void Iterate<T, TKey>(Action<Action<T>> forEach1, Action<Action<T>> forEach2, Predicate<T> forEachFilter, Func<T, TKey> getKey, Func<TKey, T> get0, Func<TKey, T> get2, Action<T> newAction, Action<T> deletedAction,
            Action<T> newLocalAction, Action<T> deletedLocalAction, Action<T, T, T> matchingAction
        ) where T : class
        {
            // Keys seen in the first pass are recorded so the second pass skips pairs that were
            // already handled; only repo1 items that pass the filter are recorded.
            HashSet<TKey> existent = new HashSet<TKey>();

            forEach1(t1 =>
            {
                if (forEachFilter != null && !forEachFilter(t1)) return;
                TKey key = getKey(t1);
                existent.Add(key);

                var t0 = get0(key);
                var t2 = get2(key);
                if (t2 == null)
                {
                    if (t0 != null) deletedAction(t1);
                    else newLocalAction(t1);
                }
                else matchingAction(t0, t1, t2);
            });
            forEach2(t2 =>
            {
                if (forEachFilter != null && !forEachFilter(t2)) return;
                TKey key = getKey(t2);
                if (!existent.Contains(key))
                {
                    var t0 = get0(key);
                    if (t0 == null) newAction(t2);
                    else deletedLocalAction(t2);
                }
            });
        }

        /// <summary>
        /// Compares one field triple. The factories build per-property change and conflict records
        /// the same way as in the other passes.
        /// </summary>
        public static void ProcessMatchingFields(BGMergeResult result, BGField t0, BGField t1, BGField t2)
        {
            var merger = new BGMerger3FieldManager<BGField, BGMerge3FieldChanged.TypeEnum>(result, t0, t1, t2, name => new BGMerge3FieldChanged(t1, t2, name), name => new BGMerge3FieldChanged(t2, t1, name),
                name => new BGMergeConflictFieldChanged(t0, t1, t2, name));

            // When the type check returns a positive count, the method stops, so no other property
            // of a field whose type differs gets compared.
            if (merger.Check(m => m.GetType(), () => new BGMergeFieldTypeChanged(t1, t2), () => new BGMergeFieldTypeChanged(t2, t1), () => new BGMergeConflictFieldTypeChanged(t0, t1, t2)) > 0) return;

            //two-way
            merger.Check(m => m.Name, BGMerge3FieldChanged.TypeEnum.Name);
            merger.Check(m => m.ControllerType, BGMerge3FieldChanged.TypeEnum.ControllerType);
            merger.Check(m => m.Comment, BGMerge3FieldChanged.TypeEnum.Comment);
            merger.Check(m => m.UserDefinedReadonly, BGMerge3FieldChanged.TypeEnum.UserDefinedReadonly);
            merger.Check(m => m.DefaultValue, BGMerge3FieldChanged.TypeEnum.DefaultValue);
            merger.Check(m => m.CustomStringFormatterTypeAsString, BGMerge3FieldChanged.TypeEnum.CustomStringFormatter);
            merger.Check(m => m.ConfigToString(), BGMerge3FieldChanged.TypeEnum.Config);
        }

        /// <summary>
        /// Decides which side a difference in child order between t1 and t2 belongs to. Without a
        /// base it is always a conflict. With a base, an order that differs from it on both sides
        /// is a conflict, a difference only in t1 goes to addLocalChange, and every other case goes
        /// to addChange. Example: with base a,b,c, t1 a,b,c and t2 c,a,b, only t0 against t2
        /// differs, so addChange runs.
        /// </summary>
        private static void CheckOrder<T, TChild>(T t0, T t1, T t2, Func<T, int> getCount, Func<T, int, TChild> getByIndex, Func<T, BGId, bool> hasChild, Action addChange, Action addLocalChange, Action addConflict)
            where TChild : BGObject
        {
            var orderChanged = BGMerger.IsOrderChanged<T, TChild>(t1, t2, getCount, getByIndex, hasChild);
            // Nothing is reported when t1 and t2 agree, even if both differ from the base.
            if (!orderChanged) return;

            if (t0 == null)
            {
                //order changed and there is no way to check if  t1 or t2 changed order
                addConflict();
            }
            else
            {
                var orderChanged0 = BGMerger.IsOrderChanged<T, TChild>(t0, t1, getCount, getByIndex, hasChild);
                var orderChanged1 = BGMerger.IsOrderChanged<T, TChild>(t0, t2, getCount, getByIndex, hasChild);
                if (orderChanged0 && orderChanged1)
                    addConflict();
                else if (orderChanged0)
                    addLocalChange();
                else
                    addChange();
            }
        }
    }
}
