/*
 * Adds a JigLibX physics body and collision skin to a 3D entity and draws the model from the
 * body's pose. The Model3D constructor sets neither p_body nor p_skin. Subclasses built that way
 * create both themselves, call SetMass and enable the body. Static and Drawer read p_body
 * directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;
using JigLibX.Math;

namespace ZalriRel
{
	public class Physical3DEntity : Drawable3DEntity
	{
		// Fields
		protected Body p_body;
		protected CollisionSkin p_skin;
		protected VertexPositionColor[] wf;
		// Properties
		public Body PBody
		{
			get
			{
				return this.p_body;
			}
		}

		public CollisionSkin PSkin
		{
			get
			{
				return this.p_skin;
			}
		}

		public bool Static
		{
			get
			{
				return this.p_body.Immovable;
			}
			set
			{
				this.p_body.Immovable = value;
			}
		}

		// Constructors
		public Physical3DEntity(Engine engine, string file) : base(engine, file) 
		{
			this.p_body = new Body();
			this._filename = file;
		}

		public Physical3DEntity(Engine engine, Model3D model) : base(engine, model)
		{
		}

		private string _filename;
		// Methods
		#region Initialization
		protected override void ContentLoader()
		{
			if (this._filename != null)
			{
				XMLContainer root = new XMLContainer(this._filename);
				XMLContainerNode drawable = root.GetChild("drawable3ddata");
				this.LoadData(drawable);
			}
			base.ContentLoader();
		}

		private void LoadData(XMLContainerNode physicaldata)
		{

		}

		protected Vector3 SetMass(float mass)
		{
			// The mass argument is passed with MassTypeEnum.Density, so the body mass comes from
			// this value together with the skin's primitives. The returned center of mass is for
			// callers to offset the body's position.
			PrimitiveProperties primitiveProperties = new PrimitiveProperties(PrimitiveProperties.MassDistributionEnum.Solid, PrimitiveProperties.MassTypeEnum.Density, mass);

			float bodyMass;
			Vector3 com;
			Matrix it, itCom;

			// p_skin must already hold its primitives, because mass and inertia are computed from
			// them.
			this.p_skin.GetMassProperties(primitiveProperties, out bodyMass, out com, out it, out itCom);
			this.p_body.BodyInertia = itCom;
			this.p_body.Mass = bodyMass;
			return com;
		}
		#endregion


		#region Drawing
		public override void Drawer(Camera3D camera)
		{
			// The entity's position and orientation follow its body, so a camera can follow it.
			this.p_position = p_body.Position;
			this.p_orientation = p_body.Orientation;
			if (this.Model != null)
			{
				Matrix world;
				if (this.p_body.CollisionSkin != null)
				{
					// When there is a skin, the first primitive's local orientation is applied
					// between the scale and the body rotation, so the model turns with that
					// primitive.
					world = Matrix.CreateScale(p_scale) * p_body.CollisionSkin.GetPrimitiveLocal(0).Transform.Orientation * p_body.Orientation * Matrix.CreateTranslation(p_body.Position);
				}
				else
				{
					world = Matrix.CreateScale(p_scale) * p_body.Orientation * Matrix.CreateTranslation(p_body.Position);
				}

			
				this.Model.Draw(camera, world, EffectModifier);
			}
		}
		#endregion
	}
}
