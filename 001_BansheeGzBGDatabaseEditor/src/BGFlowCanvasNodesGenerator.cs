/*
 * Editor code generator that writes one C# file of FlowCanvas node classes for the whole
 * repository. Input checks require a source file path, an existing folder for it, and a loadable
 * FlowCanvas node type. Generation collects classes for every meta and view into one container,
 * writes the file, and then imports it or records its path.
 */
using System.IO;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasNodesGenerator : BGCodeGeneratorWithSettingsA
    {
        public override string Name => "Flow Canvas nodes generator";

        public override BGCodeGenModel Settings => BGSettingsEditor.Model.CodeGenFlowCanvas;

        public BGCodeGenFlowCanvasModel FlowCanvasSettings => (BGCodeGenFlowCanvasModel)Settings;

        public override void CheckInputErrors(bool batch, bool checkCrossErrors)
        {
            BGEditorUtility.Throw(string.IsNullOrEmpty(FlowCanvasSettings.SourceFile), "Source File is not defined");
            BGEditorUtility.Throw(!Directory.Exists(Path.GetDirectoryName(FlowCanvasSettings.SourceFile)),
                "Folder for source file does not exist");
            // The type is looked up by name at runtime; a null result means the FlowCanvas node
            // type is not available.
            BGEditorUtility.Throw(BGUtil.GetType("FlowCanvas.Nodes.SimplexNode") == null, 
                "FlowCanvas asset is not installed. Please, install FlowCanvas asset before generating nodes."); 
            
            base.CheckInputErrors(batch, checkCrossErrors);
        }

        protected override void GenerateInternal(BGCodeGeneratorIContext ctx)
        {
            var classes = new BGCodeGenClasses(Settings.Package, new[]
            {
                @"System", @"System.Collections.Generic", @"BansheeGz.BGDatabase", @"UnityEngine", "FlowCanvas", 
                "ParadoxNotion.Design"
            });

            classes.AddPragmaWarning(414);

            //metas
            BGRepo.I.ForEachMeta(meta =>
            {
                // One context per meta; every node class for this meta reads its meta, naming
                // callbacks and category from it.
                var context = new BGFlowCanvasMetaAV1.BuildContext(1, meta, GetFieldName, GetMetaClass, FlowCanvasSettings.UnitCategory);

                // Read-side nodes are generated for every meta. Write nodes follow only when the
                // meta is not user-defined read-only, and create/delete nodes additionally need
                // IsMetaCreateDeleteSupported. For example, a writable meta with create/delete
                // support, two keys and one index yields 4 + 3 + 2 + 2 + 1 = 12 classes.
                classes.AddClass(new BGFlowCanvasGetByIdV1(context));
                classes.AddClass(new BGFlowCanvasGetByIndexV1(context));
                classes.AddClass(new BGFlowCanvasGetByNameV1(context));
                
                classes.AddClass(new BGFlowCanvasCountV1(context));

                if (!meta.UserDefinedReadonly)
                {
                    classes.AddClass(new BGFlowCanvasSetByIdV1(context));
                    classes.AddClass(new BGFlowCanvasSetByIndexV1(context));
                    classes.AddClass(new BGFlowCanvasSetByNameV1(context));

                    if (BGPlaymakerActionsGenerator.IsMetaCreateDeleteSupported(meta))
                    {
                        classes.AddClass(new BGFlowCanvasCreateV1(context));
                        classes.AddClass(new BGFlowCanvasDeleteV1(context));
                    }
                }


                //by key
                meta.ForEachKey(key =>
                {
                    classes.AddClass(new BGFlowCanvasGetByKeyV1(context, key));
                });

                //by index
                meta.ForEachIndex(index =>
                {
                    classes.AddClass(new BGFlowCanvasFindByIndexV1(context, index));
                });

            });
            
            //views
            
            BGRepo.I.ForEachView(view =>
            {
                // Each view gets a setter node and a getter node, built from the view's own
                // context type.
                var context = new BGFlowCanvasViewAV1.BuildContext(1, view, GetFieldName, GetMetaClass, FlowCanvasSettings.UnitCategory);
                classes.AddClass(new BGFlowCanvasViewSetV1(context));
                classes.AddClass(new BGFlowCanvasViewGetV1(context));

            });

            // File.WriteAllText replaces any existing content with all collected classes.
            // Afterwards, when the context has no path list the asset is imported at once;
            // otherwise the path is added to that list.
            File.WriteAllText(FlowCanvasSettings.SourceFile, classes.ToCSharpContent());
            
            //Save...
            if (ctx.paths == null) UnityEditor.AssetDatabase.ImportAsset(FlowCanvasSettings.SourceFile);
            else ctx.paths.Add(FlowCanvasSettings.SourceFile);
        }
    }
}
