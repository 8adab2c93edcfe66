using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Fired after any change of the database (data or structure)
    /// </summary>
    public class BGEventArgsAnyChange : EventArgs
    {
        public static readonly BGEventArgsAnyChange Instance = new BGEventArgsAnyChange();
    }

    /// <summary>
    /// Fired after a batch of changes (BGRepoEvents.Batch) instead of the single events of the batch
    /// </summary>
    public class BGEventArgsBatch : EventArgs
    {
        /// <summary>
        /// Did the batch change the structure (tables, fields, keys, indexes, views)?
        /// </summary>
        public readonly bool StructureChange;

        public BGEventArgsBatch(bool structureChange)
        {
            StructureChange = structureChange;
        }
    }

    /// <summary>
    /// A table (meta) was added, deleted or changed
    /// </summary>
    public class BGEventArgsMeta : EventArgs
    {
        public readonly BGMetaObject Meta;

        public BGEventArgsMeta(BGMetaObject meta)
        {
            Meta = meta;
        }
    }

    /// <summary>
    /// A row was added to/deleted from/changed in a table
    /// </summary>
    public class BGEventArgsAnyEntity : EventArgs
    {
        public readonly BGEntity Entity;

        public BGEventArgsAnyEntity(BGEntity entity)
        {
            Entity = entity;
        }
    }

    /// <summary>
    /// A field value of a row was changed
    /// </summary>
    public class BGEventArgsEntityUpdated : BGEventArgsAnyEntity
    {
        public readonly BGId FieldId;

        public BGEventArgsEntityUpdated(BGEntity entity, BGId fieldId) : base(entity)
        {
            FieldId = fieldId;
        }
    }

    /// <summary>
    /// Rows of a table changed their order
    /// </summary>
    public class BGEventArgsEntitiesOrder : EventArgs
    {
        public readonly BGMetaEntity Meta;

        public BGEventArgsEntitiesOrder(BGMetaEntity meta)
        {
            Meta = meta;
        }
    }

    /// <summary>
    /// A value of a field was changed (Entity is null if values of many rows were changed)
    /// </summary>
    public class BGEventArgsField : EventArgs
    {
        public readonly BGField Field;
        public readonly BGEntity Entity;

        public BGId FieldId => Field.Id;

        public BGEventArgsField(BGField field, BGEntity entity)
        {
            Field = field;
            Entity = entity;
        }
    }
}
