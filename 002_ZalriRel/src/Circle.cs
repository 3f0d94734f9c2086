/*
 * Holds a 2D circle as center coordinates and a radius, measures how far two circles overlap, and
 * compares circles by exact field values.
 */
using System;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    public class Circle
    {
        public float X;
        public float Y;
        public float Radius;

        public Circle(Vector2 center, float r)
        {
            X = center.X;
            Y = center.Y;
            Radius = r;
        }

        public Circle(Circle c)
        {
            X = c.X;
            Y = c.Y;
            Radius = c.Radius;
        }

        /// <summary>
        /// Returns the overlap depth as the sum of the radii minus the distance between centers, or
        /// 0 when they are apart. For example, centers 3 apart with radii 2 and 2 give 4 - 3 = 1,
        /// and just touching also gives 0.
        /// </summary>
        public float CirclePenetration(Circle c)
        {
            float d = (float)Math.Sqrt((X - c.X) * (X - c.X) + (Y - c.Y) * (Y - c.Y));
            float r = Radius + c.Radius;
            if (d > r)
            {
                return 0.0f;
            }
            else
            {
                return r - d;
            }
        }

        /// override operator equals
        public static bool operator ==(Circle c1, Circle c2)
        {
            // Exact float comparison of all three fields; null equals only null.
            if ((object)c1 == null || (object)c2 == null)
                return (object)c1 == (object)c2;
            return (c1.X == c2.X && c1.Y == c2.Y && c1.Radius == c2.Radius);
        }

        public static bool operator !=(Circle c1, Circle c2)
        {
            return !(c1 == c2);
        }

        /// <summary>
        /// A non-Circle argument becomes null through the cast, so it compares unequal to this
        /// instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (this == (obj as Circle));
        }
    }
}
