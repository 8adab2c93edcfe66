/*
 * Converts the value types used by built-in fields to and from text and binary. Numbers use the
 * invariant culture, floats and doubles are printed with round-trip format, and each parser trims
 * its input first. Engine structs are flattened to float arrays by ToFloats and rebuilt by the
 * matching ToX methods, so their text form is Join and Split over those arrays and their binary
 * form is Write and ReadFloats. The component order in each ToFloats must match the index order in
 * its ToX. Lists of strings use the escaped '|' form of JoinList and SplitList.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Binary and string forms of the value types used by the built-in field types.
    /// String forms use the invariant culture; vectors, colors etc. are comma-separated numbers.
    /// </summary>
    public static class BGFieldCodec
    {
        /// <summary>
        /// The invariant culture always uses '.' as the decimal point, which keeps ',' free as the
        /// number separator; a culture that prints 1.5 as "1,5" would break Split.
        /// </summary>
        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// The "R" round-trip format prints enough digits for parsing to give back the same float.
        /// </summary>
        public static string ToString(float value) => value.ToString("R", Culture);
        public static string ToString(double value) => value.ToString("R", Culture);
        public static string ToString(int value) => value.ToString(Culture);
        public static string ToString(long value) => value.ToString(Culture);
        public static string ToString(decimal value) => value.ToString(Culture);
        /// <summary>
        /// Lowercase literals are used instead of bool.ToString, which gives "True" and "False".
        /// </summary>
        public static string ToString(bool value) => value ? "true" : "false";

        /// <summary>
        /// Trimming lets Split's pieces such as " 2" from "1, 2" parse.
        /// </summary>
        public static float ParseFloat(string value) => float.Parse(value.Trim(), NumberStyles.Float, Culture);
        public static double ParseDouble(string value) => double.Parse(value.Trim(), NumberStyles.Float, Culture);
        public static int ParseInt(string value) => int.Parse(value.Trim(), NumberStyles.Integer, Culture);
        public static long ParseLong(string value) => long.Parse(value.Trim(), NumberStyles.Integer, Culture);
        public static decimal ParseDecimal(string value) => decimal.Parse(value.Trim(), NumberStyles.Number, Culture);

        public static bool ParseBool(string value)
        {
            var trimmed = value.Trim();
            // Besides "1" and "0", bool.Parse accepts "true" and "false" in any case; any other
            // text throws a FormatException.
            if (trimmed == "1") return true;
            if (trimmed == "0") return false;
            return bool.Parse(trimmed);
        }

        /// <summary>
        /// Guid.Parse accepts the standard Guid formats and throws on anything else.
        /// </summary>
        public static Guid ParseGuid(string value) => Guid.Parse(value.Trim());

        //================================================================================================
        //                                              Floats
        //================================================================================================
        public static string Join(params float[] values)
        {
            // Commas go only between values. For example, (1, 2.5) becomes "1,2.5".
            var builder = new StringBuilder();
            for (var i = 0; i < values.Length; i++)
            {
                if (i > 0) builder.Append(',');
                builder.Append(ToString(values[i]));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Exactly count comma-separated numbers
        /// </summary>
        public static float[] Split(string value, int count)
        {
            // Splits on every comma, so the part count must equal count exactly. For example,
            // "1,2" for a 3-float struct throws, and "" is one empty part that then fails in
            // ParseFloat.
            var parts = value.Split(',');
            if (parts.Length != count) throw new BGException("Can not parse value [$]: $ comma-separated numbers are expected", value, count);
            var result = new float[count];
            for (var i = 0; i < count; i++) result[i] = ParseFloat(parts[i]);
            return result;
        }

        /// <summary>
        /// No count is written, only the floats in order, so the reader has to know how many to
        /// read.
        /// </summary>
        public static void Write(BGBinaryWriter writer, params float[] values)
        {
            foreach (var value in values) writer.AddFloat(value);
        }

        public static float[] ReadFloats(BGBinaryReader reader, int count)
        {
            // Reads exactly count floats, so count must match what Write wrote for the same type.
            var result = new float[count];
            for (var i = 0; i < count; i++) result[i] = reader.ReadFloat();
            return result;
        }

        //================================================================================================
        //                                              Engine structs
        //================================================================================================
        public static float[] ToFloats(Vector2 v) => new[] {v.x, v.y};
        /// <summary>
        /// Component order here is the contract with ToVector3 and the other ToX methods below.
        /// </summary>
        public static float[] ToFloats(Vector3 v) => new[] {v.x, v.y, v.z};
        public static float[] ToFloats(Vector4 v) => new[] {v.x, v.y, v.z, v.w};
        public static float[] ToFloats(Quaternion v) => new[] {v.x, v.y, v.z, v.w};
        public static float[] ToFloats(Color v) => new[] {v.r, v.g, v.b, v.a};
        public static float[] ToFloats(Rect v) => new[] {v.x, v.y, v.width, v.height};
        /// <summary>
        /// Bounds is stored as center then size, which are exactly the Bounds constructor's
        /// arguments in ToBounds.
        /// </summary>
        public static float[] ToFloats(Bounds v) => new[] {v.center.x, v.center.y, v.center.z, v.size.x, v.size.y, v.size.z};
        /// <summary>
        /// Ray is stored as origin then direction, six floats in all.
        /// </summary>
        public static float[] ToFloats(Ray v) => new[] {v.origin.x, v.origin.y, v.origin.z, v.direction.x, v.direction.y, v.direction.z};
        public static float[] ToFloats(Ray2D v) => new[] {v.origin.x, v.origin.y, v.direction.x, v.direction.y};

        /// <summary>
        /// Each ToX indexes the array by position, so a shorter array throws
        /// IndexOutOfRangeException; Split with the right count always gives a long enough array.
        /// </summary>
        public static Vector2 ToVector2(float[] f) => new Vector2(f[0], f[1]);
        public static Vector3 ToVector3(float[] f) => new Vector3(f[0], f[1], f[2]);
        public static Vector4 ToVector4(float[] f) => new Vector4(f[0], f[1], f[2], f[3]);
        public static Quaternion ToQuaternion(float[] f) => new Quaternion(f[0], f[1], f[2], f[3]);
        public static Color ToColor(float[] f) => new Color(f[0], f[1], f[2], f[3]);
        public static Rect ToRect(float[] f) => new Rect(f[0], f[1], f[2], f[3]);
        public static Bounds ToBounds(float[] f) => new Bounds(new Vector3(f[0], f[1], f[2]), new Vector3(f[3], f[4], f[5]));
        public static Ray ToRay(float[] f) => new Ray(new Vector3(f[0], f[1], f[2]), new Vector3(f[3], f[4], f[5]));
        public static Ray2D ToRay2D(float[] f) => new Ray2D(new Vector2(f[0], f[1]), new Vector2(f[2], f[3]));

        //================================================================================================
        //                                              Lists
        //================================================================================================
        /// <summary>
        /// List string form: items separated by '|', with '|' and '\' inside items escaped by '\'. Null items are not supported.
        /// </summary>
        public static string JoinList(List<string> items)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < items.Count; i++)
            {
                if (i > 0) builder.Append('|');
                // A null item is written as an empty string.
                var item = items[i] ?? "";
                foreach (var c in item)
                {
                    // Each '|' or '\' inside an item gets a preceding '\'. For example, items
                    // ["a|b", "c"] give "a\|b|c".
                    if (c == '|' || c == '\\') builder.Append('\\');
                    builder.Append(c);
                }
            }

            // An empty list and a list holding one empty item both give "", which is why list
            // fields treat "" as an empty list before calling SplitList.
            return builder.ToString();
        }

        public static List<string> SplitList(string value)
        {
            var result = new List<string>();
            // Null text gives an empty list instead of throwing.
            if (value == null) return result;
            var builder = new StringBuilder();
            var escaped = false;
            foreach (var c in value)
            {
                // The character after a '\' is taken literally, so "a\|b|c" gives ["a|b", "c"]; a
                // lone '\' at the end is dropped.
                if (escaped)
                {
                    builder.Append(c);
                    escaped = false;
                }
                else if (c == '\\') escaped = true;
                else if (c == '|')
                {
                    result.Add(builder.ToString());
                    builder.Clear();
                }
                else builder.Append(c);
            }

            // The last item is always added, so any non-null text gives at least one item: ""
            // gives [""] and "a|" gives ["a", ""].
            result.Add(builder.ToString());
            return result;
        }
    }
}
