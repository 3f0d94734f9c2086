// Small working replacement for Farseer Physics 2.x (FarseerGames.FarseerPhysics), which no registry
// serves: point bodies under gravity and forces, and axis-aligned geoms that report when they start and
// stop touching. Only the members the engine and the game call.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics
{
    public class PhysicsSimulator
    {
        readonly Vector2 gravity;
        readonly List<Body> bodies = new List<Body>();
        readonly List<Geom> geoms = new List<Geom>();
        // Pairs in contact, with whether their collision handlers let the contact respond.
        readonly Dictionary<(Geom, Geom), bool> touching = new Dictionary<(Geom, Geom), bool>();

        public bool Enabled = true;
        public bool EnableDiagnostics;

        public PhysicsSimulator(Vector2 gravity) { this.gravity = gravity; }

        public List<Geom> GeomList { get { return geoms; } }

        public void Add(Body body) { if (!bodies.Contains(body)) bodies.Add(body); }
        public void Add(Geom geom) { if (!geoms.Contains(geom)) geoms.Add(geom); }
        public void Remove(Body body) { bodies.Remove(body); }
        public void Remove(Geom geom) { geoms.Remove(geom); foreach (var pair in new List<(Geom, Geom)>(touching.Keys)) if (pair.Item1 == geom || pair.Item2 == geom) touching.Remove(pair); }

        public void Clear()
        {
            bodies.Clear();
            geoms.Clear();
            touching.Clear();
        }

        /// <summary>
        /// Only positions move here: Rotation is never changed and there is no angular velocity,
        /// unlike Farseer, which also turns bodies under torque and contacts.
        /// </summary>
        public void Update(float dt)
        {
            if (!Enabled)
                return;
            foreach (Body b in bodies)
            {
                if (!b.IsStatic)
                {
                    Vector2 acceleration = (b.IgnoreGravity ? Vector2.Zero : gravity) + (b.Mass > 0 ? b.Force / b.Mass : Vector2.Zero);
                    b.LinearVelocity += acceleration * dt;
                    b.Position += b.LinearVelocity * dt;
                }
                b.ClearForce();
            }
            for (int i = 0; i < geoms.Count; i++)
                for (int j = i + 1; j < geoms.Count; j++)
                    Collide(geoms[i], geoms[j]);
        }

        void Collide(Geom g1, Geom g2)
        {
            if (g1.Body == g2.Body || (g1.Body.IsStatic && g2.Body.IsStatic))
                return;
            Rectangle a = g1.AABB, b = g2.AABB;
            Rectangle overlap = Rectangle.Intersect(a, b);
            // Boxes that share an edge still touch: a body pushed out onto another stays in contact.
            bool touches = a.Left <= b.Right && b.Left <= a.Right && a.Top <= b.Bottom && b.Top <= a.Bottom;
            bool wasTouching = touching.ContainsKey((g1, g2));
            if (!touches)
            {
                if (wasTouching)
                {
                    touching.Remove((g1, g2));
                    if (g1.OnSeparation != null) g1.OnSeparation(g1, g2);
                    if (g2.OnSeparation != null) g2.OnSeparation(g2, g1);
                }
                return;
            }
            if (!wasTouching)
            {
                bool respond = true;
                // The handlers always get an empty contact list here, unlike Farseer, which passes
                // the contact points it finds.
                ContactList contacts = new ContactList();
                if (g1.OnCollision != null) respond &= g1.OnCollision(g1, g2, contacts);
                if (g2.OnCollision != null) respond &= g2.OnCollision(g2, g1, contacts);
                touching[(g1, g2)] = respond;
            }
            if (touching[(g1, g2)] && overlap.Width > 0 && overlap.Height > 0 && g1.CollisionResponseEnabled && g2.CollisionResponseEnabled)
            {
                // The moving body leaves along the shallow axis and loses its speed into the contact.
                Body moving = g1.Body.IsStatic ? g2.Body : g1.Body;
                Geom other = moving == g1.Body ? g2 : g1;
                Vector2 away = moving.Position - other.Body.Position;
                if (overlap.Width < overlap.Height)
                {
                    float sign = Math.Sign(away.X) == 0 ? 1 : Math.Sign(away.X);
                    moving.Position += new Vector2(sign * overlap.Width, 0);
                    if (moving.LinearVelocity.X * sign < 0) moving.LinearVelocity.X = 0;
                }
                else
                {
                    float sign = Math.Sign(away.Y) == 0 ? -1 : Math.Sign(away.Y);
                    moving.Position += new Vector2(0, sign * overlap.Height);
                    if (moving.LinearVelocity.Y * sign < 0) moving.LinearVelocity.Y = 0;
                }
            }
        }
    }
}

namespace FarseerGames.FarseerPhysics.Dynamics
{
    public class Body
    {
        public Vector2 LinearVelocity;
        internal Vector2 Force;

        public Body(float mass) { Mass = mass; }

        public float Mass { get; set; }
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public bool IsStatic { get; set; }
        public bool IgnoreGravity { get; set; }

        /// <summary>Adds to the force applied at the next step; the step then clears it.</summary>
        public void ApplyForce(Vector2 force) { Force += force; }
        public void ClearForce() { Force = Vector2.Zero; }
    }
}

namespace FarseerGames.FarseerPhysics.Collisions
{
    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);
    public delegate void SeparationEventHandler(Geom geometry1, Geom geometry2);

    public class ContactList : List<Vector2> { }

    public class Geom
    {
        readonly float width, height;

        public CollisionEventHandler OnCollision;
        public SeparationEventHandler OnSeparation;

        internal Geom(Body body, float width, float height)
        {
            Body = body;
            this.width = width;
            this.height = height;
            CollisionResponseEnabled = true;
        }

        public Body Body { get; private set; }
        public object Tag { get; set; }
        /// <summary>
        /// Friction and restitution are stored but never read, and contacts only push the moving
        /// body out and cut its speed, unlike Farseer, which uses both in its contact response.
        /// </summary>
        public float FrictionCoefficient { get; set; }
        public float RestitutionCoefficient { get; set; }
        public bool CollisionResponseEnabled { get; set; }

        /// <summary>The box around the geom, centred on its body.</summary>
        public Rectangle AABB
        {
            get { return new Rectangle((int)Math.Round(Body.Position.X - width / 2), (int)Math.Round(Body.Position.Y - height / 2), (int)width, (int)height); }
        }
    }
}

namespace FarseerGames.FarseerPhysics.Factories
{
    public class BodyFactory
    {
        public static readonly BodyFactory Instance = new BodyFactory();

        /// <summary>
        /// The sizes are ignored and bodies get only a mass, while Farseer also derives the body's
        /// moment of inertia from the shape's size.
        /// </summary>
        public Body CreateRectangleBody(float width, float height, float mass) { return new Body(mass); }
        public Body CreateCircleBody(float radius, float mass) { return new Body(mass); }
    }

    public class GeomFactory
    {
        public static readonly GeomFactory Instance = new GeomFactory();

        public Geom CreateRectangleGeom(Body body, float width, float height) { return new Geom(body, width, height); }
        /// <summary>The circle is kept as its bounding square; edges only shaped Farseer's polygon.</summary>
        public Geom CreateCircleGeom(Body body, float radius, int edges) { return new Geom(body, radius * 2, radius * 2); }
    }
}
