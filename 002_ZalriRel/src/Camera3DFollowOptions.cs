/*
 * Groups an entity, a positioning vector and a distance into one value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    public struct Camera3DFollowOptions
    {
        public Drawable3DEntity Ent;
        public Vector3 Positioning;
        public float Distance;
    }
}
