using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Helpers the generated classes call (code generation add-on): cached lookups of the default database's tables,
    /// fields, keys and indexes by id, and typed views of relation, nested, enum list and asset list values.
    /// </summary>
    public static class BGCodeGenUtils
    {
        private static readonly List<Action> resets = new List<Action>();
        private static bool listening;

        //================================================================================================
        //                                              Lookups
        //================================================================================================
        /// <summary>
        /// The default database's table with the id. The generated class keeps it in a static field; reset clears that
        /// field and is called when the default database is loaded again, so the next call looks the table up anew.
        /// </summary>
        public static T GetMeta<T>(BGId metaId, Action reset) where T : BGMetaEntity
        {
            var meta = BGRepo.I.GetMeta<T>(metaId);
            if (meta == null) throw new BGException("Can not find table with id $ in the database: generated classes are out of date, generate them again", metaId);
            OnReload(reset);
            return meta;
        }

        public static T GetField<T>(BGMetaEntity meta, BGId fieldId, Action reset) where T : BGField
        {
            var field = meta.GetField(fieldId, false) as T;
            if (field == null) throw new BGException("Can not find field with id $ in table $: generated classes are out of date, generate them again", fieldId, meta.Name);
            OnReload(reset);
            return field;
        }

        public static BGKey GetKey(BGMetaEntity meta, BGId keyId, Action reset)
        {
            var key = meta.GetKey(keyId, false);
            if (key == null) throw new BGException("Can not find key with id $ in table $: generated classes are out of date, generate them again", keyId, meta.Name);
            OnReload(reset);
            return key;
        }

        public static BGIndex GetIndex(BGMetaEntity meta, BGId indexId, Action reset)
        {
            var index = meta.GetIndex(indexId, false);
            if (index == null) throw new BGException("Can not find index with id $ in table $: generated classes are out of date, generate them again", indexId, meta.Name);
            OnReload(reset);
            return index;
        }

        private static void OnReload(Action reset)
        {
            if (reset == null) return;
            lock (resets)
            {
                resets.Add(reset);
                if (listening) return;
                listening = true;
            }

            BGRepo.OnLoad += success =>
            {
                Action[] toCall;
                lock (resets)
                {
                    toCall = resets.ToArray();
                    resets.Clear();
                }

                foreach (var action in toCall) action();
            };
        }

        //================================================================================================
        //                                              Rows
        //================================================================================================
        public static T FindEntity<T>(BGMetaEntity meta, Predicate<T> filter) where T : BGEntity =>
            (T) meta.FindEntity(entity => filter == null || filter((T) entity));

        public static List<T> FindEntities<T>(BGMetaEntity meta, Predicate<T> filter, List<T> result = null, Comparison<T> sort = null) where T : BGEntity
        {
            result = result ?? new List<T>();
            result.Clear();
            meta.ForEachEntity(entity => result.Add((T) entity), filter == null ? (Predicate<BGEntity>) null : entity => filter((T) entity));
            if (sort != null) result.Sort(sort);
            return result;
        }

        public static void ForEachEntity<T>(BGMetaEntity meta, Action<T> action, Predicate<T> filter = null, Comparison<T> sort = null) where T : BGEntity =>
            meta.ForEachEntity(entity => action((T) entity),
                filter == null ? (Predicate<BGEntity>) null : entity => filter((T) entity),
                sort == null ? (Comparison<BGEntity>) null : (e1, e2) => sort((T) e1, (T) e2));

        /// <summary>
        /// Rows of the relation field's table whose value points to the row with the id (a single relation holding it,
        /// or a multiple relation listing it)
        /// </summary>
        public static List<T> GetRelatedInbound<T>(BGField relation, BGId entityId) where T : class
        {
            var result = new List<T>();
            var meta = relation.Meta;
            for (var i = 0; i < meta.CountEntities; i++)
            {
                bool related;
                switch (relation)
                {
                    case BGField<BGEntity> single:
                        related = single[i]?.Id == entityId;
                        break;
                    case BGField<List<BGEntity>> multiple:
                        var list = multiple[i];
                        related = list != null && list.Exists(entity => entity.Id == entityId);
                        break;
                    default:
                        throw new BGException("Field $ is not a relation", relation.FullName);
                }

                if (related) result.Add((T) (object) meta.GetEntity(i));
            }

            return result;
        }

        //================================================================================================
        //                                              Typed values
        //================================================================================================
        /// <summary>
        /// The related rows as a list of the generated class (or interface) T; null if the field holds no list
        /// </summary>
        public static List<T> MultipleRelationGet<T>(BGField<List<BGEntity>> field, int entityIndex) where T : class =>
            field[entityIndex]?.ConvertAll(entity => (T) (object) entity);

        public static void MultipleRelationSet<T>(BGField<List<BGEntity>> field, int entityIndex, List<T> value) where T : class =>
            field[entityIndex] = value?.ConvertAll(related => (BGEntity) (object) related);

        public static void MultipleRelationAdd<T>(BGField<List<BGEntity>> field, int entityIndex, T related) where T : class
        {
            var list = field[entityIndex] ?? new List<BGEntity>();
            list.Add((BGEntity) (object) related);
            field[entityIndex] = list;
        }

        public static void MultipleRelationRemove<T>(BGField<List<BGEntity>> field, int entityIndex, T related) where T : class
        {
            var list = field[entityIndex];
            if (list == null || !list.Remove((BGEntity) (object) related)) return;
            field[entityIndex] = list;
        }

        public static List<T> MultipleViewRelationGet<T>(BGFieldViewRelationMultiple field, int entityIndex) where T : class => MultipleRelationGet<T>(field, entityIndex);

        public static void MultipleViewRelationSet<T>(BGFieldViewRelationMultiple field, int entityIndex, List<T> value) where T : class => MultipleRelationSet(field, entityIndex, value);

        /// <summary>
        /// The nested rows of the row as a list of the nested table's generated class
        /// </summary>
        public static List<T> GetNested<T>(BGFieldNested field, int entityIndex) where T : class => field[entityIndex].ConvertAll(entity => (T) (object) entity);

        public static List<T> EnumListGet<T>(BGField<List<Enum>> field, int entityIndex) where T : struct, Enum =>
            field[entityIndex]?.ConvertAll(value => (T) value);

        public static void EnumListSet<T>(BGField<List<Enum>> field, int entityIndex, List<T> value) where T : struct, Enum =>
            field[entityIndex] = value?.ConvertAll(item => (Enum) item);

        /// <summary>
        /// The assets as a list of their type (copied into a new list)
        /// </summary>
        public static List<T> CastList<T>(List<UnityEngine.Object> list) where T : UnityEngine.Object => list?.ConvertAll(asset => (T) asset);
    }
}
