using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using BansheeGz.BGDatabase.Editor;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// The Plastic SCM client stand-in (stubs/cm). The first use builds it into a temp folder (its apphost is an
    /// executable named cm) and puts that folder first on this process's PATH, where CmdRunner finds it.
    /// </summary>
    public static class CmStandIn
    {
        private static readonly Lazy<string> binFolder = new Lazy<string>(Build);

        /// <summary>
        /// A new workspace folder: Assets/Resources/bansheegz_database.bytes holds "local", and its history
        /// (.cmhistory, see stubs/cm/Program.cs) has changesets 1, 2 and 3 on /main holding "version N",
        /// with the workspace loaded at 2. Its folder name starts with prefix.
        /// </summary>
        public static string NewWorkspace(string prefix)
        {
            _ = binFolder.Value;
            string workspace = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            for (var cs = 1; cs <= 3; cs++)
            {
                WriteFile(Path.Combine(workspace, ".cmhistory", cs.ToString(), "Assets", "Resources", "bansheegz_database.bytes"), "version " + cs);
            }

            WriteFile(Path.Combine(workspace, ".cmhistory", "history.txt"), "repo game\nserver localhost:8087\nloaded 2\n");
            WriteFile(Path.Combine(workspace, "Assets", "Resources", "bansheegz_database.bytes"), "local");
            return workspace;
        }

        private static void WriteFile(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        private static string Build()
        {
            string project = Path.Combine(RepoRoot(), "stubs", "cm", "cm.csproj");
            string folder = Path.Combine(Path.GetTempPath(), "bg-cm-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(folder, "bin");

            var startInfo = new ProcessStartInfo("dotnet")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (string arg in new[] { "build", project, "-o", bin, "--artifacts-path", Path.Combine(folder, "artifacts"), "-v", "q", "-nologo" })
            {
                startInfo.ArgumentList.Add(arg);
            }

            using (Process process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new Exception($"Can not build {project}: {output}{error.Result}");
            }

            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            return bin;
        }

        //the folder holding stubs/cm: above the test assembly, else above tests/ (this source file's folder)
        private static string RepoRoot([CallerFilePath] string sourceFile = null)
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "stubs", "cm", "cm.csproj"))) return dir.FullName;
            }

            return Path.GetDirectoryName(Path.GetDirectoryName(sourceFile));
        }
    }
}
