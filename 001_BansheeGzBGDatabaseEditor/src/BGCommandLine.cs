using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Parses a plain-text script into table commands and runs them against a repo. Every command
    /// is read and checked before any of them executes.
    /// </summary>
    public static class BGCommandLine
    {
        /// <summary>
        /// Shared prototypes, used only for matching identifiers and producing fresh instances
        /// through Create. They are never given parameters themselves.
        /// </summary>
        private static readonly List<BGDatabaseCommandI> AvailableCommands = new List<BGDatabaseCommandI>
        {
            new BGDatabaseCommandCreateTable(),
            new BGDatabaseCommandDropTable(),
            new BGDatabaseCommandAlterTable(),
            new BGDatabaseCommandExportDdl()
        };

        /// <summary>
        /// Execute given all given commands and throws an exception if something is wrong. Can write logs if some logger(optional) is given
        /// </summary>
        /// <param name="commands">commands</param>
        /// <param name="logger">if given, will receive logs from command execution</param>
        /// <exception cref="Exception">whenever something goes wrong</exception>
        public static void Run(string commands, [CanBeNull] Action<string> logger = null)
        {
            // Runs against the default repo instance.
            Run(BGRepo.I, commands, logger);
        }

        /// <summary>
        /// Execute given all given commands and throws an exception if something is wrong. Can write logs if some logger(optional) is given
        /// </summary>
        /// <param name="commands">commands</param>
        /// <param name="repo">repo instance is which command will be executed</param>
        /// <param name="logger">if given, will receive logs from command execution</param>
        /// <exception cref="Exception">whenever something goes wrong</exception>
        public static void Run([NotNull] BGRepo repo, string commands, [CanBeNull] Action<string> logger = null)
        {
            if (commands == null) throw new Exception("Commands are null");
            if (string.IsNullOrEmpty(commands)) throw new Exception("Commands are empty");
            Log(logger, "Trying to read commands...");
            // Reading and validating the whole script comes first, so a format error throws before
            // any command has touched the database.
            var list = ReadCommands(repo, commands);
            if (list.Count == 0) throw new Exception("Can not read any command");
            Log(logger, list.Count + " commands are successfully read.");
            // Commands run in script order. A failure partway leaves the commands before it
            // applied.
            Execute(list);
            Log(logger, list.Count + " commands executed successfully.");
        }

        private static List<BGDatabaseCommandI> ReadCommands(BGRepo repo, string commands)
        {
            var list = new List<BGDatabaseCommandI>();
            BGDatabaseCommandI command = null;

            using (var reader = new StringReader(commands))
            {
                string line;
                // The counter is bumped only on non-blank lines. It is the number passed to
                // commands for error messages.
                var lineI = 1;
                while ((line = reader.ReadLine()) != null)
                {
                    // A blank or whitespace-only line ends the current command. The next non-blank
                    // line must start a new one.
                    if (string.IsNullOrEmpty(line.Trim()))
                    {
                        command = null;
                        continue;
                    }

                    line = line.Trim();
                    // The first line of a block names the command. Following lines are handed to
                    // it as parameters, and a command that takes none throws.
                    if (command == null)
                    {
                        var tokens = line.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                        command = ResolveCommand(lineI, tokens);
                        command.Init(repo, lineI, tokens);
                        list.Add(command);
                    }
                    else
                    {
                        command.AddParameters(lineI, line);
                    }

                    lineI++;
                }
            }


            if (list.Count == 0) throw new Exception("No commands found.");
            return list;
        }

        private static BGDatabaseCommandI ResolveCommand(int line, string[] tokens)
        {
            foreach (var availableCommand in AvailableCommands)
            {
                var identifiers = availableCommand.Identifiers;
                // A command matches when its identifiers equal the leading tokens, ignoring case,
                // in order. Extra tokens are left for Init. The first match in list order wins.
                if (tokens.Length >= identifiers.Length)
                    for (var i = 0; i < identifiers.Length; i++)
                    {
                        var identifier = identifiers[i];
                        var token = tokens[i];

                        if (!string.Equals(identifier, token, StringComparison.InvariantCultureIgnoreCase)) break;

                        if (i == identifiers.Length - 1) return availableCommand.Create();
                    }
            }

            throw new BGException("Can not find command, line($): $", line, string.Join(" ", tokens));
        }

        private static void Execute(List<BGDatabaseCommandI> commands)
        {
            foreach (var command in commands) command.Execute();
        }

        private static void Log(Action<string> logger, string log)
        {
            if (logger != null) logger(log);
        }
    }
}
