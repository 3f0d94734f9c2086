// Stand-in for JigLibX (3D physics), which no registry serves: the members the engine calls, written
// from how it calls them, handing the simulation on to Jitter2.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Jitter2;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;
using MathHelper = Microsoft.Xna.Framework.MathHelper;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;

namespace JigLibX.Math
{
    public struct Transform
    {
        public Vector3 Position;
        public Matrix Orientation;

        public Transform(Vector3 position, Matrix orientation)
        {
            Position = position;
            Orientation = orientation;
        }
    }
}

namespace JigLibX.Geometry
{
    public abstract class Primitive
    {
        protected Primitive(Vector3 position, Matrix orientation) { Transform = new Transform(position, orientation); }

        public Transform Transform { get; set; }

        /// <summary>Volume (for the mass), centre and inertia per unit mass about that centre, in the primitive's frame.</summary>
        internal abstract void MassShape(out float volume, out Vector3 centre, out Vector3 inertiaPerMass);

        internal abstract IEnumerable<RigidBodyShape> CreateShapes();

        internal static JQuaternion ToJitter(Matrix m)
        {
            Quaternion q = Quaternion.CreateFromRotationMatrix(m);
            return new JQuaternion(q.X, q.Y, q.Z, q.W);
        }

        internal static JVector ToJitter(Vector3 v) { return new JVector(v.X, v.Y, v.Z); }

        protected RigidBodyShape Placed(RigidBodyShape shape, Vector3 centre, Matrix orientation)
        {
            return new TransformedShape(shape, ToJitter(centre), JMatrix.CreateFromQuaternion(ToJitter(orientation)));
        }
    }

    /// <summary>A box whose corner is at the position, with its sides along the orientation's axes.</summary>
    public class Box : Primitive
    {
        readonly Vector3 sides;

        public Box(Vector3 pos, Matrix orient, Vector3 sideLengths) : base(pos, orient) { sides = sideLengths; }

        Vector3 Centre { get { return Transform.Position + Vector3.Transform(sides * 0.5f, Transform.Orientation); } }

        internal override void MassShape(out float volume, out Vector3 centre, out Vector3 inertiaPerMass)
        {
            volume = sides.X * sides.Y * sides.Z;
            centre = Centre;
            Vector3 s2 = sides * sides;
            inertiaPerMass = new Vector3(s2.Y + s2.Z, s2.X + s2.Z, s2.X + s2.Y) / 12f;
        }

        internal override IEnumerable<RigidBodyShape> CreateShapes()
        {
            yield return Placed(new BoxShape(sides.X, sides.Y, sides.Z), Centre, Transform.Orientation);
        }
    }

    public class Sphere : Primitive
    {
        readonly float radius;

        public Sphere(Vector3 pos, float radius) : base(pos, Matrix.Identity) { this.radius = radius; }

        internal override void MassShape(out float volume, out Vector3 centre, out Vector3 inertiaPerMass)
        {
            volume = 4f / 3f * MathHelper.Pi * radius * radius * radius;
            centre = Transform.Position;
            inertiaPerMass = new Vector3(0.4f * radius * radius);
        }

        internal override IEnumerable<RigidBodyShape> CreateShapes()
        {
            yield return Placed(new SphereShape(radius), Transform.Position, Transform.Orientation);
        }
    }

    /// <summary>A capsule starting at the position and running `length` along the orientation's Z axis.</summary>
    public class Capsule : Primitive
    {
        readonly float radius, length;

        public Capsule(Vector3 pos, Matrix orient, float radius, float length) : base(pos, orient)
        {
            this.radius = radius;
            this.length = length;
        }

        Vector3 Centre { get { return Transform.Position + Transform.Orientation.Backward * (length * 0.5f); } }

        internal override void MassShape(out float volume, out Vector3 centre, out Vector3 inertiaPerMass)
        {
            volume = MathHelper.Pi * radius * radius * (length + 4f / 3f * radius);
            centre = Centre;
            // As a solid cylinder of the capsule's whole length.
            float across = (3 * radius * radius + (length + 2 * radius) * (length + 2 * radius)) / 12f;
            inertiaPerMass = new Vector3(across, across, 0.5f * radius * radius);
        }

