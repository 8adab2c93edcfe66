// Stands in for the Plastic SCM command-line client (cm): answers the commands the editor's Plastic SCM page sends, from a folder-based history.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cm
{
    /// <summary>
    /// The workspace is the nearest folder, from the current folder up, that holds a ".cmhistory" folder:
    ///
    ///   .cmhistory/1/..., .cmhistory/2/...   one folder per changeset number, each holding the whole workspace tree
    ///                                        as it was at that changeset (e.g. 2/Assets/Resources/bansheegz_database.bytes)
    ///   .cmhistory/history.txt               optional, one setting a line ('#' starts a comment):
    ///       repo NAME          repository name (default "default")
    ///       server ADDRESS     server address (default "localhost:8087")
    ///       loaded N           changeset the workspace is loaded at (default: the highest)
    ///       branch N NAME      changeset N is on branch NAME, e.g. "/main/task" (default "/main")
    ///       label NAME N       label NAME is on changeset N
    ///
    /// Server paths start with "/" at the workspace root. The parent of a changeset is the highest lower changeset
    /// on its branch, else the highest lower one (where the branch started). Commands, in the forms the page sends:
    ///   cm version                                        this program's version, four numbers
    ///   cm fileinfo PATH --fields=F1,F2                   "Field: value" lines; ServerPath, RevisionChangeset (where the
    ///                                                     loaded revision was made), RevisionHeadChangeset (same at the
    ///                                                     head of the loaded branch)
    ///   cm status [PATH] --machinereadable [--header] [--fieldseparator=SEP]
    ///                                                     header "STATUS SEP cs SEP repo SEP server"; without --header
    ///                                                     then "CH SEP path" for each local file that differs from the
    ///                                                     loaded changeset
    ///   cm ls SERVERPATH --tree=N@repo@server|br:/BRANCH@repo@server --format={name}
    ///                                                     a folder's entries, or a file's name
    ///   cm log cs:N --csformat=FMT [--itemformat=FMT]     FMT with {changesetid} {branch} {items} {newline}; item
    ///                                                     format with {path} {newline}; items are the files changed
    ///                                                     against the parent
    ///   cm find branch|label where name='NAME' --nototal --format={changeset}
    ///                                                     branch: its head changeset (NAME is the last part of the
    ///                                                     branch name); label: its changeset
    ///   cm getfile serverpath:SERVERPATH#cs:N --file=PATH copies the file at changeset N to PATH, prints nothing
    /// An error prints a message to standard error and exits with 1.
    ///
    /// Runs and tests build this project (its apphost is an executable named cm) into a folder and put that folder
    /// first on PATH, e.g. dotnet build stubs/cm -o /tmp/cm-bin and PATH=/tmp/cm-bin:$PATH.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                if (args.Length == 0) throw new CmException("Usage: cm COMMAND [OPTIONS]");
                var options = new Options(args);
                switch (args[0])
                {
                    case "version":
                        Console.WriteLine(typeof(Program).Assembly.GetName().Version.ToString());
                        break;
                    case "fileinfo":
                        FileInfo(History.Find(), options);
                        break;
                    case "status":
                        Status(History.Find(), options);
                        break;
                    case "ls":
                        Ls(History.Find(), options);
                        break;
                    case "log":
                        Log(History.Find(), options);
                        break;
                    case "find":
                        Find(History.Find(), options);
                        break;
                    case "getfile":
                        GetFile(History.Find(), options);
                        break;
                    default:
                        throw new CmException("Unknown command: " + args[0]);
                }

                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static void FileInfo(History history, Options options)
        {
            string serverPath = history.ToServerPath(options.Word(1));
            if (!history.Exists(history.Loaded, serverPath)) throw new CmException($"The item {options.Word(1)} is not under Plastic SCM control");

            string fields = options.Get("--fields") ?? "ServerPath,RevisionChangeset,RevisionHeadChangeset";
            foreach (string field in fields.Split(','))
            {
                switch (field)
                {
                    case "ServerPath":
                        Console.WriteLine("ServerPath: " + serverPath);
                        break;
                    case "RevisionChangeset":
                        Console.WriteLine("RevisionChangeset: " + history.RevisionChangeset(serverPath, history.Loaded));
                        break;
                    case "RevisionHeadChangeset":
                        Console.WriteLine("RevisionHeadChangeset: " + history.RevisionChangeset(serverPath, history.Head(history.BranchOf(history.Loaded))));
                        break;
                    default:
                        throw new CmException("Unknown field: " + field);
                }
            }
        }

        private static void Status(History history, Options options)
        {
            string separator = options.Get("--fieldseparator") ?? " ";
            Console.WriteLine(string.Join(separator, "STATUS", history.Loaded.ToString(), history.Repo, history.Server));
            if (options.Has("--header")) return;

            string path = options.WordCount > 1 ? Path.GetFullPath(options.Word(1)) : history.Root;
            IEnumerable<string> files = File.Exists(path) ? new[] { path } : Directory.GetFiles(path, "*", SearchOption.AllDirectories);
            foreach (string file in files.OrderBy(f => f, StringComparer.Ordinal))
            {
                string serverPath = history.ToServerPath(file);
                if (serverPath.StartsWith(History.FolderServerPath + "/", StringComparison.Ordinal)) continue;
                string snapshot = history.SnapshotPath(history.Loaded, serverPath);
                if (File.Exists(snapshot) && !File.ReadAllBytes(snapshot).AsSpan().SequenceEqual(File.ReadAllBytes(file))) Console.WriteLine(string.Join(separator, "CH", file));
            }
        }

        private static void Ls(History history, Options options)
        {
            string serverPath = options.Word(1);
            string tree = options.Get("--tree") ?? throw new CmException("--tree is required");
            string spec = tree.Split('@')[0];
            int cs;
            if (spec.StartsWith("br:", StringComparison.Ordinal))
            {
                cs = history.Head(spec.Substring(3));
                if (cs == -1) throw new CmException($"The branch {spec.Substring(3)} does not exist");
            }
            else if (!int.TryParse(spec, out cs) || !history.Changesets.Contains(cs)) throw new CmException($"The changeset {spec} does not exist");

            string snapshot = history.SnapshotPath(cs, serverPath);
            string format = options.Get("--format") ?? "{name}";
            if (File.Exists(snapshot))
            {
                Console.WriteLine(format.Replace("{name}", Path.GetFileName(snapshot)));
            }
            else if (Directory.Exists(snapshot))
            {
                foreach (string entry in Directory.GetFileSystemEntries(snapshot).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal))
                {
                    Console.WriteLine(format.Replace("{name}", entry));
                }
            }
            else throw new CmException($"The item {serverPath} does not exist in changeset {cs}");
        }

        private static void Log(History history, Options options)
        {
            string spec = options.Word(1);
            if (!spec.StartsWith("cs:", StringComparison.Ordinal) || !int.TryParse(spec.Substring(3), out int cs) || !history.Changesets.Contains(cs))
            {
                throw new CmException($"The changeset {spec} does not exist");
            }

            string format = options.Get("--csformat") ?? "{changesetid} {branch}";
            string itemFormat = options.Get("--itemformat") ?? "{path}{newline}";
            string items = format.Contains("{items}")
                ? string.Concat(history.ChangedItems(cs).Select(item => itemFormat.Replace("{path}", item).Replace("{newline}", "\n")))
                : "";
            string text = format.Replace("{changesetid}", cs.ToString()).Replace("{branch}", history.BranchOf(cs)).Replace("{items}", items).Replace("{newline}", "\n");
            Console.Write(text.EndsWith("\n") ? text : text + "\n");
        }

        private static void Find(History history, Options options)
        {
            // cm find OBJECT where CONDITION --options; the condition may be several words
            var condition = new List<string>();
            for (var i = 3; i < options.WordCount; i++) condition.Add(options.Word(i));
            if (options.WordCount < 4 || options.Word(2) != "where") throw new CmException("Usage: cm find OBJECT where name='NAME'");

            Match match = Regex.Match(string.Join(" ", condition), @"^name\s*=\s*'([^']*)'$");
            if (!match.Success) throw new CmException("Unsupported query: " + string.Join(" ", condition));
            string name = match.Groups[1].Value;

            string format = options.Get("--format") ?? "{name}";
            switch (options.Word(1))
            {
                case "branch":
                    foreach (string branch in history.Branches())
                    {
                        if (branch.Substring(branch.LastIndexOf('/') + 1) != name) continue;
                        Console.WriteLine(format.Replace("{name}", branch).Replace("{changeset}", history.Head(branch).ToString()));
                    }

                    break;
                case "label":
                    if (history.Labels.TryGetValue(name, out int cs)) Console.WriteLine(format.Replace("{name}", name).Replace("{changeset}", cs.ToString()));
                    break;
                default:
                    throw new CmException("Unsupported object: " + options.Word(1));
            }
        }

        private static void GetFile(History history, Options options)
        {
            string spec = options.Word(1);
            int hash = spec.LastIndexOf("#cs:", StringComparison.Ordinal);
            if (!spec.StartsWith("serverpath:", StringComparison.Ordinal) || hash == -1 || !int.TryParse(spec.Substring(hash + 4), out int cs))
            {
                throw new CmException("Usage: cm getfile serverpath:PATH#cs:N --file=PATH");
            }

            string serverPath = spec.Substring("serverpath:".Length, hash - "serverpath:".Length);
            string target = options.Get("--file") ?? throw new CmException("--file is required");
            string snapshot = history.SnapshotPath(cs, serverPath);
            if (!history.Changesets.Contains(cs) || !File.Exists(snapshot)) throw new CmException($"The item {serverPath} does not exist in changeset {cs}");
            File.Copy(snapshot, target, true);
        }
    }

    /// <summary>
    /// Command line: words, and options of the form --name or --name=value.
    /// </summary>
    internal class Options
    {
        private readonly string[] args;
        private readonly List<string> words = new List<string>();

        public Options(string[] args)
        {
            this.args = args;
            foreach (string arg in args)
            {
                if (!arg.StartsWith("--", StringComparison.Ordinal)) words.Add(arg);
            }
        }

        public int WordCount => words.Count;

        public string Word(int index)
        {
            if (index >= words.Count) throw new CmException($"Missing argument #{index}");
            return words[index];
        }

        public bool Has(string name) => args.Contains(name);

        public string Get(string name)
        {
            string prefix = name + "=";
            string arg = args.FirstOrDefault(a => a.StartsWith(prefix, StringComparison.Ordinal));
            return arg?.Substring(prefix.Length);
        }
    }

    /// <summary>
    /// The workspace's history read from its ".cmhistory" folder (see Program).
    /// </summary>
    internal class History
    {
        public const string FolderName = ".cmhistory";
        public const string FolderServerPath = "/" + FolderName;

        public readonly string Root;
        public readonly string Folder;
        public string Repo = "default";
        public string Server = "localhost:8087";
        public int Loaded;
        public readonly List<int> Changesets = new List<int>();
        public readonly Dictionary<string, int> Labels = new Dictionary<string, int>();
        private readonly Dictionary<int, string> branches = new Dictionary<int, string>();

        private History(string root)
        {
            Root = root;
            Folder = Path.Combine(root, FolderName);
            foreach (string dir in Directory.GetDirectories(Folder))
            {
                if (int.TryParse(Path.GetFileName(dir), out int cs)) Changesets.Add(cs);
            }

            Changesets.Sort();
            if (Changesets.Count == 0) throw new CmException("The repository has no changesets: " + Folder);
            Loaded = Changesets[Changesets.Count - 1];

            string settings = Path.Combine(Folder, "history.txt");
            if (!File.Exists(settings)) return;
            foreach (string line in File.ReadAllLines(settings))
            {
                int comment = line.IndexOf('#');
                string[] words = (comment == -1 ? line : line.Substring(0, comment)).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                switch (words[0])
                {
                    case "repo" when words.Length == 2:
                        Repo = words[1];
                        break;
                    case "server" when words.Length == 2:
                        Server = words[1];
                        break;
                    case "loaded" when words.Length == 2:
                        Loaded = int.Parse(words[1]);
                        break;
                    case "branch" when words.Length == 3:
                        branches[int.Parse(words[1])] = words[2];
                        break;
                    case "label" when words.Length == 3:
                        Labels[words[1]] = int.Parse(words[2]);
                        break;
                    default:
                        throw new CmException($"Invalid line in {settings}: {line}");
                }
            }
        }

        /// <summary>
        /// The workspace holding the current folder.
        /// </summary>
        public static History Find()
        {
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, FolderName))) return new History(dir.FullName);
            }

            throw new CmException(Directory.GetCurrentDirectory() + " is not in a workspace.");
        }

        public string BranchOf(int cs) => branches.TryGetValue(cs, out string branch) ? branch : "/main";

        public IEnumerable<string> Branches() => Changesets.Select(BranchOf).Distinct();

        /// <summary>
        /// Highest changeset on the branch, -1 if it has none.
        /// </summary>
        public int Head(string branch)
        {
            int head = -1;
            foreach (int cs in Changesets)
            {
                if (BranchOf(cs) == branch) head = cs;
            }

            return head;
        }

        public int Parent(int cs)
        {
            int parent = -1;
            foreach (int other in Changesets)
            {
                if (other < cs && BranchOf(other) == BranchOf(cs)) parent = other;
            }

            return parent != -1 ? parent : Changesets.Where(other => other < cs).DefaultIfEmpty(-1).Max();
        }

        /// <summary>
        /// A local path (absolute, or relative to the current folder) as a server path.
        /// </summary>
        public string ToServerPath(string localPath)
        {
            string relative = Path.GetRelativePath(Root, Path.GetFullPath(localPath));
            if (relative == ".") return "/";
            if (relative == ".." || relative.StartsWith(".." + Path.DirectorySeparatorChar) || Path.IsPathRooted(relative)) throw new CmException($"The item {localPath} is not in the workspace {Root}");
            return "/" + relative.Replace('\\', '/');
        }

        public string SnapshotPath(int cs, string serverPath) => Path.Combine(Folder, cs.ToString(), serverPath.TrimStart('/'));

        public bool Exists(int cs, string serverPath)
        {
            string path = SnapshotPath(cs, serverPath);
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>
        /// The changeset where the item as it is at cs was made: cs, walking back through parents while the item stays the same.
        /// </summary>
        public int RevisionChangeset(string serverPath, int cs)
        {
            for (int parent = Parent(cs); parent != -1 && Same(cs, parent, serverPath); parent = Parent(parent))
            {
                cs = parent;
            }

            return cs;
        }

        /// <summary>
        /// Server paths of the files that cs added or changed against its parent.
        /// </summary>
        public List<string> ChangedItems(int cs)
        {
            int parent = Parent(cs);
            string snapshot = Path.Combine(Folder, cs.ToString());
            return Directory.GetFiles(snapshot, "*", SearchOption.AllDirectories)
                .Select(file => "/" + Path.GetRelativePath(snapshot, file).Replace('\\', '/'))
                .Where(serverPath => parent == -1 || !Same(cs, parent, serverPath))
                .OrderBy(serverPath => serverPath, StringComparer.Ordinal)
                .ToList();
        }

        //the item is the same at both changesets: equal file bytes, or folders with the same files
        private bool Same(int cs1, int cs2, string serverPath)
        {
            string path1 = SnapshotPath(cs1, serverPath);
            string path2 = SnapshotPath(cs2, serverPath);
            if (File.Exists(path1)) return File.Exists(path2) && File.ReadAllBytes(path1).AsSpan().SequenceEqual(File.ReadAllBytes(path2));
            if (!Directory.Exists(path1)) return !Exists(cs2, serverPath);
            if (!Directory.Exists(path2)) return false;

            string[] names1 = Directory.GetFileSystemEntries(path1).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            string[] names2 = Directory.GetFileSystemEntries(path2).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            return names1.SequenceEqual(names2) && names1.All(name => Same(cs1, cs2, serverPath.TrimEnd('/') + "/" + name));
        }
    }

    internal class CmException : Exception
    {
        public CmException(string message) : base(message)
        {
        }
    }
}
