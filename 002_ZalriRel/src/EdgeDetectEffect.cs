/*
 * Runs an edge-detect post-process pass. LoadContent creates a sprite batch, loads the effect, and
 * allocates two render targets and a texture, all the size of the back buffer. Drawer then fills
 * that texture from the back buffer and draws it over the screen through the effect's EdgeDetect
 * technique. LoadContent must run before Drawer, because Drawer uses every field it sets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace ZalriRel
{
    public class EdgeDetectEffect : PostprocessFX
    {
        SpriteBatch spriteBatch;

        Effect EdgeDetectFX;   // effect file
        RenderTarget2D normalDepthRenderTarget;
        RenderTarget2D sceneRenderTarget;
        Texture2D resolveTarget;

        public EdgeDetectEffect(Engine engine, Viewport vp): base(engine, vp) { }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Engine.GraphicsDevice);
            EdgeDetectFX = Engine.Content.Load<Effect>(@"Content/Effects/Postprocess/EdgeDetect");

            PresentationParameters pp = Engine.GraphicsDevice.PresentationParameters;

            // create the scene render target
            sceneRenderTarget = new RenderTarget2D(Engine.GraphicsDevice,
                pp.BackBufferWidth, pp.BackBufferHeight, false,
                pp.BackBufferFormat, DepthFormat.Depth24, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);

            // create the scene normals and depth render target
            normalDepthRenderTarget = new RenderTarget2D(Engine.GraphicsDevice,
                pp.BackBufferWidth, pp.BackBufferHeight, false,
                pp.BackBufferFormat, DepthFormat.Depth24, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);

            // create the resolve new render target
            resolveTarget = new Texture2D(Engine.GraphicsDevice,
                pp.BackBufferWidth, pp.BackBufferHeight, false,
                pp.BackBufferFormat);
        }

        public void InitializeContent()
        {
        }

        public override void Drawer()
        {
            // Fills resolveTarget from the back buffer before any render target is switched, so
            // the sprite drawn below holds the finished scene.
            Engine.GraphicsDevice.ResolveBackBuffer(resolveTarget);

            // The normal/depth target is cleared to black, and the scene target below is cleared
            // to transparent white.
            Engine.GraphicsDevice.SetRenderTarget(normalDepthRenderTarget);
            Engine.GraphicsDevice.Clear(Color.Black);

            Engine.GraphicsDevice.SetRenderTarget(sceneRenderTarget);
            Engine.GraphicsDevice.Clear(new Color(1.0f, 1.0f, 1.0f, 0.0f));

            // Both targets were created at the back-buffer size, so this is the screen resolution
            // the shader samples against.
            Vector2 res = new Vector2(sceneRenderTarget.Width, sceneRenderTarget.Height);
            // A RenderTarget2D is a Texture2D, so the target is bound directly as the shader's
            // normal/depth input.
            Texture2D normDepth = normalDepthRenderTarget;
            EdgeDetectFX.Parameters["EdgeWidth"].SetValue(1f);
            EdgeDetectFX.Parameters["EdgeIntensity"].SetValue(3f);
            EdgeDetectFX.Parameters["ScreenResolution"].SetValue(res);
            EdgeDetectFX.Parameters["NormalDepthTexture"].SetValue(normDepth);

            string technique = "EdgeDetect";
            EdgeDetectFX.CurrentTechnique = EdgeDetectFX.Techniques[technique];

            // In Deferred mode the sprite is drawn only at spriteBatch.End, where the batch applies
            // the effect. Opaque blending writes the pixels opaque.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, EdgeDetectFX);


            // Resetting to null makes the pass draw to the back buffer, and it happens before End,
            // where the deferred sprite is actually drawn.
            Engine.GraphicsDevice.SetRenderTarget(null);
            spriteBatch.Draw(resolveTarget, Vector2.Zero, Color.White);

            Engine.GraphicsDevice.DepthStencilState = DepthStencilState.None;

            spriteBatch.End();


        }
    }
}
