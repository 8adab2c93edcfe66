/*
 * Four database field types for byte, short, byte? and short? values. Each turns a value into an
 * invariant-culture string and back, and writes or reads it through the binary writer and reader.
 * The two plain types derive from BGFieldStoredA and report CanBeUsedAsKey as true. The two
 * nullable types derive from BGFieldCachedStructNullableA and override only the hooks for the
 * underlying struct value.
 */
using System.Globalization;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Field holding byte values
    /// </summary>
    [BGField.FieldDescriptor(Name = "byte", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerByte")]
    public class BGFieldByte : BGFieldStoredA<byte>
    {
        public BGFieldByte(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        /// <summary>
        /// Same as the first constructor, but takes a given BGId instead of only a name.
        /// </summary>
        public BGFieldByte(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override bool CanBeUsedAsKey => true;

        public override string ValueToString(byte value) => value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Null or empty text gives 0. Other text is trimmed first, so " 42 " gives 42, while "256"
        /// or "-1" throw OverflowException and "x" throws FormatException.
        /// </summary>
        public override byte ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : byte.Parse(value.Trim(), CultureInfo.InvariantCulture);

        /// <summary>
        /// Writes exactly one byte. Read below must take the same single byte, or every value after
        /// it in the stream is read at the wrong position.
        /// </summary>
        protected override void Write(BGBinaryWriter writer, byte value) => writer.AddByte(value);

        protected override byte Read(BGBinaryReader reader) => reader.ReadByte();
    }

    /// <summary>
    /// Field holding short values
    /// </summary>
    [BGField.FieldDescriptor(Name = "short", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerShort")]
    public class BGFieldShort : BGFieldStoredA<short>
    {
        public BGFieldShort(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldShort(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override bool CanBeUsedAsKey => true;

        public override string ValueToString(short value) => value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Follows the same rules as the byte parser, over the range -32768..32767. For example,
        /// "32768" throws OverflowException.
        /// </summary>
        public override short ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : short.Parse(value.Trim(), CultureInfo.InvariantCulture);

        protected override void Write(BGBinaryWriter writer, short value) => writer.AddShort(value);

        /// <summary>
        /// Reads what AddShort wrote in Write above, so the two must stay paired.
        /// </summary>
        protected override short Read(BGBinaryReader reader) => reader.ReadShort();
    }

    /// <summary>
    /// Field holding byte? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "byte?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerByteNullable")]
    public class BGFieldByteNullable : BGFieldCachedStructNullableA<byte>
    {
        public BGFieldByteNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldByteNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string StructToString(byte value) => value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Trims and parses with the invariant culture. Text such as "" or "300", outside 0..255,
        /// makes byte.Parse throw.
        /// </summary>
        protected override byte StructFromString(string value) => byte.Parse(value.Trim(), CultureInfo.InvariantCulture);

        protected override void WriteStruct(BGBinaryWriter writer, byte value) => writer.AddByte(value);

        /// <summary>
        /// Mirrors WriteStruct by reading the single byte it wrote.
        /// </summary>
        protected override byte ReadStruct(BGBinaryReader reader) => reader.ReadByte();
    }

    /// <summary>
    /// Field holding short? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "short?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerShortNullable")]
    public class BGFieldShortNullable : BGFieldCachedStructNullableA<short>
    {
        public BGFieldShortNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldShortNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string StructToString(short value) => value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Trims and parses with the invariant culture. Text outside -32768..32767 or not a number
        /// makes short.Parse throw.
        /// </summary>
        protected override short StructFromString(string value) => short.Parse(value.Trim(), CultureInfo.InvariantCulture);

        protected override void WriteStruct(BGBinaryWriter writer, short value) => writer.AddShort(value);

        /// <summary>
        /// Mirrors WriteStruct by reading what AddShort wrote.
        /// </summary>
        protected override short ReadStruct(BGBinaryReader reader) => reader.ReadShort();
    }
}
