using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BGDatabase.Tests
{
    public class HostTests
    {
        [Fact]
        public void HostDrawsFramesAndFailsOnAClickNoControlTakes()
        {
            var project = HostRunner.NewProject();
            try
            {
                var (exitCode, output) = HostRunner.Run(project, "# a frame, then a click on nothing\ndump\nclick No such button\n");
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
