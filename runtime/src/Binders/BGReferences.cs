using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Serializable reference to a table of the default database (a component's field; the editor draws it with a table chooser).
    /// A subclass bound to one table overrides MetaIdConstraint.
    /// </summary>
    [Serializable]
    public class BGMetaReference
    {
        [SerializeField] private string metaId;

        /// <summary>
        /// The only table the reference may point to (empty: any table is chosen in the editor)
        /// </summary>
        public virtual BGId MetaIdConstraint => BGId.Empty;

        /// <summary>
        /// The referenced table's id (the constraint if there is one)
        /// </summary>
        public BGId MetaId
        {
            get
            {
                var constraint = MetaIdConstraint;
                if (!constraint.IsEmpty) return constraint;
                return BGId.TryParse(metaId, out var id) ? id : BGId.Empty;
            }
            set => metaId = value.IsEmpty ? null : value.ToString();
        }

        /// <summary>
        /// The referenced table (null if not set or not found)
        /// </summary>
        public BGMetaEntity Meta
        {
            get
            {
                var id = MetaId;
                return id.IsEmpty ? null : BGRepo.I.GetMeta(id);
            }
        }
    }

    /// <summary>
    /// Serializable reference to a row of the default database
    /// </summary>
    [Serializable]
    public class BGEntityReference : BGMetaReference
    {
        [SerializeField] private string entityId;

        /// <summary>
        /// The referenced row (null if not set or not found)
        /// </summary>
        public BGEntity Entity
        {
            get
            {
                if (!BGId.TryParse(entityId, out var id) || id.IsEmpty) return null;
                return Meta?.GetEntity(id);
            }
        }
    }

    /// <summary>
    /// Serializable reference to rows of one table of the default database
    /// </summary>
    [Serializable]
    public class BGEntityListReference : BGMetaReference
    {
        [SerializeField] private List<string> entityIds = new List<string>();

        /// <summary>
        /// The referenced rows that exist, in list order
        /// </summary>
        public List<BGEntity> Entities
        {
            get
            {
                var result = new List<BGEntity>();
                var meta = Meta;
                if (meta == null || entityIds == null) return result;
                foreach (var idString in entityIds)
                {
                    if (!BGId.TryParse(idString, out var id) || id.IsEmpty) continue;
                    var entity = meta.GetEntity(id);
                    if (entity != null) result.Add(entity);
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Serializable reference to a field of a table of the default database
    /// </summary>
    [Serializable]
    public class BGFieldReference : BGMetaReference
    {
        [SerializeField] private string fieldId;

        /// <summary>
        /// The referenced field (null if not set or not found)
        /// </summary>
        public BGField Field
        {
            get
            {
                if (!BGId.TryParse(fieldId, out var id) || id.IsEmpty) return null;
                return Meta?.GetField(id, false);
            }
        }
    }

    /// <summary>
    /// On a BGEntityListReference field: the same row may be added more than once
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class BGAttributeReferenceListAllowDuplicates : Attribute
    {
    }

    /// <summary>
    /// A table id and a row id (e.g. an entry of the editor's navigation history)
    /// </summary>
    public class BGEntityPointer
    {
        public readonly BGId MetaId;
        public readonly BGId EntityId;

        public BGEntityPointer(BGId metaId, BGId entityId)
        {
            MetaId = metaId;
            EntityId = entityId;
        }

        /// <summary>
        /// The table in the database (null: the default database), null if not found
        /// </summary>
        public BGMetaEntity GetMeta(BGRepo repo) => MetaId.IsEmpty ? null : (repo ?? BGRepo.I).GetMeta(MetaId);

        /// <summary>
        /// The row in the database (null: the default database), null if not found
        /// </summary>
        public BGEntity GetEntity(BGRepo repo) => EntityId.IsEmpty ? null : GetMeta(repo)?.GetEntity(EntityId);
    }
}
