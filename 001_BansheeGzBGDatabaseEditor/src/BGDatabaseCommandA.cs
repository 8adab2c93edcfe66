/*
 * Base for database commands that keeps the repository and starting line given to Init for later
 * use in Execute, and builds Name by joining the identifier words, e.g. ALTER TABLE.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGDatabaseCommandA : BGDatabaseCommandI
    {
        public abstract string[] Identifiers { get; }

        public string Name
        {
            get { return string.Join(" ", Identifiers); }
        }

        public abstract int Stages { get; }

        protected BGRepo repo;
        protected int line;

        public virtual void Init(BGRepo repo, int line, string[] tokens)
        {
            this.repo = repo;
            this.line = line;
        }

        /// <summary>
        /// By default any parameter line after the header is rejected; commands that accept extra
        /// lines must override this.
        /// </summary>
        public virtual void AddParameters(int line, string tokens)
        {
            throw new BGException("This command does not support parameters, line($)", line);
        }

        public abstract void Execute();
        public abstract BGDatabaseCommandI Create();
    }
}
