/*
 * Parses and runs an ALTER TABLE command. Init takes the table name from the third token of the
 * header line. Each following parameter line queues either a column to drop or a column to add.
 * Execute later applies all drops before all adds to the named table. Parsing only records names
 * and types, so a missing table is reported when the command runs, not while it is read.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDatabaseCommandAlterTable : BGDatabaseCommandA
    {
        private string metaName;
        private readonly List<string> toRemove = new List<string>();
        private readonly List<BGDatabaseCommandCreateTable.FieldProto> toAdd = new List<BGDatabaseCommandCreateTable.FieldProto>();


        public override string[] Identifiers
        {
            get { return new[] {"ALTER", "TABLE"}; }
        }

        public override int Stages
        {
            get { return 1; }
        }

        public override void Init(BGRepo repo, int line, string[] tokens)
        {
            base.Init(repo, line, tokens);

            if (tokens.Length < 3) throw new BGException("Invalid format for '$' command, line($) : table name is missing", Name, line);

            metaName = tokens[2];
        }

        public override void AddParameters(int line, string command)
        {
            var tokens = command.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            if (tokens == null || tokens.Length == 0) throw new BGException("Can not read tokens at line($)", line);

            var drop = false;
            // The action word is matched case-insensitively, so 'ADD score int' and 'add score
            // int' both queue an add.
            var action = tokens[0].ToLower();
            switch (action)
            {
                case "add":
                    break;
                case "drop":
                    drop = true;
                    break;
                default:
                    throw new BGException("Unknown command '$' at line $ ", tokens[0], line);
            }

            if (tokens.Length < 2) throw new BGException("Missing column name at line $ ", line);

            if (drop)
            {
                toRemove.Add(tokens[1]);
            }
            else
            {
                // An add needs both a name and a type, so 'add score' fails here, while 'drop
                // score' needs only the name.
                if (tokens.Length < 3) throw new BGException("Missing column type at line $ ", line);
                toAdd.Add(new BGDatabaseCommandCreateTable.FieldProto(line, tokens[1], tokens[2]));
            }
        }

        public override void Execute()
        {
            if (!repo.HasMeta(metaName)) throw new BGException("Can not find meta with name '$', line($)", metaName, line);
            var meta = repo.GetMeta(metaName);

            foreach (var remove in toRemove)
            {
                // Dropping a column that the table lacks is skipped silently rather than raising
                // an error.
                if (meta.HasField(remove)) meta.GetField(remove, true).Delete();
            }

            // Adds run after all drops, so a name freed by a drop in the same command is already
            // gone when the add is applied.
            foreach (var add in toAdd)
            {
                BGDatabaseCommandCreateTable.CreateField(add, meta);
            }
        }

        public override BGDatabaseCommandI Create()
        {
            return new BGDatabaseCommandAlterTable();
        }
    }
}
