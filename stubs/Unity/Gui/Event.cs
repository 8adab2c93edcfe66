// Stands in for UnityEngine.Event, GUIUtility and ExitGUIException: the event being processed and control bookkeeping.
using System;

namespace UnityEngine
{
    public class Event
    {
        /// <summary>a mouse position far from every control (nothing is hovered)</summary>
        internal static readonly Vector2 Nowhere = new Vector2(-100000, -100000);

        private static Event currentEvent = new Event(EventType.Layout);

        public static Event current
        {
            get => currentEvent;
            set => currentEvent = value ?? new Event(EventType.Layout);
        }

        public EventType type { get; set; }
        public EventType rawType { get; set; }
        public Vector2 mousePosition { get; set; } = Nowhere;
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public EventModifiers modifiers { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public string commandName { get; set; } = "";

        public Event()
        {
        }

        public Event(EventType type)
        {
            this.type = type;
            rawType = type;
        }

        public Event(Event other)
        {
            type = other.type;
            rawType = other.rawType;
            mousePosition = other.mousePosition;
            delta = other.delta;
            button = other.button;
            clickCount = other.clickCount;
            modifiers = other.modifiers;
            keyCode = other.keyCode;
            character = other.character;
            commandName = other.commandName;
        }

        public bool shift
        {
            get => (modifiers & EventModifiers.Shift) != 0;
            set => modifiers = value ? modifiers | EventModifiers.Shift : modifiers & ~EventModifiers.Shift;
        }

        public bool control
        {
            get => (modifiers & EventModifiers.Control) != 0;
            set => modifiers = value ? modifiers | EventModifiers.Control : modifiers & ~EventModifiers.Control;
        }

        public bool alt
        {
            get => (modifiers & EventModifiers.Alt) != 0;
            set => modifiers = value ? modifiers | EventModifiers.Alt : modifiers & ~EventModifiers.Alt;
        }

        public bool command
        {
            get => (modifiers & EventModifiers.Command) != 0;
            set => modifiers = value ? modifiers | EventModifiers.Command : modifiers & ~EventModifiers.Command;
        }

        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag || type == EventType.ContextClick;

        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;

        /// <summary>
        /// The control ID is ignored and the event's own type is returned. Unity can instead give a
        /// different type, depending on which control holds the hot or keyboard control.
        /// </summary>
        public EventType GetTypeForControl(int controlID) => type;

        public void Use()
        {
            type = EventType.Used;
        }

        public override string ToString() => "Event:" + type;
    }

    public class ExitGUIException : Exception
    {
        public ExitGUIException()
        {
        }
    }

    public class GUIUtility
    {
        private static int nextControlId = 1;

        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        /// <summary>the clipboard: kept in memory</summary>
        public static string systemCopyBuffer { get; set; } = "";

        public static void ExitGUI()
        {
            throw new ExitGUIException();
        }

        /// <summary>
        /// Hint, focus type and position are all ignored, and IDs just count up from 1. They
        /// restart only when ResetControlIds is called, whereas Unity derives IDs from the hint and
        /// call order and starts over on each event.
        /// </summary>
        public static int GetControlID(FocusType focus) => nextControlId++;

        public static int GetControlID(int hint, FocusType focus) => nextControlId++;

        public static int GetControlID(FocusType focus, Rect position) => nextControlId++;

        public static int GetControlID(int hint, FocusType focus, Rect position) => nextControlId++;

        /// <summary>
        /// Only the window rect's offset is added. Unity applies the full GUI matrix and clip
        /// stack.
        /// </summary>
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
        {
            var window = UnityStub.Imgui.WindowRect;
            return new Vector2(guiPoint.x + window.x, guiPoint.y + window.y);
        }

        internal static void ResetControlIds()
        {
            nextControlId = 1;
        }
    }
}
