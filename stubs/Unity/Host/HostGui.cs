// Stands in for the editor application's main loop: runs menu items and start-up classes, draws the open windows and inspectors one frame a step.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEditor;
using UnityEditor.Callbacks;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace UnityStub
{
    public static class HostGui
    {
        /// <summary>an inspector shown by `inspect`: a component on a game object of the open scene and its editor</summary>
        private class Inspector
        {
            public Component Component;
            public Editor Editor;
            public string Title;
        }

        private static readonly List<Inspector> inspectors = new List<Inspector>();

        /// <summary>the engine's main-thread context: work posted to it (e.g. from a background thread) runs on the main thread in the next frame</summary>
        private class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> posted = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback callback, object state) => posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));

            public void Run()
            {
                while (posted.TryDequeue(out var work)) work.Key(work.Value);
            }
        }

        private static readonly MainThreadContext MainThread = new MainThreadContext();

        /// <summary>exceptions printed already: the same exception again (e.g. every frame) is not printed twice</summary>
        private static readonly HashSet<string> Printed = new HashSet<string>();

        /// <summary>the window or inspector the steps go to (null: all)</summary>
        private static object target;

        /// <summary>lines of the last frame, a "== title ==" header before each window's lines</summary>
        public static readonly List<string> LastFrame = new List<string>();

        /// <summary>names of the open windows (type names) and inspectors</summary>
        public static IEnumerable<string> Surfaces => EditorWindow.OpenWindows.Select(w => w.GetType().Name).Concat(inspectors.Select(i => i.Title));

        //================================= start-up
        /// <summary>runs the static constructors of [InitializeOnLoad] classes, then the [DidReloadScripts] methods</summary>
        public static void StartUp()
        {
            SynchronizationContext.SetSynchronizationContext(MainThread);
            var types = HostTypes.All().Where(t => !IsSystem(t.Assembly)).ToList();
            foreach (var type in types.Where(t => t.IsDefined(typeof(InitializeOnLoadAttribute), false)))
            {
                Guard("[InitializeOnLoad] " + type.FullName, () => RuntimeHelpers.RunClassConstructor(type.TypeHandle), Printed);
            }

            foreach (var method in types.SelectMany(StaticMethods).Where(m => m.IsDefined(typeof(DidReloadScripts), false)))
            {
                Guard(method.DeclaringType?.FullName + "." + method.Name, () => method.Invoke(null, null), Printed);
            }
        }

        private static bool IsSystem(Assembly assembly)
        {
            var name = assembly.GetName().Name ?? "";
            return name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal) || name == "mscorlib" || name == "netstandard"
                   || name.StartsWith("xunit", StringComparison.Ordinal);
        }

        private static IEnumerable<MethodInfo> StaticMethods(Type type)
        {
            try
            {
                return type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            }
            catch (Exception)
            {
                return new MethodInfo[0];
            }
        }

        //================================= steps
        /// <summary>runs the static method with [MenuItem(path)]; returns why it could not, or null</summary>
        public static string ExecuteMenu(string path)
        {
            var methods = HostTypes.All().Where(t => !IsSystem(t.Assembly)).SelectMany(StaticMethods)
                .SelectMany(m => m.GetCustomAttributes(typeof(MenuItem), false).Cast<MenuItem>().Select(a => (method: m, attribute: a)))
                .Where(p => string.Equals(p.attribute.menuItem, path, StringComparison.Ordinal))
                .ToList();
            var item = methods.FirstOrDefault(p => !p.attribute.validate);
            if (item.method == null)
            {
                var all = HostTypes.All().Where(t => !IsSystem(t.Assembly)).SelectMany(StaticMethods)
                    .SelectMany(m => m.GetCustomAttributes(typeof(MenuItem), false).Cast<MenuItem>()).Where(a => !a.validate).Select(a => a.menuItem);
                return "no menu item '" + path + "' (menu items: " + string.Join(", ", all) + ")";
            }

            var validate = methods.FirstOrDefault(p => p.attribute.validate);
            if (validate.method != null && validate.method.Invoke(null, null) is bool ok && !ok) return "menu item '" + path + "' is disabled";
            Guard("menu " + path, () => item.method.Invoke(null, item.method.GetParameters().Length == 0 ? null : new object[] {null}));
            return null;
        }

        /// <summary>the following steps go to the open window of that type (its class name or full name; else the window with that title); returns why not, or null</summary>
        public static string SelectWindow(string typeName)
        {
            object found = EditorWindow.OpenWindows.FirstOrDefault(w => w.GetType().Name == typeName || w.GetType().FullName == typeName);
            found ??= EditorWindow.OpenWindows.FirstOrDefault(w => w.titleContent.text == typeName);
            found ??= inspectors.FirstOrDefault(i => i.Title == typeName || i.Component.GetType().Name == typeName || i.Editor.GetType().Name == typeName);
            if (found == null) return "no open window '" + typeName + "' (open: " + string.Join(", ", Surfaces) + ")";
            target = found;
            // a person turning to a window clicks into it: it gets the focus (a drop-down losing it closes)
            if (found is EditorWindow window) window.Focus();
            return null;
        }

        /// <summary>adds the component to a game object of the open scene and shows its inspector; returns why not, or null</summary>
        public static string Inspect(string componentType, string gameObjectName)
        {
            var type = HostTypes.All().Where(t => !IsSystem(t.Assembly))
                .FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == componentType || t.Name == componentType));
            if (type == null) return "no component type '" + componentType + "'";
            gameObjectName ??= type.Name;
            GameObject go;
            Component component = null;
            if (gameObjectName.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            {
                // a prefab asset path: its instance in the scene (put there first, as dragging the prefab into the hierarchy does);
                // a component of that type the prefab already has is the one shown
                var prefab = AssetDatabase.LoadAssetAtPath<GameObject>(gameObjectName);
                if (prefab == null) return "no prefab '" + gameObjectName + "'";
                go = Object.FindObjectsOfType<GameObject>().FirstOrDefault(o => PrefabUtility.GetCorrespondingObjectFromSource(o) == prefab)
                     ?? (GameObject) PrefabUtility.InstantiatePrefab(prefab);
                gameObjectName = go.name;
                component = go.GetComponent(type);
            }
            else go = GameObject.Find(gameObjectName) ?? new GameObject(gameObjectName);

            component ??= go.AddComponent(type);
            if (component == null) return "could not add " + type.Name + " to " + gameObjectName;
            var editor = Editor.CreateEditor(component);
            var inspector = new Inspector {Component = component, Editor = editor, Title = type.Name + " on " + gameObjectName};
            inspectors.Add(inspector);
            target = inspector;
            return null;
        }

        /// <summary>a `choose` step: picks the item of the menu shown last, or waits for the next menu; returns why not, or null</summary>
        public static string Choose(string itemPath)
        {
            var menu = HostState.PendingMenu;
            if (menu == null)
            {
                HostState.Chooses.Enqueue(itemPath);
                return null;
            }

            HostState.PendingMenu = null;
            Guard("menu item " + itemPath, () => menu(itemPath));
            return HostState.Failure;
        }

        /// <summary>a `play`/`stop` step: enters or leaves play mode; returns why not, or null</summary>
        public static string Play(bool play)
        {
            if (EditorApplication.isPlaying == play) return play ? "already in play mode" : "not in play mode";
            Guard(play ? "play" : "stop", () => EditorApplication.ChangePlaymode(play), Printed);
            return null;
        }

        /// <summary>a `key` step: a key-down event (`ctrl+c`, `shift+Delete`) to the window the steps go to, the mouse over the control with that label (null: nowhere); returns why not, or null</summary>
        public static string Key(string keys, string label)
        {
            var e = new Event(EventType.KeyDown);
            foreach (var part in keys.Split('+'))
            {
                switch (part.ToLowerInvariant())
                {
                    case "ctrl":
                        e.control = true;
                        break;
                    case "shift":
                        e.shift = true;
                        break;
                    case "alt":
                        e.alt = true;
                        break;
                    case "cmd":
                        e.command = true;
                        break;
                    default:
                        if (!Enum.TryParse<KeyCode>(part, true, out var code)) return "key: no key '" + part + "'";
                        e.keyCode = code;
                        if (part.Length == 1) e.character = part[0];
                        break;
                }
            }

            return Send("key", label, e);
        }

        /// <summary>a `drag` step: an asset (by path) or a game object of the open scene (by name) is dragged onto the control with that label and dropped there (to a graph window: a node by its title to a position); returns why not, or null</summary>
        public static string Drag(string what, string label)
        {
            // a window with a graph: `drag <node title> <x>,<y>` moves that node there
            if (target is EditorWindow window && window.HasUIElements && window.RootInternal.Query<UnityEditor.Experimental.GraphView.GraphView>().ToList().FirstOrDefault() is { } graph)
            {
                var moved = UIHost.Move(graph, what, label);
                if (moved == null) Frame();
                return moved;
            }

            var asset = AssetDatabase.LoadAssetAtPath<Object>(what);
            var dragged = asset != null ? asset : GameObject.Find(what);
            if (dragged == null) return "drag: no asset or game object '" + what + "'";
            DragAndDrop.PrepareStartDrag();
            DragAndDrop.objectReferences = new[] {dragged};
            DragAndDrop.paths = asset != null ? new[] {what} : new string[0];
            var error = Send("drag", label, new Event(EventType.DragUpdated), new Event(EventType.DragPerform));
            var taken = DragAndDrop.visualMode != DragAndDropVisualMode.None && DragAndDrop.visualMode != DragAndDropVisualMode.Rejected;
            DragAndDrop.PrepareStartDrag();
            return error ?? (taken ? null : "drag: '" + label + "' did not take " + what);
        }

        private static string Send(string step, string label, params Event[] events)
        {
            HostState.PendingPoint = label;
            HostState.PendingEvents = events;
            Frame();
            var missed = HostState.PendingEvents != null;
            HostState.PendingPoint = null;
            HostState.PendingEvents = null;
            return missed ? step + " '" + label + "': no control with that label in the frame (windows: " + string.Join(", ", Surfaces) + ")" : null;
        }

        /// <summary>how long a `wait` step waits for the background work at most (seconds)</summary>
        private const int WaitSeconds = 60;

        /// <summary>a `wait` step: frames until the threads the code started have ended; returns why not, or null</summary>
        public static string Wait()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Frame();
            while (BackgroundThreads() > 0)
            {
                if (clock.Elapsed.TotalSeconds > WaitSeconds) return "wait: the background work has not ended in " + WaitSeconds + " s";
                System.Threading.Thread.Sleep(10);
                Frame();
            }

            Frame();
            return null;
        }

        /// <summary>threads the code started that still run: the runtime names its own threads (".NET ..."), one the code starts unnamed carries the name of the thread that started it, the main thread's (read from /proc: Linux)</summary>
        private static int BackgroundThreads()
        {
            const string tasks = "/proc/self/task";
            if (!System.IO.Directory.Exists(tasks)) return 0;
            var main = System.IO.File.ReadAllText("/proc/self/comm");

            bool Started(string task)
            {
                try
                {
                    return System.IO.Path.GetFileName(task) != Environment.ProcessId.ToString() && System.IO.File.ReadAllText(task + "/comm") == main;
                }
                catch (System.IO.IOException)
                {
                    return false;
                }
            }

            return System.IO.Directory.GetDirectories(tasks).Count(Started);
        }

        //================================= frames
        /// <summary>one frame: every open window and inspector is drawn (Layout pass, mouse passes for a click on a plain label, Repaint pass), then the deferred menu callbacks and EditorApplication.delayCall/update</summary>
        public static void Frame()
        {
            HostState.AdvanceClock();
            Imgui.DisabledHits.Clear();
            LastFrame.Clear();
            if (target is EditorWindow closed && !closed.IsOpen) target = null;
            var printed = Printed;

            foreach (var window in EditorWindow.OpenWindows.ToList())
            {
                if (!window.IsOpen) continue;
                LastFrame.Add("== " + window.GetType().Name + " (" + window.titleContent.text + ") ==");
                Draw(window, window.position, () => window.SendMessageInternal("OnGUI"), printed);
                if (window.IsOpen && window.HasUIElements)
                {
                    HostState.Accepting = target == null || target == window;
                    HostState.BeginFrame();
                    Guard(window.GetType().Name, () => UIHost.Draw(window.RootInternal), printed);
                    LastFrame.AddRange(HostState.Frame);
                    HostState.Accepting = true;
                }

                if (window.IsOpen) Guard(window.GetType().Name + ".Update", () => window.SendMessageInternal("Update"), printed);
                RunLater(printed);
            }

            foreach (var inspector in inspectors.ToList())
            {
                if (inspector.Editor == null || !inspector.Component) continue;
                LastFrame.Add("== Inspector: " + inspector.Title + " ==");
                Draw(inspector, new Rect(0, 0, 400, 700), () => inspector.Editor.OnInspectorGUI(), printed);
                RunLater(printed);
            }

            // the Hierarchy window: a row a game object of the open scene, each drawn through hierarchyWindowItemOnGUI
            var gameObjects = Object.FindObjectsOfType<GameObject>(true);
            if (gameObjects.Length > 0)
            {
                LastFrame.Add("== Hierarchy ==");
                Draw("Hierarchy", new Rect(0, 0, 300, 700), () =>
                {
                    for (var i = 0; i < gameObjects.Length; i++)
                    {
                        HostState.Record("Item", gameObjects[i].name, "");
                        EditorApplication.hierarchyWindowItemOnGUI?.Invoke(gameObjects[i].GetInstanceID(), new Rect(0, i * 16, 300, 16));
                    }
                }, printed);
            }

            HostState.Accepting = true;
            Guard("SynchronizationContext", MainThread.Run, printed);
            Guard("EditorApplication", EditorApplication.RunFrameCallbacks, printed);
            RunLater(printed);
        }

        private static void RunLater(HashSet<string> printed)
        {
            while (HostState.Later.Count > 0)
            {
                var actions = HostState.Later.ToList();
                HostState.Later.Clear();
                foreach (var action in actions) Guard("menu", action, printed);
            }
        }

        private static void Draw(object surface, Rect rect, Action onGui, HashSet<string> printed)
        {
            HostState.Accepting = target == null || target == surface;
            Pass(EventType.Layout, Event.Nowhere, rect, onGui, printed);

            // a window that closed itself in a pass gets no further passes
            bool Closed() => surface is EditorWindow window && !window.IsOpen;

            // a click no button took, on a plain label or row: the mouse goes down and up on it
            if (!Closed() && HostState.Accepting && HostState.PendingClick != null && Imgui.LabelRects.TryGetValue(HostState.PendingClick, out var labelRect))
            {
                HostState.PendingClick = null;
                var point = labelRect.center;
                Pass(EventType.MouseDown, point, rect, onGui, printed);
                if (!Closed()) Pass(EventType.MouseUp, point, rect, onGui, printed);
            }

            // a `key`/`drag` step: its events, the mouse over the control it names (a drop only if the drag was taken)
            if (!Closed() && HostState.Accepting && HostState.PendingEvents != null && (HostState.PendingPoint == null || Imgui.PointRect != null))
            {
                var point = Imgui.PointRect?.center ?? Event.Nowhere;
                var events = HostState.PendingEvents;
                HostState.PendingEvents = null;
                foreach (var e in events)
                {
                    if (Closed() || (e.type == EventType.DragPerform && (DragAndDrop.visualMode == DragAndDropVisualMode.None || DragAndDrop.visualMode == DragAndDropVisualMode.Rejected))) break;
                    Pass(e.type, point, rect, onGui, printed, e);
                }
            }

            if (!Closed()) Pass(EventType.Repaint, Event.Nowhere, rect, onGui, printed);
            LastFrame.AddRange(HostState.Frame);
            HostState.Accepting = true;
        }

        private static void Pass(EventType type, Vector2 mouse, Rect rect, Action onGui, HashSet<string> printed, Event sent = null)
        {
            HostState.BeginFrame();
            Imgui.BeginPass(rect);
            Event.current = sent != null ? new Event(sent) {mousePosition = mouse} : new Event(type) {mousePosition = mouse, button = 0, clickCount = type == EventType.MouseDown ? 1 : 0};
            Guard(null, onGui, printed);
        }

        /// <summary>runs an action: ExitGUIException is normal; any other exception prints "[Exception]" with its stack (once a run)</summary>
        private static void Guard(string where, Action action, HashSet<string> printed = null)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                if (inner is ExitGUIException) return;
                var text = "[Exception] " + (where == null ? "" : where + ": ") + Trim(inner.ToString());
                if (printed != null && !printed.Add(text)) return;
                Console.WriteLine(text);
            }
        }

        /// <summary>the exception text without the host's own frames (from the reflection call into the window on)</summary>
        private static string Trim(string text)
        {
            var lines = text.Replace("\r\n", "\n").Split('\n');
            var kept = lines.TakeWhile(l => !l.TrimStart().StartsWith("at InvokeStub_", StringComparison.Ordinal) && !l.TrimStart().StartsWith("at UnityStub.HostGui.", StringComparison.Ordinal));
            return string.Join(Environment.NewLine, kept);
        }

        /// <summary>why a `click`/`set` step was not taken (disabled control, or no such label); null if it was</summary>
        public static string Unconsumed()
        {
            string label = null, kind = null;
            if (HostState.PendingClick != null)
            {
                label = HostState.PendingClick;
                kind = "click";
            }
            else if (HostState.PendingSetLabel != null)
            {
                label = HostState.PendingSetLabel;
                kind = "set";
            }

            if (label == null) return null;
            if (Imgui.DisabledHits.Contains(label)) return kind + " '" + label + "': the control is disabled";
            return kind + " '" + label + "': no control with that label in the frame (windows: " + string.Join(", ", Surfaces) + ")";
        }
    }
}
