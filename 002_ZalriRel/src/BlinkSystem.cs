/*
 * Toggles a shown or hidden flag on a timer for a limited lifetime; the caller calls Update each
 * frame and reads Show and Dead. All times are in milliseconds, because Update subtracts
 * ElapsedGameTime.TotalMilliseconds. At each phase switch, both durations are multiplied (Out) or
 * divided (In) by the fade rate, so the blinking speeds up or slows down, while None keeps them
 * fixed. The system marks itself dead when its lifetime runs out or a duration drops under 0.1 ms.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MathHelper = Microsoft.Xna.Framework.MathHelper;

namespace ZalriRel
{
    /// <summary>
    /// The blink system structure
    /// </summary>
    public class BlinkSystem
    {
        /// <summary>
        /// The fade modes
        /// </summary>
        public enum FadeMode
        {
            None,
            In,
            Out
        }

        private float _showtime;
        private float _hidetime;
        private float _faderate;
        public bool Dead;
        private double _ttd;
        public bool Show = true;
        /// <summary>
        /// Each countdown is reset only when its own phase ends, so it holds the length that was
        /// current at that moment.
        /// </summary>
        private double _showcountdown;
        private double _hidecountdown;
        private FadeMode _fademode;

        /// <summary>
        /// The blink system constructor
        /// </summary>
        /// <param name="ttd">The time the system will be active</param>
        /// <param name="showtime">The show time</param>
        /// <param name="hidetime">The hide time</param>
        /// <param name="faderate">The fade rate</param>
        /// <param name="fademode">The fade mode</param>
        public BlinkSystem(float ttd, float showtime, float hidetime, float faderate, FadeMode fademode)
        {
            _ttd = ttd;
            _showtime = showtime;
            _showcountdown = _showtime;
            _hidetime = hidetime;
            _hidecountdown = _hidetime;

            _faderate = faderate;

            _fademode = fademode;
        }

        /// <summary>
        /// Applies the fade rate depeding on the fade mode
        /// </summary>
        private void ApplyFadeRate()
        {
            // Both durations scale by the same factor, so their ratio stays fixed; with rate 0.5
            // in Out mode, 400 ms becomes 200 and then 100.
            if (_fademode == FadeMode.Out)
            {
                _hidetime *= _faderate;
                _showtime *= _faderate;
            }
            else if (_fademode == FadeMode.In)
            {
                _hidetime /= _faderate;
                _showtime /= _faderate;
            }
        }

        /// <summary>
        /// Manages the system
        /// </summary>
        /// <param name="gameTime">Time rendering</param>
        public void Update(GameTime gameTime)
        {
            // Lifetime is checked first, so once _ttd is negative every later call returns at once
            // with Dead set and Show unchanged.
            _ttd -= gameTime.ElapsedGameTime.TotalMilliseconds;

            if (_ttd < 0)
            {
                Dead = true;
                return;
            }

            // When fading has shrunk either duration below 0.1 ms, blinking stops with Show forced
            // true, so the item ends up visible.
            if (_showtime < 0.1 || _hidetime < 0.1)
            {
                Show = true;
                Dead = true;
                return;
            }

            if (Show)
            {
                _showcountdown -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_showcountdown < 0)
                {
                    // The rate is applied before the reset, so the next show uses the new length,
                    // but the hide phase that follows still runs on _hidecountdown as set when the
                    // previous hide ended (the constructor value on the first cycle).
                    ApplyFadeRate();

                    _showcountdown = _showtime;
                    Show = false;
                }
            }
            else
            {
                _hidecountdown -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_hidecountdown < 0)
                {
                    ApplyFadeRate();

                    _hidecountdown = _hidetime;
                    Show = true;
                }
            }
        }
    }
}
