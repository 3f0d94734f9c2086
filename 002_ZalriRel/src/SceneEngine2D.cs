/*
 * Holds named 2D cameras, two of which, "alwaysontop" and "fullscreen", are built in Initialize
 * over the preferred resolution. They must exist before LoadContent, which looks them up by name.
 * Draw prepares every camera and then renders every camera, each pass going from layer depth 10
 * down to 0, so a lower depth renders later. Clear drops all other cameras and resets the two
 * built-in ones.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ZalriRel
{
    public class SceneEngine2D
    {
        protected Engine Engine;
        public ZList<Camera2D> Cameras2D;

        public SceneEngine2D(Engine engine)
        {
            this.Engine = engine;
            this.Cameras2D = new ZList<Camera2D>();
        }

        public void Initialize()
        {
            this.Cameras2D.Add("alwaysontop", new Camera2D(Engine, "alwaysontop",
                new Rectangle(0, 0, Engine.PrefResolution.Width, Engine.PrefResolution.Height),
                new Rectangle(0, 0, Engine.PrefResolution.Width, Engine.PrefResolution.Height)));

            this.Cameras2D.Add("fullscreen", new Camera2D(Engine, "fullscreen",
                new Rectangle(0, 0, Engine.PrefResolution.Width, Engine.PrefResolution.Height),
                new Rectangle(0, 0, Engine.PrefResolution.Width, Engine.PrefResolution.Height)));
            
            // Depth 0 is handled last in both Draw passes, so alwaysontop renders after
            // fullscreen.
            this.Cameras2D["alwaysontop"].LayerDepth = 0;
            this.Cameras2D["fullscreen"].LayerDepth = 1;
        }

        public void LoadContent()
        {
            this.Cameras2D["fullscreen"].LoadContent();
            this.Cameras2D["alwaysontop"].LoadContent();
        }
        
        public virtual void LoadScene(string file) { }

        public void Draw()
        {
            // Cameras whose LayerDepth lies outside 0 to 10 are never prepared or rendered. With
            // the two built-ins the order is: prepare fullscreen, prepare alwaysontop, render
            // fullscreen, render alwaysontop.
            for (int d = 10; d >= 0; d--)
            {
                foreach (KeyValuePair<string, Camera2D> c in Cameras2D)
                {
                    if (c.Value.LayerDepth == d)
                    {
                        c.Value.PrepareDraw();
                    }
                }
            }

            for (int d = 10; d >= 0; d--)
            {
                foreach (KeyValuePair<string, Camera2D> c in Cameras2D)
                {
                    if (c.Value.LayerDepth == d)
                    {
                        c.Value.Render();
                    }
                }
            }

        }

        /// <summary>
        /// Takes the entity out of all four layers of every camera, whichever one it was added to.
        /// </summary>
        public void Remove(Drawable2DEntity ent) 
        {
            foreach (KeyValuePair<string, Camera2D> c in Cameras2D)
            {
                c.Value.ComponentsLayer0.Remove(ent);
                c.Value.ComponentsLayer1.Remove(ent);
                c.Value.ComponentsLayer2.Remove(ent);
                c.Value.ComponentsLayer3.Remove(ent);
            }
        }

        public void Clear()
        {

            // Names are collected first and removed after the loop, so the collection is not
            // changed while it is enumerated.
            List<string> Cams2Delete = new List<string>();
            foreach (KeyValuePair<string, Camera2D> c in Cameras2D)
            {
                if (c.Key == "alwaysontop" || c.Key == "fullscreen")
                    c.Value.Clear();
                else
                    Cams2Delete.Add(c.Key);
            }
            foreach (string c in Cams2Delete)
                Cameras2D.Remove(c);


            // These key checks let Clear run even if Initialize never added the built-in cameras.
            if (this.Cameras2D.ContainsKey("alwaysontop"))
            {
                this.Cameras2D["alwaysontop"].Alpha = true;
                this.Cameras2D["alwaysontop"].ClearColor = Color.White;
            }

            if (this.Cameras2D.ContainsKey("fullscreen"))
            {
                this.Cameras2D["fullscreen"].Alpha = true;
                this.Cameras2D["fullscreen"].ClearColor = Color.White;
            }
        }
        
        public void Update(GameTime gameTime)
        {
            foreach (KeyValuePair<string, Camera2D> c in Cameras2D)
                c.Value.Update(gameTime);
        }
        
    }
}
