// Stands in for UnityEditor.PrefabUtility: prefab assets in a plain JSON file format, and the link from a scene instance to its prefab.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>
    /// A .prefab file is JSON: {"name", "active", "tag", "layer", "components": [{"type": full type name,
    /// "enabled" (behaviours), "fields": {serialized fields}}], "children": [same shape]}. Inside the file,
    /// a reference to an object of the same prefab is {"local": index}, the index counting game objects
    /// and their components depth-first (a game object, its components, then its children).
    /// </summary>
    public static class PrefabUtility
    {
        /// <summary>Scene instance (game object or component) -> the prefab asset object it came from.</summary>
        private static readonly Dictionary<Object, Object> sources = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);

        public static TObject GetCorrespondingObjectFromSource<TObject>(TObject componentOrGameObject) where TObject : Object
        {
            if (componentOrGameObject == null) return null;
            lock (sources) return sources.TryGetValue(componentOrGameObject, out var source) && source ? source as TObject : null;
        }

        /// <summary>Puts a copy of the prefab asset into the open scene, remembering which asset each of its objects came from.</summary>
        public static Object InstantiatePrefab(Object assetComponentOrGameObject)
        {
            var assetRoot = assetComponentOrGameObject is Component c ? c.gameObject : assetComponentOrGameObject as GameObject;
            if (assetRoot == null) return null;
            var instance = (GameObject) Object.Instantiate(assetRoot);
            instance.name = assetRoot.name;
            var from = new List<Object>();
            var to = new List<Object>();
            Collect(assetRoot, from);
            Collect(instance, to);
            lock (sources)
            {
                for (var i = 0; i < Math.Min(from.Count, to.Count); i++) sources[to[i]] = from[i];
            }
            if (assetComponentOrGameObject is Component component)
            {
                var index = from.IndexOf(component);
                return index >= 0 && index < to.Count ? to[index] : instance;
            }
            return instance;
        }

        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath) => SaveAsPrefabAsset(instanceRoot, assetPath, out _);

        /// <summary>Writes the game object (with components and children) as a prefab file; the instance is linked to the new asset.</summary>
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath, out bool success)
        {
            success = false;
            if (instanceRoot == null) throw new ArgumentNullException(nameof(instanceRoot));
            var path = AssetDatabase.Normalize(assetPath);
            if (!path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) throw new ArgumentException("Prefab path must end with .prefab: " + assetPath);
            var abs = AssetDatabase.Absolute(path);
            var dir = System.IO.Path.GetDirectoryName(abs);
            if (!System.IO.Directory.Exists(dir)) throw new ArgumentException("Folder of prefab does not exist: " + assetPath);
            System.IO.File.WriteAllText(abs, WritePrefab(instanceRoot));
            AssetDatabase.ImportAsset(path);
            var asset = AssetDatabase.LoadAssetAtPath<GameObject>(path);
            if (asset == null) return null;
            var from = new List<Object>();
            var to = new List<Object>();
            Collect(asset, from);
            Collect(instanceRoot, to);
            lock (sources)
            {
                for (var i = 0; i < Math.Min(from.Count, to.Count); i++) sources[to[i]] = from[i];
            }
            success = true;
            return asset;
        }

        /// <summary>Game objects and components, depth-first: a game object, its components, then its children.</summary>
        private static void Collect(GameObject go, List<Object> result)
        {
            result.Add(go);
            result.AddRange(go.GetComponents<Component>());
            foreach (Transform child in go.transform) Collect(child.gameObject, result);
        }

        // ------------------------------------------------------------------ file format

        internal static string WritePrefab(GameObject root)
        {
            var context = new AssetSerialization.Context();
            var all = new List<Object>();
            Collect(root, all);
            foreach (var o in all) context.Add(o);
            return WriteGameObject(root, context).ToJsonString(AssetSerialization.Indented);
        }

        private static JsonObject WriteGameObject(GameObject go, AssetSerialization.Context context)
        {
            var components = new JsonArray();
            foreach (var component in go.GetComponents<Component>())
            {
                var c = new JsonObject {["type"] = component.GetType().FullName};
                if (component is Behaviour behaviour) c["enabled"] = behaviour.enabled;
                if (!(component is Transform)) c["fields"] = AssetSerialization.WriteFields(component, context);
                components.Add(c);
            }
            var children = new JsonArray();
            foreach (Transform child in go.transform) children.Add(WriteGameObject(child.gameObject, context));
            return new JsonObject
            {
                ["name"] = go.name,
                ["active"] = go.activeSelf,
                ["tag"] = go.tag,
                ["layer"] = go.layer,
                ["components"] = components,
                ["children"] = children
            };
        }

        /// <summary>Builds the prefab's objects (outside any scene); all receives every game object and component.</summary>
        internal static GameObject ReadPrefab(string text, List<Object> all)
        {
            var root = JsonNode.Parse(text) as JsonObject;
            if (root == null) return null;
            var context = new AssetSerialization.Context();
            var pending = new List<KeyValuePair<Component, JsonObject>>();
            var go = BuildGameObject(root, null, context, pending);
            foreach (var pair in pending) AssetSerialization.ReadFields(pair.Key, pair.Value, context);
            all.AddRange(context.Locals.Where(o => !ReferenceEquals(o, null)));
            return go;
        }

        private static GameObject BuildGameObject(JsonObject node, Transform parent, AssetSerialization.Context context, List<KeyValuePair<Component, JsonObject>> pending)
        {
            var go = new GameObject(node["name"]?.ToString() ?? "GameObject", false);
            if (parent != null) go.transform.SetParent(parent, false);
            if (node["active"] is JsonValue active && active.ToString() == "false") go.SetActive(false);
            if (node["tag"] is JsonValue tag) go.tag = tag.ToString();
            if (node["layer"] is JsonValue layer && int.TryParse(layer.ToString(), out var layerValue)) go.layer = layerValue;
            context.Add(go);
            if (node["components"] is JsonArray components)
            {
                foreach (var item in components.OfType<JsonObject>())
                {
                    var typeName = item["type"]?.ToString();
                    var type = AssetSerialization.FindType(typeName);
                    Component component = null;
                    if (type == typeof(Transform)) component = go.transform;
                    else if (type != null && typeof(Component).IsAssignableFrom(type)) component = go.AddComponent(type);
                    else Debug.LogWarning("The referenced script (" + typeName + ") on this prefab (" + go.name + ") is missing!");
                    if (component == null)
                    {
                        context.Locals.Add(null);
                        continue;
                    }
                    context.Add(component);
                    if (component is Behaviour behaviour && item["enabled"] is JsonValue enabled && enabled.ToString() == "false") behaviour.enabled = false;
                    if (item["fields"] is JsonObject fields) pending.Add(new KeyValuePair<Component, JsonObject>(component, fields));
                }
            }
            if (node["children"] is JsonArray children)
            {
                foreach (var child in children.OfType<JsonObject>()) BuildGameObject(child, go.transform, context, pending);
            }
            return go;
        }
    }
}
