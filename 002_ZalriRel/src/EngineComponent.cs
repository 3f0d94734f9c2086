/*
 * Base for engine-driven objects: it holds the Engine, exposes its content manager and graphics
 * device, and turns the public Initialize, LoadContent and Update calls into protected hooks for
 * subclasses. Initialize and LoadContent run their hook at most once. Update calls Updater only
 * when the component is enabled and not paused by the Guide or an inactive game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace ZalriRel
{
    public class EngineComponent : IUpdateable
    {
        public Engine Engine;

        private bool _enabled;
        private bool _disabledonguide;
        private bool _disabledoninactive;

        protected ContentManager Content { get { return Engine.Content; } }
        protected GraphicsDevice Graphics { get { return Engine.GraphicsDevice; } }

        private bool _initialized;
        private bool _contentloaded;

        #region Properties
        public bool Enabled { get { return _enabled; } set { _enabled = value; } }
        public bool DisabledOnGuideVisible { get { return _disabledonguide; } set { _disabledonguide = value; } }
        public bool DisabledOnGameInactive { get { return _disabledoninactive; } set { _disabledoninactive = value; } }
        #endregion

        public EngineComponent(Engine engine)
        {
            Engine = engine;
            _enabled = true;
            // By default updates pause while the Guide is shown and while the game is inactive.
            _disabledonguide = true;
            _disabledoninactive = true;
        }

        public void Initialize()
        {
            if (!_initialized)
            {
                // The flag is set before the hook runs, so a repeat or reentrant call does
                // nothing, even if the hook threw.
                _initialized = true;

                Initializer();
            }
        }

        protected virtual void Initializer()
        {

        }


        public void LoadContent()
        {
            if (!_contentloaded)
            {
                _contentloaded = true;

                ContentLoader();
            }
        }

        protected virtual void ContentLoader()
        {

        }

        public virtual void Dispose()
        {

        }


        public void Update(GameTime gameTime)
        {
            // Example: enabled, Guide hidden, but game inactive with DisabledOnGameInactive true,
            // so Updater is skipped.
            if ((_enabled) && !(_disabledonguide && Guide.IsVisible) && !(_disabledoninactive && !Engine.IsActive) )
                Updater(gameTime);
        }

        protected virtual void Updater(GameTime gameTime)
        {

        }

    }
}
