using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of fields holding nullable structs (int?, Vector3?...). Subclasses give the binary and
    /// string forms of the struct; null is written as a false flag and has the null string form.
    /// </summary>
    public abstract class BGFieldCachedStructNullableA<T> : BGFieldStoredA<T?> where T : struct
    {
        protected BGFieldCachedStructNullableA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldCachedStructNullableA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override string ValueToString(T? value) => value.HasValue ? StructToString(value.Value) : null;

        public override T? ValueFromString(string value) => string.IsNullOrEmpty(value) ? (T?) null : StructFromString(value);

        protected override void Write(BGBinaryWriter writer, T? value)
        {
            writer.AddBool(value.HasValue);
            if (value.HasValue) WriteStruct(writer, value.Value);
        }

        protected override T? Read(BGBinaryReader reader) => reader.ReadBool() ? ReadStruct(reader) : (T?) null;

        protected abstract string StructToString(T value);
        protected abstract T StructFromString(string value);
        protected abstract void WriteStruct(BGBinaryWriter writer, T value);
        protected abstract T ReadStruct(BGBinaryReader reader);
    }

    /// <summary>
    /// Base of fields holding lists (List of int, List of string...). Values may be null. Subclasses
    /// give the binary and string forms of one item; the string form of a list is its items joined
    /// by BGFieldCodec.JoinList.
    /// </summary>
    public abstract class BGFieldCachedListA<T> : BGFieldStoredA<List<T>>
    {
        protected BGFieldCachedListA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldCachedListA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The list of the row, created (and stored) if it is null
        /// </summary>
        public static List<T> EnsureValue(BGFieldCachedListA<T> field, int entityIndex)
        {
            var value = field.store[entityIndex];
            if (value != null) return value;
            value = new List<T>();
            field.store[entityIndex] = value;
            return value;
        }

        public override string ValueToString(List<T> value) => value == null ? null : BGFieldCodec.JoinList(value.ConvertAll(ItemToString));

        public override List<T> ValueFromString(string value)
        {
            if (value == null) return null;
            if (value.Length == 0) return new List<T>();
            return BGFieldCodec.SplitList(value).ConvertAll(ItemFromString);
        }

        public override bool ValuesAreEqual(List<T> value1, List<T> value2)
        {
            if (value1 == null || value2 == null) return value1 == value2;
            if (value1.Count != value2.Count) return false;
            var comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < value1.Count; i++)
                if (!comparer.Equals(value1[i], value2[i]))
                    return false;
            return true;
        }

        public override List<T> CloneValue(List<T> value) => value == null ? null : new List<T>(value);

        protected override void Write(BGBinaryWriter writer, List<T> value) => writer.AddArray(value, item => WriteItem(writer, item));

        protected override List<T> Read(BGBinaryReader reader) => reader.ReadArray(() => ReadItem(reader));

        protected abstract string ItemToString(T value);
        protected abstract T ItemFromString(string value);
        protected abstract void WriteItem(BGBinaryWriter writer, T value);
        protected abstract T ReadItem(BGBinaryReader reader);
    }
}
