using System.Linq;
using Microsoft.Xna.Framework;
namespace ZalriRel
{
    /// <summary>
    /// Defines the behaviour needed to be implemented to receive updates from the engine
    /// </summary>
    public interface IUpdateable
    {
        /// <summary>
        /// True if this entity is to be updated.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// True if this entity is to be updated whenever the guide is shown
        /// </summary>
        bool DisabledOnGuideVisible { get; set; }

        /// <summary>
        /// True if this entity is to be updated when the game is inactive.
        /// </summary>
        bool DisabledOnGameInactive { get; set; }

        /// <summary>
        /// Updates the entity from the engine.
        /// </summary>
        /// <param name="gameTime">The game time</param>
        void Update(GameTime gameTime);
    }
}
