// Stand-in for the Unity engine: AnimationCurve, evaluated as Unity does (cubic Hermite with the keys' tangents, clamped ends).
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }

    public class AnimationCurve
    {
        private Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = (Keyframe[])keys.Clone();
            System.Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            int n = m_keys.Length;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            if (time >= m_keys[n - 1].time)
            {
                return m_keys[n - 1].value;
            }
            int i = 1;
            while (m_keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = m_keys[i - 1];
            Keyframe k1 = m_keys[i];
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            // An infinite tangent gives an infinite or NaN result here, while Unity treats it as a
            // step and returns k0.value.
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }
}
