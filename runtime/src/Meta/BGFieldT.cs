using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A field with values of type T. Subclasses store the values (see BGFieldStoredA and BGFieldCachedA).
    /// </summary>
    public abstract class BGField<T> : BGField
    {
        public override Type ValueType => typeof(T);

        /// <summary>
        /// Value of the row with the given index
        /// </summary>
        public abstract T this[int entityIndex] { get; set; }

        /// <summary>
        /// Value of the row with the given id
        /// </summary>
        public T this[BGId entityId]
        {
            get => this[EntityIndex(entityId)];
            set => this[EntityIndex(entityId)] = value;
        }

        /// <summary>
        /// Value of the row
        /// </summary>
        public T this[BGEntity entity]
        {
            get => this[entity.Index];
            set => this[entity.Index] = value;
        }

        protected BGField(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGField(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override object GetValue(int entityIndex) => this[entityIndex];

        public override void SetValue(int entityIndex, object value) => this[entityIndex] = value == null ? default : (T) value;

        public override string ToString(int entityIndex) => ValueToString(this[entityIndex]);

        public override void FromString(int entityIndex, string value) => this[entityIndex] = ValueFromString(value);

        /// <summary>
        /// String form of a value (null for null)
        /// </summary>
        public abstract string ValueToString(T value);

        /// <summary>
        /// Value from its string form (null/empty: the type's default)
        /// </summary>
        public abstract T ValueFromString(string value);

        /// <summary>
        /// Are two values equal?
        /// </summary>
        public virtual bool ValuesAreEqual(T value1, T value2) => EqualityComparer<T>.Default.Equals(value1, value2);

        /// <summary>
        /// A copy of a value that does not share mutable state (lists are copied)
        /// </summary>
        public virtual T CloneValue(T value) => value;

        /// <summary>
        /// Default value of new rows: DefaultValue parsed by ValueFromString, or default(T)
        /// </summary>
        public T DefaultValueTyped => defaultParsed;

        private T defaultParsed;

        protected override void CheckDefaultValue(string value) => ValueFromString(value);

        protected override void OnDefaultValueChanged() => defaultParsed = string.IsNullOrEmpty(DefaultValue) ? default : ValueFromString(DefaultValue);

        /// <summary>
        /// Value given to new rows
        /// </summary>
        protected virtual T NewRowValue() => CloneValue(defaultParsed);

        public override void ClearValue(int entityIndex) => this[entityIndex] = NewRowValue();

        public override void CopyValue(BGField fromField, BGId fromEntityId, int fromEntityIndex, BGId toEntityId)
        {
            var toIndex = EntityIndex(toEntityId);
            if (fromField is BGField<T> typed && fromField.GetType() == GetType()) this[toIndex] = CloneValue(typed[fromEntityIndex]);
            else FromString(toIndex, fromField.ToString(fromEntityIndex));
        }
    }

    /// <summary>
    /// A field whose stored values can be read/written directly (they may differ from the values the indexer gives)
    /// </summary>
    public interface BGStorable<TStored>
    {
        TStored GetStoredValue(int entityIndex);
        void SetStoredValue(int entityIndex, TStored value);
    }

    /// <summary>
    /// Per-row storage of a field: an array indexed by row index, kept in step with the table's rows.
    /// </summary>
    public class BGFieldStore<TStored>
    {
        private TStored[] values = Array.Empty<TStored>();
        private int count;

        public int Count => count;

        public TStored this[int index]
        {
            get
            {
                if ((uint) index >= (uint) count) throw new BGException("Row index $ is out of range [0..$)", index, count);
                return values[index];
            }
            set
            {
                if ((uint) index >= (uint) count) throw new BGException("Row index $ is out of range [0..$)", index, count);
                values[index] = value;
            }
        }

        private void Ensure(int size)
        {
            if (values.Length >= size) return;
            var newValues = new TStored[Math.Max(size, Math.Max(4, values.Length * 2))];
            Array.Copy(values, newValues, count);
            values = newValues;
        }

        public void Add(TStored value)
        {
            Ensure(count + 1);
            values[count++] = value;
        }

        public void RemoveAt(int index)
        {
            if ((uint) index >= (uint) count) throw new BGException("Row index $ is out of range [0..$)", index, count);
            count--;
            if (index < count) Array.Copy(values, index + 1, values, index, count - index);
            values[count] = default;
        }

        public void Swap(int index1, int index2)
        {
            (values[index1], values[index2]) = (values[index2], values[index1]);
        }
    }

    /// <summary>
    /// A field that stores values of its own value type T (int, string, Vector3, List of int...).
    /// A simple field type overrides ValueToString/ValueFromString and WriteValue/ReadValue for T.
    /// </summary>
    public abstract class BGFieldStoredA<T> : BGField<T>, BGStorable<T>
    {
        protected readonly BGFieldStore<T> store = new BGFieldStore<T>();

        protected BGFieldStoredA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldStoredA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override T this[int entityIndex]
        {
            get => store[entityIndex];
            set
            {
                store[entityIndex] = value;
                FireValueChanged(entityIndex);
            }
        }

        public T GetStoredValue(int entityIndex) => store[entityIndex];

        public void SetStoredValue(int entityIndex, T value) => this[entityIndex] = value;

        protected internal override void OnEntitiesCountChanged(int count)
        {
            while (store.Count < count) store.Add(NewRowValue());
        }

        protected internal override void OnEntityAdded(int entityIndex) => store.Add(NewRowValue());

        protected internal override void OnEntityDeleted(int entityIndex) => store.RemoveAt(entityIndex);

        protected internal override void OnEntitiesSwapped(int entityIndex1, int entityIndex2) => store.Swap(entityIndex1, entityIndex2);

        public override bool AreStoredValuesEqual(BGField otherField, int entityIndex, int otherEntityIndex)
        {
            if (otherField is BGFieldStoredA<T> typed) return ValuesAreEqual(store[entityIndex], typed.store[otherEntityIndex]);
            return string.Equals(ToString(entityIndex), otherField.ToString(otherEntityIndex));
        }

        public override void WriteValue(BGBinaryWriter writer, int entityIndex) => Write(writer, store[entityIndex]);

        public override void ReadValue(BGBinaryReader reader, int entityIndex) => store[entityIndex] = Read(reader);

        /// <summary>
        /// Writes one value for the binary format
        /// </summary>
        protected abstract void Write(BGBinaryWriter writer, T value);

        /// <summary>
        /// Reads one value written by Write
        /// </summary>
        protected abstract T Read(BGBinaryReader reader);
    }

    /// <summary>
    /// A field that stores values of another type (TStored) than it gives (T): e.g. a relation stores
    /// row ids and gives rows. Subclasses convert between the two.
    /// </summary>
    public abstract class BGFieldCachedA<T, TStored> : BGField<T>, BGStorable<TStored>
    {
        protected readonly BGFieldStore<TStored> store = new BGFieldStore<TStored>();

        public override bool StoredValueIsTheSameAsValueType => typeof(T) == typeof(TStored);

        protected BGFieldCachedA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldCachedA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override T this[int entityIndex]
        {
            get => StoredToValue(store[entityIndex]);
            set => SetStoredValue(entityIndex, ValueToStored(value));
        }

        public TStored GetStoredValue(int entityIndex) => store[entityIndex];

        public void SetStoredValue(int entityIndex, TStored value)
        {
            store[entityIndex] = value;
            FireValueChanged(entityIndex);
        }

        /// <summary>
        /// Value from the stored form
        /// </summary>
        protected abstract T StoredToValue(TStored stored);

        /// <summary>
        /// Stored form of a value
        /// </summary>
        protected abstract TStored ValueToStored(T value);

        /// <summary>
        /// Stored value of new rows
        /// </summary>
        protected virtual TStored NewRowStoredValue() => ValueToStored(NewRowValue());

        protected internal override void OnEntitiesCountChanged(int count)
        {
            while (store.Count < count) store.Add(NewRowStoredValue());
        }

        protected internal override void OnEntityAdded(int entityIndex) => store.Add(NewRowStoredValue());

        protected internal override void OnEntityDeleted(int entityIndex) => store.RemoveAt(entityIndex);

        protected internal override void OnEntitiesSwapped(int entityIndex1, int entityIndex2) => store.Swap(entityIndex1, entityIndex2);

        public override bool AreStoredValuesEqual(BGField otherField, int entityIndex, int otherEntityIndex)
        {
            if (otherField is BGFieldCachedA<T, TStored> typed) return StoredValuesAreEqual(store[entityIndex], typed.store[otherEntityIndex]);
            return string.Equals(ToString(entityIndex), otherField.ToString(otherEntityIndex));
        }

        protected virtual bool StoredValuesAreEqual(TStored value1, TStored value2) => EqualityComparer<TStored>.Default.Equals(value1, value2);

        /// <summary>
        /// A copy of a stored value that does not share mutable state
        /// </summary>
        protected virtual TStored CloneStoredValue(TStored value) => value;

        public override void CopyValue(BGField fromField, BGId fromEntityId, int fromEntityIndex, BGId toEntityId)
        {
            var toIndex = EntityIndex(toEntityId);
            if (fromField is BGFieldCachedA<T, TStored> typed && fromField.GetType() == GetType())
                SetStoredValue(toIndex, CloneStoredValue(typed.store[fromEntityIndex]));
            else FromString(toIndex, fromField.ToString(fromEntityIndex));
        }

        public override void WriteValue(BGBinaryWriter writer, int entityIndex) => WriteStored(writer, store[entityIndex]);

        public override void ReadValue(BGBinaryReader reader, int entityIndex) => store[entityIndex] = ReadStored(reader);

        protected abstract void WriteStored(BGBinaryWriter writer, TStored value);

        protected abstract TStored ReadStored(BGBinaryReader reader);
    }
}
