/*
 * Simulates game pads for tests by attaching SDL virtual joysticks, opening each one and handing
 * its device index to MonoGame's non-public GamePad.AddDevice, as MonoGame does for a plugged-in
 * pad. Set changes one virtual button and calls SDL_JoystickUpdate so the new state is read on the
 * next frame. Press holds a button for three frames, then releases it for six, with frames run
 * through Harness. Dispose closes MonoGame's devices first, then closes and detaches the SDL
 * joysticks in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PinkyVsBlocks.Tests
{
    /// <summary>
    /// Game pads simulated through SDL's virtual joysticks in MonoGame's own SDL, opened by
    /// MonoGame as it opens a plugged-in pad.
    /// </summary>
    public sealed class Pads : IDisposable
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();

        // SDL's game controller buttons, in the order of the virtual pad's buttons.
        public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftShoulder = 9, RightShoulder = 10, Up = 11, Down = 12, Left = 13, Right = 14;

        /// <summary>
        /// The list index is the pad number that Set and Press take; each entry keeps the SDL
        /// device index and the open joystick handle.
        /// </summary>
        readonly List<(int device, IntPtr joystick)> pads = new List<(int, IntPtr)>();

        public Pads(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Asks for 15 buttons, so indices 0 to 14 cover every constant above, with Right =
                // 14 the last.
                int device = SDL_JoystickAttachVirtual(1, 6, 15, 0);
                pads.Add((device, SDL_JoystickOpen(device)));
                typeof(GamePad).GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { device });
            }
            SDL_JoystickUpdate();
        }

        public void Set(int pad, int button, bool down)
        {
            SDL_JoystickSetVirtualButton(pads[pad].joystick, button, (byte)(down ? 1 : 0));
            SDL_JoystickUpdate();
        }

        /// <summary>Presses a button for a few frames, releases it and lets the game settle.</summary>
        public void Press(Game game, int pad, int button)
        {
            Set(pad, button, true);
            Harness.Frames(game, 3);
            Set(pad, button, false);
            Harness.Frames(game, 6);
        }

        public void Dispose()
        {
            // MonoGame's hold on the joysticks is released before SDL closes and detaches them.
            typeof(GamePad).GetMethod("CloseDevices", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            for (int i = pads.Count - 1; i >= 0; i--)
            {
                SDL_JoystickClose(pads[i].joystick);
                SDL_JoystickDetachVirtual(pads[i].device);
            }
        }
    }
}
