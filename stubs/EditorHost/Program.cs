// Stand-in for the engine's editor application: loads the editor parts and runs a script of steps.
//
// Usage: EditorHost <project folder> [<script file>]     (no script file: the steps come from standard input)
//
// At start the project's own scripts (.cs under Assets) are compiled and loaded (ProjectScripts); a compile error
// prints as in the editor's console and the run goes on.
// One step a line; blank lines and lines starting with '#' are skipped. Every step draws one frame
// (each open window and inspector: a Layout pass, then a Repaint pass; then EditorApplication.delayCall/update).
//   menu <path>                    runs the static method with [MenuItem(path)]
//   click <label>                  the next button/toggle/foldout/tab with that text (or tooltip) is clicked;
//                                  if only a plain label/row has that text, the mouse goes down and up on it
//                                  (`click <label> #n`: the n-th control with that label, e.g. a row's icon button;
//                                  `click " #n"`: the n-th control with no label, e.g. a table cell's toggle)
//   set <label> <value>            the next field with that label returns the value (see the rule below)
//                                  (`set <label> #n <value>`: the n-th field with that label, e.g. `set "" #2 5`)
//   key <keys> [<label>]           a key-down event (`key ctrl+c`, `key shift+Delete`) to the window, the mouse over the
//                                  control with that label (`label #n`: the n-th control drawn so; none: the mouse is nowhere)
//   drag <asset path | game object> <label>   that asset or game object of the open scene is dragged onto the control
//                                  with that label (`label #n`; a drawn image by its name) and dropped there
//                                  (to a graph window: `drag <node title> <x>,<y>` moves that node there, graphViewChanged)
//   wait                           frames until the threads the code started (background work) have ended; after
//                                  60 s the step fails (threads are read from /proc: on Linux only)
//   choose <item path>             picks that item of the context/popup menu shown last (or of the next one)
//   answer <button text>           the next dialog returns that button
//   file <path>                    the next open/save file or folder panel returns that path (relative: to the project folder)
//   search <entry>                 graph windows: the node search picks that entry
//   connect <node>.<port> <node>.<port>   graph windows: the two ports get an edge
//   inspect <component type> [on <game object>]   adds the component to a game object of the open scene and shows its inspector
//                                  (on Assets/....prefab: the prefab's instance, put into the scene first; a component
//                                  of that type it already has is the one shown)
//   window <type name>             the following click/set steps go to that open window (or inspector) only
//                                  (no window of that type: the open window with that title)
//   play / stop                    enters / leaves play mode (EditorApplication.playModeStateChanged, isPlaying)
//                                  (every frame's "== Hierarchy ==" part draws a row a game object of the open scene,
//                                  through EditorApplication.hierarchyWindowItemOnGUI)
//   dump                           prints the frame: one line a control, "[Kind] label: value", indented by layout group
//
// After the last step one more frame is drawn, as the editor goes on running.
//
// Arguments: text in double quotes is one argument ("a b"; \" and \\ inside quotes are a quote and a backslash).
// `set` rule: if the label is quoted, the label is the quoted text and the value is the rest of the line
//   (set "Table name" My table); otherwise the value is the last argument and the label is everything
//   before it (set Table name MyTable, or set Table name "My table"). An empty value is "".
// Other steps take the rest of the line as their one argument (quotes around it are removed).
//
// A click/set that no control took in its frame, a menu/choose/answer/window/inspect target that does not
// exist, or an unknown step prints why and exits 2. An exception out of a window prints "[Exception]"
// with its stack and the run goes on. Exit 0 at the end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityStub;

namespace EditorHost
{
    public static class Program
    {
        /// <summary>the assemblies the editor finds its classes in by reflection</summary>
        private static readonly string[] PartAssemblies =
        {
            "UnityStub",
            "BansheeGz.BGDatabase",
            "001_BansheeGzBGDatabaseEditor",
            "002_BansheeGzBGDatabaseEditor",
            "003_BansheeGzBGDatabaseEditor", "AmazonTranslationPlugin"
        };

