using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Job 8 run through the host from `menu Window/BGDatabase`: the visual-scripting generators (Bolt units,
    /// FlowCanvas nodes, Playmaker actions), configured in their Settings views, write a class per table into the
    /// configured file.
    /// </summary>
    public class PluginsJobTests
    {
        private static string Configure(string view, string file, string prefix) => string.Join("\n",
            "click \"" + view + "\"", "click Use default", "set \"Class names prefix\" " + prefix,
            "file " + file, "click Choose file");

        [Fact]
        public void BoltFlowCanvasAndPlaymakerGeneratorsWriteAClassPerTableAndRegenerateFromKeptSettings()
        {
            var project = AddonsJobTests.NewProjectWithDatabase();
            try
            {
                var output = AddonsJobTests.RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Settings",
                    Configure("Visual Scripting (ex-Bolt)", "Assets/Scripts/Bolt.cs", "VS_"), "click Save settings", "click Generate",
                    Configure("Flow Canvas", "Assets/Scripts/Flow.cs", "FC_"), "click Save settings", "click Generate",
                    Configure("Playmaker", "Assets/Scripts/Playmaker.cs", "PM_"), "click Save settings", "click Generate"));
                Assert.Equal(3, Regex.Matches(output, Regex.Escape("[Dialog] Information: Generated ok!")).Count);

                var bolt = File.ReadAllText(Path.Combine(project, "Assets/Scripts/Bolt.cs"));
                var flow = File.ReadAllText(Path.Combine(project, "Assets/Scripts/Flow.cs"));
                var playmaker = File.ReadAllText(Path.Combine(project, "Assets/Scripts/Playmaker.cs"));
                foreach (var table in new[] {"Hero", "Item"})
                {
                    Assert.Contains("public partial class VS_" + table + "GetById : Unit", bolt);
                    Assert.Contains("public partial class FC_" + table + "GetById : FlowNode", flow);
                    Assert.Contains("public partial class PM_" + table + "GetById : FsmStateAction", playmaker);
                }

                // a member per field
                Assert.Contains("public ValueOutput hp;", bolt);
                Assert.Contains("public ValueOutput speed;", bolt);
                Assert.Contains("public ValueOutput owner;", bolt);
                Assert.Contains("public System.Int32 __gethp(", flow);
                Assert.Contains("public System.Single __getspeed(", flow);
                Assert.Contains("__getowner(", flow);
                Assert.Contains("public FsmInt hp;", playmaker);
                Assert.Contains("public FsmFloat speed;", playmaker);
                Assert.Contains(" owner;", playmaker);

                // reopen: the header CodeGen button runs all three generators from the settings file
                foreach (var name in new[] {"Bolt", "Flow", "Playmaker"}) File.Delete(Path.Combine(project, "Assets/Scripts/" + name + ".cs"));
                output = AddonsJobTests.RunOk(project, "menu Window/BGDatabase\nclick CodeGen\n");
                Assert.Contains("[Dialog] Information: Generated ok!", output);
                Assert.Contains("public partial class VS_HeroGetById : Unit", File.ReadAllText(Path.Combine(project, "Assets/Scripts/Bolt.cs")));
                Assert.Contains("public partial class FC_HeroGetById : FlowNode", File.ReadAllText(Path.Combine(project, "Assets/Scripts/Flow.cs")));
                Assert.Contains("public partial class PM_HeroGetById : FsmStateAction", File.ReadAllText(Path.Combine(project, "Assets/Scripts/Playmaker.cs")));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void GeneratorMistakesShowTheGeneratorMessage()
        {
            var project = AddonsJobTests.NewProjectWithDatabase();
            try
            {
                // no output file set (Bolt, FlowCanvas); a class prefix that is not an identifier start (Playmaker)
                var output = AddonsJobTests.RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Settings",
                    "click \"Visual Scripting (ex-Bolt)\"", "click Use default", "click Save settings", "click Generate",
                    "click \"Flow Canvas\"", "click Use default", "click Save settings", "click Generate",
                    Configure("Playmaker", "Assets/Scripts/Playmaker.cs", "9PM"), "click Save settings", "click Generate"), true);
                Assert.Contains("[Dialog] Error: [Visual Scripting  units generator] error: Source File is not defined", output);
                Assert.Contains("[Dialog] Error: [Flow Canvas nodes generator] error: Source File is not defined", output);
                Assert.Contains("error: Class Prefix should start with a letter or underscore", output);
                Assert.False(File.Exists(Path.Combine(project, "Assets/Scripts/Playmaker.cs")));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    }
}
