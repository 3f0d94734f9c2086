using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// Defines different types of Gamer Controllers
    /// </summary>
    public enum ControllerIndex
    {
        /// <summary>
        /// Any comes after the four indices, so One to Four map to 0 to 3 and Any is 4.
        /// </summary>
        One, Two, Three, Four, Any
    };

    /// <summary>
    /// Defines the power state of a gamer controller.
    /// </summary>
    public enum GameControllerPowerState
    {
        /// <summary>
        /// Power state of a controller, either on or off.
        /// </summary>
        On, Off,
    };
}
