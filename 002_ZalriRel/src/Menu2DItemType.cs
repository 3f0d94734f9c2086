using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace ZalriRel
{
    /// <summary>
    /// Defines type of item to draw on a menu system.
    /// </summary>
    public enum Menu2DItemType
    {
        /// <summary>
        /// Indicates a sprite item for a menu.
        /// </summary>
        Texture,

        /// <summary>
        /// Indicates a textfont item for a menu.
        /// </summary>
        AbcdText,
        /// <summary>
        /// An item that is a control the user can move, rather than a texture or text.
        /// </summary>
        MovableControl
    }
}
