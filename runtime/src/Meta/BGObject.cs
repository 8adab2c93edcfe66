using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Anything with an id
    /// </summary>
    public interface BGObjectI
    {
        BGId Id { get; }
    }

    /// <summary>
    /// Anything with an id and a name
    /// </summary>
    public interface BGObjectWithNameI : BGObjectI
    {
        string Name { get; }
    }

    /// <summary>
    /// An object with a physical position inside its container (row in its table, field in its table, table in its repo)
    /// </summary>
    public interface BGIndexableI
    {
        int Index { get; }
    }

    /// <summary>
    /// A row-like object: a row of a table or a row seen through a view
    /// </summary>
    public interface BGAbstractEntityI : BGObjectWithNameI
    {
        BGMetaEntity Meta { get; }
        int Index { get; }
    }

    /// <summary>
    /// An object whose settings are stored as a string
    /// </summary>
    public interface BGConfigurableI
    {
        string ConfigToString();
        void ConfigFromString(string config);
    }

    /// <summary>
    /// A field/value provider that gives its own value for searching
    /// </summary>
    public interface BGCustomSearchValueProviderI
    {
        string GetSearchValue(int entityIndex);
    }

    /// <summary>
    /// Base class for everything that has an id.
    /// </summary>
    public class BGObject : BGObjectI
    {
        private BGId id;

        public BGId Id
        {
            get => id;
            protected set => id = value;
        }

        public BGObject(BGId id)
        {
            this.id = id;
        }

        /// <summary>
        /// Removes the object from its container (tables, fields, rows, keys, indexes, views override this)
        /// </summary>
        public virtual void Delete() => throw new BGException("Object $ of type $ can not be deleted", id, GetType().Name);

        public override string ToString() => GetType().Name + "[" + id + "]";
    }
}
