using System;
using System.Collections.Generic;
using System.Reflection;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Naming-convention mapping of a table's fields onto a class's fields/properties (same name, assignable type;
    /// the row name goes to "entityName"), cached per table and class.
    /// </summary>
    public class BGDBAutoMapRegistry
    {
        /// <summary>
        /// Name of the member that gets the row's name
        /// </summary>
        public const string EntityNameMember = "entityName";

        /// <summary>
        /// Name of the string member holding the row id (it is never written)
        /// </summary>
        public const string EntityIdMember = "BGDatabaseEntityId";

        public static readonly BGDBAutoMapRegistry Instance = new BGDBAutoMapRegistry();

        private readonly Dictionary<string, AutoMappedConfig> configs = new Dictionary<string, AutoMappedConfig>();

        /// <summary>
        /// Drops the cached mappings (after the classes or the database structure changed)
        /// </summary>
        public void Invalidate()
        {
            lock (configs) configs.Clear();
        }

        /// <summary>
        /// Mapping of the table's fields onto the type's members (includePrivate: non-public members too)
        /// </summary>
        public AutoMappedConfig GetAutoMappedConfig(BGMetaEntity meta, Type type, bool includePrivate)
        {
            if (meta == null) throw new ArgumentNullException(nameof(meta));
            if (type == null) throw new ArgumentNullException(nameof(type));
            var key = meta.Id + "|" + type.AssemblyQualifiedName + "|" + includePrivate;
            lock (configs)
            {
                if (configs.TryGetValue(key, out var config) && config.IsValid(meta)) return config;
                config = new AutoMappedConfig(meta, type, includePrivate);
                configs[key] = config;
                return config;
            }
        }

        /// <summary>
        /// Pairs of table field and class member
        /// </summary>
        public class AutoMappedConfig
        {
            private readonly List<Mapping> mappings = new List<Mapping>();
            private readonly BGMetaEntity meta;
            private readonly int fieldsCount;

            public AutoMappedConfig(BGMetaEntity meta, Type type, bool includePrivate)
            {
                this.meta = meta;
                fieldsCount = meta.CountFields;
                var flags = BindingFlags.Public | BindingFlags.Instance | (includePrivate ? BindingFlags.NonPublic : 0);
                meta.ForEachField(field =>
                {
                    var memberName = field is BGFieldEntityName ? EntityNameMember : field.Name;
                    if (memberName == EntityIdMember) return;
                    var member = FindMember(type, memberName, flags);
                    if (member == null) return;
                    var memberType = BGDataBinderGoA.MemberType(member);
                    if (!memberType.IsAssignableFrom(field.ValueType)) return;
                    mappings.Add(new Mapping(field, member));
                });
            }

            private static MemberInfo FindMember(Type type, string name, BindingFlags flags)
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    var field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                    if (field != null && !field.IsInitOnly) return field;
                    var property = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                    if (property != null && property.GetSetMethod(true) != null) return property;
                }

                return null;
            }

            internal bool IsValid(BGMetaEntity currentMeta) => ReferenceEquals(meta, currentMeta) && !meta.IsDeleted && fieldsCount == meta.CountFields
                                                               && mappings.TrueForAll(m => !m.Field.IsDeleted);

            /// <summary>
            /// Number of mapped fields
            /// </summary>
            public int Count => mappings.Count;

            /// <summary>
            /// Writes the row's values into the object's mapped members (detailedLog: each value is reported to log)
            /// </summary>
            public void Bind(BGEntity entity, object target, bool detailedLog, Action<string> log)
            {
                if (entity == null) throw new ArgumentNullException(nameof(entity));
                if (target == null) throw new ArgumentNullException(nameof(target));
                foreach (var mapping in mappings)
                {
                    var value = mapping.Field.GetValue(entity.Index);
                    if (mapping.Member is FieldInfo field) field.SetValue(target, value);
                    else ((PropertyInfo) mapping.Member).SetValue(target, value, null);
                    if (detailedLog) log?.Invoke(BGUtil.Format("$.$ = $ (from $.$)", target.GetType().Name, mapping.Member.Name, value, entity.FullName, mapping.Field.Name));
                }
            }
        }

        private class Mapping
        {
            public readonly BGField Field;
            public readonly MemberInfo Member;

            public Mapping(BGField field, MemberInfo member)
            {
                Field = field;
                Member = member;
            }
        }
    }
}
