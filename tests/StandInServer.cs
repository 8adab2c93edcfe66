/*
 * Builds a project under stubs/ with dotnet build into a fresh temp folder, runs the resulting dll
 * with dotnet, and waits for its first output line to learn the address it listens on. Start
 * returns a handle that owns the child process. Dispose closes the child's standard input, waits
 * briefly and kills the process if it is still running. RepoRoot locates the stubs folder from the
 * test's run directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// A stand-in server of stubs/ (stubs/NAME/NAME.csproj builds NAME.dll), built into a temp folder and started on a free port;
    /// disposing it closes its standard input, which stops it.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private Process process;

        /// <summary>Builds stubs/NAME and starts it with the arguments; url is the address its first output line names (no trailing slash)</summary>
        public static StandInServer Start(string name, out string url, params string[] args)
        {
            // A new Guid per call gives each build its own folder, so repeated or parallel starts
            // never share output.
            var folder = Path.Combine(Path.GetTempPath(), "bg-" + name + "-bin-" + Guid.NewGuid().ToString("N"));
            var bin = Path.Combine(folder, "bin");
            var build = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // --artifacts-path keeps intermediate build files inside the temp folder as well.
            foreach (var arg in new[] {"build", Path.Combine(RepoRoot(), "stubs", name, name + ".csproj"), "-o", bin, "--artifacts-path", Path.Combine(folder, "artifacts"), "-v", "q", "-nologo"})
                build.ArgumentList.Add(arg);
            using (var process = Process.Start(build))
            {
                // Standard error is drained asynchronously while standard output is read to the
                // end, so neither redirected pipe can fill and block the build.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // On a failed build the assertion message carries both output streams.
                Assert.True(process.ExitCode == 0, output + error.Result);
            }

            var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(bin, name + ".dll"));
            foreach (var arg in args) start.ArgumentList.Add(arg);
            var standIn = Process.Start(start);
            var firstLine = new System.Threading.Tasks.TaskCompletionSource<string>();
            // TrySetResult keeps only the first line; later lines are ignored. A null line at end
            // of output becomes "", which fails the StartsWith check below instead of waiting.
            standIn.OutputDataReceived += (sender, e) => firstLine.TrySetResult(e.Data ?? "");
            standIn.BeginOutputReadLine();
            // The server has 30 seconds to print its first line.
            Assert.True(firstLine.Task.Wait(30000), "the stand-in did not start");
            Assert.StartsWith("Listening on ", firstLine.Task.Result);
            url = firstLine.Task.Result.Substring("Listening on ".Length).TrimEnd('/');
            return new StandInServer { process = standIn };
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            // If the process has not exited 5 seconds after its input is closed, it is killed.
            if (!process.WaitForExit(5000)) process.Kill();
            process.Dispose();
        }

        /// <summary>
        /// Walks up from the test's base directory to the first folder holding
        /// stubs/GoogleSheets/GoogleSheets.csproj, whatever name Start was given. If none is found,
        /// it falls back to two levels up from this source file's path, which the compiler supplies
        /// through CallerFilePath (tests/StandInServer.cs gives the folder above tests).
        /// </summary>
        private static string RepoRoot([CallerFilePath] string sourceFile = null)
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "stubs", "GoogleSheets", "GoogleSheets.csproj")))
                    return dir.FullName;
            return Path.GetDirectoryName(Path.GetDirectoryName(sourceFile));
        }
    }
}
