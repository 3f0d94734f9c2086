/*
 * A physics test body whose skin joins three boxes into an arch. Its mass comes from density 1,
 * and it is placed 10 units above the origin and enabled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;

namespace ZalriRel
{
  public class TestObject : Physical3DEntity
  {
    public TestObject(Engine game, Model3D model)
      : base(game, model)
    {
      p_body = new Body();
      p_skin = new CollisionSkin(p_body);

      // The bar spans x from -3 to 3 and y from 0 to 1. The two legs, each 1 wide and 4 tall, sit
      // under its ends with y from -3 to 1.
      Box ob = new Box(new Vector3(-3f, 0f, -0.5f), Matrix.Identity, new Vector3(6f, 1f, 1f));
      Box left = new Box(new Vector3(-3f, -3f, -0.5f), Matrix.Identity, new Vector3(1f, 4f, 1f));
      Box right = new Box(new Vector3(2f, -3f, -0.5f), Matrix.Identity, new Vector3(1f, 4f, 1f));

      p_skin.AddPrimitive(ob, new MaterialProperties(0.2f, 0.7f, 0.6f));
      p_skin.AddPrimitive(left, new MaterialProperties(0.2f, 0.7f, 0.6f));
      p_skin.AddPrimitive(right, new MaterialProperties(0.2f, 0.7f, 0.6f));

      p_body.CollisionSkin = p_skin;
      SetMass(1.0f);
      p_body.MoveTo(Vector3.Up * 10f, Matrix.Identity);
      p_body.EnableBody();
    }
  }
}
