using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
	/// <summary>
	/// Entity with a position, orientation and scale that draws a Model3D. When built from a file,
	/// the model and transform come from its XML during ContentLoader.
	/// </summary>
	public class Drawable3DEntity : EngineComponent, IDrawable3D
	{
		// Fields

		private bool _visible;
		public FXParametersModifier EffectModifier;
		public Model3D Model;
		protected Vector3 p_color;
		protected Vector3 p_scale;
		protected Matrix p_orientation;
		protected Vector3 p_position;

		// Properties
		public bool Visible
		{
			get
			{
				return this._visible;
			}
			set
			{
				this._visible = value;
			}
		}

		public Vector3 Position
		{
			get
			{
				return this.p_position;
			}
		}

		public Matrix Orientation
		{
			get
			{
				return this.p_orientation;
			}
		}

		// Constructors
		public Drawable3DEntity(Engine engine, string file)
			: base(engine)
		{
			this._filename = file;
			this._visible = true;
		}

		public Drawable3DEntity(Engine engine, Model3D model)
			: base(engine)
		{	
			// Data
			this._filename = null;

			// Variables
			this._visible = true;

			// Estructures
			this.Model = model;
			this.p_orientation = Matrix.Identity;
			this.p_scale = Vector3.One;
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

		/// <summary>
		/// The model node is required and throws without it. Position defaults to zero and scale to
		/// one when their nodes are missing, and orientation always restarts at identity.
		/// </summary>
		private void LoadData(XMLContainerNode drawabledata)
		{
			XMLContainerNode model = drawabledata.GetChild("model");
			if (model != null)
			{
				this.Model = new Model3D(model.GetStringAttribute("file"));
			}
			else
			{
				throw new Exception("A 3D ent must have a model");
			}

			XMLContainerNode pos = drawabledata.GetChild("position");
			if (pos != null)
			{
				this.p_position = new Vector3(pos.GetFloatAttribute("x"), pos.GetFloatAttribute("y"), pos.GetFloatAttribute("z"));
			}
			else
			{
				this.p_position = Vector3.Zero;
			}

			this.p_orientation = Matrix.Identity;

			XMLContainerNode sca = drawabledata.GetChild("scale");
			if (sca != null)
			{
				this.p_scale = new Vector3(sca.GetFloatAttribute("x"), sca.GetFloatAttribute("y"), sca.GetFloatAttribute("z"));
			}
			else
			{
				this.p_scale = Vector3.One;
			}
		}
		#endregion

		#region UtilityMethods
		/// <summary>
		/// Yaws the model around its own up axis
		/// </summary>
		/// <param name="amount">The amount to yaw</param>
		public void Yaw(float amount)
		{
			// The axis is the entity's current up, normalized because CreateFromAxisAngle needs a
			// unit axis, so the turn is about its own axis rather than world Y.
			this.p_orientation = this.p_orientation * Matrix.CreateFromAxisAngle(Vector3.Normalize(this.p_orientation.Up), amount);
		}

		/// <summary>
		/// Yaws the model around the world up axis
		/// </summary>
		/// <param name="amount">The amount to yaw</param>
		public void YawAroundWorldUp(float amount)
		{
			this.p_orientation = this.p_orientation * Matrix.CreateRotationY(amount);
		}

		/// <summary>
		/// Pitch the model by the orientation
		/// </summary>
		/// <param name="amount">The amount to pitch</param>
		public void Pitch(float amount)
		{
			this.p_orientation = this.p_orientation * Matrix.CreateFromAxisAngle(Vector3.Normalize(this.p_orientation.Right), amount);
		}

		/// <summary>
		/// Roll the model by the orientation
		/// </summary>
		/// <param name="amount">The amount to roll</param>
		public void Roll(float amount)
		{
			this.p_orientation = this.p_orientation * Matrix.CreateFromAxisAngle(Vector3.Normalize(this.p_orientation.Forward), amount);
		}

		/// <summary>
		/// Strafes the model sideways by the orientation
		/// </summary>
		/// <param name="amount">The amount to move</param>
		public void Strafe(float amount)
		{
			// Normalizing makes amount a distance in world units whatever the orientation's scale;
			// e.g. MoveForward(2) at identity moves z by -2.
			this.p_position += Vector3.Normalize(this.p_orientation.Right) * amount;
		}

		/// <summary>
		/// Moves the model relative to the orientation
		/// </summary>
		/// <param name="amount">The amount to move</param>
		public void MoveForward(float amount)
		{
			this.p_position += Vector3.Normalize(this.p_orientation.Forward) * amount;
		}

		/// <summary>
		/// Moves the model up by the orientation
		/// </summary>
		/// <param name="amount">The amount to move</param>
		public void MoveUp(float amount)
		{
			this.p_position += Vector3.Normalize(this.p_orientation.Up) * amount;
		}

		/// <summary>
		/// Moves the model up by worldspace
		/// </summary>
		/// <param name="amount">The amount to rise</param>
		public void Rise(float amount)
		{
			this.p_position += Vector3.Up * amount;
		}
		#endregion

		#region Drawing
		public void Draw(Camera3D cam)
		{
			// Hidden entities skip Drawer entirely, including any override.
			if (this._visible)
			{
				this.Drawer(cam);
			}
		}

		public virtual void Drawer(Camera3D camera)
		{
			if (this.Model != null)
			{
				// Row-vector order: scale first, then rotate, then translate, so scaling happens
				// in model space.
				Matrix world = Matrix.CreateScale(p_scale) * p_orientation * Matrix.CreateTranslation(p_position);

				this.Model.Draw(camera, world, EffectModifier);
			}
		}
		#endregion
	}
}
