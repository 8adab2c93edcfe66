// Stands in for UnityEditor.Undo: the host keeps no undo history, so recording does nothing and changes stay as made.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class Undo
    {
        /// <summary>The engine would snapshot the object for undo; there is no undo history here, the change that follows is kept.</summary>
        public static void RecordObject(Object objectToUndo, string name)
        {
        }

        public static void RecordObjects(Object[] objectsToUndo, string name)
        {
        }

        public static T AddComponent<T>(GameObject gameObject) where T : Component => gameObject.AddComponent<T>();

        public static Component AddComponent(GameObject gameObject, Type type) => gameObject.AddComponent(type);
    }
}
