/*
 * Holds plain settings for a 2D body and its geometry: type names and a tag as strings, static and
 * gravity flags, friction, restitution, position, a mass that starts at 1, and sizes for each.
 */
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    public class PhysicalProperties2D
    {
        public string BodyType = "";

        public bool IsStatic;

        public bool IgnoreGravity;

        public float Friction;

        public float Restitution;

        public Vector2 Position = new Vector2(0, 0);

        public float Mass = 1f;

        public float BodyRadius;

        public float BodyWidth;
        public float BodyHeight;

        public string GeomType = "";

        public string GeomTag = "";

        public float GeomRadius;

        public float GeomWidth;

        public float GeomHeight;
        
    }
}
