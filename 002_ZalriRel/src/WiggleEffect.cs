using System;
using System.Linq;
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
    /// This is an example PostprocesFX which is derived from the PostprocessFX base-class
    /// It generates a shimmering wobbling effect over the whole screen
    /// Please use this class as an example on how you can create your own PostprocessFX effects
    /// Modify, extend or tweak this class to adapt it to your needs. Consider this code as
    /// a little tutorial/starting guide.
    /// This class is one of two derived classes (also SimplePostprocessFX.cs) that implement the
    /// interface we defined in the abstract class. 
    /// </summary>
    public class WiggleEffect : PostprocessFX
	{

 		/// <summary>
		/// Ok, let's get started now. We need some internal variables first.
		/// </summary>
		private SpriteBatch		    spriteBatch;	//  our spritebatch object
		/// <summary>
		/// The effect samples the back buffer through resolveTarget; renderTarget is created but
		/// never drawn into.
		/// </summary>
		private Effect			    wiggleEffect;	//  the wiggle effect we use 
		private Texture2D	resolveTarget;  //  our target on wich we resolve the current scene to
        private RenderTarget2D      renderTarget;   //  our render target to draw things into

        /* Member variables */
        private float m_Timer;

        public WiggleEffect(Engine engine, Viewport vp)
            : base(engine, vp)
            {
            }


        /*****************************************************************************************
         * 
         * The public interface of this class consists of the two member functions "LoadContent()" and 
         * "Drawer()". "LoadContent()" is resposible for loading the resources and is automatically
         * invoked by the host class. the "Drawer()" is the core function of this class
         * and contains all code needed to apply the effect.
         */

		/// <summary>
		/// Create our own SpriteBatch, load the wiggle Effect and create the Resolve target and the render targets
		/// </summary>
		public override void LoadContent()
		{	
			// The targets take the size and format of the back buffer at load time, so this must
			// be called again after a resolution change; the previous ones are disposed then.
			if (spriteBatch != null)
			{
				spriteBatch.Dispose();
				resolveTarget.Dispose();
				renderTarget.Dispose();
			}
			spriteBatch = new SpriteBatch(Engine.GraphicsDevice);
			wiggleEffect = this.Engine.Content.Load<Effect>("Content/Effects/Postprocess/wiggle");

            PresentationParameters pp = Engine.GraphicsDevice.PresentationParameters;

            Int32 width = pp.BackBufferWidth;
            Int32 height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;
            resolveTarget = new Texture2D(Engine.GraphicsDevice, width, height, false, format);
            renderTarget = new RenderTarget2D(Engine.GraphicsDevice, width, height, false, format, DepthFormat.None);
		}

		/// <summary>
		/// this function actually draws the wiggled version of the current frame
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
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, wiggleEffect);

			// The batch applies the effect to the sprite quad drawn below at End, so the timer set
			// here is the one it uses.

            wiggleEffect.Parameters["fTimer"].SetValue(m_Timer);

			// Copies the viewport area of the resolved frame to the top left corner at the same
			// size; with a viewport at 100,50 and 640x360 the source is 100,50 to 740,410 and the
			// target is 0,0 to 640,360.
			spriteBatch.Draw(
				resolveTarget, 
				new Rectangle(0, 0, _vp.Width, _vp.Height), 
				new Rectangle(_vp.X, _vp.Y, _vp.Width, _vp.Height), 
				Color.White );

			spriteBatch.End();
		}

        public override void Updater(GameTime gameTime)
        {
            // The timer grows by 2 per second of game time; 16 ms adds 0.032.
            m_Timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 500.0f;


        }

       
    }
}
