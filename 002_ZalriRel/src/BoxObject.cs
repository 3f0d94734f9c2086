using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;
using JigLibX.Physics;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// A wrapper around a jiglib BoxObject
    /// </summary>
    public class BoxObject : Physical3DEntity
    {
        Vector3 color;

        /// <summary>
        /// Wraps a JigLibX body and skin as a box with unit mass and a random diffuse colour.
        /// </summary>
        public BoxObject(Engine game,Model3D model,
            Vector3 sideLengths, Matrix orientation, Vector3 position)
            : base(game, model)
        {
            p_body = new Body();
            p_skin = new CollisionSkin(p_body);
            // Box primitive starts at minus half the sides, so its centre sits at the local
            // origin.
            p_skin.AddPrimitive(new Box(-0.5f*sideLengths, orientation,
                sideLengths), new MaterialProperties(0.8f, 0.8f, 0.7f));
            p_body.CollisionSkin = p_skin;

            // move the collision skin so that the origin coincides with the boxes position
            Vector3 com = SetMass(1.0f); // must do this AFTER setting the collision skin
            // MoveTo must follow SetMass so the body is placed after its mass properties are
            // known.
            p_body.MoveTo(position, Matrix.Identity);
             // Shifts the skin by minus the centre of mass so the body position is the centre of
             // mass.
             p_skin.ApplyLocalTransform(new Transform(-com, Matrix.Identity));
            p_body.EnableBody();
            p_scale = sideLengths;
            // Next(255) yields 0 to 254, so each channel lies in 0 to 254/255 and never reaches
            // full 1.0.
            color = new Vector3(Engine.Rnd.Next(255)/255.0f, Engine.Rnd.Next(255)/255.0f,Engine.Rnd.Next(255)/255.0f);
            EffectModifier = effect => {
                effect.Parameters["DiffuseColor"].SetValue(color);
            };
        }
    }
}
