using System;
using System.Collections.Generic;
using System.Linq;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A field (column) of a table. A field stores the values of all rows of its table, indexed by
    /// the row's Index; the table calls OnEntityAdded/OnEntityDeleted/OnEntitiesSwapped to keep the
    /// values in step with its rows.
    /// Every concrete field type carries a FieldDescriptor and has two public constructors:
    /// (BGMetaEntity meta, string name) for new fields and (BGMetaEntity meta, BGId id, string name)
    /// used by BGField.Create and the loaders; settings (related table, enum type...) are restored by
    /// ConfigFromBytes/ConfigFromString after that.
    /// </summary>
    public abstract partial class BGField : BGMetaObject, BGIndexableI, BGConfigurableI
    {
        /// <summary>
        /// Describes a field type. Name is its display name and the type token of command-line scripts.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = false)]
        public class FieldDescriptor : BGAttribute
        {
            /// <summary>
            /// Folder in the editor's field type chooser (null: top level)
            /// </summary>
            public string Folder;

            /// <summary>
            /// If set, the field type is deprecated and is not offered for new fields
            /// </summary>
            public string DeprecatedNote;
        }

        private static List<Type> fieldTypes;

        /// <summary>
        /// All field types found in the loaded assemblies (non-abstract subclasses of BGField), calculated ones last
        /// </summary>
        public static List<Type> FieldTypes => fieldTypes ?? (fieldTypes = BGUtil.GetAllSubTypes(typeof(BGField)).OrderBy(typeof(BGFieldCalcI).IsAssignableFrom).ToList());

        private readonly BGMetaEntity meta;
        private bool deleted;
        private string defaultValue;

        public BGMetaEntity Meta => meta;
        public override BGRepo Repo => meta.Repo;
        public BGId MetaId => meta.Id;
        public string MetaName => meta.Name;

        /// <summary>
        /// table.field
        /// </summary>
        public string FullName => meta.Name + "." + Name;

        /// <summary>
        /// Position of the field inside its table
        /// </summary>
        public int Index => meta.GetFieldIndex(Id);

        public bool IsDeleted => deleted;

        /// <summary>
        /// Display name of the field type (from its FieldDescriptor)
        /// </summary>
        public virtual string DisplayName => BGAttribute.GetName(GetType()) ?? GetType().Name;

        /// <summary>
        /// Short description: field type and value type
        /// </summary>
        public virtual string Description => DisplayName + " [" + ValueType.Name + "]";

        /// <summary>
        /// Should batch operations (batch update, copy/clear values) skip this field?
        /// </summary>
        public virtual bool ExcludedFromBatchUpdate() => ReadOnly;

        /// <summary>
        /// Type of the values (what the indexer gives)
        /// </summary>
        public abstract Type ValueType { get; }

        /// <summary>
        /// Is the value computed (can not be set)?
        /// </summary>
        public virtual bool ReadOnly => false;

        /// <summary>
        /// Readonly flag set by the user (affects generated code)
        /// </summary>
        public bool UserDefinedReadonly { get; set; }

        /// <summary>
        /// Readonly for any reason: the field itself, the user's flag on the field or on its table
        /// </summary>
        public bool ReadonlyFinal => ReadOnly || UserDefinedReadonly || meta.UserDefinedReadonly;

        /// <summary>
        /// Must the value be set (not null)? Used by validation.
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Is the stored form of the value the same as ValueType (false for e.g. relations storing ids)
        /// </summary>
        public virtual bool StoredValueIsTheSameAsValueType => true;

        /// <summary>
        /// Full name of a custom editor class for values (editor only, optional)
        /// </summary>
        public string CustomEditorTypeAsString { get; set; }

        /// <summary>
        /// Full name of a custom class converting values to/from strings (optional)
        /// </summary>
        public string CustomStringFormatterTypeAsString { get; set; }

        /// <summary>
        /// Is a custom string formatter set (CustomStringFormatterTypeAsString) and its class found?
        /// </summary>
        public virtual bool CustomStringFormatSupported => BGUtil.GetType(CustomStringFormatterTypeAsString) != null;

        /// <summary>
        /// Default value for new rows, in the string form of FromString (null: the type's default)
        /// </summary>
        public string DefaultValue
        {
            get => defaultValue;
            set
            {
                if (string.Equals(defaultValue, value)) return;
                if (!string.IsNullOrEmpty(value)) CheckDefaultValue(value);
                defaultValue = value;
                OnDefaultValueChanged();
            }
        }

        //================================================================================================
        //                                              Constructors
        //================================================================================================
        protected BGField(BGMetaEntity meta, string name) : this(meta, BGId.NewId, name)
        {
        }

        protected BGField(BGMetaEntity meta, BGId id, string name) : base(id, name)
        {
            this.meta = meta ?? throw new BGException("Can not create field $: table is null", name);
            if (meta.IsDeleted) throw new BGException("Can not create field $: table $ is deleted", name, meta.Name);
            meta.AddField(this);
            meta.Repo.Events.FireStructureChange(this);
        }

        /// <summary>
        /// Creates a field by its type name (full or assembly qualified), with settings in string form.
        /// </summary>
        public static BGField Create(BGMetaEntity meta, string typeName, BGId id, string name, string config = null, bool system = false,
            string customEditorType = null, string customStringFormatterType = null, bool fireEvents = true)
        {
            var field = CreateInstance(meta, typeName, id, name, fireEvents);
            Init(field, system, customEditorType, customStringFormatterType);
            if (!string.IsNullOrEmpty(config)) field.ConfigFromString(config);
            return field;
        }

        /// <summary>
        /// Creates a field by its type name (full or assembly qualified), with settings in binary form.
        /// </summary>
        public static BGField Create(BGMetaEntity meta, string typeName, BGId id, string name, ArraySegment<byte> config, bool system = false,
            string customEditorType = null, string customStringFormatterType = null, bool fireEvents = true)
        {
            var field = CreateInstance(meta, typeName, id, name, fireEvents);
            Init(field, system, customEditorType, customStringFormatterType);
            if (config.Array != null && config.Count > 0) field.ConfigFromBytes(config);
            return field;
        }

        private static void Init(BGField field, bool system, string customEditorType, string customStringFormatterType)
        {
            field.System = system;
            field.CustomEditorTypeAsString = customEditorType;
            field.CustomStringFormatterTypeAsString = customStringFormatterType;
        }

        private static BGField CreateInstance(BGMetaEntity meta, string typeName, BGId id, string name, bool fireEvents)
        {
            var type = BGUtil.GetType(typeName);
            if (type == null) throw new BGException("Can not create field $: field type $ is not found", name, typeName);
            if (!typeof(BGField).IsAssignableFrom(type)) throw new BGException("Can not create field $: type $ is not a field type", name, typeName);
            BGField result = null;
            void Create() => result = BGUtil.Create<BGField>(type, true, meta, id, name);
            if (fireEvents) Create();
            else meta.Repo.Events.WithEventsDisabled(Create);
            return result;
        }

        protected override void CheckNewName(string newName)
        {
            if (meta.HasField(newName)) throw new BGException("Field with name $ already exists in table $", newName, meta.Name);
        }

        protected override void OnNameChanged(string oldName)
        {
            meta.OnFieldRenamed(this, oldName);
            Repo.Events.FireStructureChange(this);
        }

        //================================================================================================
        //                                              Delete
        //================================================================================================
        /// <summary>
        /// Removes the field (and its values) from the table
        /// </summary>
        public override void Delete()
        {
            if (deleted) return;
            meta.RemoveField(this);
            deleted = true;
            Repo.Events.FireStructureChange(this);
        }

        /// <summary>
        /// The field's table was deleted
        /// </summary>
        protected internal virtual void OnMetaDeleted()
        {
            deleted = true;
        }

        //================================================================================================
        //                                              Rows
        //================================================================================================
        /// <summary>
        /// The table's row count is now count (called once when the field is added to the table)
        /// </summary>
        protected internal abstract void OnEntitiesCountChanged(int count);

        /// <summary>
        /// A row was appended at index
        /// </summary>
        protected internal abstract void OnEntityAdded(int entityIndex);

        /// <summary>
        /// The row at index was removed; rows after it moved one up
        /// </summary>
        protected internal abstract void OnEntityDeleted(int entityIndex);

        /// <summary>
        /// The row is about to be deleted (still in the table)
        /// </summary>
        protected internal virtual void OnBeforeEntityDeleted(BGEntity entity)
        {
        }

        /// <summary>
        /// Two rows swapped positions
        /// </summary>
        protected internal abstract void OnEntitiesSwapped(int entityIndex1, int entityIndex2);

        //================================================================================================
        //                                              Values
        //================================================================================================
        public abstract object GetValue(int entityIndex);

        public object GetValue(BGId entityId) => GetValue(EntityIndex(entityId));

        public abstract void SetValue(int entityIndex, object value);

        public void SetValue(BGId entityId, object value) => SetValue(EntityIndex(entityId), value);

        /// <summary>
        /// Resets the value of the row to the field's default value
        /// </summary>
        public abstract void ClearValue(int entityIndex);

        /// <summary>
        /// The value in string form (see FromString)
        /// </summary>
        public abstract string ToString(int entityIndex);

        /// <summary>
        /// Sets the value from its string form (see ToString)
        /// </summary>
        public abstract void FromString(int entityIndex, string value);

        /// <summary>
        /// Can values be used in keys/indexes (compared for equality and hashed)?
        /// </summary>
        public virtual bool CanBeUsedAsKey => false;

        /// <summary>
        /// Are the stored values of this field's row and the other field's row equal?
        /// </summary>
        public abstract bool AreStoredValuesEqual(BGField otherField, int entityIndex, int otherEntityIndex);

        /// <summary>
        /// Copies the value of a row of the other field (same type: the stored value, otherwise through the string form)
        /// to the row with id toEntityId of this field.
        /// </summary>
        public abstract void CopyValue(BGField fromField, BGId fromEntityId, int fromEntityIndex, BGId toEntityId);

        /// <summary>
        /// Writes the value of the row for the binary format
        /// </summary>
        public abstract void WriteValue(BGBinaryWriter writer, int entityIndex);

        /// <summary>
        /// Reads the value of the row written by WriteValue
        /// </summary>
        public abstract void ReadValue(BGBinaryReader reader, int entityIndex);

        protected int EntityIndex(BGId entityId)
        {
            var entity = meta.GetEntity(entityId);
            if (entity == null) throw new BGException("Can not find row with id $ in table $", entityId, meta.Name);
            return entity.Index;
        }

        /// <summary>
        /// Throws if the string can not be a default value
        /// </summary>
        protected virtual void CheckDefaultValue(string value)
        {
        }

        protected virtual void OnDefaultValueChanged()
        {
        }

        //================================================================================================
        //                                              Config
        //================================================================================================
        /// <summary>
        /// Type-specific settings as a string (null if none)
        /// </summary>
        public virtual string ConfigToString() => null;

        public virtual void ConfigFromString(string config)
        {
        }

        /// <summary>
        /// Type-specific settings as bytes (null if none)
        /// </summary>
        public virtual byte[] ConfigToBytes() => null;

        public virtual void ConfigFromBytes(ArraySegment<byte> config)
        {
        }

        //================================================================================================
        //                                              Events
        //================================================================================================
        /// <summary>
        /// A value of this field changed (fired only while the database's events are on)
        /// </summary>
        public event EventHandler<BGEventArgsField> ValueChanged;

        /// <summary>
        /// Reports a value change of the row (entity null: many rows)
        /// </summary>
        public void FireValueChanged(BGEntity entity)
        {
            meta.DataVersion++;
            Repo.Events.FireFieldValueChanged(this, entity);
        }

        protected void FireValueChanged(int entityIndex)
        {
            meta.DataVersion++;
            var events = Repo.Events;
            if (events.On) events.FireFieldValueChanged(this, entityIndex < 0 ? null : meta.GetEntity(entityIndex));
        }

        internal void FireValueChangedEvent(BGEntity entity) => ValueChanged?.Invoke(this, new BGEventArgsField(this, entity));

        //================================================================================================
        //                                              Clone
        //================================================================================================
        /// <summary>
        /// Copy of this field (same type, name and settings) with the given id in the given table, without values.
        /// </summary>
        public BGField Clone(BGMetaEntity targetMeta, BGId id)
        {
            var config = ConfigToBytes();
            var clone = Create(targetMeta, GetType().AssemblyQualifiedName, id, Name, config == null ? default : new ArraySegment<byte>(config), System,
                CustomEditorTypeAsString, CustomStringFormatterTypeAsString);
            CopyPropertiesTo(clone);
            return clone;
        }

        /// <summary>
        /// Copy of this field (same id, type, name and settings) in the given table. With copyValues, the
        /// values of rows with the same ids are copied too.
        /// </summary>
        public virtual BGField CloneTo(BGMetaEntity targetMeta, bool copyValues = true)
        {
            var clone = Clone(targetMeta, Id);
            if (copyValues)
                meta.ForEachEntity(entity =>
                {
                    if (targetMeta.HasEntity(entity.Id)) clone.CopyValue(this, entity.Id, entity.Index, entity.Id);
                });
            return clone;
        }

        protected virtual void CopyPropertiesTo(BGField clone)
        {
            clone.Addon = Addon;
            clone.Comment = Comment;
            clone.ControllerType = ControllerType;
            clone.UserDefinedReadonly = UserDefinedReadonly;
            clone.Required = Required;
            clone.defaultValue = defaultValue;
            clone.OnDefaultValueChanged();
        }
    }
}
