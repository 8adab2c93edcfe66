/*
 * Moves a BGEntity between editor controls with Unity's DragAndDrop, storing it as generic data
 * under one key. StartDrag begins the drag. Button draws a button whose rectangle is also a drop
 * target, and DragArea hands a dropped entity to the caller's callback. The static `active` flag
 * is set by StartDrag and cleared on a drop or DragExited. While the flag is false, DragArea
 * ignores every event, so only drags begun through StartDrag are handled.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGEntityDragNDrop
    {
        private const string Key = "entity";
        private static bool active;

        public static void StartDrag(BGEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            active = true;
            DragAndDrop.PrepareStartDrag();
            DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
            DragAndDrop.SetGenericData(Key, entity);
            DragAndDrop.StartDrag("Assign entity");
            // Consuming the event keeps other controls from also reacting to the mouse press that
            // started the drag.
            Event.current.Use();
        }

        public class BGButtonContext
        {
            public string label;
            public bool hasValue;
            public GUILayoutOption[] options;
            public Rect? rect;
            public GUIStyle style;
            public Action<BGEntity> onDrag;

            public BGButtonContext(string label, bool hasValue, Action<BGEntity> onDrag)
            {
                this.label = label;
                this.hasValue = hasValue;
                this.onDrag = onDrag;
            }
        }

        public static bool Button(BGButtonContext context)
        {
            var content = new GUIContent(context.label, context.label + Environment.NewLine + "Click or drag ID column from main database window here to assign entity");
            // An explicit style wins. Otherwise the style shows whether a value is assigned.
            var style = context.style ?? (context.hasValue ? BGStyle.Button : BGStyle.ButtonNoValue);
            var result = context.rect == null ? GUILayout.Button(content, style, context.options) : GUI.Button(context.rect.Value, content, style);

            // GetLastRect returns the button just laid out, so this call must directly follow
            // GUILayout.Button for the drop area to match it.
            DragArea(context.rect ?? GUILayoutUtility.GetLastRect(), context.onDrag);
            return result;
        }

        public static void DragArea(Rect rect, Action<BGEntity> dragPerformed)
        {
            if (!active)
            {
                return;
            }

            var current = Event.current;
            switch (current.type)
            {
                // DragUpdated only shows the copy cursor over the area. DragPerform also accepts
                // the drop and calls the callback.
                case EventType.DragUpdated:
                case EventType.DragPerform:
                    if (!rect.Contains(current.mousePosition))
                    {
                        return;
                    }

                    // Data under the key that is not a BGEntity yields null and is ignored.
                    var entity = DragAndDrop.GetGenericData(Key) as BGEntity;
                    if (entity == null)
                    {
                        return;
                    }

                    DragAndDrop.visualMode = DragAndDropVisualMode.Copy;

                    if (current.type == EventType.DragPerform)
                    {
                        active = false;
                        DragAndDrop.AcceptDrag();
                        dragPerformed(entity);
                    }

                    break;
                case EventType.DragExited:
                    active = false;
                    break;
            }
        }
    }
}
