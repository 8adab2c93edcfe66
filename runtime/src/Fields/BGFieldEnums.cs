/*
 * Maps .NET enum values to integer storage for single-value and list fields. Each field keeps the
 * enum Type together with its full name. Only the name is saved, in the config string or as UTF-8
 * config bytes, and the Type is resolved lazily from it, optionally through a BGEnumTypeNameMapper
 * implementation when the name no longer resolves. Callers see Enum or List<Enum>, while storage
 * holds TStored (int, byte or short); Enum.ToObject converts on the way out and Convert.ChangeType
 * on the way in. GetErrorForEnumType guards the typed constructors and the EnumType setters, so a
 * type set there must have exactly TStored as its underlying type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A field holding values of an enum type
    /// </summary>
    public interface BGFieldEnumI
    {
        /// <summary>
        /// The enum type
        /// </summary>
        Type EnumType { get; }

        /// <summary>
        /// The stored integer type (int, byte or short)
        /// </summary>
        Type UnderlyingType { get; }
    }

    /// <summary>
    /// How an enum list is edited: as flags (each value once) or as a list allowing duplicates
    /// </summary>
    public enum BGFieldEnumListModeEnum
    {
        /// <summary>
        /// Mode is saved by member name after the '|' in the list config string and read back with
        /// Enum.Parse, so renaming Flags or Dup makes previously saved configs fail to parse.
        /// </summary>
        Flags,
        Dup
    }

    /// <summary>
    /// Base of enum fields: stores the enum's integer value (TStored: int, byte or short).
    /// Settings: the enum type's name.
    /// </summary>
    public abstract class BGFieldEnumA<TStored> : BGFieldCachedA<Enum, TStored>, BGFieldEnumI where TStored : struct, IConvertible
    {
        /// <summary>
        /// Cached Type resolved from enumTypeName; it stays null while that name can not be found.
        /// </summary>
        private Type enumType;
        /// <summary>
        /// Full type name; this, not the Type, is what ConfigToString and ConfigToBytes write.
        /// </summary>
        private string enumTypeName;

        /// <summary>
        /// The enum type (null if its name can not be resolved); stored values are kept when it is changed
        /// </summary>
        public Type EnumType
        {
            // Lazy lookup: only a non-null result is cached, so while the type is missing every
            // read repeats BGUtil.GetType.
            get => enumType ?? (enumType = BGUtil.GetType(enumTypeName));
            set
            {
                // Validation runs before any state changes, so a null, non-enum or wrong-width
                // type throws and keeps the old type; it also ensures value.FullName below is
                // never reached with null.
                var error = BGFieldEnumA<TStored>.GetErrorForEnumType(value, typeof(TStored));
                if (error != null) throw new BGException(error);
                enumType = value;
                enumTypeName = value.FullName;
                // The structure change is fired only after both the Type and its name are updated.
                Repo.Events.FireStructureChange(this);
            }
        }

        public Type UnderlyingType => typeof(TStored);

        public override bool CanBeUsedAsKey => true;

        protected BGFieldEnumA(BGMetaEntity meta, string name, Type enumType) : base(meta, name)
        {
            // A rejected type throws, and Delete runs first so the field object the base
            // constructor built is deleted instead of kept.
            var error = GetErrorForEnumType(enumType, typeof(TStored));
            if (error != null)
            {
                Delete();
                throw new BGException(error);
            }

            this.enumType = enumType;
            enumTypeName = enumType.FullName;
        }

        /// <summary>
        /// Leaves the type and its name unset and skips the type check that the other constructor
        /// makes.
        /// </summary>
        protected BGFieldEnumA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The enum type of the name; if there is none, the type of the name the editor's enum type names mapping
        /// (Settings > Enumerations, the implementation of BGEnumTypeNameMapper found) gives, and the name becomes that one (a save keeps it). Used when the name is read
        /// </summary>
        internal static Type FindEnumType(ref string typeName)
        {
            // Example: "Game.OldKind" does not resolve, so the first BGEnumTypeNameMapper
            // implementation found is created and asked to map it; if it returns "Game.Kind" and
            // that resolves, the caller's typeName becomes "Game.Kind". A name that resolves
            // directly never consults a mapper.
            var type = BGUtil.GetType(typeName);
            var mapperType = type == null ? BGUtil.GetAllImplementations(typeof(BGEnumTypeNameMapper)).FirstOrDefault() : null;
            var mapped = mapperType == null || typeName == null ? null : BGUtil.Create<BGEnumTypeNameMapper>(mapperType).Map(typeName);
            // typeName is rewritten only when the mapped name resolves to a type.
            if (type == null && (type = BGUtil.GetType(mapped)) != null) typeName = mapped;
            return type;
        }

        /// <summary>
        /// Error if the type can not be used with the stored integer type, null otherwise
        /// </summary>
        public static string GetErrorForEnumType(Type enumType, Type underlyingType)
        {
            if (enumType == null) return "Enum type is not set";
            if (!enumType.IsEnum) return BGUtil.Format("Type $ is not an enum", enumType.FullName);
            // Example: an enum declared ": byte" checked against typeof(int) gets the mismatch
            // message; the underlying type must equal the required one exactly, and a wider
            // storage type is refused as well.
            var actual = Enum.GetUnderlyingType(enumType);
            if (actual != underlyingType)
                return BGUtil.Format("Enum $ has underlying type $, but $ is required", enumType.FullName, actual.Name, underlyingType == null ? "null" : underlyingType.Name);
            return null;
        }

        protected override Enum StoredToValue(TStored stored)
        {
            var type = EnumType;
            // Enum.ToObject accepts numbers that name no member, so a stored 7 comes back as an
            // unnamed value instead of failing; an unresolved type gives null.
            return type == null ? null : (Enum) Enum.ToObject(type, stored);
        }

        /// <summary>
        /// Convert.ChangeType reads the enum's numeric value, and because the underlying type
        /// matches TStored it fits; null stores 0.
        /// </summary>
        protected override TStored ValueToStored(Enum value) => value == null ? default : (TStored) Convert.ChangeType(value, typeof(TStored));

        /// <summary>
        /// With no default value, new rows store 0, which reads back as the member whose value is 0
        /// or as an unnamed 0.
        /// </summary>
        protected override TStored NewRowStoredValue() => DefaultValue == null ? default : ValueToStored(NewRowValue());

        /// <summary>
        /// Gives the member name, the comma-joined flag names, or the plain number for an undefined
        /// value, as Enum.ToString does.
        /// </summary>
        public override string ValueToString(Enum value) => value == null ? null : value.ToString();

        public override Enum ValueFromString(string value)
        {
            // Null or empty text gives the value for 0 rather than null, unless the type is
            // unresolved.
            if (string.IsNullOrEmpty(value)) return StoredToValue(default);
            var type = EnumType;
            if (type == null) throw new BGException("Enum type $ of field $ is not found", enumTypeName, FullName);
            // Enum.Parse takes member names, comma-separated names and plain numbers, and throws
            // on unknown names; matching is case-sensitive because the ignoreCase overload is not
            // used.
            return (Enum) Enum.Parse(type, value.Trim());
        }

        public override string ConfigToString() => enumTypeName;

        public override void ConfigFromString(string config)
        {
            enumTypeName = config;
            // The name is passed by ref, so a mapper's replacement overwrites it and the next save
            // writes the new name.
            enumType = BGFieldEnumA<TStored>.FindEnumType(ref enumTypeName);
        }

        /// <summary>
        /// With no name there are no bytes, and ConfigFromBytes treats a null array as nothing to
        /// load.
        /// </summary>
        public override byte[] ConfigToBytes() => enumTypeName == null ? null : global::System.Text.Encoding.UTF8.GetBytes(enumTypeName);

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null) return;
            // Only the segment's Offset and Count window is decoded, so the config may sit inside
            // a larger buffer.
            ConfigFromString(global::System.Text.Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
        }
    }

    /// <summary>
    /// Enum with int values
    /// </summary>
    [BGField.FieldDescriptor(Name = "enum", Folder = "Enum", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerEnum")]
    public class BGFieldEnum : BGFieldEnumA<int>
    {
        public BGFieldEnum(BGMetaEntity meta, string name, Type enumType) : base(meta, name, enumType)
        {
        }

        public BGFieldEnum(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The binary form is one raw int per value; ReadStored must read exactly what this writes.
        /// </summary>
        protected override void WriteStored(BGBinaryWriter writer, int value) => writer.AddInt(value);

        protected override int ReadStored(BGBinaryReader reader) => reader.ReadInt();
    }

    /// <summary>
    /// Enum with byte values
    /// </summary>
    [BGField.FieldDescriptor(Name = "enumByte", Folder = "Enum", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerEnumByte")]
    public class BGFieldEnumByte : BGFieldEnumA<byte>
    {
        public BGFieldEnumByte(BGMetaEntity meta, string name, Type enumType) : base(meta, name, enumType)
        {
        }

        public BGFieldEnumByte(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The byte writer path matches the byte underlying type that was checked when the type was
        /// set.
        /// </summary>
        protected override void WriteStored(BGBinaryWriter writer, byte value) => writer.AddByte(value);

        protected override byte ReadStored(BGBinaryReader reader) => reader.ReadByte();
    }

    /// <summary>
    /// Enum with short values
    /// </summary>
    [BGField.FieldDescriptor(Name = "enumShort", Folder = "Enum", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerEnumShort")]
    public class BGFieldEnumShort : BGFieldEnumA<short>
    {
        public BGFieldEnumShort(BGMetaEntity meta, string name, Type enumType) : base(meta, name, enumType)
        {
        }

        public BGFieldEnumShort(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The short writer and reader pair with the short underlying type.
        /// </summary>
        protected override void WriteStored(BGBinaryWriter writer, short value) => writer.AddShort(value);

        protected override short ReadStored(BGBinaryReader reader) => reader.ReadShort();
    }

    /// <summary>
    /// Base of enum list fields: stores the enums' integer values. Settings: enum type name and Mode.
    /// </summary>
    public abstract class BGFieldEnumListA<TStored> : BGFieldCachedA<List<Enum>, List<TStored>>, BGFieldEnumI where TStored : struct, IConvertible
    {
        private Type enumType;
        private string enumTypeName;

        public Type EnumType
        {
            get => enumType ?? (enumType = BGUtil.GetType(enumTypeName));
            set
            {
                var error = BGFieldEnumA<TStored>.GetErrorForEnumType(value, typeof(TStored));
                if (error != null) throw new BGException(error);
                enumType = value;
                enumTypeName = value.FullName;
                Repo.Events.FireStructureChange(this);
            }
        }

        public Type UnderlyingType => typeof(TStored);

        /// <summary>
        /// Editing mode
        /// </summary>
        public BGFieldEnumListModeEnum Mode { get; set; }

        protected BGFieldEnumListA(BGMetaEntity meta, string name, Type enumType) : base(meta, name)
        {
            // This uses the same check as the single-value field: the enum's underlying type must
            // equal TStored.
            var error = BGFieldEnumA<TStored>.GetErrorForEnumType(enumType, typeof(TStored));
            if (error != null)
            {
                Delete();
                throw new BGException(error);
            }

            this.enumType = enumType;
            enumTypeName = enumType.FullName;
        }

        protected BGFieldEnumListA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override List<Enum> StoredToValue(List<TStored> stored)
        {
            // Null stays null, but with the enum type unresolved the stored numbers are dropped:
            // [1, 2] becomes an empty list.
            if (stored == null) return null;
            var type = EnumType;
            var result = new List<Enum>(stored.Count);
            if (type == null) return result;
            foreach (var value in stored) result.Add((Enum) Enum.ToObject(type, value));
            return result;
        }

        protected override List<TStored> ValueToStored(List<Enum> value) =>
            value?.ConvertAll(e => (TStored) Convert.ChangeType(e, typeof(TStored)));

        /// <summary>
        /// New rows hold no list (null), not an empty one.
        /// </summary>
        protected override List<TStored> NewRowStoredValue() => null;

        /// <summary>
        /// Copies the list so the clone and the original can be edited separately.
        /// </summary>
        protected override List<TStored> CloneStoredValue(List<TStored> value) => value == null ? null : new List<TStored>(value);

        protected override bool StoredValuesAreEqual(List<TStored> value1, List<TStored> value2)
        {
            // Null equals only null; otherwise order and duplicates count, so [1, 2] and [2, 1]
            // differ and so do [1] and [1, 1].
            if (value1 == null || value2 == null) return value1 == value2;
            if (value1.Count != value2.Count) return false;
            var comparer = EqualityComparer<TStored>.Default;
            for (var i = 0; i < value1.Count; i++)
                if (!comparer.Equals(value1[i], value2[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// Names are joined with BGFieldCodec.JoinList, and ValueFromString splits them back with
        /// SplitList.
        /// </summary>
        public override string ValueToString(List<Enum> value) => value == null ? null : BGFieldCodec.JoinList(value.ConvertAll(e => e.ToString()));

        public override List<Enum> ValueFromString(string value)
        {
            // Null text gives a null list while empty text gives an empty list, keeping the two
            // cases apart.
            if (value == null) return null;
            var result = new List<Enum>();
            if (value.Length == 0) return result;
            var type = EnumType;
            if (type == null) throw new BGException("Enum type $ of field $ is not found", enumTypeName, FullName);
            foreach (var item in BGFieldCodec.SplitList(value)) result.Add((Enum) Enum.Parse(type, item.Trim()));
            return result;
        }

        /// <summary>
        /// Example: "Game.Kind|Flags"; with no type name it still writes "|Flags".
        /// </summary>
        public override string ConfigToString() => enumTypeName + "|" + Mode;

        public override void ConfigFromString(string config)
        {
            // Empty config changes nothing, a config without '|' sets only the type and keeps the
            // current Mode, and an unknown mode name makes Enum.Parse throw.
            if (string.IsNullOrEmpty(config)) return;
            var parts = config.Split('|');
            enumTypeName = parts[0];
            enumType = BGFieldEnumA<TStored>.FindEnumType(ref enumTypeName);
            if (parts.Length > 1) Mode = (BGFieldEnumListModeEnum) Enum.Parse(typeof(BGFieldEnumListModeEnum), parts[1]);
        }

        /// <summary>
        /// Unlike the single-value field this is never null, since the string always contains the
        /// '|' part.
        /// </summary>
        public override byte[] ConfigToBytes() => global::System.Text.Encoding.UTF8.GetBytes(ConfigToString());

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null) return;
            ConfigFromString(global::System.Text.Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
        }
    }

    /// <summary>
    /// List of enums with int values
    /// </summary>
    [BGField.FieldDescriptor(Name = "enumList", Folder = "Enum", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerEnumList")]
    public class BGFieldEnumList : BGFieldEnumListA<int>
    {
        public BGFieldEnumList(BGMetaEntity meta, string name, Type enumType) : base(meta, name, enumType)
        {
        }

        public BGFieldEnumList(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Writes the list through AddArray with one AddInt per element; ReadArray with ReadInt
        /// reads it back in the same order.
        /// </summary>
        protected override void WriteStored(BGBinaryWriter writer, List<int> value) => writer.AddArray(value, writer.AddInt);

        protected override List<int> ReadStored(BGBinaryReader reader) => reader.ReadArray(reader.ReadInt);
    }
}
