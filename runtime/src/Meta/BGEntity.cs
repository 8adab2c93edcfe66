using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// One row of a table. Values are not kept here: each field stores the values of all rows,
    /// indexed by the row's Index.
    /// </summary>
    public class BGEntity : BGObject, BGIndexableI, BGAbstractEntityI
    {
        private readonly BGMetaEntity meta;
        internal int index;
        private bool deleted;

        public BGMetaEntity Meta => meta;
        public BGRepo Repo => meta.Repo;
        public BGId MetaId => meta.Id;
        public string MetaName => meta.Name;

        /// <summary>
        /// Physical position of the row inside its table
        /// </summary>
        public int Index => index;

        public bool IsDeleted => deleted;

        /// <summary>
        /// Value of the table's name field (null if the table has none)
        /// </summary>
        public string Name
        {
            get
            {
                var nameField = meta.NameField;
                return nameField == null ? null : nameField[index];
            }
            set
            {
                var nameField = meta.NameField;
                if (nameField == null) throw new BGException("Table $ has no name field", meta.Name);
                nameField[index] = value;
            }
        }

        /// <summary>
        /// table.name (or table.id if the row has no name)
        /// </summary>
        public string FullName => meta.Name + "." + (string.IsNullOrEmpty(Name) ? Id.ToString() : Name);

        protected internal BGEntity(BGMetaEntity meta, BGId id) : base(id)
        {
            this.meta = meta;
        }

        protected BGEntity(BGMetaEntity meta) : this(meta, BGId.NewId)
        {
        }

        /// <summary>
        /// Creates a table's rows as instances of the class generated for the table (code generation add-on)
        /// </summary>
        public interface EntityFactory
        {
            BGEntity NewEntity(BGMetaEntity meta);
            BGEntity NewEntity(BGMetaEntity meta, BGId id);
        }

        internal void MarkDeleted()
        {
            deleted = true;
        }

        //================================================================================================
        //                                              Values
        //================================================================================================
        public T Get<T>(BGField field) => ((BGField<T>) field)[index];

        public T Get<T>(string fieldName) => Get<T>(meta.GetField(fieldName, true));

        public T Get<T>(BGId fieldId) => Get<T>(meta.GetField(fieldId, true));

        public void Set<T>(BGField<T> field, T value) => field[index] = value;

        public void Set<T>(BGField field, T value) => ((BGField<T>) field)[index] = value;

        public void Set<T>(string fieldName, T value) => Set(meta.GetField(fieldName, true), value);

        public void Set<T>(BGId fieldId, T value) => Set(meta.GetField(fieldId, true), value);

        /// <summary>
        /// New row at the end of the table with copies of this row's values (nested rows are not copied)
        /// </summary>
        public BGEntity Duplicate()
        {
            BGEntity copy = null;
            meta.Repo.Events.Batch(() =>
            {
                copy = meta.NewEntity();
                meta.ForEachField(field => field.CopyValue(field, Id, index, copy.Id), field => !field.ReadOnly);
            });
            return copy;
        }

        //================================================================================================
        //                                              Delete
        //================================================================================================
        /// <summary>
        /// Removes the row from its table
        /// </summary>
        public override void Delete() => meta.DeleteEntity(this);

        public override string ToString() => FullName;
    }
}
