/*
 * Defines Unity value fields (animation curves, gradients, byte arrays) that keep one value per
 * row, copy and compare it, write and read it in a binary form, and convert it to and from a
 * string form. BGFieldAnimationCurveA holds all curve logic; its two subclasses differ only in
 * StoresWeights, which switches both the binary and the string layout per key. Each binary Write
 * starts with a presence flag and Read must consume values in exactly the order Write produced
 * them. The string forms build items and join them with BGFieldCodec.JoinList, and parsing splits
 * them back with SplitList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of AnimationCurve fields. String form: "preWrapMode,postWrapMode" then one item a key
    /// ("time,value,inTangent,outTangent" and, if weights are stored, ",inWeight,outWeight,weightedMode"),
    /// joined by BGFieldCodec.JoinList.
    /// </summary>
    public abstract class BGFieldAnimationCurveA : BGFieldStoredA<AnimationCurve>
    {
        /// <summary>
        /// Are the keys' weights stored (engines before 2018 had no key weights)?
        /// </summary>
        protected abstract bool StoresWeights { get; }

        protected BGFieldAnimationCurveA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldAnimationCurveA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The copy gets its own curve built from the source keys; the wrap modes are assigned
        /// afterwards because the constructor takes only keys.
        /// </summary>
        public override AnimationCurve CloneValue(AnimationCurve value) =>
            value == null ? null : new AnimationCurve(value.keys) {preWrapMode = value.preWrapMode, postWrapMode = value.postWrapMode};

        public override bool ValuesAreEqual(AnimationCurve value1, AnimationCurve value2)
        {
            // Two nulls are equal and a null never equals a non-null curve.
            if (value1 == null || value2 == null) return value1 == null && value2 == null;
            // Wrap modes are compared explicitly as well as through Equals.
            return value1.Equals(value2) && value1.preWrapMode == value2.preWrapMode && value1.postWrapMode == value2.postWrapMode;
        }

        protected override void Write(BGBinaryWriter writer, AnimationCurve value)
        {
            // The presence flag comes first so Read can return null after one bool; nothing else
            // is written for a null curve.
            writer.AddBool(value != null);
            if (value == null) return;
            writer.AddInt((int) value.preWrapMode);
            writer.AddInt((int) value.postWrapMode);
            var keys = value.keys;
            // The key count precedes the keys so Read can size its array; a curve with two
            // weighted keys writes one bool, three ints, then per key six floats and one int.
            writer.AddInt(keys.Length);
            foreach (var key in keys)
            {
                writer.AddFloat(key.time);
                writer.AddFloat(key.value);
                writer.AddFloat(key.inTangent);
                writer.AddFloat(key.outTangent);
                // Write and Read must use the same StoresWeights value, since the per key length
                // differs by two floats and one int.
                if (!StoresWeights) continue;
                writer.AddFloat(key.inWeight);
                writer.AddFloat(key.outWeight);
                writer.AddInt((int) key.weightedMode);
            }
        }

        protected override AnimationCurve Read(BGBinaryReader reader)
        {
            if (!reader.ReadBool()) return null;
            var preWrapMode = (WrapMode) reader.ReadInt();
            var postWrapMode = (WrapMode) reader.ReadInt();
            // A stored count of zero gives a curve with no keys.
            var keys = new Keyframe[reader.ReadInt()];
            for (var i = 0; i < keys.Length; i++)
            {
                // C# evaluates the arguments left to right, so the four reads map to time, value,
                // inTangent and outTangent in the order Write used.
                var key = new Keyframe(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
                if (StoresWeights)
                {
                    key.inWeight = reader.ReadFloat();
                    key.outWeight = reader.ReadFloat();
                    key.weightedMode = (WeightedMode) reader.ReadInt();
                }

                keys[i] = key;
            }

            return new AnimationCurve(keys) {preWrapMode = preWrapMode, postWrapMode = postWrapMode};
        }

        public override string ValueToString(AnimationCurve value)
        {
            if (value == null) return null;
            // The first item always holds the two wrap modes as ints, so a curve with three keys
            // yields four items.
            var items = new List<string> {BGFieldCodec.ToString((int) value.preWrapMode) + "," + BGFieldCodec.ToString((int) value.postWrapMode)};
            foreach (var key in value.keys)
            {
                var item = BGFieldCodec.Join(key.time, key.value, key.inTangent, key.outTangent);
                // A weighted item has seven comma separated parts, the count ValueFromString
                // checks before reading weights.
                if (StoresWeights) item += "," + BGFieldCodec.Join(key.inWeight, key.outWeight) + "," + BGFieldCodec.ToString((int) key.weightedMode);
                items.Add(item);
            }

            return BGFieldCodec.JoinList(items);
        }

        public override AnimationCurve ValueFromString(string value)
        {
            // Null and empty strings both read as a null curve, matching the null that
            // ValueToString returns.
            if (string.IsNullOrEmpty(value)) return null;
            var items = BGFieldCodec.SplitList(value);
            // The first item must hold exactly two parts, pre and post wrap mode.
            var modes = items[0].Split(',');
            if (modes.Length != 2) throw new BGException("Can not parse curve value [$] of field $: wrap modes are expected first", value, FullName);
            // One key per item after the modes item; a string with only the modes gives an empty
            // curve.
            var keys = new Keyframe[items.Count - 1];
            for (var i = 1; i < items.Count; i++)
            {
                var parts = items[i].Split(',');
                // Parts beyond the fourth are ignored when weights are not stored, so a weighted
                // string still loads its times, values and tangents there.
                if (parts.Length < 4) throw new BGException("Can not parse curve key [$] of field $", items[i], FullName);
                var key = new Keyframe(BGFieldCodec.ParseFloat(parts[0]), BGFieldCodec.ParseFloat(parts[1]), BGFieldCodec.ParseFloat(parts[2]),
                    BGFieldCodec.ParseFloat(parts[3]));
                // On a field storing weights, a key with four to six parts keeps the weights the
                // Keyframe constructor gave it.
                if (StoresWeights && parts.Length >= 7)
                {
                    key.inWeight = BGFieldCodec.ParseFloat(parts[4]);
                    key.outWeight = BGFieldCodec.ParseFloat(parts[5]);
                    key.weightedMode = (WeightedMode) BGFieldCodec.ParseInt(parts[6]);
                }

                keys[i - 1] = key;
            }

            return new AnimationCurve(keys)
            {
                preWrapMode = (WrapMode) BGFieldCodec.ParseInt(modes[0]),
                postWrapMode = (WrapMode) BGFieldCodec.ParseInt(modes[1])
            };
        }
    }

    /// <summary>
    /// AnimationCurve field of engines before 2018 (keys without weights)
    /// </summary>
    [BGField.FieldDescriptor(Name = "animationCurve", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerAnimationCurve2017")]
    public class BGFieldAnimationCurve2017 : BGFieldAnimationCurveA
    {
        /// <summary>
        /// False selects the shorter per key layout in both the binary and the string form.
        /// </summary>
        protected override bool StoresWeights => false;

        public BGFieldAnimationCurve2017(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldAnimationCurve2017(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }

    /// <summary>
    /// AnimationCurve field (keys with weights)
    /// </summary>
    [BGField.FieldDescriptor(Name = "animationCurve2020", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerAnimationCurve2020")]
    public class BGFieldAnimationCurve2020 : BGFieldAnimationCurveA
    {
        /// <summary>
        /// True adds inWeight, outWeight and weightedMode to each key in both forms.
        /// </summary>
        protected override bool StoresWeights => true;

        public BGFieldAnimationCurve2020(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldAnimationCurve2020(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }

    /// <summary>
    /// Gradient field. String form: "mode" then color keys ("c:time,r,g,b,a") and alpha keys ("a:time,alpha"),
    /// joined by BGFieldCodec.JoinList.
    /// </summary>
    [BGField.FieldDescriptor(Name = "gradient", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerGradient")]
    public class BGFieldGradient : BGFieldStoredA<Gradient>
    {
        public BGFieldGradient(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldGradient(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The mode is copied together with both key arrays into a new Gradient.
        /// </summary>
        public override Gradient CloneValue(Gradient value) =>
            value == null ? null : new Gradient {mode = value.mode, colorKeys = value.colorKeys, alphaKeys = value.alphaKeys};

        /// <summary>
        /// Null handling matches the curve field; two non-null gradients are compared by
        /// Gradient.Equals.
        /// </summary>
        public override bool ValuesAreEqual(Gradient value1, Gradient value2) => value1 == null || value2 == null ? value1 == null && value2 == null : value1.Equals(value2);

        protected override void Write(BGBinaryWriter writer, Gradient value)
        {
            // As in the curve field, the presence flag lets Read stop after one bool for null.
            writer.AddBool(value != null);
            if (value == null) return;
            writer.AddInt((int) value.mode);
            // Each color key is written as its time followed by the four color floats from
            // BGFieldCodec.ToFloats.
            writer.AddArray(value.colorKeys, key =>
            {
                writer.AddFloat(key.time);
                BGFieldCodec.Write(writer, BGFieldCodec.ToFloats(key.color));
            });
            writer.AddArray(value.alphaKeys, key =>
            {
                writer.AddFloat(key.time);
                writer.AddFloat(key.alpha);
            });
        }

        protected override Gradient Read(BGBinaryReader reader)
        {
            if (!reader.ReadBool()) return null;
            var mode = (GradientMode) reader.ReadInt();
            var colorKeys = reader.ReadArray(() =>
            {
                // The time is read into a local first because it was written first, while the
                // GradientColorKey constructor takes the color before the time.
                var time = reader.ReadFloat();
                return new GradientColorKey(BGFieldCodec.ToColor(BGFieldCodec.ReadFloats(reader, 4)), time);
            });
            var alphaKeys = reader.ReadArray(() =>
            {
                var time = reader.ReadFloat();
                return new GradientAlphaKey(reader.ReadFloat(), time);
            });
            // If ReadArray returns null, the null-conditional leaves that key array null instead
            // of throwing.
            return new Gradient {mode = mode, colorKeys = colorKeys?.ToArray(), alphaKeys = alphaKeys?.ToArray()};
        }

        public override string ValueToString(Gradient value)
        {
            if (value == null) return null;
            // Items are the mode, then "c:" color items, then "a:" alpha items; two color keys and
            // two alpha keys give five items.
            var items = new List<string> {BGFieldCodec.ToString((int) value.mode)};
            foreach (var key in value.colorKeys) items.Add("c:" + BGFieldCodec.Join(key.time, key.color.r, key.color.g, key.color.b, key.color.a));
            foreach (var key in value.alphaKeys) items.Add("a:" + BGFieldCodec.Join(key.time, key.alpha));
            return BGFieldCodec.JoinList(items);
        }

        public override Gradient ValueFromString(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            var items = BGFieldCodec.SplitList(value);
            var colorKeys = new List<GradientColorKey>();
            var alphaKeys = new List<GradientAlphaKey>();
            // Starting at one skips the mode item; the prefix, not the position, decides each
            // item's kind, and any other prefix throws.
            for (var i = 1; i < items.Count; i++)
            {
                var item = items[i];
                if (item.StartsWith("c:", StringComparison.Ordinal))
                {
                    // The five floats are time, r, g, b, a, so f[0] goes to the constructor's last
                    // argument.
                    var f = BGFieldCodec.Split(item.Substring(2), 5);
                    colorKeys.Add(new GradientColorKey(new Color(f[1], f[2], f[3], f[4]), f[0]));
                }
                else if (item.StartsWith("a:", StringComparison.Ordinal))
                {
                    var f = BGFieldCodec.Split(item.Substring(2), 2);
                    alphaKeys.Add(new GradientAlphaKey(f[1], f[0]));
                }
                else throw new BGException("Can not parse gradient key [$] of field $", item, FullName);
            }

            // The mode is parsed from the first item only after all keys have been read.
            return new Gradient {mode = (GradientMode) BGFieldCodec.ParseInt(items[0]), colorKeys = colorKeys.ToArray(), alphaKeys = alphaKeys.ToArray()};
        }
    }

    /// <summary>
    /// Byte array field. String form: base64.
    /// </summary>
    [BGField.FieldDescriptor(Name = "arrayByte", Folder = "Primitives", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerArrayByte")]
    public class BGFieldArrayByte : BGFieldStoredA<byte[]>
    {
        public BGFieldArrayByte(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldArrayByte(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// The clone is a separate array, so changing it leaves the stored bytes untouched.
        /// </summary>
        public override byte[] CloneValue(byte[] value) => value == null ? null : (byte[]) value.Clone();

        public override bool ValuesAreEqual(byte[] value1, byte[] value2)
        {
            // Null equals only null; otherwise the arrays must match in length and in every byte,
            // so two empty arrays are equal.
            if (value1 == null || value2 == null) return value1 == null && value2 == null;
            if (value1.Length != value2.Length) return false;
            for (var i = 0; i < value1.Length; i++)
                if (value1[i] != value2[i])
                    return false;
            return true;
        }

        protected override void Write(BGBinaryWriter writer, byte[] value) => writer.AddByteArray(value);

        protected override byte[] Read(BGBinaryReader reader) => reader.ReadByteArray();

        /// <summary>
        /// An empty array becomes an empty string, which keeps it distinct from null.
        /// </summary>
        public override string ValueToString(byte[] value) => value == null ? null : Convert.ToBase64String(value);

        /// <summary>
        /// An empty string decodes to an empty array and null stays null, so the round trip keeps
        /// the two apart; text that is not valid base64 makes Convert throw.
        /// </summary>
        public override byte[] ValueFromString(string value) => value == null ? null : Convert.FromBase64String(value);
    }
}
