using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    /// <summary>
    /// Efecto de fundido
    /// </summary>
    public class FadeEffect : PostprocessFX
    {
        /// <summary>
        /// spriteBatch de dibujado
        /// </summary>
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Efecto del fade
        /// </summary>
        private Effect fadeEffect;

        /// <summary>
        /// ResolveTexture a renderizar
        /// </summary>
        private Texture2D resolveTarget;

        /// <summary>
        /// Intentisidad del efecto
        /// </summary>
        private float _light = 0f;

        /// <summary>
        /// Modo de fundido
        /// </summary>
        public FadeMode Mode = FadeMode.None;

        /// <summary>
        /// Tiempo de efecto de fundido
        /// </summary>
        private float _counter;

        /// <summary>
        /// Inicializa el efecto
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="vp"></param>
        public FadeEffect(Engine engine, Viewport vp)
            : base(engine, vp)
        {}

        /// <summary>
        /// Selecciona el tiempo del efecto
        /// </summary>
        /// <param name="time">Tiempo</param>
        public void SetFadeTime(float time)
        {
            // Seconds are converted to milliseconds to match the elapsed time that Updater
            // subtracts. A time of zero makes the first ratio 0/0 in Updater.
            _counter = time * 1000;
            _initcounter = time * 1000;

            // The starting light depends on the Mode set before this call, so set Mode first.
            if (Mode == FadeMode.None || Mode == FadeMode.In || Mode == FadeMode.InOut)
                _light = 0f;
            else
                _light = 1f;
        }

        private float _initcounter;

        /// <summary>
        /// Carga los contenidos del efeco
        /// </summary>
        public override void LoadContent()
        {
            // The back buffer is copied into a resolve texture of the same size and format, which
            // the fade shader then redraws.
            spriteBatch = new SpriteBatch(Engine.GraphicsDevice);
            
            fadeEffect = Engine.Content.Load<Effect>("Content/Effects/Postprocess/fade");

            PresentationParameters pp = Engine.GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;
            resolveTarget = new Texture2D(Engine.GraphicsDevice, width, height, false, format);
        }

        /// <summary>
        /// Método de dibujado
        /// </summary>
        public override void Drawer()
        {
            // The device viewport is saved here and restored at the end, so other renderers keep
            // their own viewport.
            Viewport v = Engine.GraphicsDevice.Viewport;

            Engine.GraphicsDevice.Viewport = _vp;
            // The current frame is resolved first, so the shader draws over what was already
            // rendered.
            Engine.GraphicsDevice.ResolveBackBuffer(resolveTarget);

            // Begin render with effect
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, fadeEffect);

            // Selecciona la intensidad del efecto
            fadeEffect.Parameters["light"].SetValue(_light);

            // Renderiza
            spriteBatch.Draw(resolveTarget, new Rectangle(0, 0, _vp.Width, _vp.Height), new Rectangle(_vp.X, _vp.Y, _vp.Width, _vp.Height), Color.White);

            // End render with effect
            spriteBatch.End();

            Engine.GraphicsDevice.Viewport = v;
        }

        /// <summary>
        /// Método de actualización
        /// </summary>
        /// <param name="gameTime">Tiempo de juego</param>
        public override void Updater(GameTime gameTime)
        {
            // The light is the fraction of time remaining. For example, with 1000 ms set and 250
            // ms left, the light is 0.25.
            _counter -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (_counter > 0f)
                _light = _counter / _initcounter;
            else
            {
                // InOut and OutIn restart the counter and switch to their second half. Any other
                // mode finishes, turning the effect off with the light at 0.
                switch(Mode)
                {
                    case FadeMode.InOut:
                        _counter = _initcounter;
                        Mode = FadeMode.Out;
                        break;

                    case FadeMode.OutIn:
                        _counter = _initcounter;
                        Mode = FadeMode.In;
                        break;

                    default:
                        _light = 0f;
                        Enable = false;
                        break;
                }
            }

            // In these modes the light is inverted so it rises as the counter falls. This runs
            // after the mode switch, so InOut inverts only during its first half.
            if (Mode == FadeMode.None || Mode == FadeMode.In || Mode == FadeMode.InOut)
                _light = 1 - _light;
        }
    }
}