        internal override IEnumerable<RigidBodyShape> CreateShapes()
        {
            // Jitter's capsule runs along Y: turn Y onto the orientation's Z.
            yield return Placed(new CapsuleShape(radius, length), Centre, Matrix.CreateRotationX(MathHelper.PiOver2) * Transform.Orientation);
        }
    }

    /// <summary>The plane n·p + d = 0, solid below. Jitter has no infinite plane: a large flat box stands for it.</summary>
    public class Plane : Primitive
    {
        const float Size = 10000f, Thickness = 10f;
        readonly Vector3 normal;
        readonly float d;

        public Plane(Vector3 n, float d) : base(Vector3.Zero, Matrix.Identity)
        {
            normal = Vector3.Normalize(n);
            this.d = d;
        }

        internal override void MassShape(out float volume, out Vector3 centre, out Vector3 inertiaPerMass)
        {
            volume = 0;
            centre = Vector3.Zero;
            inertiaPerMass = Vector3.Zero;
        }

        internal override IEnumerable<RigidBodyShape> CreateShapes()
        {
            JQuaternion up = JQuaternion.CreateFromToRotation(JVector.UnitY, ToJitter(normal));
            Vector3 centre = Vector3.Transform(normal * (-d - Thickness / 2), Transform.Orientation) + Transform.Position;
            yield return new TransformedShape(new BoxShape(Size, Thickness, Size), ToJitter(centre), JMatrix.CreateFromQuaternion(ToJitter(Transform.Orientation)) * JMatrix.CreateFromQuaternion(up));
        }
    }

    public struct TriangleVertexIndices
    {
        public int I0, I1, I2;
    }

    public class TriangleMesh : Primitive
    {
        readonly List<JTriangle> triangles = new List<JTriangle>();

        public TriangleMesh() : base(Vector3.Zero, Matrix.Identity) { }

        /// <summary>Jitter builds its own tree, so the cell parameters are not needed.</summary>
        public void CreateMesh(List<Vector3> vertices, List<TriangleVertexIndices> triangleVertexIndices, int maxTrianglesPerCell, float minCellSize)
        {
            triangles.Clear();
            foreach (TriangleVertexIndices t in triangleVertexIndices)
                triangles.Add(new JTriangle(ToJitter(vertices[t.I0]), ToJitter(vertices[t.I1]), ToJitter(vertices[t.I2])));
        }

        internal override void MassShape(out float volume, out Vector3 centre, out Vector3 inertiaPerMass)
        {
            volume = 0;
            centre = Vector3.Zero;
            inertiaPerMass = Vector3.Zero;
        }

        internal override IEnumerable<RigidBodyShape> CreateShapes()
        {
            return TriangleShape.CreateAllShapes(new Jitter2.Collision.Shapes.TriangleMesh(triangles, true));
        }
    }

    public class PrimitiveProperties
    {
        public enum MassDistributionEnum { Solid, Shell }
        public enum MassTypeEnum { Mass, Density }

        public PrimitiveProperties(MassDistributionEnum massDistribution, MassTypeEnum massType, float massOrDensity)
        {
            MassDistribution = massDistribution;
            MassType = massType;
            MassOrDensity = massOrDensity;
        }

        public MassDistributionEnum MassDistribution { get; private set; }
        public MassTypeEnum MassType { get; private set; }
        public float MassOrDensity { get; private set; }
    }
}

namespace JigLibX.Collision
{
    public struct MaterialProperties
    {
        public float Elasticity, StaticRoughness, DynamicRoughness;

        public MaterialProperties(float elasticity, float staticRoughness, float dynamicRoughness)
        {
            Elasticity = elasticity;
            StaticRoughness = staticRoughness;
            DynamicRoughness = dynamicRoughness;
        }
    }

    public class MaterialTable
    {
        public enum MaterialID { Unset, UserDefined, NotBouncySmooth, NotBouncyNormal, NotBouncyRough, NormalSmooth, NormalNormal, NormalRough, BouncySmooth, BouncyNormal, BouncyRough }
    }

