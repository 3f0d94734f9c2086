/*
 * Adds a Distance extension to Vector2 that returns the straight-line distance as a double.
 */
using System;
using Microsoft.Xna.Framework;
namespace ZalriRel
{
    public static class Vector2Extensions
    {
        public static double Distance(this Vector2 v1, Vector2 v2)
        {
            return Math.Sqrt((v1.X - v2.X)*(v1.X - v2.X)+(v1.Y - v2.Y)*(v1.Y - v2.Y));
        }
    }
}
