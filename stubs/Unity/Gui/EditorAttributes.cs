// Stands in for UnityEditor's attributes: MenuItem, InitializeOnLoad(Method), CustomEditor, CustomPropertyDrawer, CanEditMultipleObjects, UnityEditor.Callbacks.
using System;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public string menuItem;
        public bool validate;
        public int priority;

        public MenuItem(string itemName) : this(itemName, false)
        {
        }

        public MenuItem(string itemName, bool isValidateFunction) : this(itemName, isValidateFunction, 1000)
        {
        }

        public MenuItem(string itemName, bool isValidateFunction, int priority)
        {
            menuItem = itemName;
            validate = isValidateFunction;
            this.priority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InitializeOnLoadAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CustomEditor : Attribute
    {
        internal readonly Type InspectedType;
        internal readonly bool EditorForChildClasses;

        public CustomEditor(Type inspectedType) : this(inspectedType, false)
        {
        }

        public CustomEditor(Type inspectedType, bool editorForChildClasses)
        {
            InspectedType = inspectedType;
            EditorForChildClasses = editorForChildClasses;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CustomPropertyDrawer : Attribute
    {
        internal readonly Type Type;
        internal readonly bool UseForChildren;

        public CustomPropertyDrawer(Type type) : this(type, false)
        {
        }

        public CustomPropertyDrawer(Type type, bool useForChildren)
        {
            Type = type;
            UseForChildren = useForChildren;
        }
    }
}

namespace UnityEditor.Callbacks
{
    /// <summary>the host runs these after loading the parts, as the editor does after a script reload</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DidReloadScripts : Attribute
    {
        public DidReloadScripts()
        {
        }

        /// <summary>
        /// The order is dropped in this stub, unlike Unity, which runs these callbacks sorted by
        /// it.
        /// </summary>
        public DidReloadScripts(int callbackOrder)
        {
        }
    }
}
