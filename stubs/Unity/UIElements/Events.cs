// Stands in for UnityEngine.UIElements events (EventBase, ChangeEvent, MouseDownEvent, ContextualMenuPopulateEvent); CallbackEventHandler.SendEvent dispatches them.
using UnityEngine;

namespace UnityEngine.UIElements
{
    public abstract class EventBase
    {
        /// <summary>the element the event was sent to</summary>
        public CallbackEventHandler target { get; internal set; }

        /// <summary>the element whose callbacks run now (the target, then each parent as the event bubbles)</summary>
        public CallbackEventHandler currentTarget { get; internal set; }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        public static T GetPooled() => new T();
    }

    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; protected set; }
        public T newValue { get; protected set; }

        public static ChangeEvent<T> GetPooled(T previousValue, T newValue)
        {
            var e = GetPooled();
            e.previousValue = previousValue;
            e.newValue = newValue;
            return e;
        }
    }

    public abstract class MouseEventBase<T> : EventBase<T> where T : MouseEventBase<T>, new()
    {
        /// <summary>position in the window</summary>
        public Vector2 mousePosition { get; protected set; }

        /// <summary>position in the current target's own space</summary>
        public Vector2 localMousePosition
        {
            get
            {
                return currentTarget is VisualElement element ? element.WorldToLocal(mousePosition) : mousePosition;
            }
        }

        public static T GetPooled(Vector2 mousePosition)
        {
            var e = GetPooled();
            e.mousePosition = mousePosition;
            return e;
        }
    }

    public class MouseDownEvent : MouseEventBase<MouseDownEvent>
    {
    }

    /// <summary>Sent to build an element's context menu (the editor's overrides add nothing).</summary>
    public class ContextualMenuPopulateEvent : MouseEventBase<ContextualMenuPopulateEvent>
    {
    }
}
