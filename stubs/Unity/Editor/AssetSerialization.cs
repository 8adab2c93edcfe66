// Stands in for the engine's serializer of script fields: which fields are serialized, and their JSON form in .asset and .prefab files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>
    /// The engine's rule for serialized fields (public, or non-public with [SerializeField]; not static,
    /// readonly or [NonSerialized]; of a serializable type) and a plain JSON form of their values.
    /// A reference to an asset is written as {"asset": path} (plus "name" for a sub-asset); a reference
    /// to an object of the same prefab as {"local": index}.
    /// </summary>
    internal static class AssetSerialization
    {
        internal const int MaxDepth = 10;

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// <summary>strings are written as they are (the engine's text files do not escape '+' and the like)</summary>
        internal static readonly JsonSerializerOptions Indented = new JsonSerializerOptions {WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping};

        /// <summary>Objects of one prefab, indexed for local references.</summary>
        internal class Context
        {
            public readonly List<Object> Locals = new List<Object>();
            public readonly Dictionary<Object, int> LocalIds = new Dictionary<Object, int>(ReferenceEqualityComparer.Instance);

            public void Add(Object o)
            {
                LocalIds[o] = Locals.Count;
                Locals.Add(o);
            }
        }

        // ------------------------------------------------------------------ which fields

        /// <summary>Serialized fields of a type, base class first; the engine's own object classes add none.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
            }
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                // Unity's own base classes contribute no fields here, whereas Unity's text files
                // also hold engine fields such as m_Script or m_GameObject for these objects.
                if (typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly && (t.Namespace ?? "").StartsWith("Unity", StringComparison.Ordinal)) break;
                chain.Insert(0, t);
            }
            var result = new List<FieldInfo>();
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field)) result.Add(field);
                }
            }
            var array = result.ToArray();
            lock (fieldCache) fieldCache[type] = array;
            return array;
        }

        internal static FieldInfo FindField(Type type, string name) => Fields(type).FirstOrDefault(f => f.Name == name);

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized) return false;
            // This also drops the backing field of an auto-property marked [field:
            // SerializeField], which Unity serializes.
            if (field.Name.Contains('<')) return false; // compiler-made backing fields
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true) && !field.IsDefined(typeof(SerializeReference), true)) return false;
            return IsSerializableType(field.FieldType, true);
        }

        internal static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum) return type != typeof(IntPtr) && type != typeof(UIntPtr);
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (type == typeof(Rect)) return true;
            var element = ElementType(type);
            if (element != null) return allowCollection && IsSerializableType(element, false);
            // A [SerializeReference] field of an abstract or interface type reaches this line and
            // is refused, though Unity serializes such a field by reference to its concrete
            // object.
            if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition || type.IsPointer) return false;
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.Assembly == typeof(Object).Assembly && (type.IsValueType || type == typeof(AnimationCurve) || type == typeof(Gradient))) return true;
            if (type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            if (type.IsGenericType && type.GetGenericTypeDefinition() != typeof(List<>)) return type.IsDefined(typeof(SerializableAttribute), false);
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The element type of an array or List&lt;T&gt;, else null.</summary>
        internal static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        internal static Type FindType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName)) return null;
            lock (typeCache)
            {
                if (typeCache.TryGetValue(fullName, out var cached) && cached != null) return cached;
            }
            Type found = Type.GetType(fullName, false);
            if (found == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = assembly.GetType(fullName, false);
                    if (found != null) break;
                }
            }
            lock (typeCache) typeCache[fullName] = found;
            return found;
        }

        /// <summary>A new value of a serializable type as the engine makes it (empty string, empty list, filled class).</summary>
        internal static object NewValue(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type)) return null;
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch
            {
                return null;
            }
        }

        // ------------------------------------------------------------------ writing

        internal static JsonObject WriteFields(object target, Context context, int depth = 0)
        {
            var result = new JsonObject();
            if (target == null) return result;
            foreach (var field in Fields(target.GetType()))
            {
                result[field.Name] = WriteValue(field.GetValue(target), field.FieldType, context, depth + 1);
            }
            return result;
        }

        internal static JsonNode WriteValue(object value, Type type, Context context, int depth)
        {
            if (depth > MaxDepth) return null;
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value ?? 0, CultureInfo.InvariantCulture));
            if (value == null)
            {
                if (type == typeof(string)) return JsonValue.Create("");
                return null;
            }
            switch (value)
            {
                case string s:
                    return JsonValue.Create(s);
                case bool b:
                    return JsonValue.Create(b);
                case char c:
                    return JsonValue.Create(c.ToString());
                case float f:
                    return JsonValue.Create(f);
                case double d:
                    return JsonValue.Create(d);
                case Rect r:
                    return new JsonObject {["x"] = r.x, ["y"] = r.y, ["width"] = r.width, ["height"] = r.height};
                case Object o:
                    return WriteReference(o, context);
            }
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
            var element = ElementType(type);
            if (element != null)
            {
                var array = new JsonArray();
                foreach (var item in (IEnumerable) value) array.Add(WriteValue(item, element, context, depth + 1));
                return array;
            }
            return WriteFields(value, context, depth);
        }

        /// <summary>
        /// Unity writes a reference in YAML as fileID, guid and type. This stub writes JSON holding
        /// the asset path, a sub-asset's name, or an index into the prefab's objects, so moving or
        /// renaming the asset breaks the link.
        /// </summary>
        private static JsonNode WriteReference(Object o, Context context)
        {
            if (!o) return null;
            if (context != null && context.LocalIds.TryGetValue(o, out var local)) return new JsonObject {["local"] = local};
            var path = AssetDatabase.GetAssetPath(o);
            if (string.IsNullOrEmpty(path)) return null;
            var reference = new JsonObject {["asset"] = path};
            if (!AssetDatabase.IsMainAsset(o)) reference["name"] = o.name;
            return reference;
        }

        // ------------------------------------------------------------------ reading

        internal static void ReadFields(object target, JsonObject fields, Context context, int depth = 0)
        {
            if (target == null || fields == null) return;
            foreach (var field in Fields(target.GetType()))
            {
                if (!fields.TryGetPropertyValue(field.Name, out var node)) continue;
                field.SetValue(target, ReadValue(node, field.FieldType, field.GetValue(target), context, depth + 1));
            }
        }

        internal static object ReadValue(JsonNode node, Type type, object existing, Context context, int depth)
        {
            if (depth > MaxDepth) return existing;
            if (typeof(Object).IsAssignableFrom(type)) return ReadReference(node as JsonObject, type, context);
            if (node == null) return NewValue(type);
            if (type == typeof(string)) return node is JsonValue ? node.ToString() : "";
            if (type.IsEnum)
            {
                var text = node.ToString();
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)) return Enum.ToObject(type, number);
                return Enum.TryParse(type, text, true, out var named) ? named : Activator.CreateInstance(type);
            }
            if (type == typeof(bool)) return node.ToJsonString() == "true";
            if (type == typeof(char))
            {
                var text = node.ToString();
                return text.Length > 0 ? text[0] : '\0';
            }
            if (type.IsPrimitive) return Convert.ChangeType(Double(node), type, CultureInfo.InvariantCulture);
            if (type == typeof(Rect))
            {
                var o = node as JsonObject;
                return new Rect(Number(o, "x"), Number(o, "y"), Number(o, "width"), Number(o, "height"));
            }
            var element = ElementType(type);
            if (element != null)
            {
                var items = new List<object>();
                if (node is JsonArray array)
                {
                    foreach (var item in array) items.Add(ReadValue(item, element, null, context, depth + 1));
                }
                return MakeCollection(type, element, items);
            }
            var value = existing ?? NewValue(type);
            if (value == null) return null;
            ReadFields(value, node as JsonObject, context, depth);
            return value;
        }

        internal static object MakeCollection(Type type, Type element, IList<object> items)
        {
            if (type.IsArray)
            {
                var array = Array.CreateInstance(element, items.Count);
                for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = (IList) Activator.CreateInstance(type);
            foreach (var item in items) list.Add(item);
            return list;
        }

        private static float Number(JsonObject o, string key) =>
            o != null && o.TryGetPropertyValue(key, out var n) && n != null ? (float) Double(n) : 0;

        /// <summary>A number node's value, whether parsed from text or made in memory.</summary>
        private static double Double(JsonNode node) =>
            double.TryParse(node.ToJsonString().Trim('"'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

        private static Object ReadReference(JsonObject reference, Type type, Context context)
        {
            if (reference == null) return null;
            if (reference.TryGetPropertyValue("local", out var local) && local != null)
            {
                var index = (int) Double(local);
                if (context == null || index < 0 || index >= context.Locals.Count) return null;
                var o = context.Locals[index];
                return type.IsInstanceOfType(o) ? o : null;
            }
            if (!reference.TryGetPropertyValue("asset", out var assetNode) || assetNode == null) return null;
            var path = assetNode.ToString();
            if (reference.TryGetPropertyValue("name", out var nameNode) && nameNode != null)
            {
                var name = nameNode.ToString();
                // A sub-asset is found by name and type, so of two sub-assets with the same name
                // and type the first is returned, where Unity tells them apart by fileID.
                return AssetDatabase.LoadAllAssetsAtPath(path).FirstOrDefault(o => o.name == name && type.IsInstanceOfType(o));
            }
            return AssetDatabase.LoadAssetAtPath(path, type);
        }
    }
}
