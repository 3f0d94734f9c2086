/*
 * A menu item that lays out a row of localized option strings centered on its X location. The
 * selected option is drawn with the font's ACTIVE sprite and the rest with INACTIVE.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
  /// <summary>
  /// Položka 2D menu která umožňuje výběr jedné z možností
  /// </summary>
  public class MenuItem2DSelect : MenuItem2D
  {
    private string[] _options;
    private TextureFont _font;
    private int _selected;

    /// <summary>
    /// Vybraná možnost
    /// </summary>
    public int Selected
    {
      // With three options, setting -1 gives (-1 % 3 + 3) % 3 = 2, and setting 3 gives 0.
      get { return _selected; }
      // Wraps around at both ends.
      set { _selected = (value % _options.Length + _options.Length) % _options.Length; }
    }

    public MenuItem2DSelect(Engine game, Menu2D parent, int y, bool enabled, int id, string[] options, int initoption, TextureFont font, float scale)
      : base(game, null, parent, y, id, scale, enabled)
    {
      _options = options;
      // The initial option is stored without the setter's wrapping, so initoption must already be
      // in range.
      _selected = initoption;
      _font = font;
      type = Menu2DItemType.AbcdText;
    }

    protected override void Drawer(Camera2D cam)
    {
      // The first pass sums each option's width plus one space so the row can be centered. With
      // widths 40 and 60 and a 10-pixel space, the total is 120 and drawing starts 60 left of
      // Location.X.
      int totallength = 0;
      for (int i = 0; i < _options.Length; i++)
      {
        totallength += _font.Length(this.Engine.Locales.GetString(_options[i]), scale);
        totallength += _font.Length(" ", scale);
      }

      int xs = (int)Location.X - totallength / 2;

      for (int i = 0; i < _options.Length; i++)
      {
        if (i == _selected)
        {
          _font.SetCurrentSprite("ACTIVE");
        }
        else
        {
          _font.SetCurrentSprite("INACTIVE");
        }
        _font.Write(cam, this.Engine.Locales.GetString(_options[i]) + " ", new Vector2(xs, Location.Y), TextAlign.Left, scale);
        xs += _font.Length(this.Engine.Locales.GetString(_options[i]), scale) + _font.Length(" ", scale);
      }
    }
  }
}
