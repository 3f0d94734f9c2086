using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    /// <summary>
    /// Manager de efectos de posprocesado
    /// </summary>
    public class PostprocessFX
    {
        /// <summary>
        /// Esta o no habilitado el efecto
        /// </summary>
        public bool Enable = false;

        /// <summary>
        /// Motor
        /// </summary>
        protected Engine Engine;

        /// <summary>
        /// Viewport a renderizar
        /// </summary>
        protected Viewport _vp;

        /// <summary>
        /// Constructor del efecto
        /// </summary>
        /// <param name="engine">Motor</param>
        /// <param name="vp">Puerto de imagen a renderizar</param>
        public PostprocessFX(Engine engine, Viewport vp)
        {
            // This is the base class for postprocess effects. Subclasses override LoadContent,
            // Drawer and Updater, and callers use Draw and Update.
            Engine = engine;

            // The viewport says which area of the back buffer the effect reads and draws over.
            _vp = vp;
        }

        /// <summary>
        /// Carga los contenidos del efecto
        /// </summary>
        public virtual void LoadContent()
        { }

        /// <summary>
        /// Selecciona el puerto de imagen a renderizar
        /// </summary>
        /// <param name="vp"></param>
        public void SetViewport(Viewport vp)
        {
            // This only stores the viewport. It takes effect on the next Draw call.
            _vp = vp;
        }

        /// <summary>
        /// Render del efecto
        /// </summary>
        public void Draw()
        {
            // While Enable is false, Drawer is skipped entirely, so a disabled effect leaves the
            // back buffer unchanged.
            if (Enable)
                Drawer();
        }

        /// <summary>
        /// Método de dibujado
        /// </summary>
        public virtual void Drawer()
        { }

        /// <summary>
        /// Actualización de la lógica del efecto
        /// </summary>
        /// <param name="gameTime">Tiempo de juego</param>
        public void Update(GameTime gameTime)
        {
            // Updater also runs only while the effect is enabled, so a disabled effect's timers
            // stay frozen.
            if (Enable)
                Updater(gameTime);
        }

        /// <summary>
        /// Método de actualización
        /// </summary>
        /// <param name="gameTime">Tiempo de juego</param>
        public virtual void Updater(GameTime gameTime)
        { }


    }
}
