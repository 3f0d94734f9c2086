/*
 * A menu entry that draws a localized string with a texture font, choosing the font sprite from
 * the item's enabled and active state.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;

namespace ZalriRel
{
    public class MenuItem2DText : MenuItem2D
    {
        private string _text;
        private TextureFont _font;

        public MenuItem2DText(Engine game, Menu2D parent, int y, bool enabled, int id, string text, TextureFont font, float scale)
            : base(game, null, parent, y, id, scale, enabled)
        {
            _text = text;
            _font = font;
            type = Menu2DItemType.AbcdText;
        }

        /// <summary>
        /// A disabled item always uses DISABLED, even while active.
        /// </summary>
        protected override void Drawer(Camera2D cam)
        {
            if (IsEnabled)
            {
                if (Active)
                    _font.SetCurrentSprite("ACTIVE");
                else
                    _font.SetCurrentSprite("INACTIVE");
            }
            else
                _font.SetCurrentSprite("DISABLED");

            // _text is a lookup key resolved on every draw, so the displayed string follows the
            // current locale.
            _font.Write(cam, Engine.Locales.GetString(_text), Location, scale);
        }
    }
}
