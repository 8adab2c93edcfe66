using System;
using System.Reflection;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Access to non-public members by reflection (members of base classes are found too)
    /// </summary>
    public static class BGPrivate
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Field of the type or its base types (null if none)
        /// </summary>
        public static FieldInfo GetField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
                if (field != null) return field;
            }

            return null;
        }

        /// <summary>
        /// Field of the object's type or its base types (null if none)
        /// </summary>
        public static FieldInfo GetField(object obj, string name) => obj == null ? null : GetField(obj.GetType(), name);

        /// <summary>
        /// Value of the object's field
        /// </summary>
        public static T GetField<T>(object obj, string name)
        {
            var field = GetField(obj, name);
            if (field == null) throw new BGException("Can not find field $ in $", name, obj == null ? "null" : obj.GetType().FullName);
            return (T) field.GetValue(obj);
        }

        public static void SetField(object obj, string name, object value)
        {
            var field = GetField(obj, name);
            if (field == null) throw new BGException("Can not find field $ in $", name, obj == null ? "null" : obj.GetType().FullName);
            field.SetValue(obj, value);
        }

        /// <summary>
        /// Property of the type or its base types (null if none)
        /// </summary>
        public static PropertyInfo GetProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, Flags | BindingFlags.DeclaredOnly);
                if (property != null) return property;
            }

            return null;
        }

        public static PropertyInfo GetProperty(object obj, string name) => obj == null ? null : GetProperty(obj.GetType(), name);

        /// <summary>
        /// Sets the property (through its setter, even a non-public one)
        /// </summary>
        public static void SetProperty(object obj, string name, object value)
        {
            var property = GetProperty(obj, name);
            if (property == null) throw new BGException("Can not find property $ in $", name, obj == null ? "null" : obj.GetType().FullName);
            var setter = property.GetSetMethod(true);
            if (setter != null)
            {
                setter.Invoke(obj, new[] {value});
                return;
            }

            // auto-property without setter: its backing field
            var backingField = GetField(obj, "<" + name + ">k__BackingField");
            if (backingField == null) throw new BGException("Property $ of $ can not be set", name, obj.GetType().FullName);
            backingField.SetValue(obj, value);
        }

        /// <summary>
        /// Invokes a static method of the type with the given parameter types
        /// </summary>
        public static object Invoke(Type type, string methodName, Type[] parameterTypes, object[] args)
        {
            if (type == null) throw new BGException("Can not invoke $: type is null", methodName);
            var method = type.GetMethod(methodName, Flags, null, parameterTypes ?? Type.EmptyTypes, null);
            if (method == null) throw new BGException("Can not find method $ in $", methodName, type.FullName);
            try
            {
                return method.Invoke(null, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
