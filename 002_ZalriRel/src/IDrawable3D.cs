using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// Defines an object that will be able to display values on the screen
    /// </summary>
    public interface IDrawable3D
    {
        /// <summary>
        /// True if the object is to be shown on screen
        /// </summary>
        bool Visible { get; set; }
        /// <summary>
        /// Draws the 3D aspect of the object
        /// </summary>
        /// <param name="cam"> The camera to be used to render the object</param>
        void Drawer(Camera3D cam);
    }
}
