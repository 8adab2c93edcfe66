// Stands in for UnityEditor.AssetPostprocessor: classes deriving from it get their static OnPostprocessAllAssets called after assets change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
    public class AssetPostprocessor
    {
        private static List<MethodInfo> handlers;
        private static int assemblyCount;

        /// <summary>
        /// Called by AssetDatabase after an import, refresh, create, delete or move: runs
        /// OnPostprocessAllAssets(imported, deleted, moved, movedFrom[, didDomainReload]) of every
        /// AssetPostprocessor class of the loaded assemblies, as the engine does.
        /// </summary>
        internal static void Run(string[] imported, string[] deleted, string[] moved, string[] movedFrom)
        {
            foreach (var method in Handlers())
            {
                // The five-parameter form always gets false for didDomainReload here, while Unity
                // passes true on the call that follows a domain reload.
                var args = method.GetParameters().Length == 5
                    ? new object[] {imported, deleted, moved, movedFrom, false}
                    : new object[] {imported, deleted, moved, movedFrom};
                try
                {
                    method.Invoke(null, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        private static List<MethodInfo> Handlers()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (handlers != null && assemblies.Length == assemblyCount) return handlers;
            var result = new List<MethodInfo>();
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (!typeof(AssetPostprocessor).IsAssignableFrom(type) || type == typeof(AssetPostprocessor)) continue;
                    var method = type.GetMethod("OnPostprocessAllAssets", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (method == null) continue;
                    var parameters = method.GetParameters();
                    if (parameters.Length < 4 || parameters.Take(4).Any(p => p.ParameterType != typeof(string[]))) continue;
                    result.Add(method);
                }
            }
            handlers = result;
            assemblyCount = assemblies.Length;
            return result;
        }
    }
}
