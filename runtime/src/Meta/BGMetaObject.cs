using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base for the named structural objects of a database: tables (metas), views, fields, keys and indexes.
    /// </summary>
    public abstract class BGMetaObject : BGObject, BGObjectWithNameI
    {
        private static readonly Regex NameRegex = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

        /// <summary>
        /// Maximum length of a name
        /// </summary>
        public const int MaxNameLength = 64;

        protected string name;

        /// <summary>
        /// System objects are created and owned by the database itself (or by an addon) and are not edited by users.
        /// </summary>
        public bool System { get; set; }

        /// <summary>
        /// Name of the addon this object belongs to (null if none)
        /// </summary>
        public string Addon { get; set; }

        /// <summary>
        /// User comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Full name of the class the code generator uses as a controller for this object (optional)
        /// </summary>
        public string ControllerType { get; set; }

        public abstract BGRepo Repo { get; }

        /// <summary>
        /// Relation fields of all tables of the database that point to this object
        /// </summary>
        protected List<BGAbstractRelationI> FindRelationsInbound()
        {
            var result = new List<BGAbstractRelationI>();
            Repo.ForEachMeta(meta => meta.ForEachField(f =>
            {
                var relation = (BGAbstractRelationI) f;
                if (relation.IsRelatedTo(Id)) result.Add(relation);
            }, f => f is BGAbstractRelationI));
            return result;
        }

        public virtual string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value)) return;
                var error = CheckName(value);
                if (error != null) throw new BGException(error);
                CheckNewName(value);
                var old = name;
                name = value;
                OnNameChanged(old);
            }
        }

        protected BGMetaObject(BGId id, string name) : base(id)
        {
            var error = CheckName(name);
            if (error != null) throw new BGException(error);
            this.name = name;
        }

        /// <summary>
        /// Removes the object from its container
        /// </summary>
        public abstract override void Delete();

        /// <summary>
        /// Throws if the new name clashes with another object of the same container
        /// </summary>
        protected virtual void CheckNewName(string newName)
        {
        }

        protected virtual void OnNameChanged(string oldName)
        {
        }

        /// <summary>
        /// Error text if the name can not be used as a name of a table, field, key or index, null otherwise.
        /// A name starts with a letter or underscore and holds only latin letters, digits and underscores.
        /// </summary>
        public static string CheckName(string name)
        {
            if (string.IsNullOrEmpty(name)) return "Name can not be empty";
            if (name.Length > MaxNameLength) return BGUtil.Format("Name ($) is too long, max length is $", name, MaxNameLength);
            if (!NameRegex.IsMatch(name))
                return BGUtil.Format("Name ($) is invalid: it should start with a letter or underscore and contain only latin letters, digits and underscores", name);
            return null;
        }

        public override string ToString() => GetType().Name + "[" + name + "]";
    }
}
