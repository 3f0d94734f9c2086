using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// Straight segment from A to B.
    /// </summary>
    public class Line
    {
        public Vector2 A;
        public Vector2 B;
        public double Length;

        public Line(Vector2 a, Vector2 b)
        {
            A = a;
            B = b;
            Length = Vector2.Distance(a, b);
        }

        /// <summary>
        /// The point where the two segments cross, or null when they do not (parallel ones never
        /// do).
        /// </summary>
        public Vector2? IntersectionPoint(Line other)
        {
            Vector2 r = B - A, s = other.B - other.A, q = other.A - A;
            float denom = r.X * s.Y - r.Y * s.X;
            if (denom == 0)
                return null;
            float t = (q.X * s.Y - q.Y * s.X) / denom;
            float u = (q.X * r.Y - q.Y * r.X) / denom;
            if (t < 0 || t > 1 || u < 0 || u > 1)
                return null;
            return A + t * r;
        }
    }
}
