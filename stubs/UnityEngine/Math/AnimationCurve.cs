// Stand-in for the Unity engine: AnimationCurve and Keyframe.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        // Serialized as a JSON array of {time, value, inTangent, outTangent}, sorted by time.
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            // The passed array is stored by reference, so later writes to it change the curve.
            // Unity copies the keys into the curve when it is constructed.
            this.keys = keys ?? new Keyframe[0];
        }

        // Cubic Hermite between the two keys around time, using their out/in tangents; clamped at the ends.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            int last = keys.Length - 1;
            if (time >= keys[last].time)
            {
                return keys[last].value;
            }
            int i = 0;
            while (i < last - 1 && time >= keys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = keys[i];
            Keyframe k1 = keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
