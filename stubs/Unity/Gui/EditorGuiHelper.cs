// Stands in for the editor's field machinery shared by EditorGUI and EditorGUILayout: value formats, change checks, property drawers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStub
{
    internal static class EditorGUIHelper
    {
        internal static readonly Stack<bool> ChangeChecks = new Stack<bool>();

        internal static void ResetPass()
        {
            ChangeChecks.Clear();
        }

        //================================= formats
        internal static string Format(Color c) => "RGBA(" + Imgui.F(c.r) + ", " + Imgui.F(c.g) + ", " + Imgui.F(c.b) + ", " + Imgui.F(c.a) + ")";

        internal static string Format(params float[] values) => "(" + string.Join(", ", values.Select(Imgui.F)) + ")";

        internal static Color ColorValue(string label, Color value, Rect rect)
        {
            if (Imgui.Set(label, out var v))
            {
                if (ColorUtility.TryParseHtmlString(v, out var parsed)) value = parsed;
                else
                {
                    var parts = (v ?? "").Replace("RGBA", "").Trim('(', ')', ' ').Split(new[] {',', ' '}, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 3 || parts.Length == 4)
                    {
                        var f = Imgui.ParseFloats(label, string.Join(",", parts), parts.Length);
                        if (f != null) value = new Color(f[0], f[1], f[2], parts.Length == 4 ? f[3] : 1f);
                    }
                    else HostState.Fail("color field '" + label + "': '" + v + "' is neither #RRGGBB[AA] nor r,g,b[,a]");
                }
            }

            Imgui.Record("ColorField", label, Format(value), rect);
            return value;
        }

        internal static float[] Floats(string label, string kind, float[] values, Rect rect)
        {
            if (Imgui.Set(label, out var v))
            {
                var parsed = Imgui.ParseFloats(label, v, values.Length);
                if (parsed != null) values = parsed;
            }

            Imgui.Record(kind, label, Format(values), rect);
            return values;
        }

        internal static string ObjectText(Object obj)
        {
            if (obj == null) return "None";
            var path = AssetDatabase.GetAssetPath(obj);
            return string.IsNullOrEmpty(path) ? obj.name : path;
        }

        /// <summary>an object field: set by asset path (AssetDatabase.LoadAssetAtPath), else by the name of an object of the open scene; "None" clears it</summary>
        internal static Object ObjectValue(string label, Object value, Type type, bool allowSceneObjects, Rect rect)
        {
            type ??= typeof(Object);
            if (Imgui.Set(label, out var v))
            {
                if (string.IsNullOrEmpty(v) || v == "None" || v == "null") value = null;
                else
                {
                    var found = AssetDatabase.LoadAssetAtPath(v, type);
                    if (found == null && allowSceneObjects) found = Object.FindObjectsOfType(type, true).FirstOrDefault(o => o.name == v);
                    if (found == null) HostState.Fail("object field '" + label + "': no " + type.Name + " at '" + v + "'");
                    else value = found;
                }
            }

            Imgui.Record("ObjectField", label, ObjectText(value), rect);
            return value;
        }

        internal static void HelpBox(string message, MessageType type, Rect rect)
        {
            Imgui.Record("HelpBox", type.ToString(), message, rect);
        }

        //================================= serialized properties
        /// <summary>the field a serialized property stands for (the last field of its whole path: a field of a serialized class is that class's)</summary>
        internal static FieldInfo FieldOf(SerializedProperty property) => property?.serializedObject?.targetObject == null ? null : property.LastField;

        private static readonly Dictionary<Type, Type> drawerByType = new Dictionary<Type, Type>();
        private static List<KeyValuePair<CustomPropertyDrawer, Type>> drawers;

        /// <summary>the [CustomPropertyDrawer] class for a field type (its own, or a base type's when the drawer is for children too)</summary>
        internal static Type DrawerTypeFor(Type fieldType)
        {
            // Drawers are matched only by the field type and its base classes, whereas Unity also
            // picks a drawer by a PropertyAttribute on the field.
            if (fieldType == null) return null;
            if (drawerByType.TryGetValue(fieldType, out var cached)) return cached;
            if (drawers == null)
            {
                drawers = new List<KeyValuePair<CustomPropertyDrawer, Type>>();
                foreach (var type in HostTypes.All())
                {
                    if (!typeof(PropertyDrawer).IsAssignableFrom(type) || type.IsAbstract) continue;
                    foreach (CustomPropertyDrawer attribute in type.GetCustomAttributes(typeof(CustomPropertyDrawer), false)) drawers.Add(new KeyValuePair<CustomPropertyDrawer, Type>(attribute, type));
                }
            }

            Type result = null;
            foreach (var pair in drawers)
            {
                if (pair.Key.Type == fieldType) result = pair.Value;
            }

            if (result == null)
            {
                for (var baseType = fieldType.BaseType; baseType != null && result == null; baseType = baseType.BaseType)
                {
                    foreach (var pair in drawers)
                    {
                        if (pair.Key.Type == baseType && pair.Key.UseForChildren) result = pair.Value;
                    }
                }
            }

            drawerByType[fieldType] = result;
            return result;
        }

        private static readonly Dictionary<string, PropertyDrawer> drawerInstances = new Dictionary<string, PropertyDrawer>();

        internal static PropertyDrawer DrawerFor(SerializedProperty property)
        {
            var field = FieldOf(property);
            if (field == null) return null;
            var drawerType = DrawerTypeFor(field.FieldType);
            if (drawerType == null) return null;
            var key = drawerType.FullName + "|" + field.DeclaringType?.FullName + "." + field.Name;
            if (!drawerInstances.TryGetValue(key, out var drawer))
            {
                drawer = (PropertyDrawer) Activator.CreateInstance(drawerType, true);
                drawer.SetField(field);
                drawerInstances[key] = drawer;
            }

            return drawer;
        }

        internal static float PropertyHeight(SerializedProperty property, GUIContent label)
        {
            var drawer = DrawerFor(property);
            // A property without a drawer is always one line tall here, even an array or nested
            // class whose children get drawn; Unity adds the rows of an expanded property.
            return drawer != null ? drawer.GetPropertyHeight(property, label ?? new GUIContent(property.displayName)) : EditorGUIUtility.singleLineHeight;
        }

        /// <summary>draws a property: with its drawer if its field type has one, else a field by its type</summary>
        internal static bool PropertyField(Rect rect, SerializedProperty property, GUIContent label)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            label ??= new GUIContent(property.displayName);
            var drawer = DrawerFor(property);
            if (drawer != null)
            {
                HostState.Record("Property", label.Label, "");
                HostState.BeginGroup();
                try
                {
                    drawer.OnGUI(rect, property, label);
                }
                finally
                {
                    HostState.EndGroup();
                }

                return false;
            }

            var name = label.Label;
            switch (property.propertyType)
            {
                case SerializedPropertyType.Integer:
                    property.intValue = Imgui.Int(name, property.intValue, "IntField", rect);
                    break;
                case SerializedPropertyType.Boolean:
                    property.boolValue = Imgui.Toggle(name, property.boolValue, "Toggle", rect);
                    break;
                case SerializedPropertyType.Float:
                    property.floatValue = Imgui.Float(name, property.floatValue, "FloatField", rect);
                    break;
                case SerializedPropertyType.String:
                    property.stringValue = Imgui.Text(name, property.stringValue, "TextField", rect);
                    break;
                case SerializedPropertyType.Enum:
                    property.enumValueIndex = Imgui.Popup(name, property.enumValueIndex, property.enumDisplayNames, "EnumPopup", rect);
                    break;
                case SerializedPropertyType.Color:
                    property.colorValue = ColorValue(name, property.colorValue, rect);
                    break;
                case SerializedPropertyType.ObjectReference:
                    var field = FieldOf(property);
                    property.objectReferenceValue = ObjectValue(name, property.objectReferenceValue, field?.FieldType ?? typeof(Object), true, rect);
                    break;
                case SerializedPropertyType.Vector2:
                    var v2 = property.vector2Value;
                    var f2 = Floats(name, "Vector2Field", new[] {v2.x, v2.y}, rect);
                    property.vector2Value = new Vector2(f2[0], f2[1]);
                    break;
                case SerializedPropertyType.Vector3:
                    var v3 = property.vector3Value;
                    var f3 = Floats(name, "Vector3Field", new[] {v3.x, v3.y, v3.z}, rect);
                    property.vector3Value = new Vector3(f3[0], f3[1], f3[2]);
                    break;
                case SerializedPropertyType.Vector4:
                    var v4 = property.vector4Value;
                    var f4 = Floats(name, "Vector4Field", new[] {v4.x, v4.y, v4.z, v4.w}, rect);
                    property.vector4Value = new Vector4(f4[0], f4[1], f4[2], f4[3]);
                    break;
                case SerializedPropertyType.Rect:
                    var r = property.rectValue;
                    var fr = Floats(name, "RectField", new[] {r.x, r.y, r.width, r.height}, rect);
                    property.rectValue = new Rect(fr[0], fr[1], fr[2], fr[3]);
                    break;
                default:
                    // Property types not handled above that are neither arrays nor nested are only
                    // recorded by their type name and cannot be set; Unity has editors for more of
                    // them, such as curves and gradients.
                    if (property.isArray)
                    {
                        Imgui.Record("Array", name, property.arraySize.ToString(CultureInfo.InvariantCulture), rect);
                        HostState.BeginGroup();
                        for (var i = 0; i < property.arraySize; i++) PropertyField(rect, property.GetArrayElementAtIndex(i), new GUIContent("Element " + i));
                        HostState.EndGroup();
                    }
                    else if (property.hasChildren)
                    {
                        // Every visible child is drawn, with no foldout state, whereas Unity draws
                        // them only while the property is expanded.
                        Imgui.Record("Property", name, property.type, rect);
                        HostState.BeginGroup();
                        var child = property.Copy();
                        var end = property.depth;
                        if (child.NextVisible(true))
                        {
                            do
                            {
                                if (child.depth <= end) break;
                                PropertyField(rect, child.Copy(), null);
                            } while (child.NextVisible(false));
                        }

                        HostState.EndGroup();
                    }
                    else Imgui.Record("Property", name, property.propertyType.ToString(), rect);

                    break;
            }

            // The result is always false, unlike Unity's EditorGUI.PropertyField, which returns
            // true for an expanded property with children when its children are not included.
            return false;
        }
    }

    /// <summary>the types of the assemblies loaded in the process (editor classes are found by reflection)</summary>
    internal static class HostTypes
    {
        internal static IEnumerable<Type> All()
        {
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
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in types) yield return type;
            }
        }
    }
}
