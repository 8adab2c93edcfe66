/*
 * Describes the types that calc graph values can have. Each code gives a saved number, a .NET
 * type, a default value, a string form used for saving, and a conversion for values that come in
 * from ports. Plain codes derive from the generic base. The Enum and EntityRuntime codes carry
 * settings, which are saved by ConfigToString and restored by ConfigFromString. Codes for database
 * objects save ids joined by '|' and look the objects up in a BGRepo on load, giving null when
 * there is no repo. The registry keeps one shared instance per code and makes a new instance
 * whenever settings are given, so the shared instances stay without settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Type of a calc graph value (port, variable, result). Each code has a number (TypeCode) that is
    /// saved with the graph and picks the variable editor.
    /// </summary>
    public abstract class BGCalcTypeCode
    {
        /// <summary>
        /// Saved number of the code
        /// </summary>
        public abstract int TypeCode { get; }

        /// <summary>
        /// Display name (menus, port names)
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Name shown in the variables table (codes with settings add them)
        /// </summary>
        public virtual string TypeTitle => Name;

        /// <summary>
        /// .NET type of the values
        /// </summary>
        public abstract Type Type { get; }

        /// <summary>
        /// Can a value of this code be edited (input default values, variables)?
        /// </summary>
        public virtual bool SupportDefaultValue => true;

        /// <summary>
        /// Value used when nothing is set
        /// </summary>
        public virtual object DefaultValue => Type.IsValueType && Type != typeof(void) ? Activator.CreateInstance(Type) : null;

        /// <summary>
        /// Settings of the code (enum type, table) as a string; null if none
        /// </summary>
        public virtual string ConfigToString() => null;

        /// <summary>
        /// Does nothing by default. Codes with settings override it, and the registry calls it only
        /// on a newly made instance.
        /// </summary>
        public virtual void ConfigFromString(string config, BGRepo repo)
        {
        }

        /// <summary>
        /// String form of a value (for saving)
        /// </summary>
        public virtual string ValueToString(object value) => value == null ? null : global::System.Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Value from its string form; objects of the database are looked up in the repo
        /// </summary>
        public virtual object ValueFromString(string value, BGRepo repo) => string.IsNullOrEmpty(value) ? DefaultValue : global::System.Convert.ChangeType(value, Type, CultureInfo.InvariantCulture);

        /// <summary>
        /// Converts a value coming from a port to this code's type (null gives the default value)
        /// </summary>
        public virtual object Convert(object value)
        {
            // A null value gives the code's default, for example 0 for Int.
            if (value == null) return DefaultValue;
            if (Type.IsInstanceOfType(value)) return value;
            // IConvertible values go through Convert.ChangeType. For example a float 2.7 sent to
            // an Int input gives 3, and 2.5 gives 2 because it rounds to even. A value outside the
            // target range, such as 300 for Byte, throws.
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(Type)) return global::System.Convert.ChangeType(value, Type, CultureInfo.InvariantCulture);
            throw new BGException("Can not convert value [$] of type $ to $", value, value.GetType().Name, Name);
        }

        /// <summary>
        /// Two codes are equal when both the number and the settings match, for example two
        /// EntityRuntime codes for the same table. The hash code uses only the number, which stays
        /// consistent with this.
        /// </summary>
        public override bool Equals(object obj) => obj is BGCalcTypeCode other && other.TypeCode == TypeCode && other.ConfigToString() == ConfigToString();

        public override int GetHashCode() => TypeCode;

        public override string ToString() => TypeTitle;

        //------------------------------- helpers for string forms
        protected static string F(float value) => value.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>
        /// Reads up to count comma-separated floats in invariant culture; missing parts stay 0 and
        /// extra parts are ignored. Example: "1,2" with count 3 gives 1, 2, 0. Text that is not a
        /// number throws.
        /// </summary>
        protected static float[] Floats(string value, int count)
        {
            var result = new float[count];
            if (string.IsNullOrEmpty(value)) return result;
            var parts = value.Split(',');
            for (var i = 0; i < count && i < parts.Length; i++) result[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        /// Splits a saved database reference into its ids; returns null for an empty string.
        /// </summary>
        protected static string[] Ids(string value) => string.IsNullOrEmpty(value) ? null : value.Split('|');
    }

    /// <summary>
    /// A code whose values are plain .NET values
    /// </summary>
    public abstract class BGCalcTypeCodeA<T> : BGCalcTypeCode
    {
        public override Type Type => typeof(T);
    }

    /// <summary>
    /// Marks the ports that carry control flow. It has no value, so there is no default, and
    /// Convert passes anything through.
    /// </summary>
    public class BGCalcTypeCodeControl : BGCalcTypeCode
    {
        public override int TypeCode => 1;
        public override string Name => "Control";
        public override Type Type => typeof(void);
        public override bool SupportDefaultValue => false;
        public override object DefaultValue => null;
        public override object Convert(object value) => value;
    }

    /// <summary>
    /// Accepts any value unchanged. Loading returns the saved string as is, and inputs of this code
    /// have no default value of their own.
    /// </summary>
    public class BGCalcTypeCodeObject : BGCalcTypeCodeA<object>
    {
        public override int TypeCode => 10;
        public override string Name => "Object";
        public override bool SupportDefaultValue => false;
        public override object Convert(object value) => value;
        public override object ValueFromString(string value, BGRepo repo) => value;
    }

    public class BGCalcTypeCodeBool : BGCalcTypeCodeA<bool>
    {
        public override int TypeCode => 2;
        public override string Name => "Bool";
    }

    public class BGCalcTypeCodeString : BGCalcTypeCodeA<string>
    {
        public override int TypeCode => 3;
        public override string Name => "String";
        public override object ValueFromString(string value, BGRepo repo) => value;
        /// <summary>
        /// Any value becomes its invariant-culture string, for example 1.5f gives "1.5"; null stays
        /// null.
        /// </summary>
        public override object Convert(object value) => value == null ? null : value as string ?? global::System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public class BGCalcTypeCodeInt : BGCalcTypeCodeA<int>
    {
        public override int TypeCode => 4;
        public override string Name => "Int";
    }

    public class BGCalcTypeCodeFloat : BGCalcTypeCodeA<float>
    {
        public override int TypeCode => 5;
        public override string Name => "Float";
        /// <summary>
        /// The "R" format writes a float so that parsing it back gives the same value.
        /// </summary>
        public override string ValueToString(object value) => value == null ? null : F((float) value);
    }

    public class BGCalcTypeCodeBGId : BGCalcTypeCodeA<BGId>
    {
        public override int TypeCode => 6;
        public override string Name => "BGId";
        /// <summary>
        /// An empty string gives BGId.Empty rather than failing to parse.
        /// </summary>
        public override object ValueFromString(string value, BGRepo repo) => string.IsNullOrEmpty(value) ? BGId.Empty : BGId.Parse(value);

        public override object Convert(object value)
        {
            // Strings coming from ports are parsed as ids; every other value uses the base
            // conversion.
            if (value is string s) return BGId.Parse(s);
            return base.Convert(value);
        }
    }

    public class BGCalcTypeCodeByte : BGCalcTypeCodeA<byte>
    {
        public override int TypeCode => 17;
        public override string Name => "Byte";
    }

    public class BGCalcTypeCodeShort : BGCalcTypeCodeA<short>
    {
        public override int TypeCode => 18;
        public override string Name => "Short";
    }

    public class BGCalcTypeCodeSByte : BGCalcTypeCodeA<sbyte>
    {
        public override int TypeCode => 19;
        public override string Name => "SByte";
    }

    public class BGCalcTypeCodeUShort : BGCalcTypeCodeA<ushort>
    {
        public override int TypeCode => 20;
        public override string Name => "UShort";
    }

    public class BGCalcTypeCodeVector2 : BGCalcTypeCodeA<Vector2>
    {
        public override int TypeCode => 21;
        public override string Name => "Vector2";

        public override string ValueToString(object value)
        {
            if (value == null) return null;
            var v = (Vector2) value;
            return F(v.x) + "," + F(v.y);
        }

        public override object ValueFromString(string value, BGRepo repo)
        {
            // An empty string gives the zero vector, because Floats leaves every part at 0.
            var f = Floats(value, 2);
            return new Vector2(f[0], f[1]);
        }
    }

    public class BGCalcTypeCodeVector3 : BGCalcTypeCodeA<Vector3>
    {
        public override int TypeCode => 22;
        public override string Name => "Vector3";

        public override string ValueToString(object value)
        {
            if (value == null) return null;
            var v = (Vector3) value;
            return F(v.x) + "," + F(v.y) + "," + F(v.z);
        }

        public override object ValueFromString(string value, BGRepo repo)
        {
            var f = Floats(value, 3);
            return new Vector3(f[0], f[1], f[2]);
        }
    }

    public class BGCalcTypeCodeVector4 : BGCalcTypeCodeA<Vector4>
    {
        public override int TypeCode => 23;
        public override string Name => "Vector4";

        public override string ValueToString(object value)
        {
            if (value == null) return null;
            var v = (Vector4) value;
            return F(v.x) + "," + F(v.y) + "," + F(v.z) + "," + F(v.w);
        }

        public override object ValueFromString(string value, BGRepo repo)
        {
            var f = Floats(value, 4);
            return new Vector4(f[0], f[1], f[2], f[3]);
        }
    }

    public class BGCalcTypeCodeColor : BGCalcTypeCodeA<Color>
    {
        public override int TypeCode => 27;
        public override string Name => "Color";

        public override string ValueToString(object value)
        {
            if (value == null) return null;
            var v = (Color) value;
            return F(v.r) + "," + F(v.g) + "," + F(v.b) + "," + F(v.a);
        }

        public override object ValueFromString(string value, BGRepo repo)
        {
            var f = Floats(value, 4);
            return new Color(f[0], f[1], f[2], f[3]);
        }
    }

    /// <summary>
    /// How a row-based unit finds its row (or a source-based unit its object)
    /// </summary>
    public enum BGCalcUnitSourceEnum
    {
        Entity,
        Index,
        Id,
        Name
    }

    public class BGCalcTypeCodeSource : BGCalcTypeCodeA<BGCalcUnitSourceEnum>
    {
        public override int TypeCode => 9;
        public override string Name => "Source";
        /// <summary>
        /// Saved by the enum member name. An empty string gives Entity, and an unknown name throws.
        /// </summary>
        public override string ValueToString(object value) => value?.ToString();
        public override object ValueFromString(string value, BGRepo repo) => string.IsNullOrEmpty(value) ? BGCalcUnitSourceEnum.Entity : Enum.Parse(typeof(BGCalcUnitSourceEnum), value);
    }

    /// <summary>
    /// Values of an enum type given by the code's settings
    /// </summary>
    public class BGCalcTypeCodeEnum : BGCalcTypeCode
    {
        /// <summary>
        /// Null on the shared registry instance; set by the constructor or by ConfigFromString.
        /// </summary>
        private Type enumType;

        public Type EnumType => enumType;

        public BGCalcTypeCodeEnum()
        {
        }

        public BGCalcTypeCodeEnum(Type enumType)
        {
            this.enumType = enumType;
        }

        public override int TypeCode => 7;
        public override string Name => "Enum";
        public override string TypeTitle => enumType == null ? Name : Name + " [" + enumType.Name + "]";
        /// <summary>
        /// Falls back to typeof(Enum) when no enum type is set, so the code still has a type.
        /// </summary>
        public override Type Type => enumType ?? typeof(Enum);

        public override object DefaultValue
        {
            get
            {
                if (enumType == null) return null;
                var values = Enum.GetValues(enumType);
                // The first value returned by Enum.GetValues, or null for an enum with no members.
                return values.Length == 0 ? null : values.GetValue(0);
            }
        }

        public override string ConfigToString() => enumType?.FullName;

        /// <summary>
        /// A name that does not resolve leaves enumType null, and the code then behaves as one
        /// without settings.
        /// </summary>
        public override void ConfigFromString(string config, BGRepo repo) => enumType = BGUtil.GetType(config);

        public override string ValueToString(object value) => value?.ToString();

        public override object ValueFromString(string value, BGRepo repo)
        {
            if (enumType == null || string.IsNullOrEmpty(value)) return DefaultValue;
            return Enum.Parse(enumType, value);
        }

        /// <summary>
        /// A string is parsed by member name and any other value goes through Enum.ToObject, so an
        /// int 1 gives the member whose value is 1. Values that already have the right type, and
        /// all values when no enum type is set, pass through, and null gives the default.
        /// </summary>
        public override object Convert(object value)
        {
            if (enumType != null && value != null && !enumType.IsInstanceOfType(value))
            {
                if (value is string s) return Enum.Parse(enumType, s);
                return Enum.ToObject(enumType, value);
            }

            return value ?? DefaultValue;
        }
    }

    /// <summary>
    /// A table (BGMetaEntity), saved by its id
    /// </summary>
    public class BGCalcTypeCodeMeta : BGCalcTypeCodeA<BGMetaEntity>
    {
        public override int TypeCode => 12;
        public override string Name => "Meta";
        /// <summary>
        /// Saved as the table's id string.
        /// </summary>
        public override string ValueToString(object value) => ((BGMetaEntity) value)?.Id.ToString();
        /// <summary>
        /// An empty string, a missing repo or an unknown id gives null.
        /// </summary>
        public override object ValueFromString(string value, BGRepo repo) => string.IsNullOrEmpty(value) || repo == null ? null : repo.GetMeta(BGId.Parse(value));
    }

    /// <summary>
    /// A field, saved as "tableId|fieldId"
    /// </summary>
    public class BGCalcTypeCodeField : BGCalcTypeCodeA<BGField>
    {
        public override int TypeCode => 14;
        public override string Name => "Field";

        public override string ValueToString(object value)
        {
            var field = (BGField) value;
            return field == null ? null : field.MetaId + "|" + field.Id;
        }

        public override object ValueFromString(string value, BGRepo repo)
        {
            var ids = Ids(value);
            if (ids == null || ids.Length < 2 || repo == null) return null;
            // Gives null when the table or the field is not found.
            return repo.GetMeta(BGId.Parse(ids[0]))?.GetField(BGId.Parse(ids[1]), false);
        }
    }

    /// <summary>
    /// A row of any table, saved as "tableId|rowId"
    /// </summary>
    public class BGCalcTypeCodeEntity : BGCalcTypeCodeA<BGEntity>
    {
        public override int TypeCode => 15;
        public override string Name => "Entity";

        public override string ValueToString(object value)
        {
            var entity = (BGEntity) value;
            return entity == null ? null : entity.MetaId + "|" + entity.Id;
        }

        public override object ValueFromString(string value, BGRepo repo)
        {
            var ids = Ids(value);
            if (ids == null || ids.Length < 2 || repo == null) return null;
            // Gives null when the table or the row is not found.
            return repo.GetMeta(BGId.Parse(ids[0]))?.GetEntity(BGId.Parse(ids[1]));
        }
    }

    /// <summary>
    /// A row of one table (given by the code's settings: the table id)
    /// </summary>
    public class BGCalcTypeCodeEntityRuntime : BGCalcTypeCodeEntity
    {
        /// <summary>
        /// metaId is kept even when the table cannot be found, so the config is saved again
        /// unchanged. meta is null in that case.
        /// </summary>
        private BGMetaEntity meta;
        private BGId metaId;

        public BGMetaEntity Meta => meta;

        public BGCalcTypeCodeEntityRuntime()
        {
        }

        public BGCalcTypeCodeEntityRuntime(BGMetaEntity meta)
        {
            this.meta = meta;
            metaId = meta?.Id ?? BGId.Empty;
        }

        public override int TypeCode => 8;
        public override string Name => "EntityRuntime";
        public override string TypeTitle => meta == null ? "Entity" : "Entity [" + meta.Name + "]";
        public override string ConfigToString() => metaId.IsEmpty ? null : metaId.ToString();

        public override void ConfigFromString(string config, BGRepo repo)
        {
            metaId = string.IsNullOrEmpty(config) ? BGId.Empty : BGId.Parse(config);
            // The table is looked up only when a repo is given; without one, meta stays null.
            meta = metaId.IsEmpty || repo == null ? null : repo.GetMeta(metaId);
        }

        public override object Convert(object value)
        {
            // After the base conversion, a row from another table throws. When meta is null, a row
            // of any table is accepted.
            var entity = (BGEntity) base.Convert(value);
            if (entity != null && meta != null && entity.MetaId != meta.Id)
                throw new BGException("Row $ is not a row of the table $", entity.FullName, meta.Name);
            return entity;
        }
    }

    /// <summary>
    /// A cell (field + row), saved as "tableId|fieldId|rowId"
    /// </summary>
    public class BGCalcTypeCodeCell : BGCalcTypeCodeA<BGCalcCell>
    {
        public override int TypeCode => 16;
        public override string Name => "Cell";

        public override string ValueToString(object value)
        {
            var cell = (BGCalcCell) value;
            // Example form: the table id, the field id and the row id, joined by '|'.
            return cell == null ? null : cell.Field.MetaId + "|" + cell.Field.Id + "|" + cell.Entity.Id;
        }

        public override object ValueFromString(string value, BGRepo repo)
        {
            var ids = Ids(value);
            if (ids == null || ids.Length < 3 || repo == null) return null;
            var meta = repo.GetMeta(BGId.Parse(ids[0]));
            var field = meta?.GetField(BGId.Parse(ids[1]), false);
            var entity = meta?.GetEntity(BGId.Parse(ids[2]));
            // Gives null unless both the field and the row are found in the same table.
            return field == null || entity == null ? null : new BGCalcCell(field, entity);
        }
    }

    /// <summary>
    /// A cell of the database: a field and a row of its table
    /// </summary>
    public class BGCalcCell
    {
        public readonly BGField Field;
        public readonly BGEntity Entity;

        public BGCalcCell(BGField field, BGEntity entity)
        {
            Field = field ?? throw new BGException("Cell field can not be null");
            Entity = entity ?? throw new BGException("Cell entity can not be null");
            // Field and row must come from the same table, which keeps Value pointing at a real
            // cell.
            if (entity.MetaId != field.MetaId) throw new BGException("Row $ is not a row of the field's table $", entity.FullName, field.MetaName);
        }

        public object Value
        {
            // Reads and writes through the row's Index at the time of access, not a stored
            // position.
            get => Field.GetValue(Entity.Index);
            set => Field.SetValue(Entity.Index, value);
        }

        /// <summary>
        /// Two cells are equal when they have the same field and the same row; the hash code
        /// combines both ids.
        /// </summary>
        public override bool Equals(object obj) => obj is BGCalcCell other && other.Field == Field && other.Entity == Entity;

        public override int GetHashCode() => Field.Id.GetHashCode() ^ Entity.Id.GetHashCode();

        public override string ToString() => Field.FullName + "[" + Entity.FullName + "]";
    }

    /// <summary>
    /// All type codes: shared instances of the plain codes and lookup by number
    /// </summary>
    public static class BGCalcTypeCodeRegistry
    {
        /// <summary>
        /// Shared instances used by ports and returned by the registry when no settings are given.
        /// They must not be given settings.
        /// </summary>
        public static readonly BGCalcTypeCode Control = new BGCalcTypeCodeControl();
        public static readonly BGCalcTypeCode Object = new BGCalcTypeCodeObject();
        public static readonly BGCalcTypeCode Bool = new BGCalcTypeCodeBool();
        public static readonly BGCalcTypeCode String = new BGCalcTypeCodeString();
        public static readonly BGCalcTypeCode Int = new BGCalcTypeCodeInt();
        public static readonly BGCalcTypeCode Float = new BGCalcTypeCodeFloat();
        public static readonly BGCalcTypeCode BGId = new BGCalcTypeCodeBGId();
        public static readonly BGCalcTypeCode Byte = new BGCalcTypeCodeByte();
        public static readonly BGCalcTypeCode Short = new BGCalcTypeCodeShort();
        public static readonly BGCalcTypeCode SByte = new BGCalcTypeCodeSByte();
        public static readonly BGCalcTypeCode UShort = new BGCalcTypeCodeUShort();
        public static readonly BGCalcTypeCode Vector2 = new BGCalcTypeCodeVector2();
        public static readonly BGCalcTypeCode Vector3 = new BGCalcTypeCodeVector3();
        public static readonly BGCalcTypeCode Vector4 = new BGCalcTypeCodeVector4();
        public static readonly BGCalcTypeCode Color = new BGCalcTypeCodeColor();
        public static readonly BGCalcTypeCode Source = new BGCalcTypeCodeSource();
        public static readonly BGCalcTypeCode Meta = new BGCalcTypeCodeMeta();
        public static readonly BGCalcTypeCode Field = new BGCalcTypeCodeField();
        public static readonly BGCalcTypeCode Entity = new BGCalcTypeCodeEntity();
        public static readonly BGCalcTypeCode Cell = new BGCalcTypeCodeCell();
        public static readonly BGCalcTypeCode EntityRuntime = new BGCalcTypeCodeEntityRuntime();
        public static readonly BGCalcTypeCode Enum = new BGCalcTypeCodeEnum();

        /// <summary>
        /// Lookup goes through this list, and every number in it appears once. EntityRuntime has
        /// its own number, 8, even though it derives from Entity, which is 15.
        /// </summary>
        private static readonly List<BGCalcTypeCode> all = new List<BGCalcTypeCode>
        {
            Bool, String, Int, Float, BGId, Enum, EntityRuntime, Source, Object, Meta, Field, Entity, Cell, Byte, Short, SByte, UShort, Vector2, Vector3, Vector4, Color, Control
        };

        /// <summary>
        /// All codes (the codes with settings as instances without settings)
        /// </summary>
        public static List<BGCalcTypeCode> TypeCodes => new List<BGCalcTypeCode>(all);

        /// <summary>
        /// The code with the given number (null if unknown)
        /// </summary>
        public static BGCalcTypeCode Get(int typeCode)
        {
            foreach (var code in all)
                if (code.TypeCode == typeCode)
                    return code;
            return null;
        }

        /// <summary>
        /// The code with the given number and settings (a new instance for codes with settings)
        /// </summary>
        public static BGCalcTypeCode Get(int typeCode, string config, BGRepo repo)
        {
            var code = Get(typeCode);
            if (code == null) throw new BGException("Unknown calc type code $", typeCode);
            // With no settings the shared instance is returned; otherwise a new one is made.
            if (string.IsNullOrEmpty(config)) return code;
            // Needs a parameterless constructor, which both codes with settings have. Example:
            // Get(7, "System.DayOfWeek", null) gives a new Enum code for DayOfWeek.
            var result = (BGCalcTypeCode) Activator.CreateInstance(code.GetType());
            result.ConfigFromString(config, repo);
            return result;
        }
    }
}
