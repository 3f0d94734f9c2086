using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace ZalriRel
{
    /// <summary>
    /// Diferent modes of behaviour for item in a menu
    /// </summary>
    public enum MenuItemMode
    {
        /// <summary>
        /// Active marks the item currently selected; Disabled items are not selectable.
        /// </summary>
        Enabled, Active, Disabled,
    }
}
