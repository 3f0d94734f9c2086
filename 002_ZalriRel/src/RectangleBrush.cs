/*
 * Holds the size, fill colour, border colour and depth layer of a rectangle, builds its texture on
 * Load, and draws that texture around a position. Load must run before Draw. The texture is
 * rebuilt only when Load is called again, so changing Color, BorderColor, Width or Height
 * afterwards has no effect on drawing until then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
    public class RectangleBrush
    {
        Color _borderColor;
        Color _color;
        int _height;
        float _layer;
        Texture2D _rectangleTexture;
        /// <summary>
        /// Width starts at 5 and height at 0 unless the four-argument constructor sets them.
        /// </summary>
        int _width = 5;

        public RectangleBrush()
        {
            _color = Color.Black;
        }

        public RectangleBrush(int width, int height, Color color, Color borderColor)
        {
            _color = Color.Black;

            _color = color;
            _borderColor = borderColor;
            _width = width;
            _height = height;
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                _borderColor = value;
            }
        }

        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        public float Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public void Load(GraphicsDevice graphicsDevice)
        {
            // Uses the size and colours current at this call; later changes to them need another
            // Load.
            _rectangleTexture = DrawingHelper.CreateRectangleTexture(graphicsDevice, _width, _height, _color, _borderColor);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            // The origin sits one pixel right of and below the texture centre, so a 10 by 6
            // texture gets origin (6, 4). White as the tint leaves the texture's own colours
            // unchanged, and _layer sets the sprite depth.
            spriteBatch.Draw(_rectangleTexture,
                             position,
                             null,
                             Color.White,
                             0,
                             new Vector2(1f + _rectangleTexture.Width/2f, 1f + _rectangleTexture.Height/2f),
                             1f,
                             SpriteEffects.None,
                             _layer);
        }
    }
}
