using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Runs a command line (for example "cm status --machinereadable") as a process and returns what it printed.
    /// </summary>
    public static class CmdRunner
    {
        //receives every printed line; null prints nothing
        private static IConsoleWriter console;

        /// <summary>
        /// Sets where the printed lines of the following commands go; null turns it off.
        /// </summary>
        public static void InitConsole(IConsoleWriter consoleWriter)
        {
            console = consoleWriter;
        }

        /// <summary>
        /// The first word of the command is the program, looked up on PATH; the other words are its arguments,
        /// split at white space outside double quotes (the quotes themselves are removed).
        /// The program runs in workingFolder. Standard output and error lines are returned together, in the order
        /// they arrived, each ending with \n; nothing printed gives an empty string. The exit code is not checked:
        /// callers read a failure from the text (an error message is not the output they expect).
        /// Null is returned when the program can not be found.
        /// </summary>
        public static string ExecuteCommandWithStringResult(string command, string workingFolder)
        {
            List<string> words = SplitCommandLine(command);
            if (words.Count == 0) throw new Exception("Empty command");

            string program = FindOnPath(words[0]);
            if (program == null)
            {
                console?.WriteLine($"Program [{words[0]}] can not be found on PATH");
                return null;
            }

            var startInfo = new ProcessStartInfo(program)
            {
                WorkingDirectory = workingFolder,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8
            };
            for (var i = 1; i < words.Count; i++) startInfo.ArgumentList.Add(words[i]);

            var result = new StringBuilder();
            var writer = console;
            DataReceivedEventHandler onLine = (sender, args) =>
            {
                // Null marks the end of the stream.
                if (args.Data == null) return;
                lock (result)
                {
                    result.Append(args.Data).Append('\n');
                    writer?.WriteLine(args.Data);
                }
            };

            using (var process = new Process { StartInfo = startInfo })
            {
                process.OutputDataReceived += onLine;
                process.ErrorDataReceived += onLine;
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Without a timeout WaitForExit also waits until both streams are read to the end.
                process.WaitForExit();
            }

            lock (result)
            {
                return result.ToString();
            }
        }

        //the command line split into words; double quotes group words with spaces and are removed
        private static List<string> SplitCommandLine(string command)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            var inQuotes = false;
            var inWord = false;
            foreach (char c in command)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    inWord = true;
                    continue;
                }

                if (!inQuotes && char.IsWhiteSpace(c))
                {
                    if (inWord)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                        inWord = false;
                    }

                    continue;
                }

                word.Append(c);
                inWord = true;
            }

            if (inWord) words.Add(word.ToString());
            return words;
        }

        //full path of the program: a path is taken as it is, a bare name is looked up in the PATH folders in order
        private static string FindOnPath(string program)
        {
            if (program.IndexOf('/') >= 0 || program.IndexOf('\\') >= 0) return File.Exists(program) ? program : null;

            string path = Environment.GetEnvironmentVariable("PATH");
            if (path == null) return null;

            // On Windows the program is an .exe file.
            string[] endings = OperatingSystem.IsWindows() ? new[] { ".exe", "" } : new[] { "" };
            foreach (string folder in path.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (string ending in endings)
                {
                    string candidate = Path.Combine(folder.Trim('"'), program + ending);
                    if (File.Exists(candidate)) return candidate;
                }
            }

            return null;
        }
    }
}
