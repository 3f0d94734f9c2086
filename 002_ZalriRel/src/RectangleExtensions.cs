/*
 * Extension methods for Rectangle that give its center, scale it about that center, and give the
 * center-to-corner distance as a bounding radius.
 */
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    public static class RectangleExtensions
    {
        public static Vector2 GetCenter(this Rectangle rect)
        {
            // Integer halving truncates, so a rectangle at X 0 with width 5 has center X 2.
            return new Vector2(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));
        }

        public static Rectangle Scale(this Rectangle rect, Vector2 scale)
        {
            int width = (int)(rect.Width * scale.X);
            int height = (int)(rect.Height * scale.Y);

            Vector2 center = rect.GetCenter();
            return new Rectangle((int)(center.X - (width / 2)), (int)(center.Y - (height / 2)), width, height);
        }

        public static float GetBoundingCircleRadius(this Rectangle rect)
        {
            return Vector2.Distance(rect.GetCenter(), new Vector2(rect.X, rect.Y));
        }
    }
}
