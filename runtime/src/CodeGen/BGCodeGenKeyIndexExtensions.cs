using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Typed key and index searches the generated classes call (code generation add-on), over BGKey.FindEntities and
    /// BGIndex.FindEntities
    /// </summary>
    public static class BGCodeGenKeyIndexExtensions
    {
        //================================================================================================
        //                                              Keys
        //================================================================================================
        /// <summary>
        /// The first row whose key field values equal the values given (in the key's field order); null if none
        /// </summary>
        public static BGEntity GetEntityByKey(this BGKey key, params object[] values) => First(key, values);

        public static BGEntity GetEntityByKey<T1>(this BGKey key, T1 value1) => First(key, new object[] {value1});

        public static BGEntity GetEntityByKey<T1, T2>(this BGKey key, T1 value1, T2 value2) => First(key, new object[] {value1, value2});

        public static BGEntity GetEntityByKey<T1, T2, T3>(this BGKey key, T1 value1, T2 value2, T3 value3) =>
            First(key, new object[] {value1, value2, value3});

        public static BGEntity GetEntityByKey<T1, T2, T3, T4>(this BGKey key, T1 value1, T2 value2, T3 value3, T4 value4) =>
            First(key, new object[] {value1, value2, value3, value4});

        /// <summary>
        /// All rows whose key field values equal the values given, as rows of type T, in the result list (cleared first; a
        /// new list if null)
        /// </summary>
        public static List<T> GetEntitiesByKey<T>(this BGKey key, List<T> result, params object[] values) where T : BGEntity => Collect(key, result, values);

        public static List<T> GetEntitiesByKey<T, T1>(this BGKey key, List<T> result, T1 value1) where T : BGEntity =>
            Collect(key, result, new object[] {value1});

        public static List<T> GetEntitiesByKey<T, T1, T2>(this BGKey key, List<T> result, T1 value1, T2 value2) where T : BGEntity =>
            Collect(key, result, new object[] {value1, value2});

        public static List<T> GetEntitiesByKey<T, T1, T2, T3>(this BGKey key, List<T> result, T1 value1, T2 value2, T3 value3) where T : BGEntity =>
            Collect(key, result, new object[] {value1, value2, value3});

        public static List<T> GetEntitiesByKey<T, T1, T2, T3, T4>(this BGKey key, List<T> result, T1 value1, T2 value2, T3 value3, T4 value4) where T : BGEntity =>
            Collect(key, result, new object[] {value1, value2, value3, value4});

        private static BGEntity First(BGKey key, object[] values)
        {
            var found = key.FindEntities(values);
            return found.Count == 0 ? null : found[0];
        }

        private static List<T> Collect<T>(BGKey key, List<T> result, object[] values) where T : BGEntity
        {
            result = result ?? new List<T>();
            result.Clear();
            foreach (var entity in key.FindEntities(values)) result.Add((T) entity);
            return result;
        }

        //================================================================================================
        //                                              Indexes
        //================================================================================================
        /// <summary>
        /// Rows meeting the index condition, in value order
        /// </summary>
        public static List<BGEntity> FindEntitiesByIndex(this BGIndex index, BGIndexOperatorI indexOperator) => indexOperator.Find(index);

        /// <summary>
        /// Rows meeting the index condition as rows of type T, in the result list (cleared first; a new list if null)
        /// </summary>
        public static List<T> FindEntitiesByIndex<T>(this BGIndex index, List<T> result, BGIndexOperatorI indexOperator) where T : BGEntity
        {
            result = result ?? new List<T>();
            result.Clear();
            foreach (var entity in indexOperator.Find(index)) result.Add((T) entity);
            return result;
        }
    }
}
