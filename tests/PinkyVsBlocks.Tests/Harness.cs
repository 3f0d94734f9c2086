using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PinkyVsBlocks.Tests
{
    /// <summary>
    /// Runs the game or an engine in this process frame by frame, beside its data files, with the
    /// keyboard driven through MonoGame's own key list and saves kept in a folder of the test run.
    /// </summary>
    public static class Harness
    {
        public static readonly string SaveRoot = Path.Combine(Path.GetTempPath(), "pvb-tests-" + Environment.ProcessId);

        static Harness()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveRoot);
        }

        public static T Start<T>(Func<T> create, int frames = 3) where T : Game
        {
            T game = create();
            Frames(game, frames);
            return game;
        }

        public static PinkyvsBlocks StartGame() { return Start(() => new PinkyvsBlocks()); }

        public static void Frames(Game game, int n)
        {
            for (int i = 0; i < n; i++)
                game.RunOneFrame();
        }

        static List<Keys> Keys()
        {
            return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static void Hold(params Keys[] keys) { foreach (Keys k in keys) if (!Keys().Contains(k)) Keys().Add(k); }

        public static void Release() { Keys().Clear(); }

        /// <summary>Presses the keys for a few frames, releases them and lets the game settle.</summary>
        public static void Press(Game game, params Keys[] keys)
        {
            Hold(keys);
            Frames(game, 3);
            Release();
            Frames(game, 14);
        }
    }
}
