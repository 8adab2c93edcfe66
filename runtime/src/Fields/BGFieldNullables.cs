/*
 * Defines one nullable field per struct type on top of BGFieldCachedStructNullableA. Each class
 * supplies conversions for the plain inner value only: to and from text, and written to or read
 * from binary. These methods take and return T, not T?, so a null value never reaches them; null
 * is dealt with outside this file. The per-type choices are the same as in the list fields:
 * BGFieldCodec for numbers and bools, float arrays with a fixed component count for Color,
 * Quaternion and the vectors, and BGId wrapping for Guid.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Field holding bool? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "bool?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerBoolNullable")]
    public class BGFieldBoolNullable : BGFieldCachedStructNullableA<bool>
    {
        /// <summary>
        /// The name-only constructor makes a new field, and the BGId-taking constructor uses the id
        /// it is given; each class here repeats this pair.
        /// </summary>
        public BGFieldBoolNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldBoolNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The text comes from BGFieldCodec, so StructFromString must accept exactly what this
        /// produces.
        /// </summary>
        protected override string StructToString(bool value) => BGFieldCodec.ToString(value);

        protected override bool StructFromString(string value) => BGFieldCodec.ParseBool(value);

        /// <summary>
        /// One bool is written and one bool is read; the writer and reader calls must mirror each
        /// other.
        /// </summary>
        protected override void WriteStruct(BGBinaryWriter writer, bool value) => writer.AddBool(value);

        protected override bool ReadStruct(BGBinaryReader reader) => reader.ReadBool();
    }

    /// <summary>
    /// Field holding Color? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "color?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerColorNullable")]
    public class BGFieldColorNullable : BGFieldCachedStructNullableA<Color>
    {
        public BGFieldColorNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldColorNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// A Color value becomes its float components joined into one string; StructFromString
        /// splits it into 4 parts and rebuilds it with ToColor.
        /// </summary>
        protected override string StructToString(Color value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        protected override Color StructFromString(string value) => BGFieldCodec.ToColor(BGFieldCodec.Split(value, 4));

        /// <summary>
        /// Binary holds the same 4 floats, which ReadStruct reads back with ReadFloats(reader, 4).
        /// </summary>
        protected override void WriteStruct(BGBinaryWriter writer, Color value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        protected override Color ReadStruct(BGBinaryReader reader) => BGFieldCodec.ToColor(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding double? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "double?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerDoubleNullable")]
    public class BGFieldDoubleNullable : BGFieldCachedStructNullableA<double>
    {
        public BGFieldDoubleNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldDoubleNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string StructToString(double value) => BGFieldCodec.ToString(value);

        /// <summary>
        /// Double text is parsed by BGFieldCodec.ParseDouble, the counterpart of the codec's
        /// ToString above.
        /// </summary>
        protected override double StructFromString(string value) => BGFieldCodec.ParseDouble(value);

        /// <summary>
        /// A double value is one AddDouble, read back by ReadDouble.
        /// </summary>
        protected override void WriteStruct(BGBinaryWriter writer, double value) => writer.AddDouble(value);

        protected override double ReadStruct(BGBinaryReader reader) => reader.ReadDouble();
    }

    /// <summary>
    /// Field holding float? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "float?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerFloatNullable")]
    public class BGFieldFloatNullable : BGFieldCachedStructNullableA<float>
    {
        public BGFieldFloatNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldFloatNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string StructToString(float value) => BGFieldCodec.ToString(value);

        /// <summary>
        /// Float text is parsed by BGFieldCodec.ParseFloat, the counterpart of the codec's ToString
        /// above.
        /// </summary>
        protected override float StructFromString(string value) => BGFieldCodec.ParseFloat(value);

        /// <summary>
        /// A float value is one AddFloat, read back by ReadFloat; changing only one side misreads
        /// the value.
        /// </summary>
        protected override void WriteStruct(BGBinaryWriter writer, float value) => writer.AddFloat(value);

        protected override float ReadStruct(BGBinaryReader reader) => reader.ReadFloat();
    }

    /// <summary>
    /// Field holding global::System.Guid? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "guid?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerGuidNullable")]
    public class BGFieldGuidNullable : BGFieldCachedStructNullableA<global::System.Guid>
    {
        public BGFieldGuidNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldGuidNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Guid text is in the hyphenated form and is read back through BGFieldCodec.ParseGuid.
        /// </summary>
        protected override string StructToString(global::System.Guid value) => value.ToString();

        protected override global::System.Guid StructFromString(string value) => BGFieldCodec.ParseGuid(value);

        /// <summary>
        /// Binary stores the Guid as a BGId and recovers it with ToGuid, as the Guid list field
        /// does.
        /// </summary>
        protected override void WriteStruct(BGBinaryWriter writer, global::System.Guid value) => writer.AddId(new BGId(value));

        protected override global::System.Guid ReadStruct(BGBinaryReader reader) => reader.ReadId().ToGuid();
    }

    /// <summary>
    /// Field holding int? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "int?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerIntNullable")]
    public class BGFieldIntNullable : BGFieldCachedStructNullableA<int>
    {
        public BGFieldIntNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldIntNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Int text goes through BGFieldCodec.ToString, and ParseInt reads it back.
        /// </summary>
        protected override string StructToString(int value) => BGFieldCodec.ToString(value);

        protected override int StructFromString(string value) => BGFieldCodec.ParseInt(value);

        /// <summary>
        /// An int value is one AddInt, read back by one ReadInt.
        /// </summary>
        protected override void WriteStruct(BGBinaryWriter writer, int value) => writer.AddInt(value);

        protected override int ReadStruct(BGBinaryReader reader) => reader.ReadInt();
    }

    /// <summary>
    /// Field holding long? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "long?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerLongNullable")]
    public class BGFieldLongNullable : BGFieldCachedStructNullableA<long>
    {
        public BGFieldLongNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldLongNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string StructToString(long value) => BGFieldCodec.ToString(value);

        /// <summary>
        /// Long text is parsed with BGFieldCodec.ParseLong.
        /// </summary>
        protected override long StructFromString(string value) => BGFieldCodec.ParseLong(value);

        /// <summary>
        /// A long value is one AddLong, read back by one ReadLong.
        /// </summary>
        protected override void WriteStruct(BGBinaryWriter writer, long value) => writer.AddLong(value);

        protected override long ReadStruct(BGBinaryReader reader) => reader.ReadLong();
    }

    /// <summary>
    /// Field holding Quaternion? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "quaternion?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerQuaternionNullable")]
    public class BGFieldQuaternionNullable : BGFieldCachedStructNullableA<Quaternion>
    {
        public BGFieldQuaternionNullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldQuaternionNullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// A Quaternion is stored as four floats, the same layout as Color, and rebuilt with
        /// ToQuaternion.
        /// </summary>
        protected override string StructToString(Quaternion value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        protected override Quaternion StructFromString(string value) => BGFieldCodec.ToQuaternion(BGFieldCodec.Split(value, 4));

        /// <summary>
        /// Binary writes the four floats, and ReadStruct reads 4 back.
        /// </summary>
        protected override void WriteStruct(BGBinaryWriter writer, Quaternion value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        protected override Quaternion ReadStruct(BGBinaryReader reader) => BGFieldCodec.ToQuaternion(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding Vector2? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "vector2?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerVector2Nullable")]
    public class BGFieldVector2Nullable : BGFieldCachedStructNullableA<Vector2>
    {
        public BGFieldVector2Nullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldVector2Nullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string StructToString(Vector2 value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// A Vector2 has two components, so both Split and ReadFloats are given 2.
        /// </summary>
        protected override Vector2 StructFromString(string value) => BGFieldCodec.ToVector2(BGFieldCodec.Split(value, 2));

        protected override void WriteStruct(BGBinaryWriter writer, Vector2 value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Two floats are read back, matching the ToFloats output for Vector2.
        /// </summary>
        protected override Vector2 ReadStruct(BGBinaryReader reader) => BGFieldCodec.ToVector2(BGFieldCodec.ReadFloats(reader, 2));
    }

    /// <summary>
    /// Field holding Vector3? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "vector3?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerVector3Nullable")]
    public class BGFieldVector3Nullable : BGFieldCachedStructNullableA<Vector3>
    {
        public BGFieldVector3Nullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldVector3Nullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string StructToString(Vector3 value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// A Vector3 has three components, so both Split and ReadFloats are given 3.
        /// </summary>
        protected override Vector3 StructFromString(string value) => BGFieldCodec.ToVector3(BGFieldCodec.Split(value, 3));

        protected override void WriteStruct(BGBinaryWriter writer, Vector3 value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Three floats are read back, matching what WriteStruct writes.
        /// </summary>
        protected override Vector3 ReadStruct(BGBinaryReader reader) => BGFieldCodec.ToVector3(BGFieldCodec.ReadFloats(reader, 3));
    }

    /// <summary>
    /// Field holding Vector4? values
    /// </summary>
    [BGField.FieldDescriptor(Name = "vector4?", Folder = "Nullable", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerVector4Nullable")]
    public class BGFieldVector4Nullable : BGFieldCachedStructNullableA<Vector4>
    {
        public BGFieldVector4Nullable(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldVector4Nullable(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override string StructToString(Vector4 value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// A Vector4 has four components, as Color and Quaternion do.
        /// </summary>
        protected override Vector4 StructFromString(string value) => BGFieldCodec.ToVector4(BGFieldCodec.Split(value, 4));

        protected override void WriteStruct(BGBinaryWriter writer, Vector4 value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Four floats are read back, matching the text parser's count.
        /// </summary>
        protected override Vector4 ReadStruct(BGBinaryReader reader) => BGFieldCodec.ToVector4(BGFieldCodec.ReadFloats(reader, 4));
    }

}
