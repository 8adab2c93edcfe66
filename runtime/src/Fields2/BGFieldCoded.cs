using System;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A class computing the values of a coded field. The field creates one instance of it (by its full
    /// name, public parameterless constructor) and asks it for the value of each row.
    /// </summary>
    public interface BGCodedFieldDelegateI<T>
    {
        /// <summary>
        /// Value of the field for the row
        /// </summary>
        T Get(BGEntity entity);
    }

    /// <summary>
    /// A field whose values are computed by a delegate class (see BGCodedFieldDelegateI)
    /// </summary>
    public interface BGFieldCodedI
    {
        /// <summary>
        /// Full name of the field's delegate class (null: none)
        /// </summary>
        string DelegateClass { get; set; }

        /// <summary>
        /// Instance of the field's delegate class (null if no class is set)
        /// </summary>
        object DelegateInstance { get; }
    }

    /// <summary>
    /// Stored value of one cell of a coded field: a delegate class of the cell that overrides the field's one.
    /// </summary>
    public class BGFieldCodedValue
    {
        private readonly BGField owner;
        private readonly BGEntity entity;
        private string delegateClass;
        private object delegateInstance;

        public BGField Field => owner;
        public BGEntity Entity => entity;

        /// <summary>
        /// Full name of the cell's delegate class
        /// </summary>
        public string DelegateClass
        {
            get => delegateClass;
            set
            {
                if (string.Equals(delegateClass, value)) return;
                delegateClass = value;
                delegateInstance = null;
                owner.FireValueChanged(entity);
            }
        }

        public BGFieldCodedValue(BGField field, BGEntity entity)
        {
            owner = field ?? throw new BGException("Can not create coded value: field is null");
            this.entity = entity ?? throw new BGException("Can not create coded value of field $: row is null", field.FullName);
        }

        internal BGFieldCodedValue(BGField field, BGEntity entity, string delegateClass) : this(field, entity)
        {
            this.delegateClass = delegateClass;
        }

        /// <summary>
        /// Instance of the cell's delegate class (null if none)
        /// </summary>
        public object DelegateInstance
        {
            get
            {
                if (string.IsNullOrEmpty(delegateClass)) return null;
                return delegateInstance ?? (delegateInstance = BGFieldCodedUtil.CreateDelegate(owner, delegateClass));
            }
        }

        public override string ToString() => delegateClass;
    }

    internal static class BGFieldCodedUtil
    {
        internal static object CreateDelegate(BGField field, string delegateClass)
        {
            var type = BGUtil.GetType(delegateClass.Trim());
            if (type == null) throw new BGException("Can not find/load delegate type $ of field $", delegateClass, field.FullName);
            return BGUtil.Create<object>(type);
        }
    }

    /// <summary>
    /// Base of coded fields: the value of a row is computed by a delegate class, the cell's own one (stored
    /// value) or the field's one (DelegateClass setting). Values are computed and can not be set.
    /// </summary>
    public abstract class BGFieldCodedA<T> : BGFieldCachedA<T, BGFieldCodedValue>, BGFieldCodedI
    {
        private string delegateClass;
        private BGCodedFieldDelegateI<T> delegateInstance;

        /// <summary>
        /// Full name of the field's delegate class (implementing BGCodedFieldDelegateI of T)
        /// </summary>
        public string DelegateClass
        {
            get => delegateClass;
            set
            {
                if (string.Equals(delegateClass, value)) return;
                delegateClass = value;
                delegateInstance = null;
                Repo.Events.FireStructureChange(this);
            }
        }

        /// <summary>
        /// Instance of the field's delegate class (null if no class is set)
        /// </summary>
        public object DelegateInstance => Delegate;

        private BGCodedFieldDelegateI<T> Delegate
        {
            get
            {
                if (string.IsNullOrEmpty(delegateClass)) return null;
                return delegateInstance ?? (delegateInstance = Cast(BGFieldCodedUtil.CreateDelegate(this, delegateClass), delegateClass));
            }
        }

        public override bool ReadOnly => true;

        protected BGFieldCodedA(BGMetaEntity meta, string name, Type delegateType) : base(meta, name)
        {
            if (delegateType == null) return;
            if (!typeof(BGCodedFieldDelegateI<T>).IsAssignableFrom(delegateType))
            {
                Delete();
                throw new BGException("Delegate type $ can not be casted to BGCodedFieldDelegateI with $ generic parameter", delegateType.FullName, typeof(T).FullName);
            }

            delegateClass = delegateType.FullName;
        }

        protected BGFieldCodedA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        private BGCodedFieldDelegateI<T> Cast(object instance, string className)
        {
            if (instance is BGCodedFieldDelegateI<T> typed) return typed;
            throw new BGException("Delegate type $ of field $ can not be casted to BGCodedFieldDelegateI with $ generic parameter", className, FullName, typeof(T).FullName);
        }

        /// <summary>
        /// Computed value of the row (default if there is no delegate)
        /// </summary>
        public override T this[int entityIndex]
        {
            get
            {
                var stored = store[entityIndex];
                var codedDelegate = stored != null && !string.IsNullOrEmpty(stored.DelegateClass)
                    ? Cast(stored.DelegateInstance, stored.DelegateClass)
                    : Delegate;
                return codedDelegate == null ? default : codedDelegate.Get(Meta.GetEntity(entityIndex));
            }
            set => throw new BGException("Value of coded field $ can not be set: it is computed by its delegate", FullName);
        }

        protected override T StoredToValue(BGFieldCodedValue stored) =>
            stored == null || string.IsNullOrEmpty(stored.DelegateClass) ? default : Cast(stored.DelegateInstance, stored.DelegateClass).Get(stored.Entity);

        protected override BGFieldCodedValue ValueToStored(T value) => throw new BGException("Value of coded field $ can not be set: it is computed by its delegate", FullName);

        protected override BGFieldCodedValue NewRowStoredValue() => null;

        public override void ClearValue(int entityIndex) => SetStoredValue(entityIndex, null);

        public override string ValueToString(T value) => value == null ? null : value.ToString();

        public override T ValueFromString(string value) => throw new BGException("Value of coded field $ can not be set from a string", FullName);

        /// <summary>
        /// String form of a cell: the cell's delegate class
        /// </summary>
        public override string ToString(int entityIndex) => GetStoredValue(entityIndex)?.DelegateClass;

        public override void FromString(int entityIndex, string value) =>
            SetStoredValue(entityIndex, string.IsNullOrEmpty(value) ? null : new BGFieldCodedValue(this, Meta.GetEntity(entityIndex), value));

        protected override bool StoredValuesAreEqual(BGFieldCodedValue value1, BGFieldCodedValue value2) =>
            BGUtil.AreEqual(value1?.DelegateClass, value2?.DelegateClass);

        public override void CopyValue(BGField fromField, BGId fromEntityId, int fromEntityIndex, BGId toEntityId) =>
            FromString(EntityIndex(toEntityId), fromField.ToString(fromEntityIndex));

        protected override void WriteStored(BGBinaryWriter writer, BGFieldCodedValue value) => writer.AddString(string.IsNullOrEmpty(value?.DelegateClass) ? null : value.DelegateClass);

        protected override BGFieldCodedValue ReadStored(BGBinaryReader reader) => throw new BGException("Coded values are read with ReadValue");

        public override void ReadValue(BGBinaryReader reader, int entityIndex)
        {
            var value = reader.ReadString();
            store[entityIndex] = string.IsNullOrEmpty(value) ? null : new BGFieldCodedValue(this, Meta.GetEntity(entityIndex), value);
        }

        //================================================================================================
        //                                              Config
        //================================================================================================
        public override string ConfigToString() => delegateClass;

        public override void ConfigFromString(string config)
        {
            delegateClass = string.IsNullOrEmpty(config) ? null : config;
            delegateInstance = null;
        }

        public override byte[] ConfigToBytes() => delegateClass == null ? null : Encoding.UTF8.GetBytes(delegateClass);

        public override void ConfigFromBytes(ArraySegment<byte> config) =>
            ConfigFromString(config.Array == null ? null : Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
    }

    /// <summary>
    /// Coded field with bool values
    /// </summary>
    [BGField.FieldDescriptor(Name = "codedBool", Folder = "Coded", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCodedBool")]
    public class BGFieldCodedBool : BGFieldCodedA<bool>
    {
        public BGFieldCodedBool(BGMetaEntity meta, string name, Type delegateType) : base(meta, name, delegateType)
        {
        }

        public BGFieldCodedBool(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override string ValueToString(bool value) => BGFieldCodec.ToString(value);
    }

    /// <summary>
    /// Coded field with int values
    /// </summary>
    [BGField.FieldDescriptor(Name = "codedInt", Folder = "Coded", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCodedInt")]
    public class BGFieldCodedInt : BGFieldCodedA<int>
    {
        public BGFieldCodedInt(BGMetaEntity meta, string name, Type delegateType) : base(meta, name, delegateType)
        {
        }

        public BGFieldCodedInt(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override string ValueToString(int value) => BGFieldCodec.ToString(value);
    }

    /// <summary>
    /// Coded field with float values
    /// </summary>
    [BGField.FieldDescriptor(Name = "codedFloat", Folder = "Coded", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCodedFloat")]
    public class BGFieldCodedFloat : BGFieldCodedA<float>
    {
        public BGFieldCodedFloat(BGMetaEntity meta, string name, Type delegateType) : base(meta, name, delegateType)
        {
        }

        public BGFieldCodedFloat(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override string ValueToString(float value) => BGFieldCodec.ToString(value);
    }

    /// <summary>
    /// Coded field with string values
    /// </summary>
    [BGField.FieldDescriptor(Name = "codedString", Folder = "Coded", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCodedString")]
    public class BGFieldCodedString : BGFieldCodedA<string>
    {
        public BGFieldCodedString(BGMetaEntity meta, string name, Type delegateType) : base(meta, name, delegateType)
        {
        }

        public BGFieldCodedString(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override string ValueToString(string value) => value;
    }

    /// <summary>
    /// Coded field with values of any type. ObjectType (optional, a full type name) is the type generated
    /// code casts the values to.
    /// </summary>
    [BGField.FieldDescriptor(Name = "codedObject", Folder = "Coded", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerCodedObject")]
    public class BGFieldCodedObject : BGFieldCodedA<object>
    {
        private string objectType;

        /// <summary>
        /// Full name of the values' type for generated code (null: object)
        /// </summary>
        public string ObjectType
        {
            get => objectType;
            set
            {
                var newValue = string.IsNullOrEmpty(value) ? null : value;
                if (string.Equals(objectType, newValue)) return;
                objectType = newValue;
                Repo.Events.FireStructureChange(this);
            }
        }

        public BGFieldCodedObject(BGMetaEntity meta, string name, Type delegateType) : base(meta, name, delegateType)
        {
        }

        public BGFieldCodedObject(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// "delegate class" + "\n" + "object type"
        /// </summary>
        public override string ConfigToString() => objectType == null ? base.ConfigToString() : base.ConfigToString() + "\n" + objectType;

        public override void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config))
            {
                base.ConfigFromString(null);
                objectType = null;
                return;
            }

            var separator = config.IndexOf('\n');
            base.ConfigFromString(separator < 0 ? config : config.Substring(0, separator));
            objectType = separator < 0 || separator == config.Length - 1 ? null : config.Substring(separator + 1);
        }

        public override byte[] ConfigToBytes()
        {
            var config = ConfigToString();
            return config == null ? null : Encoding.UTF8.GetBytes(config);
        }
    }
}
