using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using JigLibX.Collision;
using JigLibX.Physics;

namespace ZalriRel
{
    /// <summary>
    /// Steps of choosing a save device, including reselection after cancel or disconnect.
    /// </summary>
    internal enum SaveDevicePromptState
    {
        None,
        /// <summary>
        /// Show the device selector.
        /// </summary>
        ShowSelector,
        /// <summary>
        /// Ask the user what to do after the selector was cancelled.
        /// </summary>
        PromptForCanceled,
        /// <summary>
        /// Reopen the selector after a cancel without asking.
        /// </summary>
        ForceCanceledReselection,
        /// <summary>
        /// Ask the user what to do after the device was disconnected.
        /// </summary>
        PromptForDisconnected,
        /// <summary>
        /// Reopen the selector after a disconnect without asking.
        /// </summary>
        ForceDisconnectedReselection
    }

    /// <summary>
    /// Draw step with no arguments, used inside the engine.
    /// </summary>
    internal delegate void DrawCall();
    
    /// <summary>
    /// Defines whats the gameapp will do when the save game device isnt available ar gets disconnected.
    /// </summary>
    public enum SaveDeviceEventResponse
    {
        /// <summary>
        /// The system wont do anything.
        /// </summary>
        Nothing,

        /// <summary>
        /// The system will prompt the user for action.
        /// </summary>
        Prompt,

        /// <summary>
        /// The system wont promnpt the user, but will select a new device.
        /// </summary>
        Force
    }
}