        public static int Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: EditorHost <project folder> [<script file>]");
                return 2;
            }

            if (args.Length > 1 && !File.Exists(args[1]))
            {
                Console.Error.WriteLine("no script file " + args[1]);
                return 2;
            }

            var script = args.Length > 1 ? File.ReadAllText(args[1]) : Console.In.ReadToEnd();
            return Run(args[0], script);
        }

        /// <summary>runs the steps of a script on a project folder; returns the exit code</summary>
        public static int Run(string projectFolder, string script)
        {
            HostState.ProjectFolder = Path.GetFullPath(projectFolder).TrimEnd('/', '\\').Replace('\\', '/');
            // the editor runs in its project folder: project-relative paths ("Assets/...") resolve there
            Directory.SetCurrentDirectory(HostState.ProjectFolder);
            foreach (var name in PartAssemblies)
            {
                try
                {
                    Assembly.Load(name);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[Host] assembly " + name + " not loaded: " + e.Message);
                }
            }

            ProjectScripts.Compile(HostState.ProjectFolder);
            HostGui.StartUp();

            var lines = (script ?? "").Replace("\r\n", "\n").Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
                var error = Step(line);
                if (error == null) continue;
                Console.WriteLine("[Step failed] line " + (i + 1) + " `" + line + "`: " + error);
                Console.Out.Flush();
                return 2;
            }

            HostGui.Frame();
            Console.Out.Flush();
            return 0;
        }

        /// <summary>runs one step and draws its frame; returns why it failed, or null</summary>
        private static string Step(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            HostState.Failure = null;
            string error = null;
            switch (verb)
            {
                case "menu":
                    error = HostGui.ExecuteMenu(Unquote(rest));
                    if (error == null) HostGui.Frame();
                    break;
                case "click":
                    HostState.PendingClick = Unquote(rest);
                    HostGui.Frame();
                    error = HostGui.Unconsumed();
                    HostState.PendingClick = null;
                    break;
                case "set":
                    var set = SplitSet(rest);
                    if (set == null) return "set needs a label and a value";
                    HostState.PendingSetLabel = set.Value.Key;
                    HostState.PendingSetValue = set.Value.Value;
                    HostGui.Frame();
                    error = HostGui.Unconsumed();
                    HostState.PendingSetLabel = null;
                    HostState.PendingSetValue = null;
                    break;
                case "choose":
                    error = HostGui.Choose(Unquote(rest));
                    if (error == null) HostGui.Frame();
                    break;
                case "answer":
                    HostState.Answers.Enqueue(Unquote(rest));
                    HostGui.Frame();
                    break;
                case "file":
                    HostState.Files.Enqueue(Unquote(rest));
                    HostGui.Frame();
                    break;
                case "search":
                    HostState.Searches.Enqueue(Unquote(rest));
                    HostGui.Frame();
                    break;
                case "connect":
                    var ports = Tokens(rest);
                    if (ports.Count != 2) return "connect needs two ports: <node>.<port> <node>.<port>";
                    HostState.Connects.Enqueue(new KeyValuePair<string, string>(ports[0].Text, ports[1].Text));
                    HostGui.Frame();
                    break;
                case "inspect":
                    var words = Tokens(rest);
                    if (words.Count == 0) return "inspect needs a component type";
                    string gameObject = null;
                    if (words.Count > 2 && words[1].Text == "on") gameObject = string.Join(" ", words.GetRange(2, words.Count - 2).ConvertAll(w => w.Text));
                    else if (words.Count > 1) return "inspect <component type> [on <game object>]";
                    error = HostGui.Inspect(words[0].Text, gameObject);
                    if (error == null) HostGui.Frame();
                    break;
                case "window":
                    error = HostGui.SelectWindow(Unquote(rest));
                    if (error == null) HostGui.Frame();
                    break;
                case "play":
                case "stop":
                    error = HostGui.Play(verb == "play");
                    if (error == null) HostGui.Frame();
                    break;
                case "key":
                case "drag":
                    var keyOrDrag = Tokens(rest);
                    if (keyOrDrag.Count < (verb == "key" ? 1 : 2)) return verb == "key" ? "key <keys> [<label>]" : "drag <asset path | game object> <label>";
                    var pointed = keyOrDrag.Count > 1 ? string.Join(" ", keyOrDrag.GetRange(1, keyOrDrag.Count - 1).ConvertAll(w => w.Text)) : null;
                    error = verb == "key" ? HostGui.Key(keyOrDrag[0].Text, pointed) : HostGui.Drag(keyOrDrag[0].Text, pointed);
                    break;
                case "wait":
                    error = HostGui.Wait();
                    break;
                case "dump":
                    HostGui.Frame();
                    foreach (var frameLine in HostGui.LastFrame) Console.WriteLine(frameLine);
                    break;
                default:
                    return "unknown step '" + verb + "' (steps: menu, click, set, key, drag, wait, choose, answer, file, search, connect, inspect, window, play, stop, dump)";
            }

            return error ?? HostState.Failure;
        }

        private struct Token
        {
            public string Text;
            public bool Quoted;
        }

        /// <summary>whitespace-separated arguments; "..." is one argument</summary>
        private static List<Token> Tokens(string text)
        {
            var result = new List<Token>();
            var i = 0;
            while (i < text.Length)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    i++;
                    continue;
                }

                var token = new StringBuilder();
                if (text[i] == '"')
                {
                    i++;
                    while (i < text.Length && text[i] != '"')
                    {
                        if (text[i] == '\\' && i + 1 < text.Length && (text[i + 1] == '"' || text[i + 1] == '\\')) i++;
                        token.Append(text[i++]);
                    }

                    i++;
                    result.Add(new Token {Text = token.ToString(), Quoted = true});
                }
                else
                {
                    while (i < text.Length && !char.IsWhiteSpace(text[i])) token.Append(text[i++]);
                    result.Add(new Token {Text = token.ToString()});
                }
            }

            return result;
        }

        /// <summary>the rest of the line as one argument: quotes around all of it are removed</summary>
        private static string Unquote(string text)
        {
            var tokens = Tokens(text);
            return tokens.Count == 1 && tokens[0].Quoted ? tokens[0].Text : text;
        }

        /// <summary>label and value of a `set` step (rule at the top of the file)</summary>
        private static KeyValuePair<string, string>? SplitSet(string text)
        {
            var tokens = Tokens(text);
            if (tokens.Count < 2) return null;
            if (tokens[0].Quoted)
            {
                // `set "label" #n value`: the n-th field with that label
                var nth = tokens.Count > 2 && !tokens[1].Quoted && tokens[1].Text.StartsWith("#", StringComparison.Ordinal) && int.TryParse(tokens[1].Text.Substring(1), out _) ? tokens[1].Text : null;
                var restTokens = tokens.GetRange(nth == null ? 1 : 2, tokens.Count - (nth == null ? 1 : 2));
                var value = restTokens.Count == 1 ? restTokens[0].Text : RestAfterFirst(text).Substring(nth?.Length ?? 0).Trim();
                return new KeyValuePair<string, string>(nth == null ? tokens[0].Text : tokens[0].Text + " " + nth, value);
            }

            var label = string.Join(" ", tokens.GetRange(0, tokens.Count - 1).ConvertAll(t => t.Text));
            return new KeyValuePair<string, string>(label, tokens[tokens.Count - 1].Text);
        }

        /// <summary>the raw text after the first (quoted) argument</summary>
        private static string RestAfterFirst(string text)
        {
            var start = text.IndexOf('"');
            var i = start + 1;
            while (i < text.Length && text[i] != '"')
            {
                if (text[i] == '\\' && i + 1 < text.Length) i++;
                i++;
            }

            return text.Substring(Math.Min(i + 1, text.Length)).Trim();
        }
    }
}
