/*
 * Command "EXPORT TO file [options]" that writes the repo's structure as CREATE TABLE lines to a
 * text file. Init reads the file name and options; Execute builds the text and writes it,
 * overwriting any existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDatabaseCommandExportDdl : BGDatabaseCommandA
    {
        private string file;
        private bool ddl;
        private bool data;
        private bool constraintsOn;

        #region command

        public override string[] Identifiers => new[] {"EXPORT", "TO"};

        public override int Stages => 1;

        public override BGDatabaseCommandI Create() => new BGDatabaseCommandExportDdl();

        #endregion 


        public override void Init(BGRepo repo, int line, string[] tokens)
        {
            base.Init(repo, line, tokens);
            // The file name is the third token, after "EXPORT" and "TO".
            if (tokens.Length < 3)
            {
                throw new BGException("Invalid format for '$' command, line($) : file name is missing", Name, line);
            }

            file = tokens[2];

            if (tokens.Length <= 3) return;

            for (var i = 3; i < tokens.Length; i++)
            {
                var token = tokens[i];
                // Options are case-insensitive, and any option other than ddl or data stops Init
                // with an exception.
                switch (token.ToLower())
                {
                    case "ddl":
                        ddl = true;
                        constraintsOn = true;
                        break;
                    case "data":
                        data = true;
                        constraintsOn = true;
                        break;
                    default:
                        throw new BGException("Unrecognizable option [$] for command [$], line($)", token, Name, line);
                }
            }
        }

        public override void Execute()
        {
            var builder = new StringBuilder();
            // DDL is written when no option was given, or when "ddl" is among the options.
            if (!constraintsOn || constraintsOn && ddl)
            {
                //meta is independent of any user constraints   
                ExportDdl(builder);
            }

            File.WriteAllText(file, builder.ToString());
        }

        private void ExportDdl(StringBuilder b)
        {
            var fields = new List<BGField>();
            
            //all row tables first, so a relation finds its table whatever the order (CREATE TABLE reuses an existing table)
            repo.ForEachMeta(meta => Append(b, "CREATE TABLE $\n", meta.Name), meta => !(meta is BGMetaNested));
            //all metas      
            repo.ForEachMeta(meta =>
            {
                //create table, ex : CREATE TABLE weapon
                Append(b, "CREATE TABLE $", meta.Name);
                // Each non-system field becomes one line with its name and the type name used by
                // the create-table command. Relation fields add related=, enum fields add
                // enumType=, and fields with a loader add loader=, plus bundle= for asset-bundle
                // loaders.
                meta.ForEachField(field =>
                {
                    //field, ex : damage int
                    var type = BGDatabaseCommandCreateTable.GetFieldType(field.GetType());
                    if (field is BGRelationI relation) Append(b, "$ $ related=$", field.Name, type, relation.RelatedMeta.Name);
                    else if (field is BGFieldEnumI enumField) Append(b, "$ $ enumType=$", field.Name, type, enumField.EnumType.FullName);
                    else if (field is BGAssetLoaderA.WithLoaderI asset && asset.AssetLoader != null)
                        Append(b, "$ $ loader=$$", field.Name, type, asset.AssetLoader.GetType().FullName, asset.AssetLoader is BGAssetLoaderAssetBundle bundle ? " bundle=" + bundle.AssetBundle : "");
                    else Append(b, "$ $", field.Name, type);
                }, field => !field.System);
                // A blank line closes each table block.
                b.AppendLine();
            });
        }


        private static void Append(StringBuilder b, string value, params object[] parameters)
        {
            // Each $ placeholder takes the next parameter in order, and the result is added as its
            // own line.
            b.AppendLine(BGUtil.Format(value, parameters));
        }
    }
}
