using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Field binder model: the value of one cell (table, row and field; the field may be reached through
    /// single relations, and may be converted by a function) is written to the target.
    /// </summary>
    [Serializable]
    public class BGDBField : BGDBA
    {
        /// <summary>
        /// Path to a field: zero or more single relations, then the field (or a special value, e.g. "$locale").
        /// Stored as the ids joined with '.' (PathAsIds).
        /// </summary>
        public class FieldPath
        {
            private const char Separator = '.';

            private readonly List<BGFieldRelationSingle> relations;
            private readonly BGField targetField;
            private readonly string special;

            /// <summary>
            /// The single relations to follow, from the binder's table on
            /// </summary>
            public List<BGFieldRelationSingle> Relations => relations;

            /// <summary>
            /// The field whose value is bound (null for a special value)
            /// </summary>
            public BGField TargetField => targetField;

            /// <summary>
            /// Is the value a special value (ValueProvider) rather than a field's?
            /// </summary>
            public bool UseSpecial => special != null;

            /// <summary>
            /// Provider of the special value (null for a field)
            /// </summary>
            public SpecialValueProvider ValueProvider => special == null ? null : SpecialValueProvider.Get(special);

            /// <param name="field">the field (null: no field chosen yet, e.g. the current choice of a pop-up)</param>
            public FieldPath(BGField field, List<BGFieldRelationSingle> basePath = null)
            {
                targetField = field;
                relations = basePath == null ? new List<BGFieldRelationSingle>() : new List<BGFieldRelationSingle>(basePath);
            }

            public FieldPath(string special, List<BGFieldRelationSingle> basePath)
            {
                if (SpecialValueProvider.Get(special) == null) throw new BGException("Unknown special value $", special);
                this.special = special;
                relations = basePath == null ? new List<BGFieldRelationSingle>() : new List<BGFieldRelationSingle>(basePath);
            }

            /// <summary>
            /// The table the field (or special value) belongs to
            /// </summary>
            public BGMetaEntity TargetMeta(BGMetaEntity rootMeta) => relations.Count == 0 ? rootMeta : relations[relations.Count - 1].To;

            /// <summary>
            /// Ids of the relations and of the field (or the special name), joined with '.'
            /// </summary>
            public string PathAsIds
            {
                get
                {
                    var result = "";
                    foreach (var relation in relations) result += relation.Id + "" + Separator;
                    return result + (special ?? (targetField == null ? "" : targetField.Id.ToString()));
                }
            }

            /// <summary>
            /// Names of the relations and of the field, joined with '.'
            /// </summary>
            public string PathAsNames
            {
                get
                {
                    var result = "";
                    foreach (var relation in relations) result += relation.Name + Separator;
                    return result + (special ?? (targetField == null ? "" : targetField.Name));
                }
            }

            /// <summary>
            /// The row the value is read from: the row reached by following the relations (null if a relation is empty)
            /// </summary>
            public BGEntity GetTargetEntity(BGEntity entity)
            {
                foreach (var relation in relations)
                {
                    if (entity == null) return null;
                    entity = relation[entity];
                }

                return entity;
            }

            /// <summary>
            /// The bound value for the row
            /// </summary>
            public object GetValue(BGEntity entity)
            {
                var target = GetTargetEntity(entity);
                if (target == null) return null;
                return UseSpecial ? ValueProvider.GetValue(target) : targetField.GetValue(target.Index);
            }

            /// <summary>
            /// Type of the bound value (null if unknown)
            /// </summary>
            public Type GetValueType(BGMetaEntity rootMeta) => UseSpecial ? ValueProvider.GetValueType(TargetMeta(rootMeta)) : targetField.ValueType;

            /// <summary>
            /// Path from its stored form (null if empty or a part is not found)
            /// </summary>
            public static FieldPath Parse(BGMetaEntity meta, string pathAsIds)
            {
                if (meta == null || string.IsNullOrEmpty(pathAsIds)) return null;
                var parts = pathAsIds.Split(Separator);
                var basePath = new List<BGFieldRelationSingle>();
                for (var i = 0; i < parts.Length - 1; i++)
                {
                    if (!BGId.TryParse(parts[i], out var relationId)) return null;
                    if (!(meta.GetField(relationId, false) is BGFieldRelationSingle relation)) return null;
                    basePath.Add(relation);
                    meta = relation.To;
                    if (meta == null) return null;
                }

                var last = parts[parts.Length - 1];
                if (SpecialValueProvider.Get(last) != null) return new FieldPath(last, basePath);
                if (!BGId.TryParse(last, out var fieldId)) return null;
                var field = meta.GetField(fieldId, false);
                return field == null ? null : new FieldPath(field, basePath);
            }

            public override bool Equals(object obj) => obj is FieldPath other && string.Equals(PathAsIds, other.PathAsIds);

            public override int GetHashCode() => PathAsIds.GetHashCode();

            public override string ToString() => PathAsNames;
        }

        /// <summary>
        /// A special value that is not a field's value (named with a leading '$')
        /// </summary>
        public abstract class SpecialValueProvider
        {
            private static readonly Dictionary<string, SpecialValueProvider> Providers = new Dictionary<string, SpecialValueProvider>
            {
                {BGDBLocaleValueProvider.Name, new BGDBLocaleValueProvider()}
            };

            /// <summary>
            /// Type of the value for rows of the table (null if the table does not support the value)
            /// </summary>
            public abstract Type GetValueType(BGMetaEntity meta);

            /// <summary>
            /// The value for the row
            /// </summary>
            public abstract object GetValue(BGEntity entity);

            /// <summary>
            /// Provider by its name (null if none)
            /// </summary>
            public static SpecialValueProvider Get(string name) => name != null && Providers.TryGetValue(name, out var provider) ? provider : null;
        }

        /// <summary>
        /// Function code of the built-in toString function (0: no function; custom functions are stored by class name)
        /// </summary>
        private const int ToStringCode = 1;

        [SerializeField] private string metaId;
        [SerializeField] private string fieldId;
        [SerializeField] private string entityId;
        [SerializeField] private int functionCode;
        [SerializeField] private string functionClass;

        public string MetaIdString
        {
            get => metaId;
            set => metaId = value;
        }

        /// <summary>
        /// The field path in stored form (FieldPath.PathAsIds)
        /// </summary>
        public string FieldIdString
        {
            get => fieldId;
            set => fieldId = value;
        }

        public string EntityIdString
        {
            get => entityId;
            set => entityId = value;
        }

        /// <summary>
        /// 0: no function; 1: toString
        /// </summary>
        public int FunctionCode
        {
            get => functionCode;
            set => functionCode = value;
        }

        /// <summary>
        /// Full name of a custom function class (a BGFBFuntion subclass)
        /// </summary>
        public string FunctionClass
        {
            get => functionClass;
            set => functionClass = value;
        }

        public BGId MetaId => BGId.TryParse(metaId, out var id) ? id : BGId.Empty;

        public BGId EntityId => BGId.TryParse(entityId, out var id) ? id : BGId.Empty;

        /// <summary>
        /// The source table of the default database (null if not set or not found)
        /// </summary>
        public BGMetaEntity Meta
        {
            get
            {
                var id = MetaId;
                return id.IsEmpty ? null : BGRepo.I.GetMeta(id);
            }
            set => metaId = value?.Id.ToString();
        }

        /// <summary>
        /// The source row (null if not set or not found); setting a row sets its table too
        /// </summary>
        public BGEntity Entity
        {
            get
            {
                var id = EntityId;
                return id.IsEmpty ? null : Meta?.GetEntity(id);
            }
            set
            {
                entityId = value?.Id.ToString();
                if (value != null) metaId = value.MetaId.ToString();
            }
        }

        /// <summary>
        /// The bound field (null if not set, not found or a special value); setting it binds the field directly (no relations)
        /// </summary>
        public BGField Field
        {
            get => ParsedPath?.TargetField;
            set => fieldId = value?.Id.ToString();
        }

        /// <summary>
        /// The source of the bound value: table, field path and row
        /// </summary>
        public class SourceProvider
        {
            private readonly BGDBField binder;

            public SourceProvider(BGDBField binder) => this.binder = binder;

            public BGMetaEntity Meta => binder.Meta;

            public BGEntity Entity => binder.Entity;

            /// <summary>
            /// The field path (null if not set or not found)
            /// </summary>
            public FieldPath FieldPath => FieldPath.Parse(binder.Meta, binder.fieldId);
        }

        /// <summary>
        /// The source of the bound value
        /// </summary>
        public SourceProvider BindSourceProvider => new SourceProvider(this);

        /// <summary>
        /// The field path (null if not set or not found)
        /// </summary>
        internal FieldPath ParsedPath => FieldPath.Parse(Meta, fieldId);

        /// <summary>
        /// Is the value a special value rather than a field's?
        /// </summary>
        public bool IsUsingSpecialField => ParsedPath?.UseSpecial ?? false;

        /// <summary>
        /// The conversion function (null if none)
        /// </summary>
        public BGFBFuntion Function
        {
            get
            {
                if (functionCode == ToStringCode) return BGFBFuntionToString.Instance;
                if (string.IsNullOrEmpty(functionClass)) return null;
                var type = BGUtil.GetType(functionClass);
                return type == null ? null : (BGFBFuntion) Activator.CreateInstance(type);
            }
        }

        /// <summary>
        /// Sets the conversion function (null: none)
        /// </summary>
        public void AssignFunction(BGFBFuntion function)
        {
            functionCode = 0;
            functionClass = null;
            if (function == null) return;
            if (function is BGFBFuntionToString) functionCode = ToStringCode;
            else functionClass = function.GetType().FullName;
        }

        /// <summary>
        /// Type of the bound value: the function's result type or the field's value type (null if no field)
        /// </summary>
        public Type FieldType
        {
            get
            {
                var path = ParsedPath;
                if (path == null) return null;
                var function = Function;
                return function != null ? function.ReturnType : path.GetValueType(Meta);
            }
        }

        /// <summary>
        /// Type of the target field/property (null if not set)
        /// </summary>
        public Type TargetType => TargetMemberType;

        protected override Type ValueType => FieldType;

        public override object ValueToBind
        {
            get
            {
                var path = ParsedPath;
                if (path == null) return null;
                var value = path.GetValue(Entity);
                var function = Function;
                return function == null ? value : function.Convert(value);
            }
        }

        public override string Error
        {
            get
            {
                var error = SourceError;
                return error ?? base.Error;
            }
        }

        /// <summary>
        /// Error of the source part (table, field, row)
        /// </summary>
        internal string SourceError
        {
            get
            {
                if (string.IsNullOrEmpty(metaId)) return "Meta is not set";
                var meta = Meta;
                if (meta == null) return BGUtil.Format("Meta with id $ is not found", metaId);
                if (string.IsNullOrEmpty(fieldId)) return "Field is not set";
                if (ParsedPath == null) return BGUtil.Format("Field $ is not found in meta $", fieldId, meta.Name);
                if (!string.IsNullOrEmpty(functionClass) && Function == null) return BGUtil.Format("Function class $ is not found", functionClass);
                if (string.IsNullOrEmpty(entityId)) return "Entity is not set";
                if (Entity == null) return BGUtil.Format("Entity with id $ is not found in meta $ (deleted?)", entityId, meta.Name);
                return null;
            }
        }

        /// <summary>
        /// Writes the target's value back to the cell (only fields without functions, not special values)
        /// </summary>
        public void ReverseBind()
        {
            var path = ParsedPath;
            if (path == null || path.UseSpecial || Function != null) throw new BGException("Reverse binding is supported only for fields without functions");
            var target = path.GetTargetEntity(Entity);
            if (target == null) throw new BGException("Target entity does not exist");
            path.TargetField.SetValue(target.Index, TargetValue);
        }

        protected override void ForEachSourceField(Action<BGField> action)
        {
            var path = ParsedPath;
            if (path == null) return;
            foreach (var relation in path.Relations) action(relation);
            if (path.TargetField != null) action(path.TargetField);
        }
    }

    /// <summary>
    /// The "$locale" special value: for a localization table, the row's value for the current locale
    /// </summary>
    public class BGDBLocaleValueProvider : BGDBField.SpecialValueProvider
    {
        public const string Name = "$locale";

        public override Type GetValueType(BGMetaEntity meta) => (meta as BGMetaLocalizationA)?.ValueType;

        public override object GetValue(BGEntity entity)
        {
            if (entity == null || !(entity.Meta is BGMetaLocalizationA meta)) return null;
            var locale = entity.Repo.Addons.Get<BGAddonLocalization>()?.CurrentLocale;
            if (string.IsNullOrEmpty(locale)) return null;
            var field = meta.GetField(locale, false);
            return field?.GetValue(entity.Index);
        }
    }
}
