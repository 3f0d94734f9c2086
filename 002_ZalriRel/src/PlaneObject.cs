using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// Clase que representa un plano físico
    /// </summary>
    public class PlaneObject : Physical3DEntity
    {
        /// <summary>
        /// Constructor del plano
        /// </summary>
        /// <param name="game">Motor</param>
        /// <param name="model">Modelo</param>
        /// <param name="d">Distancia al origen</param>
        public PlaneObject(Engine game, Model3D model, float d)
            : base(game, model)
        {
            p_body = new Body();
            // The skin has no owner body, and it is added straight to the collision system. This
            // makes a fixed plane that the body never moves.
            p_skin = new CollisionSkin(null);
            // The plane faces up, with its position set by the distance d.
            p_skin.AddPrimitive(new JigLibX.Geometry.Plane(Vector3.Up, d), 
                new MaterialProperties(0.2f, 0.7f, 0.6f));
            PhysicsSystem.CurrentPhysicsSystem.CollisionSystem.AddCollisionSkin(p_skin);
        }
    }
}
