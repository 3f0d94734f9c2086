/*
 * Builds the JigLibX body for a pin: a collision skin of a capsule, a small box and a sphere, all
 * with the same material values, is attached to a new body. The body is given a mass of 0.5 and
 * enabled at the given position and orientation, and p_scale is set to ten on each axis.
 */
using JigLibX.Physics;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    public class BowlingPin : Physical3DEntity
    {
        public BowlingPin(Engine game, Model3D model, Matrix orientation, Vector3 position) : base(game, model)
        {
            this.p_body = new Body();
            this.p_skin = new JigLibX.Collision.CollisionSkin(this.p_body);
           
			JigLibX.Geometry.Primitive capsule = new JigLibX.Geometry.Capsule(
				Vector3.Zero, Matrix.Identity, 0.1f, 1.30f);

			JigLibX.Geometry.Primitive box = new JigLibX.Geometry.Box(
				new Vector3(-.1f, -.1f, -.1f), Matrix.Identity, Vector3.One * .2f);

			JigLibX.Geometry.Primitive sphere = new JigLibX.Geometry.Sphere(
				new Vector3(0.0f, 0.0f, 0.3f), 0.3f);

            this.p_skin.AddPrimitive(capsule, new JigLibX.Collision.MaterialProperties(.1f, .5f, .5f));
            this.p_skin.AddPrimitive(box, new JigLibX.Collision.MaterialProperties(.1f, .5f, .5f));
            this.p_skin.AddPrimitive(sphere, new JigLibX.Collision.MaterialProperties(.1f, .5f, .5f));

            this.p_body.CollisionSkin = p_skin;
            Vector3 com = this.SetMass(.5f);
            this.p_body.MoveTo(position, orientation);
            // Shifts the skin by the negated vector that SetMass returned, so that point lands on
            // the body's origin.
            this.p_skin.ApplyLocalTransform(new JigLibX.Math.Transform(-com, Matrix.Identity));
            this.p_body.EnableBody();

            this.p_scale =  Vector3.One*10f;
        }
    }
}
