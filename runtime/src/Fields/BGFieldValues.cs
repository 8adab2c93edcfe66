/*
 * Defines the fixed-size value field kinds: numbers, bool, Guid, id, Unity vectors, rotation,
 * color, rect, bounds, rays and KeyCode. Each derives from BGFieldStoredA and supplies two pairs
 * of conversions, text through ValueToString/ValueFromString and binary through Write/Read, mostly
 * delegated to BGFieldCodec. Null or empty text gives the type's default, such as false, 0 or a
 * zero vector, rather than failing. The Unity struct kinds pass through a float list whose length
 * is fixed per type (2, 3, 4 or 6) and is used both when splitting text and when reading binary.
 * Only the bool, int, long, Guid, id and KeyCode kinds mark themselves usable as keys.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Field holding bool values
    /// </summary>
    [BGField.FieldDescriptor(Name = "bool", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerBool")]
    public class BGFieldBool : BGFieldStoredA<bool>
    {
        /// <summary>
        /// Constructor for a new field; the one below, which also takes an id, is for a field that
        /// already exists. Every kind in this file has the same pair.
        /// </summary>
        public BGFieldBool(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldBool(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Marked usable as a key; the float, double, decimal and Unity struct kinds further down
        /// do not override this.
        /// </summary>
        public override bool CanBeUsedAsKey => true;

        public override string ValueToString(bool value) => BGFieldCodec.ToString(value);

        /// <summary>
        /// Null or empty text gives false; any other text is parsed by BGFieldCodec.ParseBool.
        /// </summary>
        public override bool ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ParseBool(value);

        /// <summary>
        /// Write and Read must agree on what one value takes in the stream, or every later value
        /// would be misread.
        /// </summary>
        protected override void Write(BGBinaryWriter writer, bool value) => writer.AddBool(value);

        protected override bool Read(BGBinaryReader reader) => reader.ReadBool();
    }

    /// <summary>
    /// Field holding int values
    /// </summary>
    [BGField.FieldDescriptor(Name = "int", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerInt")]
    public class BGFieldInt : BGFieldStoredA<int>
    {
        public BGFieldInt(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldInt(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Marked usable as a key.
        /// </summary>
        public override bool CanBeUsedAsKey => true;

        public override string ValueToString(int value) => BGFieldCodec.ToString(value);

        /// <summary>
        /// Null or empty text gives 0; any other text is parsed by BGFieldCodec.ParseInt.
        /// </summary>
        public override int ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ParseInt(value);

        /// <summary>
        /// Written with the writer's int call and read back with ReadInt.
        /// </summary>
        protected override void Write(BGBinaryWriter writer, int value) => writer.AddInt(value);

        protected override int Read(BGBinaryReader reader) => reader.ReadInt();
    }

    /// <summary>
    /// Field holding long values
    /// </summary>
    [BGField.FieldDescriptor(Name = "long", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerLong")]
    public class BGFieldLong : BGFieldStoredA<long>
    {
        public BGFieldLong(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldLong(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Marked usable as a key.
        /// </summary>
        public override bool CanBeUsedAsKey => true;

        public override string ValueToString(long value) => BGFieldCodec.ToString(value);

        /// <summary>
        /// Null or empty text gives 0L; any other text is parsed by BGFieldCodec.ParseLong.
        /// </summary>
        public override long ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ParseLong(value);

        /// <summary>
        /// Written with the writer's long call and read back with ReadLong.
        /// </summary>
        protected override void Write(BGBinaryWriter writer, long value) => writer.AddLong(value);

        protected override long Read(BGBinaryReader reader) => reader.ReadLong();
    }

    /// <summary>
    /// Field holding float values
    /// </summary>
    [BGField.FieldDescriptor(Name = "float", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerFloat")]
    public class BGFieldFloat : BGFieldStoredA<float>
    {
        public BGFieldFloat(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldFloat(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// CanBeUsedAsKey is not overridden, so this kind keeps the base setting.
        /// </summary>
        public override string ValueToString(float value) => BGFieldCodec.ToString(value);

        /// <summary>
        /// Null or empty text gives 0f; any other text is parsed by BGFieldCodec.ParseFloat.
        /// </summary>
        public override float ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ParseFloat(value);

        protected override void Write(BGBinaryWriter writer, float value) => writer.AddFloat(value);

        protected override float Read(BGBinaryReader reader) => reader.ReadFloat();
    }

    /// <summary>
    /// Field holding double values
    /// </summary>
    [BGField.FieldDescriptor(Name = "double", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerDouble")]
    public class BGFieldDouble : BGFieldStoredA<double>
    {
        public BGFieldDouble(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldDouble(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// CanBeUsedAsKey is not overridden here either.
        /// </summary>
        public override string ValueToString(double value) => BGFieldCodec.ToString(value);

        /// <summary>
        /// Null or empty text gives 0d; any other text is parsed by BGFieldCodec.ParseDouble.
        /// </summary>
        public override double ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ParseDouble(value);

        protected override void Write(BGBinaryWriter writer, double value) => writer.AddDouble(value);

        protected override double Read(BGBinaryReader reader) => reader.ReadDouble();
    }

    /// <summary>
    /// Field holding decimal values
    /// </summary>
    [BGField.FieldDescriptor(Name = "decimal", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerDecimal")]
    public class BGFieldDecimal : BGFieldStoredA<decimal>
    {
        public BGFieldDecimal(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldDecimal(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// CanBeUsedAsKey is not overridden here either.
        /// </summary>
        public override string ValueToString(decimal value) => BGFieldCodec.ToString(value);

        /// <summary>
        /// Null or empty text gives 0m; any other text is parsed by BGFieldCodec.ParseDecimal.
        /// </summary>
        public override decimal ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ParseDecimal(value);

        /// <summary>
        /// Uses the writer's own decimal form instead of converting through double.
        /// </summary>
        protected override void Write(BGBinaryWriter writer, decimal value) => writer.AddDecimal(value);

        protected override decimal Read(BGBinaryReader reader) => reader.ReadDecimal();
    }

    /// <summary>
    /// Field holding global::System.Guid values
    /// </summary>
    [BGField.FieldDescriptor(Name = "guid", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerGuid")]
    public class BGFieldGuid : BGFieldStoredA<global::System.Guid>
    {
        public BGFieldGuid(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldGuid(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override bool CanBeUsedAsKey => true;

        /// <summary>
        /// Text uses Guid.ToString in its default "D" format, while parsing goes through
        /// BGFieldCodec.ParseGuid.
        /// </summary>
        public override string ValueToString(global::System.Guid value) => value.ToString();

        /// <summary>
        /// Null or empty text gives Guid.Empty, the all-default Guid.
        /// </summary>
        public override global::System.Guid ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ParseGuid(value);

        /// <summary>
        /// The Guid is wrapped in a BGId and written as an id, so a Guid column has the same binary
        /// layout as an id column.
        /// </summary>
        protected override void Write(BGBinaryWriter writer, global::System.Guid value) => writer.AddId(new BGId(value));

        /// <summary>
        /// The id read back is turned into a Guid with ToGuid, undoing Write.
        /// </summary>
        protected override global::System.Guid Read(BGBinaryReader reader) => reader.ReadId().ToGuid();
    }

    /// <summary>
    /// Field holding BGId values
    /// </summary>
    [BGField.FieldDescriptor(Name = "id", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerId")]
    public class BGFieldId : BGFieldStoredA<BGId>
    {
        public BGFieldId(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldId(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override bool CanBeUsedAsKey => true;

        /// <summary>
        /// Text is the id's ToString form, which BGId.Parse reads back.
        /// </summary>
        public override string ValueToString(BGId value) => value.ToString();

        /// <summary>
        /// Null or empty text gives the default BGId.
        /// </summary>
        public override BGId ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGId.Parse(value);

        protected override void Write(BGBinaryWriter writer, BGId value) => writer.AddId(value);

        protected override BGId Read(BGBinaryReader reader) => reader.ReadId();
    }

    /// <summary>
    /// Field holding Vector2 values
    /// </summary>
    [BGField.FieldDescriptor(Name = "vector2", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerVector2")]
    public class BGFieldVector2 : BGFieldStoredA<Vector2>
    {
        public BGFieldVector2(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldVector2(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Text is BGFieldCodec's join of the vector's floats.
        /// </summary>
        public override string ValueToString(Vector2 value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Parsing splits the text expecting 2 parts and builds the vector from them.
        /// </summary>
        public override Vector2 ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ToVector2(BGFieldCodec.Split(value, 2));

        /// <summary>
        /// Binary form is the same float list written by BGFieldCodec.Write.
        /// </summary>
        protected override void Write(BGBinaryWriter writer, Vector2 value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Reads exactly 2 floats; this count must match what ToFloats gives for Vector2 and the
        /// split count above.
        /// </summary>
        protected override Vector2 Read(BGBinaryReader reader) => BGFieldCodec.ToVector2(BGFieldCodec.ReadFloats(reader, 2));
    }

    /// <summary>
    /// Field holding Vector3 values
    /// </summary>
    [BGField.FieldDescriptor(Name = "vector3", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerVector3")]
    public class BGFieldVector3 : BGFieldStoredA<Vector3>
    {
        public BGFieldVector3(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldVector3(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Text is BGFieldCodec's join of the vector's floats.
        /// </summary>
        public override string ValueToString(Vector3 value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Parsing splits the text expecting 3 parts.
        /// </summary>
        public override Vector3 ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ToVector3(BGFieldCodec.Split(value, 3));

        protected override void Write(BGBinaryWriter writer, Vector3 value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Reads exactly 3 floats; this count must match what ToFloats gives for Vector3.
        /// </summary>
        protected override Vector3 Read(BGBinaryReader reader) => BGFieldCodec.ToVector3(BGFieldCodec.ReadFloats(reader, 3));
    }

    /// <summary>
    /// Field holding Vector4 values
    /// </summary>
    [BGField.FieldDescriptor(Name = "vector4", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerVector4")]
    public class BGFieldVector4 : BGFieldStoredA<Vector4>
    {
        public BGFieldVector4(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldVector4(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override string ValueToString(Vector4 value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Parsing splits the text expecting 4 parts.
        /// </summary>
        public override Vector4 ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ToVector4(BGFieldCodec.Split(value, 4));

        protected override void Write(BGBinaryWriter writer, Vector4 value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Reads exactly 4 floats; this count must match what ToFloats gives for Vector4.
        /// </summary>
        protected override Vector4 Read(BGBinaryReader reader) => BGFieldCodec.ToVector4(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding Quaternion values
    /// </summary>
    [BGField.FieldDescriptor(Name = "quaternion", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerQuaternion")]
    public class BGFieldQuaternion : BGFieldStoredA<Quaternion>
    {
        public BGFieldQuaternion(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldQuaternion(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Text is the joined float list, in the order ToFloats gives for Quaternion.
        /// </summary>
        public override string ValueToString(Quaternion value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Parsing splits the text expecting 4 parts and builds the rotation from them in that same
        /// order.
        /// </summary>
        public override Quaternion ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ToQuaternion(BGFieldCodec.Split(value, 4));

        protected override void Write(BGBinaryWriter writer, Quaternion value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Reads exactly 4 floats, matching the split count above.
        /// </summary>
        protected override Quaternion Read(BGBinaryReader reader) => BGFieldCodec.ToQuaternion(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding Color values
    /// </summary>
    [BGField.FieldDescriptor(Name = "color", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerColor")]
    public class BGFieldColor : BGFieldStoredA<Color>
    {
        public BGFieldColor(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldColor(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Text is the joined float list of the color.
        /// </summary>
        public override string ValueToString(Color value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Parsing splits the text expecting 4 parts.
        /// </summary>
        public override Color ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ToColor(BGFieldCodec.Split(value, 4));

        protected override void Write(BGBinaryWriter writer, Color value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Reads exactly 4 floats, matching the split count above.
        /// </summary>
        protected override Color Read(BGBinaryReader reader) => BGFieldCodec.ToColor(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding Rect values
    /// </summary>
    [BGField.FieldDescriptor(Name = "rect", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerRect")]
    public class BGFieldRect : BGFieldStoredA<Rect>
    {
        public BGFieldRect(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldRect(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Text is the joined float list of the rect.
        /// </summary>
        public override string ValueToString(Rect value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Parsing splits the text expecting 4 parts.
        /// </summary>
        public override Rect ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ToRect(BGFieldCodec.Split(value, 4));

        protected override void Write(BGBinaryWriter writer, Rect value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Reads exactly 4 floats, matching the split count above.
        /// </summary>
        protected override Rect Read(BGBinaryReader reader) => BGFieldCodec.ToRect(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding Bounds values
    /// </summary>
    [BGField.FieldDescriptor(Name = "bounds", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerBounds")]
    public class BGFieldBounds : BGFieldStoredA<Bounds>
    {
        public BGFieldBounds(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldBounds(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Text is the joined float list of the bounds.
        /// </summary>
        public override string ValueToString(Bounds value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Parsing splits the text expecting 6 parts, the largest count in this file.
        /// </summary>
        public override Bounds ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ToBounds(BGFieldCodec.Split(value, 6));

        protected override void Write(BGBinaryWriter writer, Bounds value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Reads exactly 6 floats; this count must match what ToFloats gives for Bounds, or every
        /// later value in the binary stream would shift.
        /// </summary>
        protected override Bounds Read(BGBinaryReader reader) => BGFieldCodec.ToBounds(BGFieldCodec.ReadFloats(reader, 6));
    }

    /// <summary>
    /// Field holding Ray values
    /// </summary>
    [BGField.FieldDescriptor(Name = "ray", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerRay")]
    public class BGFieldRay : BGFieldStoredA<Ray>
    {
        public BGFieldRay(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldRay(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Text is the joined float list of the ray.
        /// </summary>
        public override string ValueToString(Ray value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Parsing splits the text expecting 6 parts.
        /// </summary>
        public override Ray ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ToRay(BGFieldCodec.Split(value, 6));

        protected override void Write(BGBinaryWriter writer, Ray value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Reads exactly 6 floats, matching the split count above.
        /// </summary>
        protected override Ray Read(BGBinaryReader reader) => BGFieldCodec.ToRay(BGFieldCodec.ReadFloats(reader, 6));
    }

    /// <summary>
    /// Field holding Ray2D values
    /// </summary>
    [BGField.FieldDescriptor(Name = "ray2d", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerRay2d")]
    public class BGFieldRay2d : BGFieldStoredA<Ray2D>
    {
        public BGFieldRay2d(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldRay2d(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Text is the joined float list of the 2D ray.
        /// </summary>
        public override string ValueToString(Ray2D value) => BGFieldCodec.Join(BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Parsing splits the text expecting 4 parts, two fewer than the 3D ray.
        /// </summary>
        public override Ray2D ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : BGFieldCodec.ToRay2D(BGFieldCodec.Split(value, 4));

        protected override void Write(BGBinaryWriter writer, Ray2D value) => BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(value));

        /// <summary>
        /// Reads exactly 4 floats, matching the split count above.
        /// </summary>
        protected override Ray2D Read(BGBinaryReader reader) => BGFieldCodec.ToRay2D(BGFieldCodec.ReadFloats(reader, 4));
    }

    /// <summary>
    /// Field holding KeyCode values
    /// </summary>
    [BGField.FieldDescriptor(Name = "keyCode", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerKeyCode")]
    public class BGFieldKeyCode : BGFieldStoredA<KeyCode>
    {
        public BGFieldKeyCode(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldKeyCode(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Marked usable as a key.
        /// </summary>
        public override bool CanBeUsedAsKey => true;

        /// <summary>
        /// Text is the enum member's name, not its number.
        /// </summary>
        public override string ValueToString(KeyCode value) => value.ToString();

        /// <summary>
        /// Surrounding whitespace is trimmed before Enum.Parse, which is case-sensitive, also
        /// accepts a numeric string and throws on an unknown name.
        /// </summary>
        public override KeyCode ValueFromString(string value) => string.IsNullOrEmpty(value) ? default : (KeyCode) global::System.Enum.Parse(typeof(KeyCode), value.Trim());

        /// <summary>
        /// Binary form is the enum's int value, so stored data depends on KeyCode's numeric values
        /// rather than on its names.
        /// </summary>
        protected override void Write(BGBinaryWriter writer, KeyCode value) => writer.AddInt((int) value);

        /// <summary>
        /// The int read back is cast to KeyCode without checking that it names a defined member.
        /// </summary>
        protected override KeyCode Read(BGBinaryReader reader) => (KeyCode) reader.ReadInt();
    }

}
