// Stands in for UnityEditor.Selection: the objects selected in the editor (scene objects or assets).
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class Selection
    {
        private static Object[] selected = new Object[0];

        /// <summary>Raised after the selection changes.</summary>
        public static Action selectionChanged;

        public static Object[] objects
        {
            get => selected.Where(o => o).ToArray();
            set
            {
                var next = (value ?? new Object[0]).Where(o => o).Distinct().ToArray();
                if (next.SequenceEqual(selected)) return;
                selected = next;
                selectionChanged?.Invoke();
            }
        }

        public static Object activeObject
        {
            get => objects.FirstOrDefault();
            set => objects = value == null ? new Object[0] : new[] {value};
        }

        public static GameObject activeGameObject
        {
            get => activeObject as GameObject;
            set => activeObject = value;
        }

        /// <summary>
        /// This stub has no setter. Unity also lets the active object be set by instance ID.
        /// </summary>
        public static int activeInstanceID
        {
            get
            {
                var active = activeObject;
                return active == null ? 0 : active.GetInstanceID();
            }
        }

        public static GameObject[] gameObjects => objects.OfType<GameObject>().ToArray();

        public static bool Contains(Object obj) => obj != null && objects.Any(o => ReferenceEquals(o, obj));

        public static bool Contains(int instanceID) => objects.Any(o => o.GetInstanceID() == instanceID);
    }
}
