// Stand-in for UnityEngine.Gradient and its keys (Unity engine): colour and alpha keys, evaluated blended or fixed.
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Keys are kept sorted by time and copied out on read. Evaluate computes colour and alpha from
    /// their own key lists, either blending linearly or, in Fixed mode, taking the first key that
    /// lies later than the time.
    /// </summary>
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable, DataContract]
    public struct GradientColorKey
    {
        [DataMember] public Color color;
        [DataMember] public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable, DataContract]
    public struct GradientAlphaKey
    {
        [DataMember] public float alpha;
        [DataMember] public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable, DataContract]
    public class Gradient
    {
        [DataMember(Name = "colorKeys")] GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [DataMember(Name = "alphaKeys")] GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [DataMember] public GradientMode mode;

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_Color.Clone();
            set => m_Color = (value ?? new GradientColorKey[0]).OrderBy(k => k.time).ToArray();
        }
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_Alpha.Clone();
            set => m_Alpha = (value ?? new GradientAlphaKey[0]).OrderBy(k => k.time).ToArray();
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Pick(m_Color, k => k.time, k => k.color, Color.white, time, Color.LerpUnclamped);
            float a = Pick(m_Alpha, k => k.time, k => k.alpha, 1f, time, Mathf.LerpUnclamped);
            return new Color(c.r, c.g, c.b, a);
        }

        T Pick<K, T>(K[] keys, Func<K, float> timeOf, Func<K, T> valueOf, T fallback, float t, Func<T, T, float, T> lerp)
        {
            if (keys.Length == 0) return fallback;
            if (mode == GradientMode.Fixed)
            {
                foreach (var k in keys) if (timeOf(k) > t) return valueOf(k);
                return valueOf(keys[keys.Length - 1]);
            }
            if (t <= timeOf(keys[0])) return valueOf(keys[0]);
            for (int i = 1; i < keys.Length; i++)
            {
                float t0 = timeOf(keys[i - 1]), t1 = timeOf(keys[i]);
                if (t <= t1) return t1 > t0 ? lerp(valueOf(keys[i - 1]), valueOf(keys[i]), (t - t0) / (t1 - t0)) : valueOf(keys[i]);
            }
            return valueOf(keys[keys.Length - 1]);
        }
    }
}
