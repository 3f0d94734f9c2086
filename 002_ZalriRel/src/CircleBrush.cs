/*
 * Draws a filled, bordered circle from a texture built by DrawingHelper. Load must run before
 * Draw, because Draw uses the texture that Load creates. Changing Color, BorderColor or Radius
 * afterwards has no effect until Load is called again.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
  public class CircleBrush
  {
    private Color _color = Color.Black;
    private Color _borderColor;
    private int _radius = 5;
    private Texture2D _circleTexture;
    private float _layer;

    public CircleBrush()
    {
    }

    public CircleBrush(int radius, Color color, Color borderColor)
    {
      _color = color;
      _borderColor = borderColor;
      _radius = radius;
    }

    public Color Color
    {
      get { return _color; }
      set { _color = value; }
    }

    public Color BorderColor
    {
      get { return _borderColor; }
      set { _borderColor = value; }
    }

    public int Radius
    {
      get { return _radius; }
      set { _radius = value; }
    }

    public float Layer
    {
      get { return _layer; }
      set { _layer = value; }
    }

    public void Load(GraphicsDevice graphicsDevice)
    {
      _circleTexture = DrawingHelper.CreateCircleTexture(graphicsDevice, _radius, _color, _borderColor);
    }

    public void Draw(SpriteBatch spriteBatch, Vector2 position)
    {
      // The origin sits at about the texture's center, so position marks the circle's center. The
      // White tint leaves the baked colors unchanged, and _layer sets the sort depth.
      spriteBatch.Draw(_circleTexture, position, null, Color.White, 0f, new Vector2(1 + (_circleTexture.Width / 2f), 1 + (_circleTexture.Height / 2)), 1, SpriteEffects.None, _layer);
    }
  }
}
