// Stand-in for the editor application's state: the recorded frame and the queued steps of stubs/EditorHost.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityStub
{
    public static class HostState
    {
        /// <summary>absolute path of the engine project on disk (holds Assets/)</summary>
        public static string ProjectFolder;

        //================================= recording the current frame
        /// <summary>lines of the frame being drawn</summary>
        public static readonly List<string> Frame = new List<string>();

        private static int depth;

        /// <summary>one line a control: "[Kind] label: value", indented by group</summary>
        public static void Record(string kind, string label, string value)
        {
            var line = new StringBuilder();
            line.Append(' ', depth * 2).Append('[').Append(kind).Append("] ").Append(label ?? "").Append(": ").Append(value ?? "");
            Frame.Add(line.ToString().Replace("\r", "").Replace("\n", "\\n"));
        }

        public static void BeginGroup()
        {
            depth++;
        }

        public static void EndGroup()
        {
            if (depth > 0) depth--;
        }

        //================================= the clock
        /// <summary>how long a person's step takes on the editor's clock: time-based effects (a page slide, a delayed save) end between two steps</summary>
        public const double StepSeconds = 1;

        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        private static int frames;

        /// <summary>seconds since start-up on the editor's clock: real time plus StepSeconds a frame drawn</summary>
        public static double Now => clock.Elapsed.TotalSeconds + frames * StepSeconds;

        /// <summary>one frame begins (the host calls it once a frame)</summary>
        public static void AdvanceClock()
        {
            frames++;
        }

        /// <summary>clears the frame lines and the group depth (the host calls it before drawing)</summary>
        public static void BeginFrame()
        {
            Frame.Clear();
            depth = 0;
            clicksSeen = 0;
            setsSeen = 0;
            pointsSeen = 0;
        }

        /// <summary>resets the group depth only (a new window or pass inside the same frame)</summary>
        public static void ResetDepth()
        {
            depth = 0;
        }

        //================================= queued steps
        /// <summary>false while the host draws a window that is not the target of the steps: Take* answer no</summary>
        public static bool Accepting = true;

        /// <summary>pending `click` label (null if none)</summary>
        public static string PendingClick;

        /// <summary>pending `set` label and value (label null if none)</summary>
        public static string PendingSetLabel;

        public static string PendingSetValue;

        /// <summary>the control a pending `key`/`drag` step points the mouse at (label, `label #n`; null: nowhere) and the events it sends (null if none)</summary>
        public static string PendingPoint;

        public static UnityEngine.Event[] PendingEvents;

        public static readonly Queue<string> Chooses = new Queue<string>();
        public static readonly Queue<string> Answers = new Queue<string>();
        public static readonly Queue<string> Files = new Queue<string>();
        public static readonly Queue<string> Searches = new Queue<string>();
        public static readonly Queue<KeyValuePair<string, string>> Connects = new Queue<KeyValuePair<string, string>>();

        /// <summary>a shown menu waiting for a `choose` step: returns false if it has no such item</summary>
        public static Func<string, bool> PendingMenu;

        /// <summary>actions to run after the current window is drawn (menu callbacks, as the engine runs them later)</summary>
        public static readonly List<Action> Later = new List<Action>();

        /// <summary>why the current step failed (a control named by a step could not take its value, a menu had no such item); the host prints it and exits 2</summary>
        public static string Failure;

        public static void Fail(string message)
        {
            if (Failure == null) Failure = message;
        }

        /// <summary>controls with the label of a pending `label #n` click/set/point passed over in this pass</summary>
        private static int clicksSeen, setsSeen, pointsSeen;

        /// <summary>whether a control with that label is the one a step names: `label #n` is the n-th control with that label in the pass (counted in seen)</summary>
        private static bool IsNamed(string wanted, string label, ref int seen)
        {
            // a label of more than one line is named as the dump shows it (line breaks as \n)
            label = label.Replace("\r", "").Replace("\n", "\\n").Trim();
            var ordinal = 1;
            var hash = wanted.LastIndexOf(" #", StringComparison.Ordinal);
            if (!string.Equals(wanted, label, StringComparison.Ordinal) && hash >= 0 && int.TryParse(wanted.Substring(hash + 2), out var n) && n > 0)
            {
                wanted = wanted.Substring(0, hash);
                ordinal = n;
            }

            return string.Equals(wanted, label, StringComparison.Ordinal) && ++seen == ordinal;
        }

        /// <summary>buttons, toggles, foldouts, tabs, rows, UIElements buttons; `label #n` is the n-th control with that label in the pass (e.g. the delete button of the second row; ` #n` with no label: the n-th unlabeled one)</summary>
        public static bool TakeClick(string label)
        {
            if (!Accepting || PendingClick == null || label == null || !IsNamed(PendingClick, label, ref clicksSeen)) return false;
            PendingClick = null;
            return true;
        }

        /// <summary>the control a pending `key`/`drag` step points at (`label #n` as for a click)</summary>
        public static bool IsPointed(string label) => Accepting && PendingPoint != null && PendingEvents != null && label != null && IsNamed(PendingPoint, label, ref pointsSeen);

        /// <summary>a plain label/row with that text is counted with the controls of a pending `label #n` click: true if it is the n-th one</summary>
        public static bool IsNthClickTarget(string label)
        {
            if (!Accepting || PendingClick == null || label == null) return false;
            var hash = PendingClick.LastIndexOf(" #", StringComparison.Ordinal);
            if (hash < 0 || !int.TryParse(PendingClick.Substring(hash + 2), out var n) || n <= 0) return false;
            if (!string.Equals(PendingClick.Substring(0, hash), label.Trim(), StringComparison.Ordinal)) return false;
            return ++clicksSeen == n;
        }

        /// <summary>the next field with that label returns value (`label #n`: the n-th field with that label)</summary>
        public static bool TakeSet(string label, out string value)
        {
            value = null;
            if (!Accepting || PendingSetLabel == null || label == null || !IsNamed(PendingSetLabel, label, ref setsSeen)) return false;
            value = PendingSetValue;
            PendingSetLabel = null;
            PendingSetValue = null;
            return true;
        }

        /// <summary>the next context/popup menu picks that item</summary>
        public static bool TakeChoose(out string itemPath)
        {
            return Chooses.TryDequeue(out itemPath);
        }

        /// <summary>the next dialog returns that button</summary>
        public static bool TakeAnswer(out string buttonText)
        {
            return Answers.TryDequeue(out buttonText);
        }

        /// <summary>the next open/save file/folder panel</summary>
        public static bool TakeFile(out string path)
        {
            return Files.TryDequeue(out path);
        }

        /// <summary>graph node search picks an entry</summary>
        public static bool TakeSearch(out string entry)
        {
            return Searches.TryDequeue(out entry);
        }

        /// <summary>"node.port" pairs</summary>
        public static bool TakeConnect(out string fromPort, out string toPort)
        {
            if (Connects.TryDequeue(out var pair))
            {
                fromPort = pair.Key;
                toPort = pair.Value;
                return true;
            }

            fromPort = null;
            toPort = null;
            return false;
        }
    }
}
