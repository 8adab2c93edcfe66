/*
 * Reflection helpers that read or write a field by name whatever its visibility, and call
 * non-public instance methods. Passing a System.Type as obj targets that type's static fields,
 * while passing an instance targets its instance fields. The field search also walks up through
 * base classes.
 */
using System.Reflection;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGPrivateField
    {
        /// <summary>
        /// The named field must exist and hold a value castable to T, since the result is cast
        /// directly.
        /// </summary>
        public static T Get<T>(object obj, string name)
        {
            var field = GetField(obj, name);
            return (T) field.GetValue(obj);
        }

        public static void Set<T>(object obj, string name, T value)
        {
            var field = GetField(obj, name);
            field.SetValue(obj, value);
        }

        private static FieldInfo GetField(object obj, string name)
        {
            var isType = obj is System.Type;
            var type = isType ? (System.Type) obj : obj.GetType();
            var flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
            // A Type argument means a static field lookup, so Static is added to the flags.
            if (isType) flags |= BindingFlags.Static;
            var field = type.GetField(name, flags);

            if (field == null)
            {
                // Type.GetField does not return private fields declared in base classes, so each
                // ancestor is searched in turn, stopping before object.
                var parentType = type.BaseType;
                while (field == null && parentType != null)
                {
                    if (parentType == typeof(object)) break;

                    field = parentType.GetField(name, flags);
                    parentType = parentType.BaseType;
                }
            }

            return field;
        }

        /// <summary>
        /// Looks only on the runtime type for non-public instance methods; an overloaded name makes
        /// GetMethod throw AmbiguousMatchException, which the overload below avoids.
        /// </summary>
        public static object Invoke(object obj, string methodName, params object[] parameters)
        {
            var type = obj.GetType();
            var methodInfo = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            return methodInfo.Invoke(obj, parameters);
        }
        
        /// <summary>
        /// The types array picks one overload by its exact parameter types.
        /// </summary>
        public static object Invoke(object obj, string methodName, System.Type[] types, params object[] parameters)
        {
            var type = obj.GetType();
            var methodInfo = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance, null,types, null);
            return methodInfo.Invoke(obj, parameters);
        }
    }
}
