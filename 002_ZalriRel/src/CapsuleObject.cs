/*
 * Builds a physics-driven capsule entity: it creates a JigLibX body whose collision skin holds one
 * bouncy capsule primitive, gives it a mass of 10, places and enables it, then sets a drawing
 * scale and a random diffuse colour for its model.
 */
using System;
using Microsoft.Xna.Framework;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;

namespace ZalriRel
{
    public class CapsuleObject : Physical3DEntity
    {
        public CapsuleObject(Engine game, Model3D model, float radius, float length, 
            Matrix orientation, Vector3 position) : base(game, model)
        {
            p_body = new Body();
            p_skin = new CollisionSkin(p_body);
            p_skin.AddPrimitive(new Capsule(
                Vector3.Transform(new Vector3(-0.5f, 0, 0), orientation), 
                orientation, radius, length), (int)MaterialTable.MaterialID.BouncyNormal);
            p_body.CollisionSkin = p_skin;
            // The body goes to position plus the vector SetMass returns, and the skin is shifted
            // back by that vector, so the capsule stays centred on the requested position.
            Vector3 com = SetMass(10.0f);
            p_body.MoveTo(position + com, Matrix.Identity);
            p_skin.ApplyLocalTransform(new JigLibX.Math.Transform(-com, Matrix.Identity));
            p_body.EnableBody();
            p_scale = new Vector3(radius, radius, length / 2);
            // Each channel is Next(255)/255, so from 0 to 254/255; the colour is captured once and
            // written to DiffuseColor each time the effect modifier runs.
            Vector3 color = new Vector3(Engine.Rnd.Next(255) / 255f, Engine.Rnd.Next(255) / 255f
                        , Engine.Rnd.Next(255) / 255f);
            this.EffectModifier = new FXParametersModifier(delegate(Microsoft.Xna.Framework.Graphics.Effect effect)
            {
                effect.Parameters["DiffuseColor"].SetValue(color);
            });

        }
    }
}
