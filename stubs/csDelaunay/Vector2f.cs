// Stand-in for csDelaunay.Vector2f (csDelaunay Voronoi library): a float 2D point, usable as a dictionary key.
using System;

namespace csDelaunay
{
    /// <summary>
    /// Equality compares both components exactly, with no tolerance.
    /// </summary>
    public struct Vector2f : IEquatable<Vector2f>
    {
        public float x;
        public float y;

        public Vector2f(float x, float y) { this.x = x; this.y = y; }
        public Vector2f(double x, double y) { this.x = (float)x; this.y = (float)y; }

        public bool Equals(Vector2f other) => x == other.x && y == other.y;
        public override bool Equals(object obj) => obj is Vector2f v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public static bool operator ==(Vector2f a, Vector2f b) => a.Equals(b);
        public static bool operator !=(Vector2f a, Vector2f b) => !a.Equals(b);
        public override string ToString() => "Vector2f(" + x + ", " + y + ")";
    }
}
