using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZalriRel
{
    /// <summary>
    /// This is a context class for a simple PostprocesFX. It loads any .fx file
    /// containing post processing shader-effect.
    /// </summary>
    public class SimplePostprocessFX : PostprocessFX
	{

 		/// <summary>
		/// Ok, let's get started now. We need some internal variables first.
		/// </summary>
		private SpriteBatch		    spriteBatch;	//  our spritebatch object
        private String _shader;                     //  shader to load
		private Effect			    PostEffect;	    //  the post process effect we use 
		private Texture2D	resolveTarget;  //  our target on wich we resolve the current scene to
        private RenderTarget2D      renderTarget;   //  our render target to draw things into


        /// <summary>
        /// The shader is a content asset name, loaded through the engine content manager in
        /// LoadContent.
        /// </summary>
        public SimplePostprocessFX(Engine engine, String shader, Viewport vp)
            : base(engine, vp)
            {
            _shader = shader;
            }


        /*****************************************************************************************
         * 
         * The public interface of this class consists of the two member functions "LoadContent()" and 
         * "Drawer()". "LoadContent()" is resposible for loading the resources and is automatically
         * invoked by the host class. the "Drawer()" is the core function of this class
         * and contains all code needed to apply the effect.
         */

		/// <summary>
		/// Create our own SpriteBatch, load the Effect and create the Resolve target and the render targets
		/// </summary>
		public override void LoadContent()
		{	
			// The targets use the back buffer size and format at load time, so this must run again
			// after the resolution changes; the previous ones are disposed then.
			if (spriteBatch != null)
			{
				spriteBatch.Dispose();
				resolveTarget.Dispose();
				renderTarget.Dispose();
			}
			spriteBatch = new SpriteBatch(Engine.GraphicsDevice);
			PostEffect = this.Engine.Content.Load<Effect>(_shader);

            PresentationParameters pp = Engine.GraphicsDevice.PresentationParameters;

            Int32 width = pp.BackBufferWidth;
            Int32 height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;
            resolveTarget = new Texture2D(Engine.GraphicsDevice, width, height, false, format);
            renderTarget = new RenderTarget2D(Engine.GraphicsDevice, width, height, false, format, DepthFormat.None);
        }

		/// <summary>
		/// this function actually draws the processed version of the current frame
		/// </summary>
		public override void Drawer()
		{
            /* Resolve the current target to our resolvetarget texture.*/
            Engine.GraphicsDevice.ResolveBackBuffer(resolveTarget);

			/* Use the sprite batch of our scene, so that the texture will be put on
			 * and into the scene. We use some special parameters we might want to
			 * tweak. If you don't know what these parameters do, please check up
			 * the SpriteBatch.Draw documentation.
			 * 
			 * After beginning the spritebatch, we start the effect. This tells the
			 * effect class that it will apply on any drawn texture. After that we use
			 * Begin() on the current technique, this tells the engine to apply the
			 * technique on any geometry rendered. (e.g. it would not have any effect
			 * on just using the build-in DrawLine/RawLines functions, but effects 
			 * complex models).
			 * 
			 */
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, PostEffect);

			// The batch applies the effect's current technique to the sprite when it draws it, at
			// End.

			// The viewport area of the resolved frame is drawn at the same size to the top left
			// corner of the current target, with blending off so it replaces what was there.
			spriteBatch.Draw(
				resolveTarget, 
				new Rectangle(0, 0, _vp.Width, _vp.Height), 
				new Rectangle(_vp.X, _vp.Y, _vp.Width, _vp.Height), 
				Color.White );

			spriteBatch.End();
		}	    
    }
}
