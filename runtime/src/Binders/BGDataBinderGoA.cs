using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of the data binder components: a binder fills a target (a component's field or property,
    /// found by reflection) with values from the default database, on Awake, on Start or when Bind is called.
    /// </summary>
    public abstract class BGDataBinderGoA : MonoBehaviour
    {
        /// <summary>
        /// When the binding runs. The first three are the inspector's buttons (in this order: the inspector
        /// stores the button index); the last three are the bulk "auto-run" settings of the Data Binding pane:
        /// IgnoreAll never binds, PreAwake binds in Awake, PostAwake binds in Start.
        /// </summary>
        public enum SourceMethodEnum
        {
            Start,
            Awake,
            Manual,
            IgnoreAll,
            PreAwake,
            PostAwake
        }

        /// <summary>
        /// One step from the component to the target member (a field or a property whose value holds the target)
        /// </summary>
        [Serializable]
        public class PathItem
        {
            public string Field;
            public bool IsProperty;

            public override bool Equals(object obj) => obj is PathItem other && string.Equals(Field, other.Field) && IsProperty == other.IsProperty;

            public override int GetHashCode() => ((Field != null ? Field.GetHashCode() : 0) * 397) ^ IsProperty.GetHashCode();
        }

        [SerializeField] private SourceMethodEnum sourceMethod;
        [SerializeField] private bool ignoreErrors;

        public SourceMethodEnum SourceMethod
        {
            get => sourceMethod;
            set => sourceMethod = value;
        }

        /// <summary>
        /// Skip the binding silently when there is an error (otherwise the error is logged as an exception)
        /// </summary>
        public bool IgnoreErrors
        {
            get => ignoreErrors;
            set => ignoreErrors = value;
        }

        /// <summary>
        /// Why the binder can not bind (null if it can)
        /// </summary>
        public abstract string Error { get; }

        /// <summary>
        /// Writes the database values to the target(s)
        /// </summary>
        public abstract void Bind();

        /// <summary>
        /// Can the binder write the target values back to the database?
        /// </summary>
        public virtual bool SupportReverseBinding => false;

        /// <summary>
        /// Writes the target values back to the database (only binders that support it)
        /// </summary>
        public virtual void ReverseBind()
        {
            Debug.LogWarning(GetType().Name + " on " + name + " does not support reverse binding");
        }

        protected virtual void Awake()
        {
            if (sourceMethod == SourceMethodEnum.Awake || sourceMethod == SourceMethodEnum.PreAwake) BindChecked();
        }

        protected virtual void Start()
        {
            if (sourceMethod == SourceMethodEnum.Start || sourceMethod == SourceMethodEnum.PostAwake) BindChecked();
        }

        /// <summary>
        /// Binds if there is no error; an error is logged unless IgnoreErrors is on
        /// </summary>
        protected void BindChecked()
        {
            var error = Error;
            if (error != null)
            {
                if (!ignoreErrors) Debug.LogException(new BGException("Data binder $ on $: $", GetType().Name, name, error));
                return;
            }

            Bind();
        }

        //================================================================================================
        //                                              Reflection
        //================================================================================================
        internal static BindingFlags Flags(bool includePrivate) =>
            includePrivate ? BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance : BindingFlags.Public | BindingFlags.Instance;

        /// <summary>
        /// The member (FieldInfo or PropertyInfo) named by the path and the name, starting at the type (null if not found)
        /// </summary>
        internal static MemberInfo FindMember(Type type, List<PathItem> path, string fieldName, bool isProperty, bool includePrivate)
        {
            if (type == null || string.IsNullOrEmpty(fieldName)) return null;
            var flags = Flags(includePrivate);
            if (path != null)
                foreach (var item in path)
                {
                    type = MemberType(FindMember(type, item.Field, item.IsProperty, flags));
                    if (type == null) return null;
                }

            return FindMember(type, fieldName, isProperty, flags);
        }

        private static MemberInfo FindMember(Type type, string name, bool isProperty, BindingFlags flags)
        {
            if (type == null || string.IsNullOrEmpty(name)) return null;
            return isProperty ? (MemberInfo) type.GetProperty(name, flags) : type.GetField(name, flags);
        }

        internal static Type MemberType(MemberInfo member)
        {
            switch (member)
            {
                case FieldInfo field: return field.FieldType;
                case PropertyInfo property: return property.PropertyType;
                default: return null;
            }
        }

        private static object GetMemberValue(MemberInfo member, object target) =>
            member is FieldInfo field ? field.GetValue(target) : ((PropertyInfo) member).GetValue(target, null);

        private static void SetMemberValue(MemberInfo member, object target, object value)
        {
            if (member is FieldInfo field) field.SetValue(target, value);
            else ((PropertyInfo) member).SetValue(target, value, null);
        }

        /// <summary>
        /// Sets the member named by the path and name on the component; values of struct members on the path are written back
        /// </summary>
        internal static void SetValue(Component component, List<PathItem> path, string fieldName, bool isProperty, bool includePrivate, object value)
        {
            if (component == null) throw new BGException("Target component is not set");
            SetValue(component, path, 0, fieldName, isProperty, Flags(includePrivate), value);
        }

        private static void SetValue(object target, List<PathItem> path, int level, string fieldName, bool isProperty, BindingFlags flags, object value)
        {
            if (path == null || level >= path.Count)
            {
                var member = FindMember(target.GetType(), fieldName, isProperty, flags);
                if (member == null) throw new BGException("Target member $ is not found in $", fieldName, target.GetType().FullName);
                SetMemberValue(member, target, value);
                return;
            }

            var item = path[level];
            var pathMember = FindMember(target.GetType(), item.Field, item.IsProperty, flags);
            if (pathMember == null) throw new BGException("Member $ is not found in $", item.Field, target.GetType().FullName);
            var inner = GetMemberValue(pathMember, target);
            if (inner == null) throw new BGException("Value of $ is null", item.Field);
            SetValue(inner, path, level + 1, fieldName, isProperty, flags, value);
            //a struct is a copy: write it back
            if (inner.GetType().IsValueType) SetMemberValue(pathMember, target, inner);
        }

        /// <summary>
        /// Value of the member named by the path and name on the component
        /// </summary>
        internal static object GetValue(Component component, List<PathItem> path, string fieldName, bool isProperty, bool includePrivate)
        {
            if (component == null) throw new BGException("Target component is not set");
            var flags = Flags(includePrivate);
            object target = component;
            if (path != null)
                foreach (var item in path)
                {
                    var pathMember = FindMember(target.GetType(), item.Field, item.IsProperty, flags);
                    if (pathMember == null) throw new BGException("Member $ is not found in $", item.Field, target.GetType().FullName);
                    target = GetMemberValue(pathMember, target);
                    if (target == null) throw new BGException("Value of $ is null", item.Field);
                }

            var member = FindMember(target.GetType(), fieldName, isProperty, flags);
            if (member == null) throw new BGException("Target member $ is not found in $", fieldName, target.GetType().FullName);
            return GetMemberValue(member, target);
        }

        /// <summary>
        /// Display form of a target: ComponentType.path.member (null if not set)
        /// </summary>
        internal static string TargetToString(Component component, List<PathItem> path, string fieldName)
        {
            if (component == null || string.IsNullOrEmpty(fieldName)) return null;
            var result = component.GetType().Name;
            if (path != null)
                foreach (var item in path)
                    result += "." + item.Field;
            return result + "." + fieldName;
        }
    }
}