    public class CollisionSkin
    {
        readonly List<Primitive> primitives = new List<Primitive>();

        public CollisionSkin(JigLibX.Physics.Body owner) { Owner = owner; }

        public JigLibX.Physics.Body Owner { get; private set; }

        internal IEnumerable<Primitive> Primitives { get { return primitives; } }

        /// <summary>
        /// Both overloads drop the material, so no elasticity or roughness reaches the simulation,
        /// unlike JigLibX, which keeps a material for each primitive and uses it when contacts
        /// respond.
        /// </summary>
        public void AddPrimitive(Primitive prim, MaterialProperties matProps) { primitives.Add(prim); }

        public void AddPrimitive(Primitive prim, int matID) { primitives.Add(prim); }

        public Primitive GetPrimitiveLocal(int prim) { return primitives[prim]; }

        /// <summary>Moves every primitive by the transform, in the skin's frame.</summary>
        public void ApplyLocalTransform(Transform transform)
        {
            foreach (Primitive p in primitives)
                p.Transform = new Transform(Vector3.Transform(p.Transform.Position, transform.Orientation) + transform.Position, p.Transform.Orientation * transform.Orientation);
        }

        /// <summary>Mass, centre of mass, and inertia about the skin's origin and about the centre of mass.</summary>
        public void GetMassProperties(PrimitiveProperties primitiveProperties, out float mass, out Vector3 centerOfMass, out Matrix inertiaTensor, out Matrix inertiaTensorCoM)
        {
            List<(float m, Vector3 c, Matrix i)> parts = new List<(float, Vector3, Matrix)>();
            float volume = 0;
            foreach (Primitive p in primitives)
            {
                float v;
                Vector3 c, perMass;
                p.MassShape(out v, out c, out perMass);
                Matrix local = Matrix.CreateScale(perMass);
                local.M44 = 0;
                Matrix r = p.Transform.Orientation;
                parts.Add((v, c, Matrix.Transpose(r) * local * r));
                volume += v;
            }
            // MassDistribution is never read, so Shell primitives get solid inertia here, unlike
            // JigLibX, which gives shells their own inertia.
            float density = primitiveProperties.MassType == PrimitiveProperties.MassTypeEnum.Density ? primitiveProperties.MassOrDensity
                : (volume > 0 ? primitiveProperties.MassOrDensity / volume : 0);
            mass = density * volume;
            centerOfMass = Vector3.Zero;
            foreach (var part in parts)
                centerOfMass += part.c * (part.m * density);
            if (mass > 0)
                centerOfMass /= mass;
            inertiaTensor = new Matrix();
            inertiaTensorCoM = new Matrix();
            foreach (var part in parts)
            {
                float m = part.m * density;
                inertiaTensor += part.i * m + Shift(part.c, m);
                inertiaTensorCoM += part.i * m + Shift(part.c - centerOfMass, m);
            }
            inertiaTensor.M44 = inertiaTensorCoM.M44 = 1;
        }

        /// <summary>The parallel-axis term m(|d|²E − d dᵀ).</summary>
        static Matrix Shift(Vector3 d, float m)
        {
            float dd = d.LengthSquared();
            return new Matrix(
                m * (dd - d.X * d.X), -m * d.X * d.Y, -m * d.X * d.Z, 0,
                -m * d.Y * d.X, m * (dd - d.Y * d.Y), -m * d.Y * d.Z, 0,
                -m * d.Z * d.X, -m * d.Z * d.Y, m * (dd - d.Z * d.Z), 0,
                0, 0, 0, 0);
        }
    }

    public abstract class CollisionSystem
    {
        internal JigLibX.Physics.PhysicsSystem System;

        /// <summary>A skin with no moving body (a plane, a mesh) joins the world as a fixed body.</summary>
        public void AddCollisionSkin(CollisionSkin skin)
        {
            JigLibX.Physics.Body body = skin.Owner ?? new JigLibX.Physics.Body();
            body.CollisionSkin = skin;
            // This also makes an owning moving body immovable and puts it in the world, unlike
            // JigLibX, where adding a skin only registers it for collision detection.
            body.Immovable = true;
            System.AddBody(body);
        }
    }

