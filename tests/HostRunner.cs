using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>Runs stubs/EditorHost as its own process on a project folder with a script of steps.</summary>
    public static class HostRunner
    {
        /// <summary>the collection of the tests that share the process's state (environment variables such as BG_GOOGLE_SHEETS_URL, the default database): they run one at a time</summary>
        public const string ProcessState = "process state";

        /// <summary>A new engine project folder (with Assets/) under the temp folder.</summary>
        public static string NewProject()
        {
            var project = Path.Combine(Path.GetTempPath(), "bg-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            return project;
        }

        /// <param name="locale">the host's system locale (LC_ALL), if given</param>
        public static (int exitCode, string output) Run(string projectFolder, string script, string locale = null)
        {
            var scriptFile = Path.Combine(projectFolder, "steps.txt");
            File.WriteAllText(scriptFile, script);
            var dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH");
            var start = new ProcessStartInfo(string.IsNullOrEmpty(dotnet) ? "dotnet" : dotnet)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "EditorHost.dll"));
            start.ArgumentList.Add(projectFolder);
            start.ArgumentList.Add(scriptFile);
            if (locale != null) start.Environment["LC_ALL"] = locale;
            using var process = Process.Start(start);
            var stderr = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            var finished = process.WaitForExit(120000);
            if (!finished) process.Kill(true);
            Assert.True(finished, "host did not finish");
            return (process.ExitCode, output.Result + stderr.Result);
        }
    }
}
