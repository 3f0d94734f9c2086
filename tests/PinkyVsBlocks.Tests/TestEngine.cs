/*
 * Test helpers: an engine subclass loaded from game.xml can register cameras, read back what was
 * drawn and make solid-colour textures, and a drawable entity paints a given texture. A test gets
 * the engine from Run, makes textures with Flat, draws them with Painter, then checks the result
 * with Frame or Pixel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZalriRel;

namespace PinkyVsBlocks.Tests
{
    /// <summary>A bare engine on the game's settings file, as a caller of the library builds one.</summary>
    public class TestEngine : Engine
    {
        public TestEngine() : base("game.xml") { }

        public void AddCamera2D(string name, Camera2D cam, int depth) { AddCamera(name, cam, depth); }

        /// <summary>
        /// The engine is built by the factory handed to Harness.Start, not directly by Run.
        /// </summary>
        public static TestEngine Run() { return Harness.Start(() => new TestEngine(), 3); }

        public Color[] Frame()
        {
            // The array holds exactly one entry per back-buffer pixel, so GetBackBufferData fills
            // it whole, row by row.
            Color[] pixels = new Color[GraphicsDevice.PresentationParameters.BackBufferWidth * GraphicsDevice.PresentationParameters.BackBufferHeight];
            GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }

        /// <summary>
        /// Reads the whole frame on every call, then indexes row-major: with width 800, pixel (3,
        /// 2) is entry 2*800+3 = 1603.
        /// </summary>
        public Color Pixel(int x, int y) { return Frame()[y * GraphicsDevice.PresentationParameters.BackBufferWidth + x]; }

        public Texture2D Flat(Color color, int width = 64, int height = 64)
        {
            Texture2D texture = new Texture2D(GraphicsDevice, width, height);
            Color[] data = new Color[width * height];
            for (int i = 0; i < data.Length; i++)
                data[i] = color;
            texture.SetData(data);
            return texture;
        }
    }

    /// <summary>Draws a texture over the whole camera every frame, or centred on a world point.</summary>
    public class Painter : Drawable2DEntity
    {
        public Texture2D Texture;
        public Vector2? World;

        public Painter(Engine engine, Texture2D texture) : base(engine) { Texture = texture; }

        protected override void Drawer(Camera2D cam)
        {
            // Without a World point, the one-argument overload is used.
            if (World.HasValue)
                cam.DrawTexture(Texture, null, World.Value, 1f, CameraDrawMode.World);
            else
                cam.DrawTexture(Texture);
        }
    }
}
