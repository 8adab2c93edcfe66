// Stands in for UnityEditor.Editor and PropertyDrawer: inspectors of components and drawers of their fields.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStub;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class Editor : ScriptableObject
    {
        private Object[] targetObjects = new Object[0];
        private SerializedObject serialized;

        public Object target
        {
            get => targetObjects.Length > 0 ? targetObjects[0] : null;
            set
            {
                targetObjects = value == null ? new Object[0] : new[] {value};
                serialized = null;
            }
        }

        public Object[] targets => targetObjects;

        /// <summary>
        /// Built from the first target only, unlike Unity, where the serialized object spans all
        /// targets for multi-object editing.
        /// </summary>
        public SerializedObject serializedObject => serialized ??= target == null ? null : new SerializedObject(target);

        internal void SetTargets(Object[] objects)
        {
            targetObjects = objects ?? new Object[0];
            serialized = null;
        }

        public virtual void OnInspectorGUI()
        {
            DrawDefaultInspector();
        }

        /// <summary>
        /// Empty in this stub, so nothing is redrawn on request; in Unity it queues a repaint of
        /// the inspector.
        /// </summary>
        public void Repaint()
        {
        }

        /// <summary>a field for every serialized field of the target (public or [SerializeField], not [HideInInspector]), with property drawers</summary>
        public bool DrawDefaultInspector()
        {
            var so = serializedObject;
            if (so == null) return false;
            so.Update();
            GUI.changed = false;
            foreach (var field in SerializedFields(target.GetType()))
            {
                var property = so.FindProperty(field.Name);
                if (property == null) continue;
                EditorGUILayout.PropertyField(property, true);
            }

            so.ApplyModifiedProperties();
            return GUI.changed;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            var chain = new System.Collections.Generic.List<Type>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Component) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsNotSerialized
                            && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                            && f.GetCustomAttribute<HideInInspector>() == null)
                .ToArray();
        }

        public static Editor CreateEditor(Object targetObject) => CreateEditor(new[] {targetObject}, null);

        public static Editor CreateEditor(Object targetObject, Type editorType) => CreateEditor(new[] {targetObject}, editorType);

        public static Editor CreateEditor(Object[] targetObjects) => CreateEditor(targetObjects, null);

        /// <summary>an editor of the given type, else the [CustomEditor] for the target's type, else the default inspector</summary>
        public static Editor CreateEditor(Object[] targetObjects, Type editorType)
        {
            if (targetObjects == null || targetObjects.Length == 0 || targetObjects[0] == null) return null;
            editorType ??= EditorTypeFor(targetObjects[0].GetType()) ?? typeof(Editor);
            return (Editor) CreateInstance(editorType, e => ((Editor) e).SetTargets(targetObjects));
        }

        /// <summary>the [CustomEditor] class for an inspected type: its own, else the nearest base type's whose editor is for child classes too</summary>
        internal static Type EditorTypeFor(Type inspected)
        {
            var candidates = HostTypes.All()
                .Where(t => typeof(Editor).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetCustomAttributes(typeof(CustomEditor), false).Cast<CustomEditor>().Select(a => (editor: t, attribute: a)))
                .ToList();
            for (var type = inspected; type != null; type = type.BaseType)
            {
                foreach (var (editor, attribute) in candidates)
                {
                    if (attribute.InspectedType != type) continue;
                    if (type == inspected || attribute.EditorForChildClasses) return editor;
                }
            }

            return null;
        }
    }

    public abstract class GUIDrawer
    {
    }

    public abstract class PropertyDrawer : GUIDrawer
    {
        private FieldInfo drawnField;

        public FieldInfo fieldInfo => drawnField;

        public PropertyAttribute attribute => drawnField?.GetCustomAttributes(typeof(PropertyAttribute), true).Cast<PropertyAttribute>().FirstOrDefault();

        internal void SetField(FieldInfo fieldInfo)
        {
            drawnField = fieldInfo;
        }

        public virtual void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            EditorGUI.LabelField(position, label, new GUIContent("No GUI Implemented"));
        }

        public virtual float GetPropertyHeight(SerializedProperty property, GUIContent label) => EditorGUIUtility.singleLineHeight;

    }
}
