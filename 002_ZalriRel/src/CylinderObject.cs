/*
 * Builds a physics body shaped like a flat-ended cylinder from a capsule and two square boxes
 * turned 45° to each other, then sets its mass, inertia, pose and a random tint. The order
 * matters: the primitives are added and the skin is attached before SetMass, the vector it returns
 * is used to shift the skin, and the inertia set afterwards replaces whatever SetMass gave.
 */
using System;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    /// <summary>
    /// Clase que representa un cilindro físico
    /// </summary>
    public class CylinderObject : Physical3DEntity
    {
        /// <summary>
        /// Constrctor del cilindro
        /// </summary>
        /// <param name="game">Motor</param>
        /// <param name="radius">Radio</param>
        /// <param name="length">Longitud</param>
        /// <param name="position">Posición</param>
        /// <param name="model">Modelo</param>
        public CylinderObject(Engine game, float radius, float length,
            Vector3 position, Model3D model)
            : base(game, model)
        {
            p_body = new Body();
            p_skin = new CollisionSkin(p_body);

            // The capsule's straight section is the length minus both rounded ends, so a length
            // under twice the radius would make it negative.
            if (length - 2 * radius < 0)
                throw new ArgumentException("Radius must be at least half length");

            Capsule capsule = new Capsule(Vector3.Zero, Matrix.Identity, radius, length - 2 * radius);

            // A square with side 2r/√2 fits inside the circle of radius r; two such squares 45°
            // apart give an octagonal cross section. With radius 1, the side is about 1.414.
            float boxDimensions = 2 * radius / (float)System.Math.Sqrt(2.0);
            // The boxes start at z = -radius and run the full length, matching the capsule's cap
            // tips. With radius 1 and length 4, both span z from -1 to 3.
            Vector3 boxBase = new Vector3(-0.5f * boxDimensions, -0.5f * boxDimensions, -radius);

            Box box = new Box(boxBase, Matrix.Identity, new Vector3(
                boxDimensions, boxDimensions, length));

            Box box2 = new Box(
                Vector3.Transform(boxBase, Matrix.CreateRotationZ(MathHelper.PiOver4)),
                Matrix.CreateRotationZ(MathHelper.PiOver4),
                new Vector3(
                boxDimensions, boxDimensions, length));

            p_skin.AddPrimitive(capsule, new MaterialProperties(0.8f, 0.8f, 0.7f));
            p_skin.AddPrimitive(box, new MaterialProperties(0.8f, 0.8f, 0.7f));
            p_skin.AddPrimitive(box2, new MaterialProperties(0.8f, 0.8f, 0.7f));

            p_body.CollisionSkin = p_skin;

            Vector3 com = SetMass(1.0f);
            // The skin is shifted by minus the returned vector so that point sits at the body
            // origin.
            p_skin.ApplyLocalTransform(new Transform(-com, Matrix.Identity));

            float m = p_body.Mass;
            float cylinderSide = length - 2 * radius;
            float capsR2 = radius * radius;
            float capsSideLen2 = length * length;
            // cnt adds the mass times the squared half length of the straight section to both
            // axes. With m = 1, r = 1 and length 4: cnt = 1, Ixx = 1.5 and Iyy = Izz ≈ 2.583.
            float cnt = m * (0.5f * cylinderSide) * (0.5f * cylinderSide);

            float Ixx = 0.5f * m * capsR2 + cnt;
            float Iyy = 0.25f * m * capsR2 + 0.083333336f * m * capsSideLen2 +
                cnt;
            float Izz = Iyy;
            p_body.SetBodyInertia(Ixx, Iyy, Izz);

            // The rotation about X turns the local Z axis, along which the primitives extend, onto
            // the vertical axis.
            p_body.MoveTo(position, Matrix.CreateRotationX(MathHelper.PiOver2));
            p_body.EnableBody();

            p_scale = new Vector3(radius, radius, length * 0.5f);

            // Next(255) yields 0 to 254, so each channel lies in [0, 254/255]; the closure fixes
            // one color per instance.
            Vector3 color = new Vector3((Engine.Rnd.Next(255)/255.0f), (Engine.Rnd.Next(255)/255.0f), (Engine.Rnd.Next(255)/255.0f));
            EffectModifier = delegate(Effect effect)
            {
                effect.Parameters["DiffuseColor"].SetValue(color);
            };
        }
    }
}
