/*
 * Command "DROP TABLE name" that deletes the named meta from the repo, and does nothing when no
 * meta has that name.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDatabaseCommandDropTable : BGDatabaseCommandA
    {
        private string metaName;

        #region command

        public override string[] Identifiers => new[] {"DROP", "TABLE"};

        public override int Stages => 1;

        public override BGDatabaseCommandI Create() => new BGDatabaseCommandDropTable();


        #endregion
        
        
        public override void Init(BGRepo repo, int line, string[] tokens)
        {
            base.Init(repo, line, tokens);
            // Tokens 0 and 1 are the identifiers, so the name is the third token: "DROP TABLE
            // weapon" gives "weapon".
            if (tokens.Length < 3)
            {
                throw new BGException("Invalid format for '$' command, line($) : table name is missing", Name, line);
            }
            metaName = tokens[2];
        }

        public override void Execute()
        {
            var meta = repo.GetMeta(metaName);
            if(meta!=null) meta.Delete();
        }
    }
}
