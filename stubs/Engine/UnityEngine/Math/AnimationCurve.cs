// Stand-in for UnityEngine.AnimationCurve (Unity engine), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Keys kept sorted by time; Evaluate clamps outside the keys (Unity's default ClampForever)
    // and uses cubic Hermite segments with the keys' tangents.
    [Serializable]
    public class AnimationCurve
    {
        // Named like Unity's serialized field.
        private List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => m_Curve.ToArray();
            set
            {
                m_Curve.Clear();
                if (value == null) return;
                m_Curve.AddRange(value);
                // Stable sort by time.
                Keyframe[] sorted = m_Curve.ToArray();
                int[] order = new int[sorted.Length];
                for (int i = 0; i < order.Length; i++) order[i] = i;
                Array.Sort(order, (a, b) => sorted[a].time != sorted[b].time ? sorted[a].time.CompareTo(sorted[b].time) : a.CompareTo(b));
                for (int i = 0; i < order.Length; i++) m_Curve[i] = sorted[order[i]];
            }
        }

        public Keyframe this[int index] => m_Curve[index];

        public int length => m_Curve.Count;

        // Index of the added key, or -1 when a key already exists at that time.
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_Curve.Count && m_Curve[index].time < key.time) index++;
            if (index < m_Curve.Count && m_Curve[index].time == key.time) return -1;
            m_Curve.Insert(index, key);
            return index;
        }

        // Adds a key with smooth tangents (average of the slopes to its neighbours).
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index != -1 && m_Curve.Count >= 2)
            {
                float slope;
                if (index == 0) slope = Slope(m_Curve[0], m_Curve[1]);
                else if (index == m_Curve.Count - 1) slope = Slope(m_Curve[index - 1], m_Curve[index]);
                else slope = 0.5F * Slope(m_Curve[index - 1], m_Curve[index]) + 0.5F * Slope(m_Curve[index], m_Curve[index + 1]);
                m_Curve[index] = new Keyframe(time, value, slope, slope);
            }
            return index;
        }

        private static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            return dx == 0F ? 0F : (b.value - a.value) / dx;
        }

        public float Evaluate(float time)
        {
            int count = m_Curve.Count;
            if (count == 0) return 0F;
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            if (time >= m_Curve[count - 1].time) return m_Curve[count - 1].value;

            int i = 1;
            while (m_Curve[i].time < time) i++;
            Keyframe lhs = m_Curve[i - 1], rhs = m_Curve[i];

            float dx = rhs.time - lhs.time;
            float t = 0F, m0 = 0F, m1 = 0F;
            if (dx != 0F)
            {
                t = (time - lhs.time) / dx;
                m0 = lhs.outTangent * dx;
                m1 = rhs.inTangent * dx;
            }
            // An infinite tangent means a stepped (constant) segment.
            if (float.IsInfinity(m0) || float.IsNaN(m0) || float.IsInfinity(m1) || float.IsNaN(m1)) return lhs.value;

            float t2 = t * t, t3 = t2 * t;
            float a = 2F * t3 - 3F * t2 + 1F;
            float b = t3 - 2F * t2 + t;
            float c = t3 - t2;
            float d = -2F * t3 + 3F * t2;
            return a * lhs.value + b * m0 + c * m1 + d * rhs.value;
        }
    }
}
