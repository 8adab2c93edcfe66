using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Small helpers: message formatting, type lookup by name, reflection over loaded assemblies.
    /// </summary>
    public static class BGUtil
    {
        /// <summary>
        /// Marker: implementations are not offered in the editor's lists.
        /// </summary>
        public interface SkipMeInEditor
        {
        }

        private static readonly Dictionary<string, Type> name2Type = new Dictionary<string, Type>();

        //================================================================================================
        //                                              Format
        //================================================================================================
        /// <summary>
        /// Replaces each $ in the message with the next parameter (null prints as "null"). Extra $ stay as is.
        /// </summary>
        public static string Format(string message, params object[] parameters)
        {
            if (message == null) return null;
            if (parameters == null || parameters.Length == 0) return message;
            var builder = new StringBuilder(message.Length + 16 * parameters.Length);
            var paramIndex = 0;
            foreach (var c in message)
            {
                if (c == '$' && paramIndex < parameters.Length)
                {
                    var parameter = parameters[paramIndex++];
                    builder.Append(parameter == null ? "null" : parameter.ToString());
                }
                else builder.Append(c);
            }

            return builder.ToString();
        }

        //================================================================================================
        //                                              Collections
        //================================================================================================
        public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) => Get(dictionary, key, default);

        /// <summary>
        /// The value for the key, or defaultValue if there is none
        /// </summary>
        public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            if (dictionary == null || key == null) return defaultValue;
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static bool IsEmpty(ICollection collection) => collection == null || collection.Count == 0;

        public static bool IsEmpty<T>(this ICollection<T> collection) => collection == null || collection.Count == 0;

        public static bool IsEmpty<T>(this List<T> collection) => collection == null || collection.Count == 0;

        public static bool IsEmpty<T>(this HashSet<T> collection) => collection == null || collection.Count == 0;

        public static bool IsEmpty<TKey, TValue>(this Dictionary<TKey, TValue> collection) => collection == null || collection.Count == 0;

        public static bool IsEmpty<T>(this T[] array) => array == null || array.Length == 0;

        public static bool IsEmpty(string value) => string.IsNullOrEmpty(value);

        public static bool AreEqual(string a, string b) => string.IsNullOrEmpty(a) ? string.IsNullOrEmpty(b) : string.Equals(a, b);

        /// <summary>
        /// The value of the field for the entity with the given index, converted to string by the field.
        /// </summary>
        public static string ToString(BGField field, int entityIndex) => field == null ? null : field.ToString(entityIndex);

        //================================================================================================
        //                                              Names
        //================================================================================================
        /// <summary>
        /// Error for a name of a new table/field/key/index, or null if the name can be used
        /// </summary>
        public static string CheckNameForNewMetaObject(string name) => BGMetaObject.CheckName(name);

        public static void CheckNameForNewMetaObjectWithException(string name)
        {
            var error = CheckNameForNewMetaObject(name);
            if (error != null) throw new BGException(error);
        }

        //================================================================================================
        //                                              Types
        //================================================================================================
        /// <summary>
        /// Finds a type by its full (or assembly qualified) name in all loaded assemblies. Null if not found.
        /// </summary>
        public static Type GetType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) return null;
            lock (name2Type)
            {
                if (name2Type.TryGetValue(typeName, out var cached)) return cached;
            }

            var type = Type.GetType(typeName, false);
            if (type == null)
            {
                var name = typeName;
                var comma = name.IndexOf(',');
                if (comma > 0) name = name.Substring(0, comma).Trim();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        type = assembly.GetType(name, false);
                    }
                    catch
                    {
                        type = null;
                    }

                    if (type != null) break;
                }
            }

            if (type != null)
                lock (name2Type)
                {
                    name2Type[typeName] = type;
                }

            return type;
        }

        /// <summary>
        /// All loadable types of all loaded assemblies that pass the filter.
        /// </summary>
        public static List<Type> GetTypes(Func<Type, bool> filter = null)
        {
            var result = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                catch
                {
                    continue;
                }

                foreach (var type in types)
                {
                    if (type == null) continue;
                    if (filter == null || filter(type)) result.Add(type);
                }
            }

            return result;
        }

        /// <summary>
        /// Non-abstract classes derived from the given class.
        /// </summary>
        public static List<Type> GetAllSubTypes(Type baseType, Func<Type, bool> filter = null)
        {
            return GetTypes(type => type.IsClass && !type.IsAbstract && type != baseType && baseType.IsAssignableFrom(type) && !type.ContainsGenericParameters
                                    && (filter == null || filter(type)));
        }

        /// <summary>
        /// Non-abstract classes implementing (or derived from) the given type.
        /// </summary>
        public static List<Type> GetAllImplementations(Type baseType, Func<Type, bool> filter = null) => GetAllSubTypes(baseType, filter);

        public static bool IsAssignable(Type from, Type to) => from != null && to != null && to.IsAssignableFrom(from);

        /// <summary>
        /// Display name of the type from its BGAttribute (null if none)
        /// </summary>
        public static string GetName(this Type type) => BGAttribute.GetName(type);

        public static T GetAttribute<T>(this Type type, bool inherit = true) where T : Attribute
        {
            if (type == null) return null;
            var attributes = type.GetCustomAttributes(typeof(T), inherit);
            return attributes.Length == 0 ? null : (T) attributes[0];
        }

        public static bool HasAttribute<T>(Type type, bool inherit = true) where T : Attribute => GetAttribute<T>(type, inherit) != null;

        /// <summary>
        /// Creates an instance of the type with the constructor matching args; non-public constructors are used if init is true.
        /// </summary>
        public static T Create<T>(this Type type, bool init = true, params object[] args)
        {
            if (type == null) throw new BGException("Can not create an instance of $: type is null", typeof(T).FullName);
            var flags = BindingFlags.Instance | BindingFlags.Public;
            if (init) flags |= BindingFlags.NonPublic;
            try
            {
                return (T) Activator.CreateInstance(type, flags, null, args ?? Array.Empty<object>(), null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static T Create<T>(this Type type) => Create<T>(type, true);

        public static T Create<T>(string typeName, bool init = true, params object[] args)
        {
            var type = GetType(typeName);
            if (type == null) throw new BGException("Can not find type $", typeName);
            return Create<T>(type, init, args);
        }

        public static T Create<T>(string typeName) => Create<T>(typeName, true);

        //================================================================================================
        //                                              Engine
        //================================================================================================
        /// <summary>
        /// True while the editor is about to enter play mode (set by the editor window).
        /// </summary>
        public static bool IsAboutToStartInEditor { get; set; }

        /// <summary>
        /// Is the game object an asset (a prefab), not an object of a scene?
        /// </summary>
        public static bool IsPrefab(UnityEngine.GameObject go) => go != null && !go.scene.IsValid();

    }
}
