using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    /// <summary>
    /// The back buffer copy that the post effects and the cameras take before drawing over the frame.
    /// </summary>
    public static class GraphicsDeviceExtensions
    {
        /// <summary>
        /// Copies the whole back buffer into the texture, which has the back buffer's size.
        /// </summary>
        public static void ResolveBackBuffer(this GraphicsDevice device, Texture2D target)
        {
            Color[] data = new Color[target.Width * target.Height];
            device.GetBackBufferData(data);
            target.SetData(data);
        }
    }
}
