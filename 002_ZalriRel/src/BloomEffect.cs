using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    /// <summary>
    /// Efecto de resplandor: las partes brillantes de la imagen se difuminan y se suman de nuevo.
    /// </summary>
    public class BloomEffect : SimplePostprocessFX
    {
        /// <summary>
        /// Constructor del efecto
        /// </summary>
        /// <param name="engine">Motor</param>
        /// <param name="vp">Puerto de imagen a renderizar</param>
        public BloomEffect(Engine engine, Viewport vp)
            : base(engine, "Content/Effects/Postprocess/bloom", vp)
        { }
    }
}
