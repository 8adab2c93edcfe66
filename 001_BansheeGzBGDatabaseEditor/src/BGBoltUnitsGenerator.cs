/*
 * Writes one C# source file containing Visual Scripting or Bolt units for every meta and view in
 * the repository. CheckInputErrors rejects a missing source path, a missing target folder, or a
 * target platform whose unit type cannot be resolved by name, and then runs the base prefix
 * checks. GenerateInternal turns the platform into a version number that picks the namespace
 * imports, adds unit classes per meta and per view, and writes the file. The output is then
 * imported into the AssetDatabase at once or left to the caller, depending on the context.
 */
using System;
using System.IO;
using BansheeGz.BGDatabase;
using UnityEditor;
using Random = System.Random;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltUnitsGenerator : BGCodeGeneratorWithSettingsA
    {
        public override string Name => "Visual Scripting  units generator";

        public override BGCodeGenModel Settings => BGSettingsEditor.Model.CodeGenBolt;

        public BGCodeGenBoltModel BoltSettings => (BGCodeGenBoltModel) Settings;


        public override void CheckInputErrors(bool batch, bool checkCrossErrors)
        {
            // Runs before the Directory.Exists check, so Path.GetDirectoryName never receives a
            // null or empty path here.
            BGEditorUtility.Throw(string.IsNullOrEmpty(BoltSettings.SourceFile), "Source File is not defined");
            BGEditorUtility.Throw(!Directory.Exists(Path.GetDirectoryName(BoltSettings.SourceFile)), "Folder for source file does not exist");
            var targetPlatform = BoltSettings.CalculatedTargetPlatform;
            // Package presence is detected only by resolving type names at edit time. For Bolt,
            // either the "Bolt.Unit" or the "Ludiq.Bolt.Unit" type is enough.
            BGEditorUtility.Throw(targetPlatform== BGCodeGenBoltModel.BoltCodeGenTarget.UnityVisualScripting&& BGUtil.GetType("Unity.VisualScripting.Unit") == null, "You do not have 'Visual Scripting' package installed. Please, install it using Unity's Package manager or change the target platform.");
            BGEditorUtility.Throw(targetPlatform== BGCodeGenBoltModel.BoltCodeGenTarget.Bolt && BGUtil.GetType("Bolt.Unit")==null && BGUtil.GetType("Ludiq.Bolt.Unit")==null, "You set target platform to Bolt, but you do not have Bolt installed. Please, install Bolt first or change the target platform.");
            base.CheckInputErrors( batch, checkCrossErrors);
        }

        protected override void GenerateInternal(BGCodeGeneratorIContext ctx)
        {

            var targetPlatform = BoltSettings.CalculatedTargetPlatform;
            // Bolt is split by which type resolves. If "Bolt.Unit" exists, the version is 1
            // (imports Bolt and Ludiq). If it does not exist, the version is 2 (imports Ludiq.Bolt
            // and Ludiq). UnityVisualScripting is always 3.
            var version = targetPlatform switch
            {
                BGCodeGenBoltModel.BoltCodeGenTarget.Bolt => BGUtil.GetType("Bolt.Unit") == null ? 2 : 1,
                BGCodeGenBoltModel.BoltCodeGenTarget.UnityVisualScripting => 3,
                _ => throw new ArgumentOutOfRangeException("Unsupported target platform=" + (int) targetPlatform)
            };

            var classes = new BGCodeGenClasses(Settings.Package, "System", "System.Collections.Generic",
                "BansheeGz.BGDatabase", "UnityEngine");

            switch (version)
            {
                case 1:
                    classes.AddImport("Bolt");
                    classes.AddImport("Ludiq");
                    break;
                case 2:
                    classes.AddImport("Ludiq.Bolt");
                    classes.AddImport("Ludiq");
                    break;
                case 3:
                    classes.AddImport("Unity.VisualScripting");
                    break;
                default: throw new ArgumentOutOfRangeException("Unsupported target platform version=" + version);
            }

            classes.AddPragmaWarning(414);//mete is assigned to itself warning - may be implememnted better, but works
            
            
            // All units of one meta share a single BuildContext, which carries the version, the
            // meta, the naming callbacks and the unit category.
            BGRepo.I.ForEachMeta(meta =>
            {
                var context = new BGBoltMetaAV1.BuildContext(version, meta, GetFieldName, GetMetaClass,
                    BoltSettings.UnitCategory);
                

                // Meta methods 
                classes.AddClass(new BGBoltGetByIdV1(context));
                classes.AddClass(new BGBoltGetByIndexV1(context));
                classes.AddClass(new BGBoltGetByNameV1(context));
                classes.AddClass(new BGBoltCountV1(context));
                // Metas flagged UserDefinedReadonly get only the read units (by id, index, name,
                // and count). Create and Delete additionally require IsMetaCreateDeleteSupported.
                if (!meta.UserDefinedReadonly)
                {
                    classes.AddClass(new BGBoltSetByIdV1(context));
                    classes.AddClass(new BGBoltSetByIndexV1(context));
                    classes.AddClass(new BGBoltSetByNameV1(context));
                    if (BGPlaymakerActionsGenerator.IsMetaCreateDeleteSupported(meta))
                    {
                        classes.AddClass(new BGBoltCreateV1(context));
                        classes.AddClass(new BGBoltDeleteV1(context));
                    }
                }


                //Keys
                meta.ForEachKey(key => classes.AddClass(new BGBoltGetByKeyV1(context, key)));

                //Indices
                meta.ForEachIndex(index => classes.AddClass(new BGBoltFindByIndexV1(context, index)));
            });


            BGRepo.I.ForEachView(view =>
            {
                // View units are built with the literal version value 1 rather than the version
                // computed above.
                var context = new BGBoltViewAV1.BuildContext(1, view, GetFieldName, GetMetaClass,
                    BoltSettings.UnitCategory);


                //View

                classes.AddClass(new BGBoltViewSetV1(context));
                classes.AddClass(new BGBoltViewGetV1(context));
            });


            
            // The whole file is overwritten. With no path list in the context, the file is
            // imported right away. Otherwise its path is only collected, matching the batch flag
            // that Generate passes to CheckInputErrors.
            File.WriteAllText(BoltSettings.SourceFile, classes.ToCSharpContent());
            if (ctx.paths == null) AssetDatabase.ImportAsset(BoltSettings.SourceFile);
            else ctx.paths.Add(BoltSettings.SourceFile);
        }
    }
}
