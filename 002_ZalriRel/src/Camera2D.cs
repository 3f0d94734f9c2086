using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
	/// <summary>
	/// Camera that works in 2D space. Has 4 layers, a postprocessing filters container and keeps track
	/// of the zoom, position, rotation... Several cameras can be used to provide split screen, a
	/// radar, a minimap, etc.
	/// </summary>
	public class Camera2D : EngineComponent
	{
        /// <summary>
        /// Postprocessing FX
        /// </summary>
        public PostprocessEffects PostEffects;

        /// <summary>
        /// Layer depth in which this camera will be drawn
        /// </summary>
        private int _layerDepth;

        /// <summary>
        /// Rectangle corresponding to the area of the game world that will be shown by the camera
        /// </summary>
        private Rectangle _sourceRect;

        /// <summary>
        /// Rectangle corresponding to the final game resolution in screen space
        /// </summary>
		private Rectangle _destinationRect;
        
        /// <summary>
        /// Camera rotation in Radians
        /// </summary>
		private float _rotation;

        /// <summary>
        /// Viewport backup to restore in case of several cameras
        /// </summary>
        private Viewport _vpbackup;

        /// <summary>
        /// Spritebatch instance
        /// </summary>
		private SpriteBatch _spritebatch;

        /// <summary>
        /// Scale to apply to the source rectangle (logical zoom)
        /// </summary>
		private Vector2 _desiredzoom;

        /// <summary>
        /// Viewport that will correspond to the destination rect (physycal zoom)
        /// </summary>
		private Viewport _viewport;


        /// <summary>
        /// View Transformation matrix, used to move and zoom the camera.
        /// </summary>
		private Matrix _transformationMatrix;

        /// <summary>
        /// Screen Transformation matrix
        /// </summary>
		private Matrix _screenMatrix;

        /// <summary>
        /// Path that defines how the camera changes focus
        /// </summary>
		private Path2D _focuspath;

        /// <summary>
        /// Path that defines how the camera changes zoom
        /// </summary>
		private Path2D _zoompath;
		
        /// <summary>
        /// Curve that defines how the camera changes rotation
        /// </summary>
		private Curve _rotationcurve;

        /// <summary>
        /// Time of the last focus change, in milliseconds.
        /// </summary>
		private double _startfocustime;

		public Color        ClearColor;
        public Texture2D    TexBackground;
        public bool         Alpha;

        /// <summary>
        /// Backbuffer copy
        /// </summary>
		private Texture2D _resolvedbackgroud;

        /// <summary>
        /// Scale to stretch source rect to fit dest
        /// </summary>
		private Vector2 _scale;

        public string Name;

		/// <summary>
		/// Draw queues
		/// </summary>
		private Queue<DrawCall> _drawsBackground;
		private Queue<DrawCall> _drawsWorld;
		private Queue<DrawCall> _drawsForeground;

        /// <summary>
        /// The camera has 4 layers of Drawable2DEntities to draw
        /// </summary>
        public Collection<Drawable2DEntity> ComponentsLayer0;
        public Collection<Drawable2DEntity> ComponentsLayer1;
        public Collection<Drawable2DEntity> ComponentsLayer2;
        public Collection<Drawable2DEntity> ComponentsLayer3;


		#region Properties

        /// <summary>
        /// Layer depth in which this camera will be drawn
        /// </summary>
        public int LayerDepth
        {
            get { return _layerDepth; }
            set { _layerDepth = value; }
        }

        /// <summary>
        /// Rectangle corresponding to the area of the game world that will be shown by the camera
        /// </summary>
		public Rectangle Source
		{
			get { return _sourceRect; }
			set
			{
				_sourceRect = value;
				
                // Source and Destination both recompute the stretch, so whichever is set last
                // wins; a zero-width or zero-height source gives an infinite or NaN scale.
                // Example: destination 800x600 with source 400x300 gives a scale of (2, 2).
                _scale = new Vector2(
					(float)_destinationRect.Width / _sourceRect.Width,
					(float)_destinationRect.Height / _sourceRect.Height);
			}
		}

        /// <summary>
        /// Returns true if the camera isn't moving along a focus path
        /// </summary>
        public bool Static
		{
			get { return _focuspath == null; }
		}

        /// <summary>
        /// Rectangle corresponding to the final game resolution in screen space
        /// </summary>
		public Rectangle Destination
		{
			get
			{
				return _destinationRect;
			}

			set
			{
				_destinationRect = value;
				// The viewport follows, so the whole view lands in the new rectangle, scaled.
				_viewport.Bounds = value;

                _scale = new Vector2(
					(float)_destinationRect.Width / _sourceRect.Width,
					(float)_destinationRect.Height / _sourceRect.Height);
			}
		}

        /// <summary>
        /// Rectangle corresponding to the destination rectangle once stretched
        /// </summary>
		public Rectangle ResizedDestination
		{
			get
			{
				// Position and size are both multiplied by the stretch, so a destination at (100,
				// 0) with a scale of 2 reports X = 200.
				return new Rectangle(
					(int)((float)_destinationRect.X * _scale.X),
					(int)((float)_destinationRect.Y * _scale.Y),
					(int)((float)_destinationRect.Width * _scale.X),
					(int)((float)_destinationRect.Height * _scale.Y));
			}
		}

        /// <summary>
        /// Gets or sets the rotation of the camera.
        /// </summary>
        /// <value>The rotation in radians.</value>
        public float Rotation
		{
            get { return _rotation; }
            set { _rotation = value; }
		}

        /// <summary>
        /// Camera coordinates used for scaling and rotation, independent of the position.
        /// </summary>
		public Vector2 Origin
		{
			get { return new Vector2(_destinationRect.X, _destinationRect.Y); }
		}

        /// <summary>
        /// Camera offset in world terms
        /// </summary>
        public Vector2 Offset
		{
			get { return new Vector2(_sourceRect.X, _sourceRect.Y); }
		}
		
        /// <summary>
        /// Gets or sets the zoom.
        /// </summary>
		public Vector2 Zoom
		{
            // Width/Height over the stretch gives (1, 1) while _scale still matches the
            // rectangles, which is the case after Source or Destination is set. After Zoom is set
            // or Update rewrites the source, _scale keeps its old value and this returns the
            // change in logical zoom instead.
            get { return new Vector2(((float)_destinationRect.Width / _sourceRect.Width) / _scale.X,
                                     ((float)_destinationRect.Height / _sourceRect.Height) / _scale.Y); }
			set
			{
                // The focus is read before resizing so the view shrinks or grows around the same
                // world point, not around the top-left corner.
                Vector2 oldfocus = Focus;
                
                // Integer truncation: destination 800 at zoom 3 gives a source width of 266, so
                // the zoom read back is slightly off 3.
                _sourceRect.Width = (int)(_destinationRect.Width / value.X);
                _sourceRect.Height = (int)(_destinationRect.Height / value.Y);
                
                Focus = oldfocus;
                // The zoom effects in ApplyZoomFx start from and return to this value, not to the
                // live Zoom.
                _desiredzoom = value;
			}
		}

        /// <summary>
        /// Viewport that will correspond to the destination rectangle
        /// </summary>
        public Viewport Viewport
        {
            get { return _viewport; }
        }

        /// <summary>
        /// Camera width in pixels
        /// </summary>
        public int Width
        {
            get { return _destinationRect.Width; }
        }

        /// <summary>
        /// Camera height in pixels
        /// </summary>
        public int Height
        {
            get { return _destinationRect.Height; }
        }

        /// <summary>
        /// Camera center in world coordinates
        /// </summary>
		public Vector2 Focus // -> Center of the rectangle defined by Source
		{
			get
			{
                // Integer halving: with an odd width the focus lies half a pixel left of the true
                // centre, and setting and then reading Focus can drift by up to one pixel.
                return new Vector2(_sourceRect.X + (_sourceRect.Width / 2),
				                   _sourceRect.Y + (_sourceRect.Height / 2));
			}
            set
			{
				_sourceRect.X = (int)(value.X - (_sourceRect.Width / 2));
                _sourceRect.Y = (int)(value.Y - (_sourceRect.Height / 2));
            }
		}

        /// <summary>
        /// View transform matrix needed to apply the camera zoom and scroll.
        /// </summary>
		public Matrix TransformationMatrix
		{
			get { return _transformationMatrix; }
		}

        /// <summary>
        /// Screen transform matrix needed to apply the camera zoom and scroll to
        /// non-gameworld objects (HUD, textures, etc.).
        /// </summary>
		public Matrix ScreenMatrix
		{
			get { return _screenMatrix; }
		}

		#endregion
        
		#region Constructors

        public Camera2D(Engine engine, string name, Rectangle destination, Rectangle source) : base(engine)
        {
            // The scale is set to one first so that Zoom, read a few lines below, divides by a
            // defined value.
            _scale = Vector2.One;
            Name = name;

            _destinationRect = destination;

            _viewport.X = _destinationRect.X;
            _viewport.Y = _destinationRect.Y;
            _viewport.Width = _destinationRect.Width;
            _viewport.Height = _destinationRect.Height;
            _sourceRect = source;
			// Read while _scale is still one, so this stores the raw destination-to-source ratio.
			_desiredzoom = Zoom;

			_scale = new Vector2(
				(float)_destinationRect.Width / _sourceRect.Width,
				(float)_destinationRect.Height / _sourceRect.Height);

            // The sprite batch may still be null here; ContentLoader creates it again once a
            // device exists.
            if (engine.GraphicsDevice != null) // engine isn't initialized in Editor mode
            {
				_spritebatch = new SpriteBatch(this.Engine.GraphicsDevice);
            }

            Alpha = true;
            
            ComponentsLayer0 = new Collection<Drawable2DEntity>();
            ComponentsLayer1 = new Collection<Drawable2DEntity>();
            ComponentsLayer2 = new Collection<Drawable2DEntity>();
            ComponentsLayer3 = new Collection<Drawable2DEntity>();

            _drawsBackground = new Queue<DrawCall>();
            _drawsWorld = new Queue<DrawCall>();
            _drawsForeground = new Queue<DrawCall>();

            PostEffects = new PostprocessEffects(Viewport);

            _focuspath = null;

            UpdateMatrix();
        }

        /// <summary>
        /// The source and destination parameters are in the opposite order from the other
        /// constructor; they are swapped when forwarded.
        /// </summary>
        public Camera2D(Engine engine, string name, Rectangle source, Rectangle destination, Color bg) : this(engine, name, destination, source)
		{
			ClearColor = bg;
			Alpha = false;
		}
        #endregion

        //---------------------------------------------------------------------
        //       METHODS
        //---------------------------------------------------------------------

        /// <summary>
        /// Gives this camera another layer collections (useful for reusable camera setups)
        /// </summary>
        public void Wrap(Camera2D cam)
        {
            // Copies the lists. Entities added to the other camera afterwards do not appear here,
            // and this camera's old lists are dropped.
            ComponentsLayer0 = new Collection<Drawable2DEntity>(cam.ComponentsLayer0);
            ComponentsLayer1 = new Collection<Drawable2DEntity>(cam.ComponentsLayer1);
            ComponentsLayer2 = new Collection<Drawable2DEntity>(cam.ComponentsLayer2);
            ComponentsLayer3 = new Collection<Drawable2DEntity>(cam.ComponentsLayer3);
        }

        /// <summary>
        /// Adds an entity to the camera draw list
        /// </summary>
		public void Add(Drawable2DEntity ent, int layer)
        {
            switch (layer)
            {
				// An entity is added at most once per layer, but the same entity may sit in
				// several layers and then draws once for each.
				case 0: if (ComponentsLayer0.Contains(ent) == false)
                            ComponentsLayer0.Add(ent);
                            break;
                case 1: if (ComponentsLayer1.Contains(ent) == false)
                            ComponentsLayer1.Add(ent);
                            break;
                case 2: if (ComponentsLayer2.Contains(ent) == false)
                            ComponentsLayer2.Add(ent);
                            break;
                case 3: if (ComponentsLayer3.Contains(ent) == false)
                            ComponentsLayer3.Add(ent);
                            break;

                default : throw new IndexOutOfRangeException("Layer number invalid");
            }
        }

		protected override void ContentLoader()
		{
			if (_spritebatch != null)
				_spritebatch.Dispose();
			_spritebatch = new SpriteBatch(this.Engine.GraphicsDevice);
            PostEffects.LoadContent();
		}

        /// <summary>
        /// Converts a world rectangle to a screen rectangle for this camera. Useful to draw HUDs or minimaps.
        /// </summary>
        /// <param name="worldrect">Rectangle to translate</param>
        /// <returns>Translated rectangle in screenspace</returns>
		public Rectangle TranslateWorldRectToScreen(Rectangle worldrect)
		{
            // The result is axis-aligned, and a rotated rectangle cannot be expressed that way.
            if (_rotation != 0)
            {
                throw new InvalidOperationException("Translate rectangles is not applicable on rotated camera.");
            }

			// The stretch to the destination applies too, as in the draw matrix.
			Vector2 zoom = Zoom * _scale;
			return new Rectangle(
				(int)Math.Ceiling((worldrect.X - _sourceRect.X) * zoom.X),
				(int)Math.Ceiling((worldrect.Y - _sourceRect.Y) * zoom.Y),
				(int)Math.Ceiling(worldrect.Width * zoom.X),
				(int)Math.Ceiling(worldrect.Height * zoom.Y));
		}

        /// <summary>
        /// Converts a world-space point to screen-space for this specific camera.
        /// </summary>
        /// <param name="worldpoint">World-space point</param>
        /// <returns>Screen-space point translated</returns>
        public Vector2 TranslateWorldPointToScreen(Vector2 worldpoint)
        {
            Vector2 screenspace = new Vector2((worldpoint.X - _sourceRect.X) * Zoom.X * _scale.X,
                                              (worldpoint.Y - _sourceRect.Y) * Zoom.Y * _scale.Y);

            if (_rotation != 0)
            {
                // Rotates about the screen centre, matching the rotation UpdateMatrix applies
                // around the focus.
                Vector2 origin = new Vector2(Width / 2, Height / 2);
                Matrix rotation = Matrix.CreateRotationZ(_rotation);
                Vector2 tmp = Vector2.Subtract(screenspace, origin);

                screenspace = Vector2.Add(Vector2.Transform(tmp, rotation), origin);

            }

            return screenspace;
        }

        /// <summary>
        /// Converts a screen-space point to world-space for this specific camera
        /// </summary>
        /// <param name="screenpoint">Screen-space point</param>
        /// <returns>World-space point translated</returns>
        public Vector2 TranslateScreenPointToWorld(Point screenpoint)
        {
            // Undoes the zoom first, then rotates back by -_rotation about the world focus, the
            // reverse of TranslateWorldPointToScreen.
            Vector2 temp = new Vector2(_sourceRect.X + (screenpoint.X / (Zoom.X * _scale.X)),
                                       _sourceRect.Y + (screenpoint.Y / (Zoom.Y * _scale.Y)));

            if (_rotation != 0)
            {
                Matrix rot = Matrix.CreateRotationZ(-_rotation);
                Vector2 r = Vector2.Subtract(temp, Focus);

                temp = Vector2.Add(Vector2.Transform(r, rot), Focus);
            }

            return temp;
        }

		/// <summary>
		/// Recalculates the _transformationMatrix corresponding to the camera
		/// Source rectangle size (logical zoom) & focus, Destination rectangle size (physical zoom), position & rotation
		/// </summary>
		public void UpdateMatrix()
		{
			// Order matters: move the focus to the origin, rotate about it, scale, then shift to
			// the middle of the scaled viewport so the focus lands at the screen centre.
			_transformationMatrix = Matrix.CreateTranslation(new Vector3(-Focus.X, -Focus.Y, 0)) *
									Matrix.CreateRotationZ(Rotation) *
									Matrix.CreateScale(new Vector3(Zoom.X, Zoom.Y, 0) *		// 1. resize source
										new Vector3(_scale.X, _scale.Y, 0) *				// 2. stretch to fit
										new Vector3(this.Engine.GameScale.X, this.Engine.GameScale.Y, 0) *	 // 3. increase to adapt to backbuffer
										new Vector3(this.Engine.TitleSafeWindow.Scale.X, this.Engine.TitleSafeWindow.Scale.Y, 0)) *
									Matrix.CreateTranslation(new Vector3(
										Viewport.Width * this.Engine.TitleSafeWindow.Scale.X * this.Engine.GameScale.X * 0.5f,
										Viewport.Height * this.Engine.TitleSafeWindow.Scale.Y * this.Engine.GameScale.Y * 0.5f,
										0));

            // Used for background and foreground draws: backbuffer and title-safe scaling only,
            // with no scroll or zoom.
            _screenMatrix = Matrix.CreateScale(new Vector3(this.Engine.GameScale.X, this.Engine.GameScale.Y, 0) *
									new Vector3(this. Engine.TitleSafeWindow.Scale.X, this.Engine.TitleSafeWindow.Scale.Y, 0));
        }

        public void Clear()
        {
            ComponentsLayer0.Clear();
            ComponentsLayer1.Clear();
            ComponentsLayer2.Clear();
            ComponentsLayer3.Clear();
        }

		public void LookAt(Vector2 newfocus,
			CameraFocusMode focusmode,
			CameraZoomFX zoomfx,
			float param)
		{
			// Current time in milliseconds; a path starts at the time it is made
			TimeSpan timer = new TimeSpan(DateTime.Now.Ticks);

			switch (focusmode)
			{
				case CameraFocusMode.Inmediate:
					Focus = newfocus;
					_focuspath = null;
					break;

				case CameraFocusMode.ProgressiveConstantSpeed:
					// Repeated calls toward the same target keep the running path instead of
					// restarting it each frame.
					if (_focuspath == null || newfocus != _focuspath.GetFinishPoint())
					{
						float dist = (newfocus - Focus).Length();
						// With param in units per second, 300 units at 100 per second gives 3
						// seconds. Zero distance gives a 0-second path, and param = 0 gives an
						// infinite or NaN time.
						float rtime = dist / param;

						_focuspath = new Path2D();
						_startfocustime = timer.TotalMilliseconds;
						_focuspath.AddControlPoint(Focus, 0);
						_focuspath.AddControlPoint(newfocus, rtime);

						ApplyZoomFx(zoomfx, rtime);
					}

					break;

				case CameraFocusMode.Lerp:
					param /= 1000;
					goto case CameraFocusMode.ProgressiveConstantTime;

				case CameraFocusMode.ProgressiveConstantTime:
					if (_focuspath == null || newfocus != _focuspath.GetFinishPoint())
					{
						_focuspath = new Path2D();
						_startfocustime = timer.TotalMilliseconds;
						_focuspath.AddControlPoint(Focus, 0);
						_focuspath.AddControlPoint(newfocus, param);

						ApplyZoomFx(zoomfx, param);
					}

					break;
			}
		}

        #region Zoom

		public void ApplyZoomFx(CameraZoomFX zoomfx, float time)
		{
			switch (zoomfx)
			{
				case CameraZoomFX.None:
					_zoompath = null;
					break;

				case CameraZoomFX.JumpOut:
					_zoompath = new Path2D();
					_zoompath.AddControlPoint(_desiredzoom, 0);
					// The zoom rises to 1.5 times the desired value at the halfway point and
					// returns by the end. For example, zoom 2 over 4 seconds peaks at 3 after 2
					// seconds.
					_zoompath.AddControlPoint(_desiredzoom * 1.5f, time / 2);
					_zoompath.AddControlPoint(_desiredzoom * 1.0f, time);
					break;

				case CameraZoomFX.JumpIn:
					_zoompath = new Path2D();
					_zoompath.AddControlPoint(_desiredzoom, 0);
					_zoompath.AddControlPoint(_desiredzoom * 0.5f, time / 2);
					_zoompath.AddControlPoint(_desiredzoom * 1.0f, time);
					break;
			}
		}

        #endregion
		
		public void ResolveBackbuffer()
		{
			// Outside the drawing phase there is no backbuffer to copy, so the call does nothing.
			if (!this.Engine.Status.Drawing)
			{
				return;
			}

            if (_resolvedbackgroud != null)
            {
                // Any previous copy is disposed before reallocating, so only one copy exists at a
                // time.
                _resolvedbackgroud.Dispose();
            }

            // Backbuffer size NO viewport size
            PresentationParameters pp = this.Engine.GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            _resolvedbackgroud = new Texture2D(
                this.Engine.GraphicsDevice, width, height, false, format);

			this.Engine.GraphicsDevice.ResolveBackBuffer(_resolvedbackgroud);
		}
		
		public void RestoreResolved()
		{
			if (!this.Engine.Status.Drawing || _resolvedbackgroud == null)
			{
				return;
			}

            // Premultiplied alpha blending leaves the target as it is under fully transparent
            // texels of the copy, as an alpha test with Greater than 0 did.
            _spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // To clear transparent areas (caused by rolling images)
            _spritebatch.Draw(_resolvedbackgroud,
				new Rectangle(0, 0, _destinationRect.Width, _destinationRect.Height),
				_destinationRect,
				Color.White);

            _spritebatch.End();
		}

		public void SetViewport()
		{
			// Stored for RestoreViewport, so calls must be paired and must not nest.
			_vpbackup = this.Engine.GraphicsDevice.Viewport;

            Vector2 gamescale =  this.Engine.GameScale;
            Vector2 safescale =  this.Engine.TitleSafeWindow.Scale;
            Vector2 safetrans =  this.Engine.TitleSafeWindow.Translation;

			Viewport v = new Viewport();
			v = Viewport;
            // The logical viewport is mapped to backbuffer pixels and then offset into the
            // title-safe area; Ceiling keeps the size from losing a pixel.
            v.X = (int)(v.X * gamescale.X * safescale.X + safetrans.X);
            v.Y = (int)(v.Y * gamescale.Y * safescale.Y + safetrans.Y);
            v.Width = (int)Math.Ceiling(v.Width * gamescale.X * safescale.X);
            v.Height = (int)Math.Ceiling(v.Height * gamescale.Y * safescale.Y);

            this.Engine.GraphicsDevice.Viewport = v;
        }

		public void RestoreViewport()
		{
            this.Engine.GraphicsDevice.Viewport = _vpbackup;
        }

        #region DrawTextures


		/// <summary>
		/// Draws a given texture with extended information on how to do it.
		/// Transformations done in texturespace = Origin, "source rect", Scaling, Rotation, Flip
		/// </summary>
		public void DrawTexture(Texture2D texture,
			Rectangle? source,
			Vector2 pos,
			Vector2 scale,
			float rotation,
			CameraDrawMode coordmode,
			SpriteEffects effects)
		{
            Vector2 center;

            Rectangle src;
            if (source.HasValue)
            {
                src = source.Value;
            }
            else
            {
                src = new Rectangle(0, 0, texture.Width, texture.Height);
            }
			
			// Culling: unrotated world draws test a scaled box against Source, while rotated ones
			// test a bounding circle in screen space against the camera area. Draws in other modes
			// are never culled.
			if (Rotation == 0)
			{
				if (coordmode == CameraDrawMode.World)
				{
					Rectangle t = new Rectangle(
						(int)pos.X - (int)(src.Width * scale.X) / 2,
						(int)pos.Y - (int)(src.Height * scale.Y) / 2,
						(int)(src.Width * scale.X),
						(int)(src.Height * scale.Y));
					
					if(Rectangle.Intersect(t, Source) == Rectangle.Empty)
					{
						return;
					}
				}
			}
            else
            {
                Vector2 screencoords = this.TranslateWorldPointToScreen(pos);
                
                if (coordmode == CameraDrawMode.World &&
                    SimpleCollisionHelper.RectangleCircleCollision(new Rectangle(0, 0, this.Width, this.Height),
					                                               new Circle(screencoords, src.Scale(scale * Zoom * _scale).GetBoundingCircleRadius())) == false)
                {
                    return;
                }
            }

			// The rotation and scale origin is the centre of the source region, so pos is where
			// the sprite's centre is drawn.
			center = new Vector2((float)src.Width / 2, (float)src.Height / 2);


			Queue<DrawCall> q = null;

			switch(coordmode)
			{
				case CameraDrawMode.Background:
					q = _drawsBackground;
					break;
				
				case CameraDrawMode.World:
					q = _drawsWorld;
					break;
				
				case CameraDrawMode.Foreground:
					q = _drawsForeground;
					break;
			}

			// The draw is deferred to Render. texture, pos and the other arguments are captured
			// now, and the queues are emptied only there.
			q.Enqueue(new DrawCall(()=>{
					_spritebatch.Draw(texture, pos, source, Color.White, rotation, center, scale, effects, 0);
				}));
        }

		public void DrawTexture(Texture2D texture,
			Rectangle? source,
			Vector2 pos,
			float scale,
			float rotation,
			CameraDrawMode coordmode,
			SpriteEffects effects)
		{
			DrawTexture(texture, source, pos, new Vector2(scale, scale), rotation, coordmode, effects);
		}

        /// <summary>
        /// Draws a texture, or the source part of it, over the whole camera or the destination, on
        /// the background.
        /// </summary>
        public void DrawTexture(Texture2D texture)
        {
            DrawTexture(texture, null, null, CameraDrawMode.Background);
        }

        public void DrawTexture(Texture2D texture, Rectangle source)
        {
            DrawTexture(texture, source, null, CameraDrawMode.Background);
        }

        public void DrawTexture(Texture2D texture, Rectangle source, Rectangle destination)
        {
            DrawTexture(texture, source, destination, CameraDrawMode.Background);
        }

        /// <summary>
        /// Writes text with a sprite font on the foreground, in screen coordinates.
        /// </summary>
        public void DrawString(SpriteFont font, string text, Vector2 position, Color color)
        {
            _drawsForeground.Enqueue(new DrawCall(() => _spritebatch.DrawString(font, text, position, color)));
        }

        /// <summary>
        /// Draws a texture using custom source and dest rectangles. 
        /// Built for speed. Can't be rotated neither zoomed.
        /// </summary>
        public void DrawTexture(Texture2D texture, 
            Rectangle? source, 
            Rectangle? destination, 
            CameraDrawMode coordmode)
        {
            DrawTexture(texture, source, destination, coordmode, BlendState.AlphaBlend);
        }
		
		public void DrawTexture(Texture2D texture,
            Rectangle? source,
            Vector2 position,
            float scale,
			CameraDrawMode coordmode)
        {
			DrawTexture(texture, source, position, scale, 0, coordmode, SpriteEffects.None);
        }
		
		public void DrawTexture(Texture2D texture,
            Rectangle? source,
            Rectangle? destination,
            CameraDrawMode coordmode,
			BlendState blendmode)
        {
            Rectangle src;
            if (source.HasValue)
            {
                src = source.Value;
            }
            else
            {
                src = new Rectangle(0, 0, texture.Width, texture.Height);
            }
			
			Rectangle dest;
			if (destination.HasValue)
			{
				dest = destination.Value;
			}
			else
			{
				// Without a destination the texture fills the camera area, starting from its own
				// origin.
				dest = new Rectangle(0, 0, _destinationRect.Width, _destinationRect.Height);
			}

			// The world test compares dest with Source in world units; no zoom is applied.
			if (coordmode == CameraDrawMode.World &&
				Rectangle.Intersect(dest, Source) == Rectangle.Empty)
				return;
			
			Queue<DrawCall> q = null;
			
			switch(coordmode)
			{
				case CameraDrawMode.Background:
					q = _drawsBackground;
					break;
				
				case CameraDrawMode.World:
					q = _drawsWorld;
					break;
				
				case CameraDrawMode.Foreground:
					q = _drawsForeground;
					break;
			}
			
			q.Enqueue(new DrawCall(()=>{
				_spritebatch.Draw(texture, dest, src, Color.White);
			}));
        }
		#endregion
        
		/// <summary>
        /// Draws all camera entities
        /// </summary>
		public void PrepareDraw()
        {
            // Layer 3 is drawn first and layer 0 last, so layer 0 ends up on top within each
            // queue.
            foreach (Drawable2DEntity ent in ComponentsLayer3)
                ent.Draw(this);
            
            foreach (Drawable2DEntity ent in ComponentsLayer2)
                ent.Draw(this);

			foreach (Drawable2DEntity ent in ComponentsLayer1)
                ent.Draw(this);
            
            foreach (Drawable2DEntity ent in ComponentsLayer0)
                ent.Draw(this);
        }

		/// <summary>
		/// Draws all queued calls layer by layer: background, world and foreground
		/// </summary>
		public void Render()
		{
			// The matrix is rebuilt every frame, so changes from Update or setters apply before
			// drawing.
			UpdateMatrix();
			SetViewport();
			
			// Set camera to clear the previous frame or put a texture
			if (Alpha == false)
			{
				this.Engine.GraphicsDevice.Clear(ClearColor);
			}

			// Three separate batches run in a fixed order: background and foreground use
			// ScreenMatrix and world uses TransformationMatrix. Each queue is emptied, so a call
			// draws once.
			_spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ScreenMatrix);
			while(_drawsBackground.Count > 0)
			{
				_drawsBackground.Dequeue()();
			}
            _spritebatch.End();
            
            _spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, TransformationMatrix);
            while (_drawsWorld.Count > 0)
            {
                _drawsWorld.Dequeue()();
            }
            _spritebatch.End();

            _spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ScreenMatrix);
            while (_drawsForeground.Count > 0)
            {
                _drawsForeground.Dequeue()();
            }
            _spritebatch.End();

            // Post effects run while this camera's viewport is still set.
            PostEffects.Draw();

			RestoreViewport();
		}

		#region "Game Loop"

		/// <summary>
        /// Update the camera & Post FX every frame
        /// </summary>
		public void Update(GameTime gameTime)
		{
            PostEffects.Update(gameTime);
			
			if (_focuspath != null)
			{
				TimeSpan timer = new TimeSpan(DateTime.Now.Ticks);
				// Seconds elapsed, the unit used by the path control points.
				float current = (float)(timer.TotalMilliseconds - _startfocustime) / 1000;
				
				// Once the path ends, the camera keeps the last evaluated rectangle rather than
				// snapping to the target.
				if (current > _focuspath.GetFinishTime())
				{
					_focuspath = null;
				}
				else
				{
					Vector2 cfocus = _focuspath.Evaluate(current);
					Vector2 czoom;

					if (_zoompath != null)
					{
						czoom = _zoompath.Evaluate(current);
					}
					else
					{
						czoom = Zoom * _scale;
					}
					
					// The source is rebuilt around the evaluated focus. Here zoom divides the
					// destination size, as the Zoom setter does.
					_sourceRect = new Rectangle((int)(cfocus.X - Destination.Width / czoom.X / 2),
					                            (int)(cfocus.Y - Destination.Height / czoom.Y / 2),
					                            (int)(Destination.Width / czoom.X),
					                            (int)(Destination.Height / czoom.Y));
				}
			}
		}

        #endregion
    }	//CAMERA2D
}
