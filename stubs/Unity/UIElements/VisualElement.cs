// Stands in for UnityEngine.UIElements' element tree: CallbackEventHandler, Focusable, VisualElement, its transform and queries; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    /// <summary>Holds the callbacks registered on an element and runs them for a sent event.</summary>
    public abstract class CallbackEventHandler
    {
        private readonly Dictionary<Type, List<Delegate>> callbacks = new Dictionary<Type, List<Delegate>>();

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase
        {
            if (callback == null) return;
            if (!callbacks.TryGetValue(typeof(TEventType), out var list))
            {
                list = new List<Delegate>();
                callbacks[typeof(TEventType)] = list;
            }

            // the same callback registered twice runs once, as in the engine
            if (!list.Contains(callback)) list.Add(callback);
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase
        {
            if (callback == null) return;
            if (callbacks.TryGetValue(typeof(TEventType), out var list)) list.Remove(callback);
        }

        /// <summary>The event goes to this element, then bubbles up through its parents.</summary>
        public void SendEvent(EventBase e)
        {
            if (e == null) return;
            if (e.target == null) e.target = this;
            // Every event runs at once and bubbles from this element up to the root. In Unity,
            // SendEvent hands the event to the panel's dispatcher, which also runs a trickle-down
            // phase and bubbles only events that are set to bubble.
            for (var handler = this; handler != null; handler = handler.ParentHandler)
            {
                e.currentTarget = handler;
                handler.Invoke(e);
            }

            e.currentTarget = null;
        }

        internal virtual CallbackEventHandler ParentHandler => null;

        private void Invoke(EventBase e)
        {
            if (!callbacks.TryGetValue(e.GetType(), out var list) || list.Count == 0) return;
            // a copy: a callback may register or unregister callbacks
            foreach (var callback in list.ToArray())
            {
                callback.DynamicInvoke(e);
            }
        }
    }

    public abstract class Focusable : CallbackEventHandler
    {
        /// <summary>the element that took the keyboard focus last</summary>
        internal static Focusable FocusedElement;

        /// <summary>
        /// This is always true here. In Unity it follows the focusable property, and for a
        /// VisualElement it also depends on the element being visible and enabled.
        /// </summary>
        public virtual bool canGrabFocus => true;

        public void Focus()
        {
            // Only this static field changes, and every element shares it. Unity keeps focus per
            // panel in a focus controller and sends FocusOut and FocusIn events, but nothing here
            // sends them.
            if (canGrabFocus) FocusedElement = this;
        }
    }

    /// <summary>
    /// Unity's ITransform also has rotation and a matrix. Here there are only translation and
    /// scale, so the coordinate conversions below never rotate a point.
    /// </summary>
    public interface ITransform
    {
        Vector3 position { get; set; }
        Vector3 scale { get; set; }
    }

    public class VisualElement : Focusable
    {
        private readonly List<VisualElement> childList = new List<VisualElement>();
        private readonly InlineStyle inlineStyle = new InlineStyle();
        private readonly ElementTransform elementTransform = new ElementTransform();

        public string name { get; set; }
        public string tooltip { get; set; }

        public IStyle style => inlineStyle;

        public ITransform transform => elementTransform;

        /// <summary>Position and size inside the parent; set by SetPosition of graph elements (there is no layout engine).</summary>
        public Rect layout { get; internal set; }

        public VisualElement parent { get; private set; }

        internal override CallbackEventHandler ParentHandler => parent;

        /// <summary>The element children are added to.</summary>
        public virtual VisualElement contentContainer => this;

        public int childCount => contentContainer == this ? childList.Count : contentContainer.childCount;

        public VisualElement this[int index] => contentContainer == this ? childList[index] : contentContainer[index];

        /// <summary>the element's own children, whatever its contentContainer</summary>
        internal List<VisualElement> HierarchyChildren => childList;

        public void Add(VisualElement child)
        {
            if (contentContainer != this)
            {
                contentContainer.Add(child);
                return;
            }

            Insert(childList.Count, child);
        }

        public void Insert(int index, VisualElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            if (contentContainer != this)
            {
                contentContainer.Insert(index, element);
                return;
            }

            if (element == this) throw new ArgumentException("Cannot insert element as its own child");
            element.RemoveFromHierarchy();
            if (index < 0 || index > childList.Count) throw new ArgumentOutOfRangeException(nameof(index), "Index out of range: " + index);
            childList.Insert(index, element);
            element.parent = this;
        }

        public void Remove(VisualElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            if (contentContainer != this)
            {
                contentContainer.Remove(element);
                return;
            }

            if (element.parent != this) throw new ArgumentException("This VisualElement is not my child");
            childList.Remove(element);
            element.parent = null;
        }

        public void Clear()
        {
            if (contentContainer != this)
            {
                contentContainer.Clear();
                return;
            }

            foreach (var child in childList) child.parent = null;
            childList.Clear();
        }

        public void RemoveFromHierarchy()
        {
            if (parent == null) return;
            parent.childList.Remove(this);
            parent = null;
        }

        /// <summary>Moves the element to the end of its parent's children, so it comes over its siblings.</summary>
        public void BringToFront()
        {
            if (parent == null) return;
            parent.childList.Remove(this);
            parent.childList.Add(this);
        }

        /// <summary>Moves the element to the start of its parent's children, so it comes under its siblings.</summary>
        public void SendToBack()
        {
            if (parent == null) return;
            parent.childList.Remove(this);
            parent.childList.Insert(0, this);
        }

        /// <summary>Nothing is drawn: the host walks the whole tree every frame anyway.</summary>
        public void MarkDirtyRepaint()
        {
        }

        public T GetFirstAncestorOfType<T>() where T : class
        {
            for (var ancestor = parent; ancestor != null; ancestor = ancestor.parent)
            {
                if (ancestor is T result) return result;
            }

            return null;
        }

        //================================= coordinates (layout position, then own translation and scale)
        internal Vector2 ToParentSpace(Vector2 point)
        {
            var scale = elementTransform.scale;
            return new Vector2(point.x * scale.x + elementTransform.position.x + layout.x, point.y * scale.y + elementTransform.position.y + layout.y);
        }

        internal Vector2 FromParentSpace(Vector2 point)
        {
            var scale = elementTransform.scale;
            return new Vector2((point.x - layout.x - elementTransform.position.x) / (scale.x == 0 ? 1 : scale.x),
                (point.y - layout.y - elementTransform.position.y) / (scale.y == 0 ? 1 : scale.y));
        }

        private class ElementTransform : ITransform
        {
            public Vector3 position { get; set; } = Vector3.zero;
            public Vector3 scale { get; set; } = Vector3.one;
        }
    }

    /// <summary>Helpers the engine declares as extension methods of VisualElement.</summary>
    public static class VisualElementExtensions
    {
        public static void AddManipulator(this VisualElement ele, IManipulator manipulator)
        {
            if (manipulator != null) manipulator.target = ele;
        }

        public static void RemoveManipulator(this VisualElement ele, IManipulator manipulator)
        {
            if (manipulator != null && manipulator.target == ele) manipulator.target = null;
        }

        /// <summary>Absolute position with all four edges at 0: the element fills its parent.</summary>
        public static void StretchToParentSize(this VisualElement elem)
        {
            var style = elem.style;
            style.position = Position.Absolute;
            style.left = 0;
            style.top = 0;
            style.right = 0;
            style.bottom = 0;
            // Unity sets only the style and lets its layout pass size the element. Here the
            // parent's size is copied once, at call time, so if the parent is resized later, this
            // element keeps the old size.
            if (elem.parent != null) elem.layout = new Rect(0, 0, elem.parent.layout.width, elem.parent.layout.height);
        }

        public static Vector2 LocalToWorld(this VisualElement ele, Vector2 p)
        {
            for (var element = ele; element != null; element = element.parent) p = element.ToParentSpace(p);
            return p;
        }

        public static Vector2 WorldToLocal(this VisualElement ele, Vector2 p)
        {
            var chain = new List<VisualElement>();
            for (var element = ele; element != null; element = element.parent) chain.Add(element);
            for (var i = chain.Count - 1; i >= 0; i--) p = chain[i].FromParentSpace(p);
            return p;
        }

        /// <summary>A null destination means world space.</summary>
        public static Vector2 ChangeCoordinatesTo(this VisualElement src, VisualElement dest, Vector2 point)
        {
            var world = src.LocalToWorld(point);
            return dest == null ? world : dest.WorldToLocal(world);
        }
    }

    //================================= queries
    /// <summary>Depth-first search from the root element itself, by type and name.</summary>
    public static class UQueryExtensions
    {
        public static VisualElement Q(this VisualElement e, string name = null)
        {
            return e.Q<VisualElement>(name);
        }

        public static T Q<T>(this VisualElement e, string name = null) where T : VisualElement
        {
            return e.Query<T>(name).First();
        }

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null) where T : VisualElement
        {
            return new UQueryBuilder<T>(e, name);
        }

        internal static void Collect<T>(VisualElement element, string name, List<T> result, bool firstOnly) where T : VisualElement
        {
            if (element is T match && (name == null || element.name == name))
            {
                result.Add(match);
                if (firstOnly) return;
            }

            foreach (var child in element.HierarchyChildren.ToArray())
            {
                Collect(child, name, result, firstOnly);
                if (firstOnly && result.Count > 0) return;
            }
        }
    }

    public struct UQueryBuilder<T> where T : VisualElement
    {
        private readonly VisualElement root;
        private readonly string name;

        public UQueryBuilder(VisualElement root, string name)
        {
            this.root = root;
            this.name = name;
        }

        public List<T> ToList()
        {
            var result = new List<T>();
            if (root != null) UQueryExtensions.Collect(root, name, result, false);
            return result;
        }

        public T First()
        {
            var result = new List<T>();
            if (root != null) UQueryExtensions.Collect(root, name, result, true);
            return result.Count == 0 ? null : result[0];
        }

        public UQueryState<T> Build() => new UQueryState<T>(root, name);
    }

    /// <summary>A query kept to run again: every call looks at the tree as it is now.</summary>
    public struct UQueryState<T> where T : VisualElement
    {
        private readonly VisualElement root;
        private readonly string name;

        public UQueryState(VisualElement root, string name)
        {
            this.root = root;
            this.name = name;
        }

        public List<T> ToList() => new UQueryBuilder<T>(root, name).ToList();

        public void ForEach(Action<T> funcCall)
        {
            foreach (var element in ToList()) funcCall(element);
        }
    }
}
