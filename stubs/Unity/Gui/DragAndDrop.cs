// Stands in for UnityEditor.DragAndDrop and DragAndDropVisualMode: the drag in progress (the host starts none by itself).
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    public enum DragAndDropVisualMode
    {
        None = 0,
        Copy = 1,
        Link = 2,
        Move = 16,
        Generic = 4,
        Rejected = 32
    }

    public class DragAndDrop
    {
        private static readonly Dictionary<string, object> genericData = new Dictionary<string, object>();

        public static DragAndDropVisualMode visualMode { get; set; }
        public static Object[] objectReferences { get; set; } = new Object[0];
        public static string[] paths { get; set; } = new string[0];

        public static void PrepareStartDrag()
        {
            genericData.Clear();
            objectReferences = new Object[0];
            paths = new string[0];
            visualMode = DragAndDropVisualMode.None;
        }

        /// <summary>
        /// Empty in this stub, so no drag begins; in Unity it starts a drag with the prepared data.
        /// </summary>
        public static void StartDrag(string title)
        {
        }

        public static void SetGenericData(string type, object data)
        {
            genericData[type] = data;
        }

        public static object GetGenericData(string type) => genericData.TryGetValue(type, out var data) ? data : null;

        public static void AcceptDrag()
        {
        }
    }
}
