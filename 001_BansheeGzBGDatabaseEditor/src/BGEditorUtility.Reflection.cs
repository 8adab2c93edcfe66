using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Reflection helpers: editor managers, attributes, menu items found in the loaded assemblies.
    /// </summary>
    public static partial class BGEditorUtility
    {
        /// <summary>
        /// Every type of every loaded assembly (types that fail to load are skipped).
        /// </summary>
        private static IEnumerable<Type> AllLoadedTypes()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                catch (Exception)
                {
                    continue;
                }

                if (types == null) continue;
                foreach (var type in types)
                    if (type != null)
                        yield return type;
            }
        }

        /// <summary>
        /// Every non-abstract, non-generic class in the loaded assemblies that is assignable to
        /// baseType.
        /// </summary>
        private static List<Type> FindImplementations(Type baseType)
        {
            var result = new List<Type>();
            foreach (var type in AllLoadedTypes())
            {
                if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters) continue;
                if (!baseType.IsAssignableFrom(type)) continue;
                result.Add(type);
            }

            return result;
        }

        /// <summary>
        /// Fills type2Manager with one editor manager (TManager subclass) for each of the given
        /// runtime types. The manager of a type is the class its TDescriptor attribute names in a
        /// ManagerType member (a type or a type name), or else the class named by the convention
        /// BGField* -> BGFieldManager*, BGMeta* -> BGMetaManager*, BGAddon* -> BGAddonManager*,
        /// BGAssetLoader* -> BGAssetLoaderManager* (the manager base name without its trailing A).
        /// Types without a manager class are skipped; managers that can not be created are logged
        /// and skipped. One manager instance serves all the types that name its class.
        /// </summary>
        public static void LoadManagers<TManager, TDescriptor>(IEnumerable<Type> types, Dictionary<Type, TManager> type2Manager)
            where TManager : class
            where TDescriptor : class
        {
            var managerTypes = FindImplementations(typeof(TManager));
            var byFullName = new Dictionary<string, Type>();
            var byName = new Dictionary<string, Type>();
            foreach (var managerType in managerTypes)
            {
                if (managerType.FullName != null) byFullName[managerType.FullName] = managerType;
                byName[managerType.Name] = managerType;
            }

            // prefix of runtime type names and of manager names, e.g. BGField and BGFieldManager
            var managerPrefix = typeof(TManager).Name;
            if (managerPrefix.EndsWith("A", StringComparison.Ordinal)) managerPrefix = managerPrefix.Substring(0, managerPrefix.Length - 1);
            var typePrefix = managerPrefix.Replace("Manager", "");

            var instances = new Dictionary<Type, TManager>();
            foreach (var type in types ?? Array.Empty<Type>())
            {
                if (type == null) continue;
                var managerType = FromDescriptor<TDescriptor>(type, byFullName, byName);
                if (managerType == null && type.Name.StartsWith(typePrefix, StringComparison.Ordinal))
                {
                    var genericMark = type.Name.IndexOf('`');
                    var suffix = type.Name.Substring(typePrefix.Length, (genericMark < 0 ? type.Name.Length : genericMark) - typePrefix.Length);
                    byName.TryGetValue(managerPrefix + suffix, out managerType);
                }

                if (managerType == null) continue;

                if (!instances.TryGetValue(managerType, out var manager))
                {
                    try
                    {
                        manager = (TManager) Activator.CreateInstance(managerType);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Can not create an editor manager " + managerType.FullName);
                        Debug.LogException(e);
                        continue;
                    }

                    instances[managerType] = manager;
                }

                type2Manager[type] = manager;
            }
        }

        /// <summary>
        /// The manager class named by the ManagerType field or property of the type's descriptor,
        /// or null.
        /// </summary>
        private static Type FromDescriptor<TDescriptor>(Type type, Dictionary<string, Type> byFullName, Dictionary<string, Type> byName)
            where TDescriptor : class
        {
            var descriptor = GetAttribute<TDescriptor>(type);
            if (descriptor == null) return null;

            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            object value = null;
            var field = typeof(TDescriptor).GetField("ManagerType", flags);
            if (field != null) value = field.GetValue(descriptor);
            else
            {
                var property = typeof(TDescriptor).GetProperty("ManagerType", flags);
                if (property != null && property.CanRead) value = property.GetValue(descriptor);
            }

            switch (value)
            {
                case Type managerType:
                    return managerType;
                case string name when !string.IsNullOrEmpty(name):
                    if (byFullName.TryGetValue(name, out var byFull)) return byFull;
                    if (byName.TryGetValue(name, out var byShort)) return byShort;
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The attribute of the type (inherited attributes included), or null.
        /// </summary>
        public static T GetAttribute<T>(Type type) where T : class
        {
            if (type == null) return null;
            return Attribute.GetCustomAttribute(type, typeof(T), true) as T;
        }

        /// <summary>
        /// Calls the action for each of the types that carries the attribute T.
        /// </summary>
        public static void ForEachWithAttribute<T>(IEnumerable<Type> types, Action<Type, T> action) where T : class
        {
            if (types == null) return;
            foreach (var type in types)
            {
                var attribute = GetAttribute<T>(type);
                if (attribute == null) continue;
                action(type, attribute);
            }
        }

        /// <summary>
        /// A new instance of the type with the given full name (a public or non-public parameterless
        /// constructor is used), or the default of T if the type is not found.
        /// </summary>
        public static T Create<T>(string typeName)
        {
            var type = BGUtil.GetType(typeName);
            if (type == null) return default;
            return (T) Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Adds the user menu items for the target to the menu: an item for each class in the
        /// loaded assemblies that extends TMenuItem and implements BGMenuItemI of T, sorted by menu
        /// name. Disabled items are added disabled. A separator is added first if
        /// addSeparator is true and there is at least one item.
        /// </summary>
        public static void AddMenuItems<TMenuItem, T>(GenericMenu menu, bool addSeparator, T target)
        {
            var items = new List<KeyValuePair<string, BGMenuItemI<T>>>();
            foreach (var type in FindImplementations(typeof(TMenuItem)))
            {
                if (!typeof(BGMenuItemI<T>).IsAssignableFrom(type)) continue;
                BGMenuItemI<T> item;
                try
                {
                    item = (BGMenuItemI<T>) Activator.CreateInstance(type, true);
                }
                catch (Exception e)
                {
                    Debug.Log("Can not create a menu item " + type.FullName);
                    Debug.LogException(e);
                    continue;
                }

                var name = item.GetMenuName(target);
                if (string.IsNullOrEmpty(name)) continue;
                items.Add(new KeyValuePair<string, BGMenuItemI<T>>(name, item));
            }

            if (items.Count == 0) return;
            items.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key));

            if (addSeparator) menu.AddSeparator("");
            foreach (var pair in items)
            {
                var item = pair.Value;
                var content = new GUIContent(pair.Key);
                if (item.IsDisabled(target)) menu.AddDisabledItem(content, item.IsOn(target));
                else menu.AddItem(content, item.IsOn(target), () => item.Run(target));
            }
        }
    }
}
