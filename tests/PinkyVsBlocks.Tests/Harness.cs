using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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
            // The engine allows one instance at a time; the previous test's game is disposed.
            ZalriRel.Engine.Instance = null;
            // Leftovers of the previous game are finalized now, while no game is running.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Disposing a game shuts OpenAL down but leaves the sound system marked as started.
            typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            T game = create();
            Frames(game, frames);
            return game;
        }

        /// <summary>Starts the game and waits until the language menu takes input.</summary>
        public static PinkyvsBlocks StartGame() { return Start(() => new PinkyvsBlocks(), 20); }

        public static void Frames(Game game, int n)
        {
            for (int i = 0; i < n; i++)
                Frame(game);
        }

        /// <summary>
        /// Runs exactly one update of TargetElapsedTime and one draw, however long the machine
        /// takes: the game's clock is a stopwatch that never runs, and each frame is given one
        /// step of time.
        /// </summary>
        public static void Frame(Game game)
        {
            if (!(bool)Field(game, "_initialized"))
            {
                typeof(Game).GetMethod("DoInitialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, null);
                SetField(game, "_initialized", true);
                SetField(game, "_gameTimer", new System.Diagnostics.Stopwatch());
                // Only MonoGame's run loop deletes a disposed device's GL context, and with it the
                // textures it holds; frame by frame, the harness does it as the device is disposed.
                game.GraphicsDevice.Disposing += (s, e) => typeof(GraphicsDevice).GetMethod("DisposeContexts", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            SetField(game, "_accumulatedElapsedTime", game.TargetElapsedTime);
            game.RunOneFrame();
        }

        static List<Keys> KeyList()
        {
            return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static void Hold(params Keys[] keys) { foreach (Keys k in keys) if (!KeyList().Contains(k)) KeyList().Add(k); }

        public static void Release() { KeyList().Clear(); }

        /// <summary>Runs frames until the condition holds, at most the given number.</summary>
        public static bool Until(Game game, Func<bool> condition, int max = 600)
        {
            for (int i = 0; i < max && !condition(); i++)
                Frame(game);
            return condition();
        }

        static FieldInfo FieldOf(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static object Field(object target, string name) { return FieldOf(target, name).GetValue(target); }

        public static void SetField(object target, string name, object value) { FieldOf(target, name).SetValue(target, value); }

        public static Boards Boards(PinkyvsBlocks game, string camera = "playeronegame")
        {
            return game.Cameras2D.ContainsKey(camera) ? game.Cameras2D[camera].ComponentsLayer3.OfType<Boards>().FirstOrDefault() : null;
        }

        public static Pinky Pinky(Boards boards) { return (Pinky)Field(boards, "_pinky"); }

        /// <summary>
        /// Starts a single-screen game of the given level text through the game's own loader, played
        /// from the keyboard, and skips the start countdown.
        /// </summary>
        public static Boards PlayLevel(PinkyvsBlocks game, string level, DifficultyLevel difficulty = DifficultyLevel.Normal, bool skipCountdown = true, PlayerIndex player = (PlayerIndex)4)
        {
            File.WriteAllText("levels/test.txt", level);
            game.ControlPinkyA = game.ControlBlocksA = player;
            MethodInfo loader = typeof(PinkyvsBlocks).GetMethod("PlayGameLoaderSingleScreen", BindingFlags.NonPublic | BindingFlags.Instance);
            game.LoadNewContent(ZalriRel.Engine.LoadingScreenMode.Show, () => loader.Invoke(game, new object[] { "levels/test.txt", difficulty }), ZalriRel.EngineClearMode.FullClear);
            Until(game, () => Boards(game) != null && Field(Boards(game), "_pinky") != null);
            if (skipCountdown)
                Press(game, Microsoft.Xna.Framework.Input.Keys.Space);
            return Boards(game);
        }

        /// <summary>A 12 by 12 board, walls round it, the given rows replacing the empty ones.</summary>
        public static string Board(string description, string pieces, int lines, int time, params (int row, string cells)[] rows)
        {
            string[] grid = Enumerable.Repeat("#          #", 11).Append("############").ToArray();
            foreach (var r in rows)
                grid[r.row] = r.cells;
            return string.Join("\n", new[] { description, pieces, "12", "12", "800", lines.ToString(), time.ToString(), "0" }.Concat(grid));
        }

        public static string Level(params string[] boards)
        {
            return "0\n" + string.Join("\n", boards) + "\n+\n";
        }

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
