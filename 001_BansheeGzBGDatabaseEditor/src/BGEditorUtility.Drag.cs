using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Drag and drop of Unity objects onto and from rects.
    /// </summary>
    public static partial class BGEditorUtility
    {
        /// <summary>
        /// Makes the rect a drop target for one Unity object: the first dragged object is passed to
        /// the action when it is dropped on the rect.
        /// </summary>
        public static void DragArea(Rect rect, Action<Object> onDrop)
        {
            DragArea<Object>(rect, onDrop);
        }

        /// <summary>
        /// Makes the rect a drop target for one object of type T: the first dragged object of that
        /// type is passed to the action when it is dropped on the rect.
        /// </summary>
        public static void DragArea<T>(Rect rect, Action<T> onDrop) where T : Object
        {
            DragAreaMulti<T>(rect, list => onDrop(list[0]));
        }

        /// <summary>
        /// Makes the rect a drop target for Unity objects: the dragged objects are passed to the
        /// action when they are dropped on the rect.
        /// </summary>
        public static void DragAreaMulti(Rect rect, Action<List<Object>> onDrop)
        {
            DragAreaMulti<Object>(rect, onDrop);
        }

        /// <summary>
        /// Makes the rect a drop target for objects of type T: the dragged objects of that type are
        /// passed to the action when they are dropped on the rect. Other objects are ignored; a drag
        /// without any object of the type is rejected.
        /// </summary>
        public static void DragAreaMulti<T>(Rect rect, Action<List<T>> onDrop) where T : Object
        {
            var current = Event.current;
            if (current == null) return;
            if (current.type != EventType.DragUpdated && current.type != EventType.DragPerform) return;
            if (!rect.Contains(current.mousePosition)) return;

            var objects = new List<T>();
            var references = DragAndDrop.objectReferences;
            if (references != null)
                foreach (var reference in references)
                    if (reference is T typed)
                        objects.Add(typed);

            DragAndDrop.visualMode = objects.Count == 0 ? DragAndDropVisualMode.Rejected : DragAndDropVisualMode.Copy;
            if (current.type == EventType.DragPerform && objects.Count > 0)
            {
                DragAndDrop.AcceptDrag();
                current.Use();
                onDrop(objects);
                return;
            }

            current.Use();
        }

        /// <summary>
        /// Starts dragging the object when the mouse is dragged inside the rect.
        /// </summary>
        public static void DragStart(Rect rect, Object obj)
        {
            var current = Event.current;
            if (obj == null || current == null) return;
            if (current.type != EventType.MouseDrag || !rect.Contains(current.mousePosition)) return;

            DragAndDrop.PrepareStartDrag();
            DragAndDrop.objectReferences = new[] {obj};
            DragAndDrop.StartDrag(obj.name);
            current.Use();
        }
    }
}
