/*
 * Draws a debug overlay of the 2D simulator in one SpriteBatch pass. LoadContent must run before
 * Draw, since it creates the batch, a one-pixel texture and the font. Draw then walks the
 * simulator's geom list and shifts each AABB by Offset into screen space. Depending on the flags,
 * it stretches the pixel into a tinted fill, a four-sided outline or two short axis lines, and it
 * ends by writing DebugStr.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;

namespace ZalriRel
{
    /// <summary>
    /// Debug overlay of the 2D simulator: each geom's edges, its AABB and its body's axes, moved by
    /// Offset (the world point at the top left of the screen), and the debug text.
    /// </summary>
    public class PhysicsSimulatorView
    {
        private PhysicsSimulator _simulator;
        private SpriteBatch _spritebatch;
        private Texture2D _pixel;
        private SpriteFont _font;

        public bool EnableGridView;
        public bool EnableEdgeView;
        public bool EnableAABBView;
        public bool EnableCoordinateAxisView;
        public string DebugStr;
        public Vector2 Offset;

        public PhysicsSimulatorView(PhysicsSimulator simulator)
        {
            _simulator = simulator;
        }

        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            _spritebatch = new SpriteBatch(graphicsDevice);
            // A single white pixel, which Draw tints and stretches to any rectangle; a 1 by 1
            // texture is all border, so both colours are white.
            _pixel = DrawingHelper.CreateRectangleTexture(graphicsDevice, 1, 1, Color.White, Color.White);
            _font = content.Load<SpriteFont>("Content/Fonts/Font");
        }

        public void Draw()
        {
            _spritebatch.Begin();
            foreach (Geom geom in _simulator.GeomList)
            {
                Rectangle box = geom.AABB;
                // The int cast truncates toward zero: with Offset (100.7, 20), a box at X 150
                // moves to X 50.
                box.Offset((int)-Offset.X, (int)-Offset.Y);
                if (EnableAABBView)
                    _spritebatch.Draw(_pixel, box, new Color(220, 220, 220, 80));
                if (EnableEdgeView)
                {
                    // The four strips are one pixel thick and sit inside the box, on the top row,
                    // the bottom row at Bottom - 1, the left column and the right column at Right
                    // - 1.
                    _spritebatch.Draw(_pixel, new Rectangle(box.X, box.Y, box.Width, 1), Color.Black);
                    _spritebatch.Draw(_pixel, new Rectangle(box.X, box.Bottom - 1, box.Width, 1), Color.Black);
                    _spritebatch.Draw(_pixel, new Rectangle(box.X, box.Y, 1, box.Height), Color.Black);
                    _spritebatch.Draw(_pixel, new Rectangle(box.Right - 1, box.Y, 1, box.Height), Color.Black);
                }
                if (EnableCoordinateAxisView)
                {
                    // The axes start at the AABB's centre and always point right (red) and down
                    // (green), each 10 pixels long, whatever the body's rotation.
                    Point c = box.Center;
                    _spritebatch.Draw(_pixel, new Rectangle(c.X, c.Y, 10, 1), Color.Red);
                    _spritebatch.Draw(_pixel, new Rectangle(c.X, c.Y, 1, 10), Color.Green);
                }
            }
            // The text stays at a fixed screen position and is not moved by Offset.
            if (DebugStr != null)
                _spritebatch.DrawString(_font, DebugStr, new Vector2(10, 10), Color.White);
            _spritebatch.End();
        }
    }
}
