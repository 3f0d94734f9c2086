/*
 * Stateless 2D geometry helpers for rectangles, circles and lines. They cover the bounding box of
 * a rotated rectangle, overlap tests, pushing a moving shape out of a fixed one, and the points
 * where a line crosses a circle. Each call depends only on its arguments, and the two push methods
 * change only the shape passed by ref.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace ZalriRel
{
    public static class SimpleCollisionHelper
    {
        /// <summary>
        /// The corners are rotated about the origin, not about the rectangle's centre, and the
        /// minima and maxima are truncated to int. For example, (0,0,10,20) rotated by π/2 maps its
        /// corners to (0,0), (0,10), (-20,10) and (-20,0), giving X -20, Y 0, width 20 and height
        /// 10.
        /// </summary>
        public static Rectangle RotatedRectangleBoundingBox(Rectangle rect, float rotation)
        {
            Matrix mtx = Matrix.CreateRotationZ(rotation);

            Vector2 vec1 = Vector2.Transform(new Vector2(rect.X, rect.Y), mtx);
            Vector2 vec2 = Vector2.Transform(new Vector2(rect.X + rect.Width, rect.Y), mtx);
            Vector2 vec3 = Vector2.Transform(new Vector2(rect.X + rect.Width, rect.Y + rect.Height), mtx);
            Vector2 vec4 = Vector2.Transform(new Vector2(rect.X, rect.Y + rect.Height), mtx);

            Rectangle rst;
            rst.X = (int)MathHelper.Min(MathHelper.Min(vec1.X, vec2.X), MathHelper.Min(vec3.X, vec4.X));
            rst.Y = (int)MathHelper.Min(MathHelper.Min(vec1.Y, vec2.Y), MathHelper.Min(vec3.Y, vec4.Y));
            int maxx = (int)MathHelper.Max(MathHelper.Max(vec1.X, vec2.X), MathHelper.Max(vec3.X, vec4.X));
            int maxy = (int)MathHelper.Max(MathHelper.Max(vec1.Y, vec2.Y), MathHelper.Max(vec3.Y, vec4.Y));
            rst.Width = maxx - rst.X;
            rst.Height = maxy - rst.Y;

            return rst;
        }

        public static bool RectangleRectangleCollision(Rectangle r1, Rectangle r2)
        {
            return Rectangle.Intersect(r1, r2) != Rectangle.Empty;
        }

        public static bool CircleCircleCollision(Circle c1, Circle c2)
        {
            // Only a positive penetration counts as a collision; zero means the circles do not
            // overlap.
            return c1.CirclePenetration(c2) > 0;
        }

        public static bool RectangleCircleCollision(Rectangle r, Circle c)
        {
            // Compares the circle's bounding square with the rectangle, so near a corner this can
            // report a hit without the circle itself reaching the rectangle.
            return !(c.X + c.Radius < r.X || c.X - c.Radius > r.X + r.Width ||
                c.Y + c.Radius < r.Y || c.Y - c.Radius > r.Y + r.Height);
        }

        /// <summary>
        /// The movable circle is pushed back along the normalized direction d by the penetration
        /// depth; because d is passed by value, the caller's vector is unchanged.
        /// </summary>
        public static void SkipCirclesCollision(ref Circle movable, Circle immovable, Vector2 d)
        {
            var p = immovable.CirclePenetration(movable);
            
            if (p == 0)
                return;

            d.Normalize();
            movable.X -= d.X * p;
            movable.Y -= d.Y * p;
        }

        public static void SkipRectanglesCollision(ref Rectangle movable, Rectangle immovable)
        {
            var i = Rectangle.Intersect(movable, immovable);
            if (i == Rectangle.Empty)
                return;
            

            // The push goes along the axis of smaller overlap. For example, movable (0,0,10,10)
            // against immovable (8,2,10,10) overlaps in (8,2,2,8); the height 8 is at least the
            // width 2, and i.X equals immovable.X, so movable.X becomes -2.
            if (i.Height >= i.Width)
            {
                if (i.X == immovable.X)
                    movable.X = movable.X - i.Width;
                else 
                    movable.X = movable.X + i.Width;
            }
            else
            {
                if (i.Y == immovable.Y)
                    movable.Y = movable.Y - i.Height;
                else
                    movable.Y = movable.Y + i.Height;
            }
        }


        /// <summary>
        /// Points on the line are A + k(B - A); putting them into the circle equation gives a·k² +
        /// b·k + c = 0, and the discriminant decides between zero, one or two points. k is not
        /// limited to 0..1, so the whole infinite line is tested. For example, A (0,0), B (1,0) and
        /// a circle at (5,0) with radius 1 give a=1, b=-10, c=24 and disc=4, so k is 6 and 4,
        /// giving (6,0) and (4,0).
        /// </summary>
        public static Vector2[] IntersectionPoint(Line line, Circle circle)
        {
            Vector2[] results;
            
            double a, b, c, disc;

            a = (line.B.X - line.A.X) * (line.B.X - line.A.X) 
                + (line.B.Y - line.A.Y) * (line.B.Y - line.A.Y);
            b = 2.0f * ((line.B.X - line.A.X) * (line.A.X - circle.X) 
                + (line.B.Y - line.A.Y) * (line.A.Y - circle.Y));
            c = circle.X * circle.X + circle.Y * circle.Y + line.A.X 
                * line.A.X + line.A.Y * line.A.Y - 2.0f * (circle.X * line.A.X 
                + circle.Y * line.A.Y) - circle.Radius * circle.Radius;

            disc = b * b - 4.0 * a * c;
            double k;
            if (disc == 0)
            {
                results = new Vector2[1];
                k = -b / (2.0f * a);
                results[0] = new Vector2((float)(line.A.X + k * (line.B.X - line.A.X))
                    ,(float)(line.A.Y + k * (line.B.Y - line.A.Y)));
            }
            else if (disc > 0)
            {
                results = new Vector2[2];
                k = (-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
                results[0] = new Vector2((float)(line.A.X + k * (line.B.X - line.A.X))
                    , (float)(line.A.Y + k * (line.B.Y - line.A.Y)));
                k = (-b - Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
                results[1] = new Vector2((float)(line.A.X + k * (line.B.X - line.A.X))
                    , (float)(line.A.Y + k * (line.B.Y - line.A.Y)));
            }
            else
            {
                results = new Vector2[0];
            }
            return results;
        }
    }
}
