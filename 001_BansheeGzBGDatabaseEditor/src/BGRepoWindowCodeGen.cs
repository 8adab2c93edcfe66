/*
 * Draws a CodeGen button when at least one generator is configured and, on click, runs every
 * configured generator in a fixed order. A candidate counts as configured only when its settings
 * object exists and both its generator class and its source path are non-empty; the
 * multi-threading one also needs BGAddonMT in the repository. All generators share one
 * BGCodeGeneratorIContext, re-imported once after the last runs, and lastGenerator tracks the
 * running generator so a failure message can name it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// All work happens in the constructor, so constructing an instance draws the button and
    /// handles its click.
    /// </summary>
    public struct BGRepoWindowCodeGen
    {
        public BGRepoWindowCodeGen(BGRepoWindow window)
        {
            // Without a usable repository nothing is drawn.
            if (!BGRepo.Ok) return;

            var codeGenExt = false;
            var codeGenMB = false;
            var codeGenMT = false;
            var codeGenBolt = false;
            var codeGenPlaymaker = false;
            var codeGenFlowCanvas = false;
            var codeGenAddon = BGRepo.I.Addons.Get<BGAddonCodeGen>();
            // The addon generator is the only one read from the repository instead of from editor
            // settings.
            if (codeGenAddon != null && !string.IsNullOrEmpty(codeGenAddon.GeneratorClass) && !string.IsNullOrEmpty(codeGenAddon.SourceFile))
                codeGenExt = true;

            if (BGSettingsEditor.Ok && BGSettingsEditor.Model != null)
            {
                // Checks SourceFolder where the other generators check SourceFile.
                codeGenMB = BGSettingsEditor.Model.CodeGenMonoBehaviorClasses != null && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenMonoBehaviorClasses.SourceFolder)
                                                                                      && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenMonoBehaviorClasses.GeneratorClass);

                codeGenMT = BGRepo.I.Addons.Has<BGAddonMT>() && BGSettingsEditor.Model.CodeGenMT != null && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenMT.SourceFile)
                                                              && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenMT.GeneratorClass);

                codeGenBolt = BGSettingsEditor.Model.CodeGenBolt != null && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenBolt.SourceFile)
                                                                          && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenBolt.GeneratorClass);

                codeGenPlaymaker = BGSettingsEditor.Model.CodeGenPlaymaker != null && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenPlaymaker.SourceFile)
                                                                               && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenPlaymaker.GeneratorClass);

                codeGenFlowCanvas = BGSettingsEditor.Model.CodeGenFlowCanvas != null && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenFlowCanvas.SourceFile)
                                    && !string.IsNullOrEmpty(BGSettingsEditor.Model.CodeGenFlowCanvas.GeneratorClass);
            }

            // With no configured generator no button is drawn at all.
            if (!codeGenExt && !codeGenMB && !codeGenMT && !codeGenBolt && !codeGenPlaymaker && !codeGenFlowCanvas) return;

            var tooltipBuilder = new StringBuilder("Generate classes for");

            // Numbering starts at 1; with only the addon and VisualScripting enabled the tooltip
            // is "Generate classes for", then "1)CodeGenAddon" and "2)VisualScripting (ex-Bolt)"
            // on separate lines.
            var count = 1;
            if (codeGenExt) Append(tooltipBuilder, "CodeGenAddon", ref count);

            if (codeGenMB) Append(tooltipBuilder, "MonoBehaviourExtensionClasses", ref count);

            if (codeGenMT) Append(tooltipBuilder, "MultiThreading", ref count);

            if (codeGenBolt) Append(tooltipBuilder, "VisualScripting (ex-Bolt)", ref count);

            if (codeGenPlaymaker) Append(tooltipBuilder, "Playmaker", ref count);

            if (codeGenFlowCanvas) Append(tooltipBuilder, "FlowCanvas", ref count);

            if (!BGEditorUtility.Button(new GUIContent("CodeGen", tooltipBuilder.ToString()), 69)) return;

            // Both save checks run only after a click and before any generator is created.
            BGEditorUtility.ExitIf(window.RepoChanged, "Please, save database before generating classes");

            BGEditorUtility.ExitIf(window.SettingsChanged, "Please, save settings before generating classes");


            BGCodeGeneratorI lastGenerator = null;
            // The error formatter prefixes the message with lastGenerator.Name when a generator
            // was set, so an error is attributed to the generator that was running.
            BGEditorUtility.CatchException(
                () =>
                {
                    // One shared context for all generators; ReImport runs once after every
                    // enabled generator has run.
                    var context = new BGCodeGeneratorIContext(new List<string>());

                    if (codeGenExt) Generate(ref lastGenerator, codeGenAddon.GeneratorClass, context);

                    if (codeGenMB) Generate(ref lastGenerator, BGSettingsEditor.Model.CodeGenMonoBehaviorClasses.GeneratorClass, context);

                    if (codeGenMT) Generate(ref lastGenerator, BGSettingsEditor.Model.CodeGenMT.GeneratorClass, context);

                    if (codeGenBolt) Generate(ref lastGenerator, BGSettingsEditor.Model.CodeGenBolt.GeneratorClass, context);

                    if (codeGenPlaymaker) Generate(ref lastGenerator, BGSettingsEditor.Model.CodeGenPlaymaker.GeneratorClass, context);

                    if (codeGenFlowCanvas) Generate(ref lastGenerator, BGSettingsEditor.Model.CodeGenFlowCanvas.GeneratorClass, context);


                    context.ReImport();
                    BGEditorUtility.ExitOk("Generated ok!");
                },
                null,
                e => lastGenerator == null ? e.Message : "[" + lastGenerator.Name + "] error: " + e.Message, true
            );
        }

        private static void Append(StringBuilder tooltipBuilder, string name, ref int count)
        {
            // Post-increment writes the current number, then advances count for the next entry.
            tooltipBuilder.Append(Environment.NewLine).Append(count++).Append(')').Append(name);
        }

        private static void Generate(ref BGCodeGeneratorI lastGenerator, string generatorClass, BGCodeGeneratorIContext context)
        {
            // Cleared first so an error while creating or checking this generator is not reported
            // under the previous generator's name.
            lastGenerator = null;
            BGCodeGeneratorI instance = BGUtil.Create<BGCodeGeneratorI>(generatorClass, false);
            BGEditorUtility.ExitIf(instance == null, "Can not create code generator $: it should implement BGCodeGeneratorI interface", generatorClass);
            lastGenerator = instance;
            instance.Generate(context);
        }
    }
}
