// Stand-in for UnityEngine.Random (Unity engine): one global seeded xorshift128 generator with Unity's Range bounds.
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable, DataContract]
        public struct State
        {
            [DataMember] internal uint s0, s1, s2, s3;
        }

        static State current;

        static Random() => InitState((int)DateTime.Now.Ticks);

        public static void InitState(int seed)
        {
            ulong z = (uint)seed;
            uint Mix()
            {
                z += 0x9E3779B97F4A7C15UL;
                ulong t = z;
                t = (t ^ (t >> 30)) * 0xBF58476D1CE4E5B9UL;
                t = (t ^ (t >> 27)) * 0x94D049BB133111EBUL;
                return (uint)(t ^ (t >> 31));
            }
            current.s0 = Mix(); current.s1 = Mix(); current.s2 = Mix(); current.s3 = Mix();
            if ((current.s0 | current.s1 | current.s2 | current.s3) == 0) current.s0 = 1;
        }

        static uint Next()
        {
            uint t = current.s0 ^ (current.s0 << 11);
            current.s0 = current.s1; current.s1 = current.s2; current.s2 = current.s3;
            current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
            return current.s3;
        }

        // [0, 1], both ends included.
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        // Inclusive at both ends; min > max works the same way (a value between them).
        public static float Range(float min, float max) => (float)(min + ((double)max - min) * value);

        // [min, max) when min < max; (max, min] when min > max; min when equal.
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + Next() % (uint)((long)max - min));
            if (min > max) return (int)(min - Next() % (uint)((long)min - max));
            return min;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
