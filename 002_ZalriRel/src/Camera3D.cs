using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZalriRel
{
    /// <summary>
    /// A camera class for first-person camera movement.
    /// Camera handles keyboard (via WASD) and mouse
    /// input related to movement.
    /// </summary>
    public class Camera3D : EngineComponent
    {
        // rendering
        public static bool bUseFog = true;
        /// <summary>
        /// Fog settings are static, so every camera shares them.
        /// </summary>
        public static Color fogColor = Color.White;
        public static float fogStart = 1000;
        public static float fogEnd = 10000;
        public static float fogDensity = 0.8f;
        // position
        private Vector3 position = new Vector3(0, 0, 10); // starting position
        /// <summary>
        /// X is pitch and Y is yaw, in radians. ProcessInput keeps X within ±1.4 and Y within about
        /// ±π.
        /// </summary>
        private Vector2 angles = Vector2.Zero;

        // projection
        private float fieldOfView = MathHelper.PiOver4;
        private float nearPlaneDistance = 0.1f;
        private float farPlaneDistance = 10000f;

        // view matrix
        private Matrix view;
        private Matrix projection;       
        public PostprocessEffects PostEffects;

        // mouse handling
        private int widthOver2;
        /// <summary>
        /// Window centre in client pixels. Steering returns the cursor here, so each frame's offset
        /// from it is that frame's mouse motion.
        /// </summary>
        private int heightOver2;
        private MouseState prevMouseState = new MouseState();

        // aspect ratio
        private float aspectRatio;

        public Viewport ViewPort;
        public System.Collections.ObjectModel.Collection<Drawable3DEntity> Ents;
        public Camera3DFollowOptions FollowModeData;

        private Color _background;
        private bool _alpha;

        /// <summary>
        /// constructor for a camera without background clearing
        /// </summary>
        public Camera3D(Engine engine, Viewport vp) : base(engine)
        { // construct Camera3D

            // Centre and aspect come from the window's client bounds, not from vp.
            widthOver2 = engine.Window.ClientBounds.Width / 2;
            heightOver2 = engine.Window.ClientBounds.Height / 2;
            aspectRatio = (float)engine.Window.ClientBounds.Width / (float)engine.Window.ClientBounds.Height; // calc aspect
            UpdateProjection(); // init projection

            // Start the cursor at the centre so the first steering frame sees no offset.
            Mouse.SetPosition(widthOver2, heightOver2); // init mouse

            ViewPort = vp;
            _alpha = true;
            Ents = new System.Collections.ObjectModel.Collection<Drawable3DEntity>();
            this.PostEffects = new PostprocessEffects(vp);
            // Only this constructor turns mouse input on. With _alpha true, Clean and Draw never
            // clear.
            EnableMouseInput = true;
        }

        /// <summary>
        /// public constructor for external users with
        /// viewport and background color inputs
        /// </summary>
        public Camera3D(Engine engine, Viewport vp, Color bg)
            : base(engine)
        {
            // set viewport
            this.Engine = engine;
            widthOver2 = this.Engine.Window.ClientBounds.Width / 2;
            heightOver2 = this.Engine.Window.ClientBounds.Height / 2;

            // calculate aspect ratio
            aspectRatio = (float)this.Engine.Window.ClientBounds.Width /
                          (float)this.Engine.Window.ClientBounds.Height;

            // init projection
            UpdateProjection();

            // init mouse
            Mouse.SetPosition(widthOver2, heightOver2);

            ViewPort = vp;
            // With _alpha false, Clean and Draw clear the viewport to bg.
            _alpha = false;
            _background = bg;
            Ents = new System.Collections.ObjectModel.Collection<Drawable3DEntity>();

            this.PostEffects = new PostprocessEffects(vp);
        }

        protected override void ContentLoader()
        {
            PostEffects.LoadContent();
            base.ContentLoader();
        }

        public void Wrap(Camera3D cam)
        {
            // Copies the list, not the entities. Later adds to either camera's list don't reach
            // the other, but both draw the same objects.
            Ents = new System.Collections.ObjectModel.Collection<Drawable3DEntity>(cam.Ents);
        }

        /// <summary>
        /// Amount of movement controls how quickly the camera
        /// will respond to key and mouse movements.  This value
        /// should be some fraction of gameTime.ElapsedRealTime.Milliseconds.
        /// </summary>
        public void ProcessInput(float amountOfMovement)
        {
            // Camera-space move: D/A along X, and W along -Z, which is XNA's forward.
            Vector3 moveVector = new Vector3(); // vector to modify by input

            if (EnableKeyboardInput) // obtain keyboard state
            {
                KeyboardState keyState = Keyboard.GetState();

                // process keyboard input and add to move vector
                if (keyState.IsKeyDown(Keys.D))
                    moveVector.X += amountOfMovement;
                if (keyState.IsKeyDown(Keys.A))
                    moveVector.X -= amountOfMovement;
                if (keyState.IsKeyDown(Keys.S))
                    moveVector.Z += amountOfMovement;
                if (keyState.IsKeyDown(Keys.W))
                    moveVector.Z -= amountOfMovement;
            }

            // alter position over time based on keyboard input; we need to
            // transform move vector back to camera angles first
            Matrix yawRotation = Matrix.CreateRotationX(angles.X) *
                Matrix.CreateRotationY(angles.Y);
            // Uses the same pitch-then-yaw rotation as Rotation, so W follows the look direction,
            // including up and down.
            position += Vector3.Transform(moveVector, yawRotation);

            if (EnableMouseInput)
            {
                MouseState mouseState = Mouse.GetState(); // check if pin button has been pressed

                // A new right-click while pinned only recentres the cursor, and no rotation is
                // applied that frame.
                if ((mouseState.RightButton == ButtonState.Pressed && prevMouseState.RightButton == ButtonState.Released) && IsMousePinned)
                {
                    Mouse.SetPosition(widthOver2, heightOver2); // reset cursor
                }
                else if (mouseState.RightButton == ButtonState.Pressed || IsMousePinned)
                // camera rotates only when mouse is pressed and button not pressed
                {
                    // amountOfMovement 8 makes a 10-pixel offset turn 1 radian. Moving right
                    // lowers yaw.
                    if (mouseState.X != widthOver2) // check if mouse moved horizontally
                        angles.Y -= (amountOfMovement / 80.0f) *
                            (mouseState.X - widthOver2);

                    if (mouseState.Y != heightOver2) // check if mouse moved vertically
                        angles.X -= (amountOfMovement / 80.0f) *
                            (mouseState.Y - heightOver2);

                    // make sure that we don't look too far up or down
                    if (angles.X > 1.4f)
                        angles.X = 1.4f;
                    // Together with the check above, pitch stays within ±1.4 rad, about 80
                    // degrees.
                    if (angles.X < -1.4f)
                        angles.X = -1.4f;

                    // wrap left and right rotation
                    if (angles.Y > Math.PI)
                        angles.Y -= MathHelper.TwoPi;
                    // One 2π shift per frame keeps yaw near [-π, π].
                    if (angles.Y < -Math.PI)
                        angles.Y += MathHelper.TwoPi;

                    // Recentring makes the next frame measure only new motion.
                    Mouse.SetPosition(widthOver2, heightOver2); // reset cursor
                }

                // Only updated while mouse input is enabled. It is needed to detect the right
                // button's press edge.
                prevMouseState = mouseState; // update prev mouse state
            
            
            }
        }

        // methods computing the view and projections matrices
        private void UpdateProjection()
        {
            // Rebuilt by every projection setter below, and again on each Follow.
            projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance);
        }

        /// <summary>
        /// updates the view matrix
        /// </summary>
        private void UpdateView()
        {
            // Rebuilt only in Updater, so changes to Position or Angles show in View after the
            // next update.
            view = Matrix.CreateLookAt(position, position+Rotation.Forward, Rotation.Up);
        }

        public Matrix Rotation
        {
            get { return Matrix.CreateRotationX(angles.X) * Matrix.CreateRotationY(angles.Y); }
        }

        ///<summary>
        /// read-only view matrix
        ///</summary>
        public Matrix View
        {
            get { return view; }
            
        }

        /// <summary> 
        /// updates the projection matrix
        /// </summary>
        public Matrix Projection
        {
            get { return projection; }
            set { projection = value; }
        }

        public Matrix ViewProjection
        {
            // XNA multiplies row vectors, so view is applied first and then projection.
            get { return view * projection; }
        }

        public void Clean()
        {
            Engine.Graphics.GraphicsDevice.Viewport = ViewPort;

            if (!_alpha)
                Engine.GraphicsDevice.Clear(_background);
        }

        public void Clear()
        {
            Ents.Clear();
        }

        public Vector3 Target
        {
            get
            {
                // One unit ahead of position along the current look direction.
                Matrix rotationMatrix = Matrix.CreateRotationX(angles.X) * Matrix.CreateRotationY(angles.Y);

                return position + Vector3.Transform(Vector3.Forward, rotationMatrix);
            }

            set
            {
                Matrix rotationMatrix = Matrix.CreateRotationX(angles.X) * Matrix.CreateRotationY(angles.Y);

                Vector3 v = value - position;
                v.Normalize();

                // Pitch and yaw that turn Rotation's forward onto the direction of the target.
                angles = new Vector2((float)Math.Asin(v.Y), (float)Math.Atan2(-v.X, -v.Z));
            }           
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 Angles
        {
            get { return angles; }
            set { angles = value; }
        }

        public float FieldOfView
        {
            get { return fieldOfView; }
            set { fieldOfView = value; UpdateProjection(); }
        }

        public float AspectRatio
        {
            get { return aspectRatio; }
            set { aspectRatio = value; UpdateProjection(); }
        }

        public float NearPlaneDistance
        {
            get { return nearPlaneDistance; }
            set { nearPlaneDistance = value; UpdateProjection(); }
        }

        public float FarPlaneDistance
        {
            get { return farPlaneDistance; }
            set { farPlaneDistance = value; UpdateProjection(); }
        }

        public bool EnableMouseInput { get; set; }

        public bool EnableKeyboardInput { get; set; }

        public bool IsMousePinned { get; set; }

        public void Follow()
        {
            // The Positioning offset is rotated into the entity's orientation and scaled by
            // Distance. Positioning (0,0,1) with Distance 10 puts the camera 10 units along the
            // entity's local +Z.
            Vector3 distVect = FollowModeData.Distance * Vector3.Transform(FollowModeData.Positioning, FollowModeData.Ent.Orientation);
            position = distVect + FollowModeData.Ent.Position;
            // Uses the entity's up, so the camera rolls with it.
            view = Matrix.CreateLookAt(position, FollowModeData.Ent.Position, FollowModeData.Ent.Orientation.Up);
            UpdateProjection();
        }

        public void Draw()
        {
            // Set the viewport before drawing so the entities render into this camera's region.
            // Post effects draw last.
            Engine.Graphics.GraphicsDevice.Viewport = ViewPort;
            if (!_alpha)
                Engine.GraphicsDevice.Clear(_background);

            foreach (Drawable3DEntity ent in Ents)
                ent.Draw(this);

            PostEffects.Draw();
        }

        protected override void Updater(GameTime gameTime)
        {
            ProcessInput((float)gameTime.ElapsedGameTime.TotalMilliseconds / 20.0f);
            UpdateView();

            // Follow runs after UpdateView and replaces its view, so while following, the angles
            // do not affect the view.
            if (FollowModeData.Ent != null)
                Follow();

            base.Updater(gameTime);

            this.PostEffects.Update(gameTime);
            
        }
    }
}
