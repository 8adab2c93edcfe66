using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Component bound to a row of a localization table: on start it puts the row's value in the current locale
    /// into a field or property (or an array element of it) of another component of its game object, reached
    /// through Path (fields/properties walked from the component) and then the target field.
    /// </summary>
    public abstract class BGLocalizationGoA : BGEntityGo
    {
        /// <summary>
        /// One step from an object to one of its fields or properties
        /// </summary>
        [Serializable]
        public class LocalizationPath
        {
            public string Field;
            public bool IsProperty;

            public override bool Equals(object obj) => obj is LocalizationPath other && string.Equals(Field, other.Field) && IsProperty == other.IsProperty;

            public override int GetHashCode() => ((Field != null ? Field.GetHashCode() : 0) * 397) ^ IsProperty.GetHashCode();
        }

        [SerializeField] private bool includePrivate;
        [SerializeField] private Component targetComponent;
        [SerializeField] private string targetField;
        [SerializeField] private bool isTargetProperty;
        [SerializeField] private bool isArray;
        [SerializeField] private int arrayIndex;
        [SerializeField] private List<LocalizationPath> path;

        /// <summary>
        /// Are private fields and properties offered as targets?
        /// </summary>
        public bool IncludePrivate
        {
            get => includePrivate;
            set => includePrivate = value;
        }

        /// <summary>
        /// Is the target an array (the value goes to element ArrayIndex)?
        /// </summary>
        public bool IsArray => isArray;

        /// <summary>
        /// Steps from the target component to the object holding the target field (null or empty: the component itself)
        /// </summary>
        public List<LocalizationPath> Path
        {
            get => path;
            set => path = value == null ? null : new List<LocalizationPath>(value);
        }

        /// <summary>
        /// The bound row by id (any table of the default database); setting it binds the component to that row
        /// </summary>
        public new BGId EntityId
        {
            get => base.EntityId;
            set => Entity = value.IsEmpty ? null : BGRepo.I.GetEntity(value);
        }

        /// <summary>
        /// Is this the current target?
        /// </summary>
        public bool IsTarget(Component component, string field, List<LocalizationPath> targetPath)
        {
            if (component != targetComponent || !string.Equals(field, targetField)) return false;
            var count1 = path?.Count ?? 0;
            var count2 = targetPath?.Count ?? 0;
            if (count1 != count2) return false;
            for (var i = 0; i < count1; i++)
                if (!Equals(path[i], targetPath[i]))
                    return false;
            return true;
        }

        protected virtual void Start() => Apply();

        /// <summary>
        /// Puts the bound row's value in the current locale into the target
        /// </summary>
        public void Apply()
        {
            if (targetComponent == null || string.IsNullOrEmpty(targetField)) return;
            var entity = Entity;
            if (entity == null) return;
            var locale = entity.Repo.Addons.Get<BGAddonLocalization>()?.CurrentLocale;
            if (string.IsNullOrEmpty(locale)) return;
            var field = entity.Meta.GetField(locale, false);
            if (field == null) return;
            var value = field.GetValue(entity.Index);
            object target = targetComponent;
            SetValue(ref target, 0, value);
        }

        private BindingFlags Flags => BindingFlags.Instance | BindingFlags.Public | (includePrivate ? BindingFlags.NonPublic : 0);

        //walks the path; value-type steps are written back after their member is set
        private void SetValue(ref object target, int step, object value)
        {
            if (target == null) return;
            var type = target.GetType();
            if (path != null && step < path.Count)
            {
                var pathStep = path[step];
                object child;
                if (pathStep.IsProperty)
                {
                    var property = type.GetProperty(pathStep.Field, Flags);
                    if (property == null) return;
                    child = property.GetValue(target, null);
                    SetValue(ref child, step + 1, value);
                    if (child != null && child.GetType().IsValueType && property.CanWrite) property.SetValue(target, child, null);
                }
                else
                {
                    var fieldInfo = type.GetField(pathStep.Field, Flags);
                    if (fieldInfo == null) return;
                    child = fieldInfo.GetValue(target);
                    SetValue(ref child, step + 1, value);
                    if (child != null && child.GetType().IsValueType) fieldInfo.SetValue(target, child);
                }

                return;
            }

            if (isTargetProperty)
            {
                var property = type.GetProperty(targetField, Flags);
                if (property == null) return;
                if (isArray)
                {
                    //a property may give a copy of its array: set it back
                    if (!(property.GetValue(target, null) is Array array) || arrayIndex < 0 || arrayIndex >= array.Length) return;
                    array.SetValue(value, arrayIndex);
                    if (property.CanWrite) property.SetValue(target, array, null);
                }
                else property.SetValue(target, value, null);
            }
            else
            {
                var fieldInfo = type.GetField(targetField, Flags);
                if (fieldInfo == null) return;
                if (isArray)
                {
                    if (fieldInfo.GetValue(target) is Array array && arrayIndex >= 0 && arrayIndex < array.Length) array.SetValue(value, arrayIndex);
                }
                else fieldInfo.SetValue(target, value);
            }
        }
    }

    /// <summary>
    /// The localization component added to game objects (see BGLocalizationGoA)
    /// </summary>
    public class BGLocalizationGo : BGLocalizationGoA
    {
    }
}
