// Stands in for UnityEngine.AnimationCurve (+Keyframe, WrapMode) and Gradient (+GradientColorKey, GradientAlphaKey, GradientMode).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum WeightedMode
    {
        None = 0,
        In = 1,
        Out = 2,
        Both = 3
    }

    [Serializable]
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;
        private int m_WeightedMode;
        private float m_InWeight;
        private float m_OutWeight;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
            m_WeightedMode = 0;
            m_InWeight = 0f;
            m_OutWeight = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight) : this(time, value, inTangent, outTangent)
        {
            m_WeightedMode = (int) WeightedMode.Both;
            m_InWeight = inWeight;
            m_OutWeight = outWeight;
        }

        public float time
        {
            get => m_Time;
            set => m_Time = value;
        }

        public float value
        {
            get => m_Value;
            set => m_Value = value;
        }

        public float inTangent
        {
            get => m_InTangent;
            set => m_InTangent = value;
        }

        public float outTangent
        {
            get => m_OutTangent;
            set => m_OutTangent = value;
        }

        public float inWeight
        {
            get => m_InWeight;
            set => m_InWeight = value;
        }

        public float outWeight
        {
            get => m_OutWeight;
            set => m_OutWeight = value;
        }

        public WeightedMode weightedMode
        {
            get => (WeightedMode) m_WeightedMode;
            set => m_WeightedMode = (int) value;
        }
    }

    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = Sorted(keys ?? Array.Empty<Keyframe>());
        }

        public AnimationCurve() : this(Array.Empty<Keyframe>())
        {
        }

        private static Keyframe[] Sorted(Keyframe[] keys) => keys.OrderBy(k => k.time).ToArray();

        public Keyframe[] keys
        {
            get => (Keyframe[]) m_Keys.Clone();
            set => m_Keys = Sorted(value ?? Array.Empty<Keyframe>());
        }

        public Keyframe this[int index] => m_Keys[index];

        public int length => m_Keys.Length;

        /// <summary>
        /// The wrap modes are kept and compared in Equals, but Evaluate ignores them, so Loop and
        /// PingPong clamp as well, unlike Unity.
        /// </summary>
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;

        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time)) return -1;
            m_Keys = Sorted(m_Keys.Append(key).ToArray());
            return Array.FindIndex(m_Keys, k => k.time == key.time);
        }

        /// <summary>
        /// If another key already sits at key.time, the removed key is lost and -1 is returned
        /// here; Unity keeps the key at its old time.
        /// </summary>
        public int MoveKey(int index, Keyframe key)
        {
            RemoveKey(index);
            return AddKey(key);
        }

        public void RemoveKey(int index) => m_Keys = m_Keys.Where((k, i) => i != index).ToArray();

        /// <summary>Hermite interpolation between the keys around time; times outside the keys are clamped.</summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            var last = m_Keys[m_Keys.Length - 1];
            if (time >= last.time) return last.value;
            for (var i = 0; i < m_Keys.Length - 1; i++)
            {
                var a = m_Keys[i];
                var b = m_Keys[i + 1];
                if (time > b.time) continue;
                var dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                var t = (time - a.time) / dt;
                var t2 = t * t;
                var t3 = t2 * t;
                // Weights and weightedMode are not used here; Unity evaluates weighted keys as a
                // Bézier segment.
                var m0 = a.outTangent * dt;
                var m1 = b.inTangent * dt;
                if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * m0 + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * m1;
            }
            return last.value;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            var tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        /// <summary>
        /// No single-key case for equal times here, unlike Linear and Unity: two keys share that
        /// time.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            return preWrapMode == other.preWrapMode && postWrapMode == other.postWrapMode && m_Keys.SequenceEqual(other.m_Keys);
        }

        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);

        public override int GetHashCode() => m_Keys.Aggregate(length, (h, k) => h * 31 + k.GetHashCode());
    }

    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_ColorKeys = {new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f)};
        private GradientAlphaKey[] m_AlphaKeys = {new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f)};

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[]) m_ColorKeys.Clone();
            // No key limit here; Unity allows at most eight color and eight alpha keys.
            set => m_ColorKeys = (value ?? Array.Empty<GradientColorKey>()).OrderBy(k => k.time).ToArray();
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[]) m_AlphaKeys.Clone();
            set => m_AlphaKeys = (value ?? Array.Empty<GradientAlphaKey>()).OrderBy(k => k.time).ToArray();
        }

        public GradientMode mode { get; set; } = GradientMode.Blend;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            var color = EvaluateKeys(m_ColorKeys.Select(k => (k.time, (Vector4) k.color)).ToArray(), time);
            var alpha = EvaluateKeys(m_AlphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time);
            return new Color(color.x, color.y, color.z, m_AlphaKeys.Length == 0 ? 1f : alpha.x);
        }

        private Vector4 EvaluateKeys((float time, Vector4 value)[] keys, float time)
        {
            if (keys.Length == 0) return new Vector4(1, 1, 1, 1);
            if (time <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
            {
                if (time > keys[i].time) continue;
                if (mode == GradientMode.Fixed) return keys[i].value;
                var span = keys[i].time - keys[i - 1].time;
                var t = span <= 0 ? 1f : (time - keys[i - 1].time) / span;
                return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * t;
            }
            return keys[keys.Length - 1].value;
        }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            return mode == other.mode && m_ColorKeys.SequenceEqual(other.m_ColorKeys) && m_AlphaKeys.SequenceEqual(other.m_AlphaKeys);
        }

        public override bool Equals(object o) => o is Gradient g && Equals(g);

        public override int GetHashCode() => m_ColorKeys.Length * 31 + m_AlphaKeys.Length;
    }
}
