/*
 * Keeps named full-screen effects in a ZList and forwards Update, Draw and SetViewport to each one
 * in the list's enumeration order. The effects are created only in LoadContent, using
 * Engine.Instance and the viewport given to the constructor, and each loads its own content there.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    public class PostprocessEffects
    {
        public ZList<PostprocessFX> Effects;

        private Viewport _vp;

        private bool _contentloaded;

        public PostprocessEffects(Viewport vp)
        {
            this.Effects = new ZList<PostprocessFX>();
            this._vp = vp;
        }
        public void Initialize()
        {
        }

        public void LoadContent()
        {
            // A second call returns here before adding the same names again.
            if (this._contentloaded) return;
            this.Effects.Add("Bloom", new BloomEffect(Engine.Instance, this._vp));
            this.Effects.Add("EdgeDetect", new EdgeDetectEffect(Engine.Instance, this._vp));
            this.Effects.Add("Wiggle", new WiggleEffect(Engine.Instance, this._vp));
            // These three share one class and differ only in the effect asset path.
            this.Effects.Add("BlackAndWhite", new SimplePostprocessFX(Engine.Instance, "Content/Effects/Postprocess/blackwhite", this._vp));
            this.Effects.Add("RadiantBlur", new SimplePostprocessFX(Engine.Instance, "Content/Effects/Postprocess/radiantblur", this._vp));
            this.Effects.Add("Cartoon", new SimplePostprocessFX(Engine.Instance, "Content/Effects/Postprocess/cartoon", this._vp));
            this.Effects.Add("Fade", new FadeEffect(Engine.Instance, this._vp));


            foreach (KeyValuePair<string, PostprocessFX> a in this.Effects)
            {
                a.Value.LoadContent();
            }
            this._contentloaded = true;
        }

        /// <summary>
        /// Passes the viewport only to existing effects and leaves _vp unchanged. Before
        /// LoadContent this reaches nothing, and the effects are later built with the constructor's
        /// viewport.
        /// </summary>
        public void SetViewport(Viewport vp)
        {
            foreach (KeyValuePair<string, PostprocessFX> a in this.Effects)
            {
                a.Value.SetViewport(vp);
            }
        }

        public void Draw()
        {
            foreach (KeyValuePair<string, PostprocessFX> a in this.Effects)
            {
                a.Value.Draw();
            }
        }

        public void Update(GameTime gameTime)
        {
            foreach (KeyValuePair<string, PostprocessFX> a in this.Effects)
            {
                a.Value.Update(gameTime);
            }
        }


    }
}
