/*
 * A title-safe adjustment overlay that draws a foreground texture and, on each update, resizes or
 * moves a rectangle from controller input. It clamps the rectangle to the engine's preferred
 * resolution and turns it into Translation and Scale. Engine.ShowTitleSafeAdjust assigns
 * Controller and then registers the overlay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace ZalriRel
{
    /// <summary>
    /// Title safe window controller.
    /// </summary>
    public class TitleSafer : Drawable2DEntity
    {
        private Texture2D _bgTex;
        /// <summary>
        /// Kept in preferred-resolution units; it starts out covering the whole preferred area,
        /// which matches the initial Scale of one and Translation of zero.
        /// </summary>
        private Rectangle _tsRect;
        public Vector2 Scale;
        public Vector2 Translation;
        public GameController Controller;

        public TitleSafer (Engine engine)
            : base(engine, null)
        {
            this._tsRect.X = 0;
            this._tsRect.Y = 0;
            this._tsRect.Width = engine.PrefResolution.Width;
            this._tsRect.Height = engine.PrefResolution.Height;
            this.Scale = Vector2.One;
            this.Translation = Vector2.Zero;
        }
        protected override void ContentLoader()
        {
            this._bgTex = this.Engine.Content.Load<Texture2D>("Content/titlesafe");
        }

        protected override void Drawer(Camera2D cam)
        {
            cam.DrawTexture(this._bgTex, null, null, CameraDrawMode.Foreground);
        }

        protected override void Updater(GameTime gameTime)
        {
            // Engine.ShowTitleSafeAdjust sets Controller before registering, so updating without
            // one is treated as misuse.
            if (this.Controller == null)
            {
                throw new System.InvalidOperationException("Controller must be assigned before update TitleSafer object.");
            }
            this.Controller.StickLeftToPad();
            if (this.Controller.Left)
            {
                // Only one pad direction is applied per update, checked in the order left, right,
                // up, down. Changing the size by 2 and the position by 1 keeps the rectangle
                // centred: X 0 and width 1280 become X 1 and width 1278.
                _tsRect.Width -= 2;
                _tsRect.X++;
            }
            else if (this.Controller.Right)
            {
                _tsRect.Width += 2;
                _tsRect.X--;
            }
            else if (this.Controller.Up)
            {
                _tsRect.Height -= 2;
                _tsRect.Y++;
            }
            else if (this.Controller.Down)
            {
                _tsRect.Height += 2;
                _tsRect.Y--;
            }
            // The right stick moves the rectangle up to 4 units per update. Y is subtracted
            // because stick-up is positive while screen Y grows downward.
            _tsRect.X += (int)(4 * this.Controller.StickRight.X);
            _tsRect.Y -= (int)(4 * this.Controller.StickRight.Y);
            if (this._tsRect.X < 0)
            {
                this._tsRect.X = 0;
            }
            if (this._tsRect.Y < 0)
            {
                this._tsRect.Y = 0;
            }
            if (this._tsRect.Width > this.Engine.PrefResolution.Width)
            {
                this._tsRect.Width = this.Engine.PrefResolution.Width;
            }
            if (this._tsRect.Height > this.Engine.PrefResolution.Height)
            {
                this._tsRect.Height = this.Engine.PrefResolution.Height;
            }

            // This runs after the size clamp, so for a width of 1280 with X at 5 at 1280 wide, X
            // is pulled back to 0.
            if (this._tsRect.X + this._tsRect.Width > this.Engine.PrefResolution.Width)
            {
                this._tsRect.X = this.Engine.PrefResolution.Width - this._tsRect.Width;
            }
            if (this._tsRect.Y + this._tsRect.Height > this.Engine.PrefResolution.Height)
            {
                this._tsRect.Y = this.Engine.PrefResolution.Height - this._tsRect.Height;
            }

            this.Translation.X = this._tsRect.X;
            this.Translation.Y = this._tsRect.Y;
            // With a width of 1152 at 1280 wide, the scale is 0.9.
            this.Scale.X = (float)this._tsRect.Width / (float)this.Engine.PrefResolution.Width;
            this.Scale.Y = (float)this._tsRect.Height / (float)this.Engine.PrefResolution.Height;
            if (this.Controller.Back)
            {
                this.Engine.UnregisterDrawable2DEntity(this);
            }
        }
    }
}
