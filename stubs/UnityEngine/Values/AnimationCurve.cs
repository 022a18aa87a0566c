// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe (Unity engine): Hermite curve evaluation, clamped at the ends.
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
    [Serializable, DataContract]
    public struct Keyframe
    {
        [DataMember] public float time;
        [DataMember] public float value;
        [DataMember] public float inTangent;
        [DataMember] public float outTangent;
    }

    [Serializable, DataContract]
    public class AnimationCurve
    {
        [DataMember(Name = "keys")] Keyframe[] m_Keys = new Keyframe[0];

        public AnimationCurve() { }

        public float Evaluate(float time)
        {
            var k = m_Keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (time >= k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }
}
