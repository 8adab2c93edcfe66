using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of the generated "Repo Dna" class: holds one wrapper a table and binds them to a database
    /// </summary>
    public class BGDna
    {
        internal readonly List<BGDnaMeta> metas = new List<BGDnaMeta>();

        /// <summary>
        /// Binds each table wrapper (and its field wrappers) to the database's table and fields with the same names
        /// </summary>
        public void Bind(BGRepo repo)
        {
            foreach (var meta in metas) meta.Bind(repo);
        }
    }

    /// <summary>
    /// Base of a generated table wrapper: the table with its name in the bound database
    /// </summary>
    public class BGDnaMeta
    {
        private readonly string name;
        internal readonly List<BGDnaField> fields = new List<BGDnaField>();

        /// <summary>
        /// The bound table (null if the database has no table with this name)
        /// </summary>
        public BGMetaEntity Meta { get; private set; }

        public BGDnaMeta(BGDna dna, string name)
        {
            this.name = name;
            dna.metas.Add(this);
        }

        internal void Bind(BGRepo repo)
        {
            Meta = repo?.GetMeta(name);
            foreach (var field in fields) field.Bind(Meta);
        }
    }

    /// <summary>
    /// A field wrapper bound by name
    /// </summary>
    public abstract class BGDnaField
    {
        internal abstract void Bind(BGMetaEntity meta);
    }

    /// <summary>
    /// A generated field wrapper: the field with its name in the bound table
    /// </summary>
    public class BGDnaField<T> : BGDnaField
    {
        private readonly string name;

        /// <summary>
        /// The bound field (null if the table has no field of this name and type)
        /// </summary>
        public BGField<T> Field { get; private set; }

        public BGDnaField(BGDnaMeta meta, string name)
        {
            this.name = name;
            meta.fields.Add(this);
        }

        internal override void Bind(BGMetaEntity meta) => Field = meta?.GetField(name, false) as BGField<T>;
    }
}
