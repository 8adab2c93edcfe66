// Stands in for UnityEditor.SerializedProperty: one serialized field (or array element) of a SerializedObject's targets, read and written live through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class SerializedProperty
    {
        private enum StepKind
        {
            Field,
            Element,
            Size
        }

        private struct Step
        {
            public StepKind Kind;
            public string Name;
            public int Index;
        }

        private readonly SerializedObject owner;
        private string path;
        private Step[] steps;

        // what the path leads to, worked out from the declared field types
        private Type valueType;
        private FieldInfo lastField;
        private bool valid;

        internal SerializedProperty(SerializedObject owner, string path)
        {
            this.owner = owner;
            SetPath(path);
        }

        internal bool IsValid => valid;

        /// <summary>the last field of the path (an element's: its list's)</summary>
        internal FieldInfo LastField => lastField;

        private void SetPath(string newPath)
        {
            path = newPath ?? "";
            steps = Parse(path);
            Describe();
        }

        private static Step[] Parse(string path)
        {
            var result = new List<Step>();
            if (path.Length == 0) return result.ToArray();
            var parts = path.Split('.');
            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                if (part == "Array" && i + 1 < parts.Length)
                {
                    var next = parts[++i];
                    if (next == "size")
                    {
                        result.Add(new Step {Kind = StepKind.Size, Name = "size"});
                    }
                    else if (next.StartsWith("data[", StringComparison.Ordinal) && next.EndsWith("]", StringComparison.Ordinal))
                    {
                        var index = int.Parse(next.Substring(5, next.Length - 6), CultureInfo.InvariantCulture);
                        result.Add(new Step {Kind = StepKind.Element, Name = next, Index = index});
                    }
                    else
                    {
                        return null;
                    }
                    continue;
                }
                result.Add(new Step {Kind = StepKind.Field, Name = part});
            }
            return result.ToArray();
        }

        private void Describe()
        {
            valid = steps != null;
            valueType = owner.targetObject.GetType();
            lastField = null;
            if (!valid) return;
            object current = owner.targetObject;
            foreach (var step in steps)
            {
                switch (step.Kind)
                {
                    case StepKind.Field:
                        var field = AssetSerialization.FindField(current?.GetType() ?? valueType, step.Name);
                        if (field == null)
                        {
                            valid = false;
                            return;
                        }
                        lastField = field;
                        valueType = field.FieldType;
                        current = current == null ? null : field.GetValue(current);
                        break;
                    case StepKind.Element:
                    case StepKind.Size:
                        var element = AssetSerialization.ElementType(valueType);
                        if (element == null)
                        {
                            valid = false;
                            return;
                        }
                        if (step.Kind == StepKind.Size)
                        {
                            valueType = typeof(int);
                            current = null;
                        }
                        else
                        {
                            valueType = element;
                            var list = current as IList;
                            current = list != null && step.Index < list.Count ? list[step.Index] : null;
                        }
                        break;
                }
            }
        }

        // ================================================================== identity

        public SerializedObject serializedObject => owner;

        public string propertyPath => path;

        public string name
        {
            get
            {
                if (steps == null || steps.Length == 0) return "";
                var last = steps[steps.Length - 1];
                return last.Name;
            }
        }

        public string displayName
        {
            get
            {
                if (steps == null || steps.Length == 0) return "";
                var last = steps[steps.Length - 1];
                if (last.Kind == StepKind.Element) return "Element " + last.Index.ToString(CultureInfo.InvariantCulture);
                if (last.Kind == StepKind.Size) return "Size";
                return PropertyNames.NicifyVariableName(last.Name);
            }
        }

        public string tooltip => lastField?.GetCustomAttribute<TooltipAttribute>()?.tooltip ?? "";

        public int depth => steps == null ? -1 : steps.Count(s => s.Kind != StepKind.Size) - 1;

        /// <summary>
        /// Always true in this stub, whereas Unity reports false when the property's object cannot
        /// be edited.
        /// </summary>
        public bool editable => true;

        public bool isExpanded
        {
            get => owner.Expanded.TryGetValue(path, out var expanded) && expanded;
            set => owner.Expanded[path] = value;
        }

        public bool isArray => valid && steps.Length > 0 && steps[steps.Length - 1].Kind != StepKind.Size && AssetSerialization.ElementType(valueType) != null;

        public bool hasChildren => propertyType == SerializedPropertyType.Generic && !isArray && AssetSerialization.Fields(valueType).Length > 0 || isArray;

        public bool hasMultipleDifferentValues
        {
            get
            {
                var targets = owner.targetObjects;
                if (targets.Length < 2) return false;
                var first = Read(targets[0]);
                return targets.Skip(1).Any(t => !Equals(first, Read(t)));
            }
        }

        public SerializedPropertyType propertyType
        {
            get
            {
                if (steps != null && steps.Length > 0 && steps[steps.Length - 1].Kind == StepKind.Size) return SerializedPropertyType.ArraySize;
                var t = valueType;
                if (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t == typeof(sbyte) || t == typeof(uint) || t == typeof(ushort) || t == typeof(ulong))
                    return SerializedPropertyType.Integer;
                if (t == typeof(bool)) return SerializedPropertyType.Boolean;
                if (t == typeof(float) || t == typeof(double)) return SerializedPropertyType.Float;
                if (t == typeof(string)) return SerializedPropertyType.String;
                if (t == typeof(char)) return SerializedPropertyType.Character;
                if (t.IsEnum) return SerializedPropertyType.Enum;
                if (typeof(Object).IsAssignableFrom(t)) return SerializedPropertyType.ObjectReference;
                if (t == typeof(Color) || t == typeof(Color32)) return SerializedPropertyType.Color;
                if (t == typeof(Vector2)) return SerializedPropertyType.Vector2;
                if (t == typeof(Vector3)) return SerializedPropertyType.Vector3;
                if (t == typeof(Vector4)) return SerializedPropertyType.Vector4;
                if (t == typeof(Vector2Int)) return SerializedPropertyType.Vector2Int;
                if (t == typeof(Vector3Int)) return SerializedPropertyType.Vector3Int;
                if (t == typeof(Rect)) return SerializedPropertyType.Rect;
                if (t == typeof(Bounds)) return SerializedPropertyType.Bounds;
                if (t == typeof(Quaternion)) return SerializedPropertyType.Quaternion;
                if (t == typeof(AnimationCurve)) return SerializedPropertyType.AnimationCurve;
                if (t == typeof(Gradient)) return SerializedPropertyType.Gradient;
                return SerializedPropertyType.Generic;
            }
        }

        /// <summary>The engine's type name: "int", "float", "string", "bool", "Enum", "PPtr&lt;$Type&gt;", "vector" for arrays, else the class name.</summary>
        public string type
        {
            get
            {
                if (isArray) return "vector";
                switch (propertyType)
                {
                    case SerializedPropertyType.Integer:
                    case SerializedPropertyType.ArraySize:
                        return valueType == typeof(long) ? "long" : "int";
                    case SerializedPropertyType.Boolean:
                        return "bool";
                    case SerializedPropertyType.Float:
                        return valueType == typeof(double) ? "double" : "float";
                    case SerializedPropertyType.String:
                        return "string";
                    case SerializedPropertyType.Character:
                        return "char";
                    case SerializedPropertyType.Enum:
                        return "Enum";
                    case SerializedPropertyType.ObjectReference:
                        return "PPtr<$" + valueType.Name + ">";
                    default:
                        return valueType.Name;
                }
            }
        }

        public string arrayElementType
        {
            get
            {
                var element = AssetSerialization.ElementType(valueType);
                return element == null ? "" : element.Name;
            }
        }

        // ================================================================== live values

        private object Read(object root)
        {
            object current = root;
            foreach (var step in steps)
            {
                current = Get(current, step);
                if (current == null) return null;
            }
            return current;
        }

        private static object Get(object container, Step step)
        {
            if (container == null) return null;
            switch (step.Kind)
            {
                case StepKind.Field:
                    return AssetSerialization.FindField(container.GetType(), step.Name)?.GetValue(container);
                case StepKind.Element:
                    var list = container as IList;
                    return list != null && step.Index >= 0 && step.Index < list.Count ? list[step.Index] : null;
                default:
                    return (container as IList)?.Count ?? 0;
            }
        }

        private static Type TypeAt(object container, Step step)
        {
            if (step.Kind == StepKind.Field) return AssetSerialization.FindField(container.GetType(), step.Name)?.FieldType;
            if (step.Kind == StepKind.Element) return AssetSerialization.ElementType(container.GetType());
            return typeof(int);
        }

        private static void Assign(object container, Step step, object value)
        {
            switch (step.Kind)
            {
                case StepKind.Field:
                    AssetSerialization.FindField(container.GetType(), step.Name)?.SetValue(container, value);
                    break;
                case StepKind.Element:
                    var list = (IList) container;
                    if (step.Index >= 0 && step.Index < list.Count) list[step.Index] = value;
                    break;
            }
        }

        /// <summary>Sets the value at steps[i..] under container; returns the container (a boxed struct comes back changed).</summary>
        private static object SetAt(object container, Step[] path, int i, object value)
        {
            var step = path[i];
            if (i == path.Length - 1)
            {
                Assign(container, step, value);
                return container;
            }
            var child = Get(container, step);
            var wasNull = child == null;
            if (wasNull)
            {
                var childType = TypeAt(container, step);
                child = childType == null ? null : AssetSerialization.NewValue(childType);
                if (child == null) return container;
            }
            var newChild = SetAt(child, path, i + 1, value);
            if (wasNull || newChild.GetType().IsValueType || !ReferenceEquals(newChild, child)) Assign(container, step, newChild);
            return container;
        }

        private object Value => valid ? Read(owner.targetObject) : null;

        private void Write(object value)
        {
            if (!valid || steps.Length == 0) return;
            if (steps[steps.Length - 1].Kind == StepKind.Size)
            {
                arraySize = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                return;
            }
            foreach (var target in owner.targetObjects)
            {
                if (Equals(Read(target), value)) continue;
                SetAt(target, steps, 0, value);
                owner.MarkModified();
            }
        }

        private object Convert(object value)
        {
            var t = valueType;
            if (t.IsEnum) return Enum.ToObject(t, value);
            if (t.IsPrimitive) return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            return value;
        }

        public int intValue
        {
            get
            {
                var value = Value;
                return value == null ? 0 : unchecked((int) System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            set => Write(Convert(value));
        }

        public long longValue
        {
            get
            {
                var value = Value;
                return value == null ? 0 : System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            set => Write(Convert(value));
        }

        public bool boolValue
        {
            get => Value is bool b && b;
            set => Write(value);
        }

        public float floatValue
        {
            get
            {
                var value = Value;
                return value == null ? 0 : System.Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            set => Write(Convert(value));
        }

        public double doubleValue
        {
            get
            {
                var value = Value;
                return value == null ? 0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            set => Write(Convert(value));
        }

        public string stringValue
        {
            get
            {
                var value = Value;
                return value is char c ? c.ToString() : value as string ?? "";
            }
            set
            {
                if (valueType == typeof(char)) Write(string.IsNullOrEmpty(value) ? '\0' : value[0]);
                else Write(value);
            }
        }

        public Color colorValue
        {
            get => Value is Color c ? c : Value is Color32 c32 ? (Color) c32 : default;
            set => Write(valueType == typeof(Color32) ? (object) (Color32) value : value);
        }

        public Vector2 vector2Value
        {
            get => Value is Vector2 v ? v : default;
            set => Write(value);
        }

        public Vector3 vector3Value
        {
            get => Value is Vector3 v ? v : default;
            set => Write(value);
        }

        public Vector4 vector4Value
        {
            get => Value is Vector4 v ? v : default;
            set => Write(value);
        }

        public Rect rectValue
        {
            get => Value is Rect r ? r : default;
            set => Write(value);
        }

        public Object objectReferenceValue
        {
            get => Value as Object;
            set
            {
                if (value != null && !valueType.IsInstanceOfType(value)) return;
                Write(value);
            }
        }

        /// <summary>
        /// Read-only in this stub, while Unity's objectReferenceInstanceIDValue also has a setter.
        /// </summary>
        public int objectReferenceInstanceIDValue => objectReferenceValue == null ? 0 : objectReferenceValue.GetInstanceID();

        private FieldInfo[] EnumFields => valueType.IsEnum ? valueType.GetFields(BindingFlags.Public | BindingFlags.Static) : new FieldInfo[0];

        public string[] enumNames => EnumFields.Select(f => f.Name).ToArray();

        public string[] enumDisplayNames => EnumFields.Select(f => PropertyNames.NicifyVariableName(f.Name)).ToArray();

        /// <summary>Index of the value among the enum's names in declaration order (-1 when the value has no name).</summary>
        public int enumValueIndex
        {
            get
            {
                var value = Value;
                if (value == null) return -1;
                var fields = EnumFields;
                for (var i = 0; i < fields.Length; i++)
                {
                    if (Equals(fields[i].GetValue(null), value)) return i;
                }
                return -1;
            }
            set
            {
                var fields = EnumFields;
                if (value < 0 || value >= fields.Length) return;
                Write(fields[value].GetValue(null));
            }
        }

        public int enumValueFlag
        {
            get => intValue;
            set => intValue = value;
        }

        // ================================================================== arrays

        private string CollectionPath => steps.Length > 0 && steps[steps.Length - 1].Kind == StepKind.Size ? path.Substring(0, path.Length - ".Array.size".Length) : path;

        private Type ElementType => AssetSerialization.ElementType(valueType);

        public int arraySize
        {
            get
            {
                if (steps.Length > 0 && steps[steps.Length - 1].Kind == StepKind.Size) return intValue;
                return Value is IList list ? list.Count : 0;
            }
            set
            {
                if (steps.Length > 0 && steps[steps.Length - 1].Kind == StepKind.Size)
                {
                    var collection = owner.FindProperty(CollectionPath);
                    if (collection != null) collection.arraySize = value;
                    return;
                }
                var element = ElementType;
                if (element == null || value < 0) return;
                foreach (var target in owner.targetObjects)
                {
                    var items = CurrentItems(target);
                    if (items.Count == value) continue;
                    while (items.Count > value) items.RemoveAt(items.Count - 1);
                    while (items.Count < value) items.Add(NewElement(element, items.Count > 0 ? items[items.Count - 1] : null));
                    SetAt(target, steps, 0, AssetSerialization.MakeCollection(valueType, element, items));
                    owner.MarkModified();
                }
            }
        }

        private List<object> CurrentItems(object target)
        {
            var items = new List<object>();
            if (Read(target) is IList list)
            {
                foreach (var item in list) items.Add(item);
            }
            return items;
        }

        /// <summary>A new element copies the one before it, as the engine does; the first is a new value.</summary>
        private static object NewElement(Type element, object previous)
        {
            if (previous == null) return AssetSerialization.NewValue(element);
            if (element.IsValueType || element == typeof(string) || typeof(Object).IsAssignableFrom(element)) return previous;
            var copy = AssetSerialization.NewValue(element);
            if (copy == null) return null;
            AssetSerialization.ReadFields(copy, AssetSerialization.WriteFields(previous, null), null);
            return copy;
        }

        public SerializedProperty GetArrayElementAtIndex(int index)
        {
            if (!isArray) throw new InvalidOperationException("Property " + path + " is not an array");
            return new SerializedProperty(owner, path + ".Array.data[" + index.ToString(CultureInfo.InvariantCulture) + "]");
        }

        public void InsertArrayElementAtIndex(int index)
        {
            var element = ElementType;
            if (element == null) return;
            foreach (var target in owner.targetObjects)
            {
                var items = CurrentItems(target);
                if (index < 0 || index > items.Count) continue;
                var source = index < items.Count ? items[index] : items.Count > 0 ? items[items.Count - 1] : null;
                items.Insert(index, NewElement(element, source));
                SetAt(target, steps, 0, AssetSerialization.MakeCollection(valueType, element, items));
                owner.MarkModified();
            }
        }

        public void DeleteArrayElementAtIndex(int index)
        {
            var element = ElementType;
            if (element == null) return;
            foreach (var target in owner.targetObjects)
            {
                var items = CurrentItems(target);
                if (index < 0 || index >= items.Count) continue;
                items.RemoveAt(index);
                SetAt(target, steps, 0, AssetSerialization.MakeCollection(valueType, element, items));
                owner.MarkModified();
            }
        }

        public void ClearArray() => arraySize = 0;

        public bool MoveArrayElement(int srcIndex, int dstIndex)
        {
            var element = ElementType;
            if (element == null) return false;
            foreach (var target in owner.targetObjects)
            {
                var items = CurrentItems(target);
                if (srcIndex < 0 || srcIndex >= items.Count || dstIndex < 0 || dstIndex >= items.Count) return false;
                var item = items[srcIndex];
                items.RemoveAt(srcIndex);
                items.Insert(dstIndex, item);
                SetAt(target, steps, 0, AssetSerialization.MakeCollection(valueType, element, items));
                owner.MarkModified();
            }
            return true;
        }

        // ================================================================== navigation

        public SerializedProperty FindPropertyRelative(string relativePropertyPath)
        {
            var property = new SerializedProperty(owner, path.Length == 0 ? relativePropertyPath : path + "." + relativePropertyPath);
            return property.valid ? property : null;
        }

        public SerializedProperty Copy() => new SerializedProperty(owner, path);

        /// <summary>Moves to the next property: into the children of a nested class when enterChildren, else to the next sibling or the parent's next.</summary>
        public bool Next(bool enterChildren) => Move(enterChildren, false);

        /// <summary>As Next, skipping fields with [HideInInspector].</summary>
        public bool NextVisible(bool enterChildren) => Move(enterChildren, true);

        private bool Move(bool enterChildren, bool visibleOnly)
        {
            if (!valid) return false;
            // Only a nested class is entered here; in Unity, Next(true) on an array property also
            // steps into its Array, size and data children.
            if (steps.Length == 0 || enterChildren && !isArray && propertyType == SerializedPropertyType.Generic)
            {
                var first = Children(steps.Length == 0 ? owner.targetObject.GetType() : Value?.GetType() ?? valueType, visibleOnly).FirstOrDefault();
                if (first != null)
                {
                    SetPath(path.Length == 0 ? first.Name : path + "." + first.Name);
                    return true;
                }
                if (steps.Length == 0) return false;
            }
            // next sibling, climbing up through parents
            var current = path;
            while (current.Length > 0)
            {
                var dot = current.LastIndexOf('.');
                var parentPath = dot < 0 ? "" : current.Substring(0, dot);
                var fieldName = dot < 0 ? current : current.Substring(dot + 1);
                // an array element's siblings are not walked: arrays are leaves here
                if (parentPath.EndsWith(".Array", StringComparison.Ordinal) || fieldName.StartsWith("data[", StringComparison.Ordinal))
                {
                    current = parentPath.EndsWith(".Array", StringComparison.Ordinal) ? parentPath.Substring(0, parentPath.Length - 6) : parentPath;
                    continue;
                }
                var parentType = parentPath.Length == 0 ? owner.targetObject.GetType() : new SerializedProperty(owner, parentPath).Value?.GetType() ?? new SerializedProperty(owner, parentPath).valueType;
                var siblings = Children(parentType, visibleOnly);
                var index = siblings.FindIndex(f => f.Name == fieldName);
                if (index >= 0 && index + 1 < siblings.Count)
                {
                    SetPath(parentPath.Length == 0 ? siblings[index + 1].Name : parentPath + "." + siblings[index + 1].Name);
                    return true;
                }
                current = parentPath;
            }
            return false;
        }

        private static List<FieldInfo> Children(Type type, bool visibleOnly) =>
            AssetSerialization.Fields(type).Where(f => !visibleOnly || !f.IsDefined(typeof(HideInInspector), true)).ToList();

        public override string ToString() => path;
    }

    /// <summary>Display names made from field names, as the engine's inspector shows them.</summary>
    internal static class PropertyNames
    {
        /// <summary>"m_myField" / "_myField" / "myField" -> "My Field"; "kConstant" -> "Constant".</summary>
        public static string NicifyVariableName(string name)
        {
            if (string.IsNullOrEmpty(name)) return "";
            if (name.StartsWith("m_", StringComparison.Ordinal)) name = name.Substring(2);
            else if (name.StartsWith("_", StringComparison.Ordinal)) name = name.Substring(1);
            else if (name.Length > 1 && name[0] == 'k' && char.IsUpper(name[1])) name = name.Substring(1);
            var b = new StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (i == 0)
                {
                    b.Append(char.ToUpperInvariant(c));
                    continue;
                }
                var previous = name[i - 1];
                var nextIsLower = i + 1 < name.Length && char.IsLower(name[i + 1]);
                if (char.IsUpper(c) && (char.IsLower(previous) || char.IsDigit(previous) || char.IsUpper(previous) && nextIsLower)) b.Append(' ');
                else if (char.IsDigit(c) && char.IsLetter(previous)) b.Append(' ');
                if (c == '_')
                {
                    b.Append(' ');
                    continue;
                }
                b.Append(c);
            }
            return b.ToString().Trim();
        }
    }
}