    /// <summary>Accepted as the collision system; Jitter keeps its own broad phase.</summary>
    public class CollisionSystemGrid : CollisionSystem
    {
        public CollisionSystemGrid(int nx, int ny, int nz, float dx, float dy, float dz) { }
    }
}

namespace JigLibX.Physics
{
    public class PhysicsSystem
    {
        readonly World world = new World();
        CollisionSystem collisionSystem;

        public PhysicsSystem()
        {
            world.Gravity = new JVector(0, -10, 0);
            CurrentPhysicsSystem = this;
        }

        public static PhysicsSystem CurrentPhysicsSystem { get; set; }

        public CollisionSystem CollisionSystem
        {
            get { return collisionSystem; }
            set { collisionSystem = value; value.System = this; }
        }

        public void AddBody(Body body) { body.Attach(world); }

        public void RemoveBody(Body body) { body.Detach(world); }

        public void Integrate(float dt)
        {
            if (dt > 0)
                world.Step(dt, false);
        }
    }

    public class Body
    {
        RigidBody rigid;
        Vector3 position;
        Matrix orientation = Matrix.Identity;
        bool immovable;
        Matrix bodyInertia;

        public Body() { Mass = 1; }

        public CollisionSkin CollisionSkin { get; set; }
        public float Mass { get; set; }
        public Matrix BodyInertia { get { return bodyInertia; } set { bodyInertia = value; } }

        public bool Immovable
        {
            get { return immovable; }
            set
            {
                immovable = value;
                if (rigid != null)
                    rigid.MotionType = value ? MotionType.Static : MotionType.Dynamic;
            }
        }

        public Vector3 Position
        {
            get { return rigid == null ? position : new Vector3(rigid.Position.X, rigid.Position.Y, rigid.Position.Z); }
        }

        public Matrix Orientation
        {
            get
            {
                if (rigid == null)
                    return orientation;
                JQuaternion q = rigid.Orientation;
                return Matrix.CreateFromQuaternion(new Quaternion(q.X, q.Y, q.Z, q.W));
            }
        }

        public void SetBodyInertia(float xx, float yy, float zz)
        {
            bodyInertia = Matrix.CreateScale(xx, yy, zz);
        }

        public void MoveTo(Vector3 pos, Matrix orient)
        {
            position = pos;
            orientation = orient;
            if (rigid != null)
            {
                rigid.Position = Primitive.ToJitter(pos);
                rigid.Orientation = Primitive.ToJitter(orient);
                if (!immovable)
                {
                    rigid.Velocity = JVector.Zero;
                    rigid.AngularVelocity = JVector.Zero;
                }
            }
        }

        /// <summary>Puts the body into the current physics system.</summary>
        public void EnableBody()
        {
            PhysicsSystem.CurrentPhysicsSystem.AddBody(this);
        }

        internal void Attach(World world)
        {
            if (rigid != null)
                return;
            rigid = world.CreateRigidBody();
            if (CollisionSkin != null)
                foreach (Primitive p in CollisionSkin.Primitives)
                    foreach (RigidBodyShape shape in p.CreateShapes())
                        rigid.AddShape(shape, MassInertiaUpdateMode.Preserve);
            rigid.MotionType = immovable ? MotionType.Static : MotionType.Dynamic;
            if (!immovable && Mass > 0)
            {
                if (bodyInertia.M11 > 0 && bodyInertia.M22 > 0 && bodyInertia.M33 > 0)
                    rigid.SetMassInertia(new JSymmetricMatrix(bodyInertia.M11, bodyInertia.M12, bodyInertia.M13, bodyInertia.M22, bodyInertia.M23, bodyInertia.M33), Mass);
                else
                    rigid.SetMassInertia(Mass);
            }
            MoveTo(position, orientation);
        }

        internal void Detach(World world)
        {
            if (rigid == null)
                return;
            position = Position;
            orientation = Orientation;
            world.Remove(rigid);
            rigid = null;
        }
    }
}
