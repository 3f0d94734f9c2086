/*
 * A physical sphere with a random diffuse color. It builds a one-sphere skin at the body origin
 * and sets mass from it. It then places the body at the given position offset by the center of
 * mass and scales the model by the radius.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;

namespace ZalriRel
{
	public class SphereObject : Physical3DEntity
	{
		public SphereObject(Engine game, Model3D model, float radius, Matrix orientation, Vector3 position)
			: base(game, model)
		{
			// Physical body
			this.p_body = new Body();
			this.p_skin = new CollisionSkin(p_body);
			this.p_skin.AddPrimitive(new Sphere(Vector3.Zero * 5, radius), new MaterialProperties(0.5f, 0.7f, 0.6f));
			this.p_body.CollisionSkin = p_skin;
			Vector3 com = SetMass(10.0f);
			this.p_body.MoveTo(position + com, orientation);
			this.p_body.EnableBody();
			this.p_scale = Vector3.One * radius;

			// Each channel is Next(255)/255, so it ranges from 0 to 254/255. The closure keeps
			// this color and sets it on every draw.
			Vector3 color = new Vector3((Engine.Rnd.Next(255) / 255f), (Engine.Rnd.Next(255) / 255f), (Engine.Rnd.Next(255) / 255f));
			this.EffectModifier = (effect) =>
			{
				effect.Parameters["DiffuseColor"].SetValue(color);
			};
		}
	}
}
