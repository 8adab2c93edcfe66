// Stands in for UnityEngine.JsonUtility and ISerializationCallbackReceiver: JSON of an object's serialized fields (public or [SerializeField], declaration order, base class first).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        // the engine serializes nested plain classes down to this depth
        private const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var type = obj.GetType();
            // A primitive, string or array passed to Unity's ToJson does not throw: Unity
            // serializes that object's own public instance fields, which gives "{}". This stub
            // instead throws ArgumentException for primitives, strings, arrays, enums and List<T>.
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || IsCollection(type))
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types or primitives: " + type.FullName);
            }
            var writer = new Writer(prettyPrint);
            writer.WriteObject(obj, 0);
            return writer.ToString();
        }

        public static T FromJson<T>(string json) => (T) FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (type.IsAbstract || type.IsInterface) throw new ArgumentException("Cannot deserialize JSON to an abstract type '" + type.Name + "'");
            var result = CreateInstance(type);
            using (var document = Parse(json))
            {
                result = ReadObjectInto(document.RootElement, result, 0);
            }
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (objectToOverwrite.GetType().IsValueType) throw new ArgumentException("Can't overwrite a value type with JsonUtility.FromJsonOverwrite");
            using (var document = Parse(json))
            {
                ReadObjectInto(document.RootElement, objectToOverwrite, 0);
            }
        }

        private static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions {AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip});
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        //================================= which fields and types are serialized
        private static readonly Dictionary<Type, FieldInfo[]> FieldsCache = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (FieldsCache)
            {
                if (FieldsCache.TryGetValue(type, out var cached)) return cached;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                var result = new List<FieldInfo>();
                foreach (var t in chain)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
                        if (field.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) continue;
                        if (!IsSerializableType(field.FieldType, true)) continue;
                        result.Add(field);
                    }
                }
                return FieldsCache[type] = result.ToArray();
            }
        }

        private static bool IsCollection(Type type) => type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        private static Type ElementType(Type type) => type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];

        private static bool IsBuiltInStruct(Type type) =>
            type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Quaternion) || type == typeof(Color) || type == typeof(Color32)
            || type == typeof(Rect) || type == typeof(Bounds) || type == typeof(Vector2Int) || type == typeof(Vector3Int);

        private static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPointer || type == typeof(IntPtr) || type == typeof(decimal)) return false;
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (IsCollection(type)) return allowCollection && (!type.IsArray || type.GetArrayRank() == 1) && IsSerializableType(ElementType(type), false);
            if (IsBuiltInStruct(type)) return true;
            if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.IsGenericTypeDefinition) return false;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CreateInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        //================================= writing
        private sealed class Writer
        {
            private readonly StringBuilder builder = new StringBuilder();
            private readonly bool pretty;
            private int indent;

            internal Writer(bool pretty)
            {
                this.pretty = pretty;
            }

            public override string ToString() => builder.ToString();

            private void NewLine()
            {
                if (!pretty) return;
                builder.Append('\n').Append(' ', indent * 4);
            }

            internal void WriteObject(object obj, int depth)
            {
                if (obj is ISerializationCallbackReceiver receiver) receiver.OnBeforeSerialize();
                var members = new List<KeyValuePair<string, Action>>();
                var type = obj.GetType();
                if (IsBuiltInStruct(type))
                {
                    foreach (var pair in BuiltInMembers(obj)) members.Add(new KeyValuePair<string, Action>(pair.Key, () => WriteValue(pair.Value, pair.Value.GetType(), depth + 1)));
                }
                else
                {
                    foreach (var field in SerializedFields(type))
                    {
                        if (!IsBuiltInStruct(field.FieldType) && !field.FieldType.IsPrimitive && !field.FieldType.IsEnum && field.FieldType != typeof(string)
                            && !typeof(Object).IsAssignableFrom(field.FieldType) && depth >= MaxDepth) continue;
                        var value = field.GetValue(obj);
                        members.Add(new KeyValuePair<string, Action>(field.Name, () => WriteValue(value, field.FieldType, depth + 1)));
                    }
                }
                builder.Append('{');
                indent++;
                for (var i = 0; i < members.Count; i++)
                {
                    if (i > 0) builder.Append(',');
                    NewLine();
                    WriteString(members[i].Key);
                    builder.Append(pretty ? ": " : ":");
                    members[i].Value();
                }
                indent--;
                if (members.Count > 0) NewLine();
                builder.Append('}');
            }

            private void WriteValue(object value, Type type, int depth)
            {
                if (type == typeof(string))
                {
                    WriteString((string) value ?? "");
                    return;
                }
                if (type == typeof(bool))
                {
                    builder.Append((bool) value ? "true" : "false");
                    return;
                }
                if (type.IsEnum)
                {
                    builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    return;
                }
                if (type == typeof(float))
                {
                    builder.Append(Number((float) value));
                    return;
                }
                if (type == typeof(double))
                {
                    builder.Append(Number((double) value));
                    return;
                }
                if (type == typeof(char))
                {
                    builder.Append(((int) (char) value).ToString(CultureInfo.InvariantCulture));
                    return;
                }
                if (type.IsPrimitive)
                {
                    builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                    return;
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    var o = value as Object;
                    builder.Append("{");
                    if (pretty)
                    {
                        indent++;
                        NewLine();
                    }
                    builder.Append(pretty ? "\"instanceID\": " : "\"instanceID\":").Append(o ? o.GetInstanceID() : 0);
                    if (pretty)
                    {
                        indent--;
                        NewLine();
                    }
                    builder.Append('}');
                    return;
                }
                if (IsCollection(type))
                {
                    var elementType = ElementType(type);
                    var items = value == null ? new List<object>() : ((IEnumerable) value).Cast<object>().ToList();
                    builder.Append('[');
                    indent++;
                    for (var i = 0; i < items.Count; i++)
                    {
                        if (i > 0) builder.Append(',');
                        NewLine();
                        WriteValue(items[i], elementType, depth);
                    }
                    indent--;
                    if (items.Count > 0) NewLine();
                    builder.Append(']');
                    return;
                }
                // a nested serializable class or struct: null is written as a default instance
                WriteObject(value ?? CreateInstance(type), depth);
            }

            private void WriteString(string s)
            {
                builder.Append('"');
                foreach (var c in s)
                {
                    switch (c)
                    {
                        case '"': builder.Append("\\\""); break;
                        case '\\': builder.Append("\\\\"); break;
                        case '\n': builder.Append("\\n"); break;
                        case '\r': builder.Append("\\r"); break;
                        case '\t': builder.Append("\\t"); break;
                        case '\b': builder.Append("\\b"); break;
                        case '\f': builder.Append("\\f"); break;
                        default:
                            if (c < 0x20) builder.Append("\\u").Append(((int) c).ToString("x4"));
                            else builder.Append(c);
                            break;
                    }
                }
                builder.Append('"');
            }

            private static string Number(float f) => float.IsNaN(f) || float.IsInfinity(f) ? "0" : f.ToString("R", CultureInfo.InvariantCulture);

            private static string Number(double d) => double.IsNaN(d) || double.IsInfinity(d) ? "0" : d.ToString("R", CultureInfo.InvariantCulture);
        }

        private static IEnumerable<KeyValuePair<string, object>> BuiltInMembers(object value)
        {
            switch (value)
            {
                case Rect r:
                    return new Dictionary<string, object> {{"x", r.x}, {"y", r.y}, {"width", r.width}, {"height", r.height}};
                case Bounds b:
                    return new Dictionary<string, object> {{"m_Center", b.center}, {"m_Extent", b.extents}};
                default:
                    return value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => new KeyValuePair<string, object>(f.Name, f.GetValue(value)));
            }
        }

        //================================= reading
        private static object ReadObjectInto(JsonElement element, object target, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            var type = target.GetType();
            if (type == typeof(Rect))
            {
                var r = (Rect) target;
                return new Rect(ReadFloat(element, "x", r.x), ReadFloat(element, "y", r.y), ReadFloat(element, "width", r.width), ReadFloat(element, "height", r.height));
            }
            if (type == typeof(Bounds))
            {
                var b = (Bounds) target;
                if (element.TryGetProperty("m_Center", out var c)) b.center = (Vector3) ReadObjectInto(c, b.center, depth + 1);
                if (element.TryGetProperty("m_Extent", out var e)) b.extents = (Vector3) ReadObjectInto(e, b.extents, depth + 1);
                return b;
            }
            IEnumerable<FieldInfo> fields = IsBuiltInStruct(type) ? type.GetFields(BindingFlags.Instance | BindingFlags.Public) : SerializedFields(type);
            foreach (var field in fields)
            {
                if (!element.TryGetProperty(field.Name, out var property)) continue;
                var current = field.GetValue(target);
                if (!TryRead(property, field.FieldType, current, depth + 1, out var value)) continue;
                field.SetValue(target, value);
            }
            if (target is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
            return target;
        }

        private static float ReadFloat(JsonElement element, string name, float fallback) =>
            element.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.Number ? p.GetSingle() : fallback;

        private static bool TryRead(JsonElement element, Type type, object current, int depth, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                {
                    if (element.ValueKind == JsonValueKind.String) value = element.GetString();
                    else if (element.ValueKind == JsonValueKind.Null) value = null;
                    else value = element.GetRawText();
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False) value = element.GetBoolean();
                    else if (element.ValueKind == JsonValueKind.Number) value = element.GetDouble() != 0;
                    else return false;
                    return true;
                }
                if (type.IsEnum)
                {
                    if (element.ValueKind == JsonValueKind.Number) value = Enum.ToObject(type, element.GetInt64());
                    else if (element.ValueKind == JsonValueKind.String && Enum.TryParse(type, element.GetString(), out var parsed)) value = parsed;
                    else return false;
                    return true;
                }
                if (type.IsPrimitive)
                {
                    if (element.ValueKind == JsonValueKind.Number)
                    {
                        if (type == typeof(float)) value = element.GetSingle();
                        else if (type == typeof(double)) value = element.GetDouble();
                        else if (type == typeof(ulong)) value = element.TryGetUInt64(out var u) ? u : (ulong) element.GetDouble();
                        else if (type == typeof(char)) value = (char) element.GetInt32();
                        else value = Convert.ChangeType(element.TryGetInt64(out var l) ? l : (long) element.GetDouble(), type, CultureInfo.InvariantCulture);
                        return true;
                    }
                    if (element.ValueKind == JsonValueKind.String && type == typeof(char))
                    {
                        var s = element.GetString();
                        value = string.IsNullOrEmpty(s) ? '\0' : s[0];
                        return true;
                    }
                    if (element.ValueKind == JsonValueKind.String)
                    {
                        value = Convert.ChangeType(element.GetString(), type, CultureInfo.InvariantCulture);
                        return true;
                    }
                    return false;
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty("instanceID", out var id) || id.ValueKind != JsonValueKind.Number) return false;
                    var found = Object.FindByInstanceIdInternal(id.GetInt32());
                    value = found != null && type.IsInstanceOfType(found) ? found : null;
                    return true;
                }
                if (IsCollection(type))
                {
                    if (element.ValueKind != JsonValueKind.Array) return false;
                    var elementType = ElementType(type);
                    var list = (IList) Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                    foreach (var item in element.EnumerateArray())
                    {
                        var start = elementType.IsValueType || elementType == typeof(string) || typeof(Object).IsAssignableFrom(elementType) || IsCollection(elementType)
                            ? (elementType.IsValueType ? Activator.CreateInstance(elementType) : null)
                            : CreateInstance(elementType);
                        list.Add(TryRead(item, elementType, start, depth, out var itemValue) ? itemValue : start);
                    }
                    if (!type.IsArray) return (value = list) != null;
                    var array = Array.CreateInstance(elementType, list.Count);
                    list.CopyTo(array, 0);
                    value = array;
                    return true;
                }
                if (element.ValueKind != JsonValueKind.Object) return false;
                if (depth > MaxDepth) return false;
                var target = current ?? CreateInstance(type);
                value = ReadObjectInto(element, target, depth);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is InvalidOperationException)
            {
                return false;
            }
        }
    }
}
