// Stands in for the engine editor's script compilation: the project's own .cs files under Assets are compiled (Roslyn) and loaded at start.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace EditorHost
{
    public static class ProjectScripts
    {
        /// <summary>compiles every .cs under Assets into one assembly against the runtime, the engine stand-in and the parts, and loads it;
        /// a compile error prints as the editor's console shows it, and nothing is loaded</summary>
        public static void Compile(string projectFolder)
        {
            var assets = Path.Combine(projectFolder, "Assets");
            var files = Directory.Exists(assets) ? Directory.GetFiles(assets, "*.cs", SearchOption.AllDirectories) : new string[0];
            if (files.Length == 0) return;
            var options = new CSharpParseOptions(LanguageVersion.CSharp12, preprocessorSymbols: new[] {"UNITY_EDITOR", "UNITY_2018_3_OR_NEWER"});
            var trees = files.Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), options, Path.GetRelativePath(projectFolder, f).Replace('\\', '/')));
            // the host's own assemblies: the framework, the runtime, the engine stand-in and the parts
            var references = ((string) AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator).Select(p => MetadataReference.CreateFromFile(p));
            var compilation = CSharpCompilation.Create("Assembly-CSharp", trees, references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using var image = new MemoryStream();
            var result = compilation.Emit(image);
            foreach (var error in result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)) Console.WriteLine(error);
            if (result.Success) Assembly.Load(image.ToArray());
        }
    }
}
