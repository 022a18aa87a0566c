// Stand-in for UnityEngine.Quaternion (Unity engine): rotation value with real maths (Euler order Z, X, Y; degrees).
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// A rotation value built from unit quaternions. eulerAngles reads a normalised copy back into
    /// degrees in the range 0 to 360, and Inverse divides by the squared length rather than
    /// assuming unit length.
    /// </summary>
    [Serializable, DataContract]
    public struct Quaternion : IEquatable<Quaternion>
    {
        [DataMember] public float x;
        [DataMember] public float y;
        [DataMember] public float z;
        [DataMember] public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
            var qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
            var qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
            var qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
            return qy * qx * qz;
        }
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
                if (n < 1e-12) return Vector3.zero;
                double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
                double m00 = 1 - 2 * (qy * qy + qz * qz), m01 = 2 * (qx * qy - qw * qz), m02 = 2 * (qx * qz + qw * qy);
                double m10 = 2 * (qx * qy + qw * qz), m11 = 1 - 2 * (qx * qx + qz * qz), m12 = 2 * (qy * qz - qw * qx);
                double m22 = 1 - 2 * (qx * qx + qy * qy);
                double sx = Math.Max(-1.0, Math.Min(1.0, -m12));
                double ex = Math.Asin(sx), ey, ez;
                if (Math.Abs(sx) < 0.9999999) { ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
                else { ey = Math.Atan2(sx * m01, m00); ez = 0; }
                return new Vector3(Wrap360(ex), Wrap360(ey), Wrap360(ez));
            }
            set => this = Euler(value);
        }

        static float Wrap360(double rad)
        {
            double d = rad * 180.0 / Math.PI % 360.0 + 0.0;
            if (d < 0) d += 360.0;
            float f = (float)d;
            return f >= 360f ? 0f : f;
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward vector silently gives identity here; Unity also returns identity but
            // logs a message.
            if (forward.sqrMagnitude < 1e-12f) return identity;
            Vector3 f = forward.normalized;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-12f) r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.right, f);
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2)
        {
            double m00 = c0.x, m10 = c0.y, m20 = c0.z, m01 = c1.x, m11 = c1.y, m21 = c1.z, m02 = c2.x, m12 = c2.y, m22 = c2.z;
            double tr = m00 + m11 + m22, s;
            if (tr > 0) { s = Math.Sqrt(tr + 1) * 2; return Q(0.25 * s, (m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s); }
            if (m00 > m11 && m00 > m22) { s = Math.Sqrt(1 + m00 - m11 - m22) * 2; return Q((m21 - m12) / s, 0.25 * s, (m01 + m10) / s, (m02 + m20) / s); }
            if (m11 > m22) { s = Math.Sqrt(1 + m11 - m00 - m22) * 2; return Q((m02 - m20) / s, (m01 + m10) / s, 0.25 * s, (m12 + m21) / s); }
            s = Math.Sqrt(1 + m22 - m00 - m11) * 2; return Q((m10 - m01) / s, (m02 + m20) / s, (m12 + m21) / s, 0.25 * s);
        }
        static Quaternion Q(double w, double x, double y, double z) => new Quaternion((float)x, (float)y, (float)z, (float)w);

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static Quaternion Inverse(Quaternion q)
        {
            float n = Dot(q, q);
            return n < 1e-20f ? q : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        /// <summary>
        /// This stub has no == operator, while Unity's Quaternion has one that treats two rotations
        /// as equal when their dot product is within a small tolerance of 1, so comparing rotations
        /// with == does not compile against this stub.
        /// </summary>
        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
    }
}
