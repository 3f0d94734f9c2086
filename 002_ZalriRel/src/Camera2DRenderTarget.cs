/*
 * Redirects a 2D camera's drawing into an offscreen render target, then draws that image back
 * where the camera used to draw. StartRendering points the device at the target and the camera at
 * Rectangle, and the camera draws. StopRendering returns the device to the back buffer and
 * restores the camera's destination. Draw then copies the target onto that original destination,
 * stretched to fit it.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    public class Camera2DRenderTarget
    {
        private RenderTarget2D _target; 
        public Rectangle Rectangle;
        Engine Engine;
        Rectangle _originaldestination;

        Camera2D _cam;
        SpriteBatch _spritebatch;

        public Camera2DRenderTarget(Engine engine, Camera2D cam, Rectangle? rect)
        {
            this.Engine = engine;
            this._cam = cam;
            if (rect.HasValue)
                this.Rectangle = rect.Value;
            else
                this.Rectangle = new Rectangle(0, 0, cam.Width, cam.Height);
            PresentationParameters pp = this.Engine.GraphicsDevice.PresentationParameters;

            SurfaceFormat sf = pp.BackBufferFormat;
            _target = new RenderTarget2D(this.Engine.GraphicsDevice, this.Rectangle.Width, this.Rectangle.Height, false, sf, DepthFormat.None);
            // Captured once here, so StopRendering restores this value even if the camera's
            // destination changes after construction.
            this._originaldestination = cam.Destination;
            _spritebatch = new SpriteBatch(this.Engine.GraphicsDevice);
        }

        public void StartRendering()
        {
            Engine.GraphicsDevice.SetRenderTarget(this._target);
            _cam.Destination = this.Rectangle;
        }

        public void StopRendering()
        {
            Engine.GraphicsDevice.SetRenderTarget(null);
            _cam.Destination = this._originaldestination;
        }

        /// <summary>
        /// Draws the offscreen image where the camera drew before StartRendering.
        /// </summary>
        public void Draw()
        {
            _spritebatch.Begin();
            _spritebatch.Draw(this._target, this._originaldestination, Color.White);
            _spritebatch.End();
        }
    }
}
