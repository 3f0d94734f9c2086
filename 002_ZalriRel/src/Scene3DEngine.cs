/*
 * Holds named 3D cameras and fans Draw, Update, Clear, Add and Remove out to every one of them.
 * LoadContent creates the "main" camera covering the engine's preferred resolution, registers it
 * as an engine component, loads it and sets a starting position and target.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    public class Scene3DEngine
    {
        protected Engine Engine;
        public ZList<Camera3D> Cameras3D;

        public Scene3DEngine(Engine engine)
        {
            this.Engine = engine; 
            this.Cameras3D = new ZList<Camera3D>();
        }

        public void LoadContent()
        {
            Viewport v; 
            v = new Viewport();
            v.X = 0;
            v.Y = 0;
            v.Width = this.Engine.PrefResolution.Width;
            v.Height = this.Engine.PrefResolution.Height;

            Camera3D c = new Camera3D(Engine, v);
            this.Cameras3D.Add("main", c);                     
            this.Engine.EngineComponents.Add(c);

            // Loaded after it is added, then positioned; the position and target are fixed
            // starting values.
            this.Cameras3D["main"].LoadContent();

            this.Cameras3D["main"].Position = new Vector3(24.47700f, 6.046000f, 35.32800f);
            this.Cameras3D["main"].Target = new Vector3(28.31000f, 7.480000f, 34.14000f);

        }

        /// <summary>
        /// Does nothing here; derived classes can override it.
        /// </summary>
        public virtual void LoadScene(string file) { }

        public void Draw()
        {
            foreach (KeyValuePair<string, Camera3D> c in Cameras3D)
                c.Value.Draw();
        }

        /// <summary>
        /// Each camera keeps its own entity list, so a camera added after this call does not get
        /// the entity.
        /// </summary>
        public void Add(Drawable3DEntity ent)
        {
            foreach (KeyValuePair<string, Camera3D> c in Cameras3D)
                c.Value.Ents.Add(ent);
        }

        public void Remove(Drawable3DEntity ent)
        {
            foreach (KeyValuePair<string, Camera3D> c in Cameras3D)
                c.Value.Ents.Remove(ent);
        }
        
        public void Clear()
        {
            foreach (KeyValuePair<string, Camera3D> c in Cameras3D)
                c.Value.Clear();
        }

        public void Update(GameTime gameTime)
        {
            foreach (KeyValuePair<string, Camera3D> c in Cameras3D)
                c.Value.Update(gameTime);
        }


    }
}
