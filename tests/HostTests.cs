using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>Runs stubs/EditorHost as its own process on a temp project folder with a script of steps.</summary>
    public class HostTests
    {
        private static (int exitCode, string output) RunHost(string projectFolder, string script)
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
            using var process = Process.Start(start);
            var stderr = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(120000), "host did not finish");
            return (process.ExitCode, output + stderr.Result);
        }

        [Fact]
        public void HostDrawsFramesAndFailsOnAClickNoControlTakes()
        {
            var project = Path.Combine(Path.GetTempPath(), "bg-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            try
            {
                var (exitCode, output) = RunHost(project, "# a frame, then a click on nothing\ndump\nclick No such button\n");
                Assert.Equal(2, exitCode);
                Assert.Contains("[Step failed] line 3 `click No such button`: click 'No such button': no control with that label", output);
                Assert.DoesNotContain("[Exception]", output);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    }
}
