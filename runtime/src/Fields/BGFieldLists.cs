/*
 * Defines one list field per item type. Each class tells BGFieldCachedListA only how a single item
 * becomes text and back and how it is written to and read from binary; none of them handles the
 * list itself. Numbers and bools use the BGFieldCodec ToString and Parse helpers. Color,
 * Quaternion and the vector types go through a float array (ToFloats, then Join, Split or
 * ReadFloats with the component count), Guid items are wrapped in a BGId for binary, and strings
 * pass through unchanged. In every class WriteItem and ReadItem must mirror each other, because
 * items are read back in the order they were written.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Field holding lists of bool
    /// </summary>
    [BGField.FieldDescriptor(Name = "listBool", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListBool")]
    public class BGFieldListBool : BGFieldCachedListA<bool>
    {
        /// <summary>
        /// The name-only constructor makes a new field, and the one taking a BGId builds the field
        /// with that id; every class in this file has the same pair.
        /// </summary>
        public BGFieldListBool(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListBool(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The text comes from BGFieldCodec, so ItemFromString must use the matching BGFieldCodec
        /// parser to read it back.
        /// </summary>
        protected override string ItemToString(bool value) => BGFieldCodec.ToString(value);

        protected override bool ItemFromString(string value) => BGFieldCodec.ParseBool(value);

        /// <summary>
        /// Each item is written as a single bool and must be read with exactly one ReadBool, or
        /// every later item is read from the wrong place.
        /// </summary>
        protected override void WriteItem(BGBinaryWriter writer, bool value) => writer.AddBool(value);

        protected override bool ReadItem(BGBinaryReader reader) => reader.ReadBool();
    }

    /// <summary>
    /// Field holding lists of Color
    /// </summary>
    [BGField.FieldDescriptor(Name = "listColor", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListColor")]
    public class BGFieldListColor : BGFieldCachedListA<Color>
    {
        public BGFieldListColor(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListColor(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// A Color item is flattened to its float components and joined into one text value.
        /// </summary>
        protected override string ItemToString(Color value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Split(value, 4) is given the component count, which must match the array ToColor
        /// rebuilds from.
        /// </summary>
        protected override Color ItemFromString(string value) => BGFieldCodec.ToColor(BGFieldCodec.Split(value, 4));

        /// <summary>
        /// Binary writes the same float array as the text form, so ReadItem reads exactly 4 floats
        /// per item.
        /// </summary>
        protected override void WriteItem(BGBinaryWriter writer, Color value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        protected override Color ReadItem(BGBinaryReader reader) => BGFieldCodec.ToColor(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding lists of double
    /// </summary>
    [BGField.FieldDescriptor(Name = "listDouble", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListDouble")]
    public class BGFieldListDouble : BGFieldCachedListA<double>
    {
        public BGFieldListDouble(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListDouble(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string ItemToString(double value) => BGFieldCodec.ToString(value);

        protected override double ItemFromString(string value) => BGFieldCodec.ParseDouble(value);

        /// <summary>
        /// Each double item is one AddDouble call, read back by one ReadDouble call.
        /// </summary>
        protected override void WriteItem(BGBinaryWriter writer, double value) => writer.AddDouble(value);

        protected override double ReadItem(BGBinaryReader reader) => reader.ReadDouble();
    }

    /// <summary>
    /// Field holding lists of float
    /// </summary>
    [BGField.FieldDescriptor(Name = "listFloat", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListFloat")]
    public class BGFieldListFloat : BGFieldCachedListA<float>
    {
        public BGFieldListFloat(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListFloat(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string ItemToString(float value) => BGFieldCodec.ToString(value);

        protected override float ItemFromString(string value) => BGFieldCodec.ParseFloat(value);

        /// <summary>
        /// Floats are written with AddFloat and read with ReadFloat; changing only one side
        /// misreads every item after the first.
        /// </summary>
        protected override void WriteItem(BGBinaryWriter writer, float value) => writer.AddFloat(value);

        protected override float ReadItem(BGBinaryReader reader) => reader.ReadFloat();
    }

    /// <summary>
    /// Field holding lists of global::System.Guid
    /// </summary>
    [BGField.FieldDescriptor(Name = "listGuid", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListGuid")]
    public class BGFieldListGuid : BGFieldCachedListA<global::System.Guid>
    {
        public BGFieldListGuid(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListGuid(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Guid.ToString gives the hyphenated 32-hex-digit form, which is parsed back through
        /// BGFieldCodec.ParseGuid.
        /// </summary>
        protected override string ItemToString(global::System.Guid value) => value.ToString();

        protected override global::System.Guid ItemFromString(string value) => BGFieldCodec.ParseGuid(value);

        /// <summary>
        /// Binary wraps the Guid in a BGId and uses the id writer; ReadItem unwraps it with ToGuid,
        /// so both sides share the BGId layout.
        /// </summary>
        protected override void WriteItem(BGBinaryWriter writer, global::System.Guid value) => writer.AddId(new BGId(value));

        protected override global::System.Guid ReadItem(BGBinaryReader reader) => reader.ReadId().ToGuid();
    }

    /// <summary>
    /// Field holding lists of int
    /// </summary>
    [BGField.FieldDescriptor(Name = "listInt", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListInt")]
    public class BGFieldListInt : BGFieldCachedListA<int>
    {
        public BGFieldListInt(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListInt(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Int text comes from BGFieldCodec.ToString, and ParseInt reads it back.
        /// </summary>
        protected override string ItemToString(int value) => BGFieldCodec.ToString(value);

        protected override int ItemFromString(string value) => BGFieldCodec.ParseInt(value);

        /// <summary>
        /// Each int item is one AddInt, read back by one ReadInt.
        /// </summary>
        protected override void WriteItem(BGBinaryWriter writer, int value) => writer.AddInt(value);

        protected override int ReadItem(BGBinaryReader reader) => reader.ReadInt();
    }

    /// <summary>
    /// Field holding lists of long
    /// </summary>
    [BGField.FieldDescriptor(Name = "listLong", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListLong")]
    public class BGFieldListLong : BGFieldCachedListA<long>
    {
        public BGFieldListLong(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListLong(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Long text goes through the codec's long overload and back through ParseLong.
        /// </summary>
        protected override string ItemToString(long value) => BGFieldCodec.ToString(value);

        protected override long ItemFromString(string value) => BGFieldCodec.ParseLong(value);

        /// <summary>
        /// Each long item is one AddLong, read back by one ReadLong.
        /// </summary>
        protected override void WriteItem(BGBinaryWriter writer, long value) => writer.AddLong(value);

        protected override long ReadItem(BGBinaryReader reader) => reader.ReadLong();
    }

    /// <summary>
    /// Field holding lists of Quaternion
    /// </summary>
    [BGField.FieldDescriptor(Name = "listQuaternion", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListQuaternion")]
    public class BGFieldListQuaternion : BGFieldCachedListA<Quaternion>
    {
        public BGFieldListQuaternion(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListQuaternion(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Quaternion uses the same four-float layout as Color but is rebuilt with ToQuaternion.
        /// </summary>
        protected override string ItemToString(Quaternion value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        protected override Quaternion ItemFromString(string value) => BGFieldCodec.ToQuaternion(BGFieldCodec.Split(value, 4));

        /// <summary>
        /// Binary holds the four floats from ToFloats, and ReadItem reads 4 back.
        /// </summary>
        protected override void WriteItem(BGBinaryWriter writer, Quaternion value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        protected override Quaternion ReadItem(BGBinaryReader reader) => BGFieldCodec.ToQuaternion(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding lists of Vector2
    /// </summary>
    [BGField.FieldDescriptor(Name = "listVector2", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListVector2")]
    public class BGFieldListVector2 : BGFieldCachedListA<Vector2>
    {
        public BGFieldListVector2(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListVector2(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string ItemToString(Vector2 value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// A Vector2 has two components: Split(value, 2) for text and ReadFloats(reader, 2) for
        /// binary, matching the ToFloats output for Vector2.
        /// </summary>
        protected override Vector2 ItemFromString(string value) => BGFieldCodec.ToVector2(BGFieldCodec.Split(value, 2));

        protected override void WriteItem(BGBinaryWriter writer, Vector2 value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Two floats per item, the same count as in ItemFromString.
        /// </summary>
        protected override Vector2 ReadItem(BGBinaryReader reader) => BGFieldCodec.ToVector2(BGFieldCodec.ReadFloats(reader, 2));
    }

    /// <summary>
    /// Field holding lists of Vector3
    /// </summary>
    [BGField.FieldDescriptor(Name = "listVector3", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListVector3")]
    public class BGFieldListVector3 : BGFieldCachedListA<Vector3>
    {
        public BGFieldListVector3(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListVector3(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string ItemToString(Vector3 value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// A Vector3 has three components, used as the count in both Split and ReadFloats.
        /// </summary>
        protected override Vector3 ItemFromString(string value) => BGFieldCodec.ToVector3(BGFieldCodec.Split(value, 3));

        protected override void WriteItem(BGBinaryWriter writer, Vector3 value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Three floats per item in binary, matching the text form.
        /// </summary>
        protected override Vector3 ReadItem(BGBinaryReader reader) => BGFieldCodec.ToVector3(BGFieldCodec.ReadFloats(reader, 3));
    }

    /// <summary>
    /// Field holding lists of Vector4
    /// </summary>
    [BGField.FieldDescriptor(Name = "listVector4", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListVector4")]
    public class BGFieldListVector4 : BGFieldCachedListA<Vector4>
    {
        public BGFieldListVector4(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListVector4(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string ItemToString(Vector4 value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// A Vector4 has four components, as Color and Quaternion do.
        /// </summary>
        protected override Vector4 ItemFromString(string value) => BGFieldCodec.ToVector4(BGFieldCodec.Split(value, 4));

        protected override void WriteItem(BGBinaryWriter writer, Vector4 value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Four floats per item, the same count as the text parser uses.
        /// </summary>
        protected override Vector4 ReadItem(BGBinaryReader reader) => BGFieldCodec.ToVector4(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding lists of strings
    /// </summary>
    [BGField.FieldDescriptor(Name = "listString", Folder = "List", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerListString")]
    public class BGFieldListString : BGFieldCachedListA<string>
    {
        public BGFieldListString(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldListString(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// A string item is its own text, so a null item stays null and an empty string stays
        /// empty.
        /// </summary>
        protected override string ItemToString(string value) => value;

        protected override string ItemFromString(string value) => value;

        /// <summary>
        /// Binary strings go through AddString and ReadString; how null is encoded depends on the
        /// writer and reader.
        /// </summary>
        protected override void WriteItem(BGBinaryWriter writer, string value) => writer.AddString(value);

        protected override string ReadItem(BGBinaryReader reader) => reader.ReadString();
    }
}
