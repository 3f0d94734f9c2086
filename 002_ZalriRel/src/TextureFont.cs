/*
 * Writes text as a row of sprite frames, one per character, where a character's frame is its index
 * in a map string loaded from XML. Length measures a string the same way Write lays it out, so
 * alignment and fit-to-width scaling depend on the two staying in step. Both methods set
 * CurrentSprite.Frame for each character before reading Width.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ZalriRel
{
    /// <summary>
    /// Texture Font allows easy writing of planes, which is the magical principal to make SpriteFonts obsolete...
    /// </summary>
    public class TextureFont : Drawable2DEntity
    {
        /// <summary>
        /// A character's index in this string is its frame number; a character not in the map
        /// advances by _spacelength instead.
        /// </summary>
        private string _abcdmap;
        private int _spacelength;

        public TextureFont(Engine engine, string asset)
            : base(engine, asset)
        {
            Visible = false; // Not to be shown

            if (asset != null)
            {
                XMLContainer fontfile = new XMLContainer(asset);
                XMLContainerNode tfontdata = fontfile.GetChild("textfontdata");
                LoadData(tfontdata);
            }
        }

        private void LoadData(XMLContainerNode tfontdata)
        {
            XMLContainerNode name = tfontdata.GetFirstChild("map");
            // spacel is the unscaled advance used for any character not found in the map.
            _abcdmap = name.GetStringAttribute("text");
            _spacelength = name.GetIntegerAttribute("spacel");
        }

        /// <summary>
        /// Sums each glyph's Width times scale, truncating per character: at scale 1.5 a 10-wide
        /// glyph adds 15 and a 7-wide one adds 10. The text is measured as given, with no
        /// uppercasing.
        /// </summary>
        public int Length(string text, float scale)
        {
            int length = 0;
            for (int i = 0; i < text.Length; i++)
            {
                int n = _abcdmap.IndexOf(text[i] + "");
                if (n >= 0)
                {
                    CurrentSprite.Frame = n;
                    length += (int)(Width * scale);
                }
                else
                    length += (int)(_spacelength * scale);
            }
            return length;
        }

        public void Write(Camera2D cam, string text, Vector2 pos, int width)
        {
            Write(cam, text, pos, TextAlign.Centered, width);
        }

        public void Write(Camera2D cam, string text, Vector2 pos, TextAlign align, int width)
        {
            // Measured at scale 1 in capitals, as it is drawn, so an empty text or one of
            // zero-width glyphs gives a zero divisor and an infinite scale.
            float diff = Length(text.ToUpper(), 1.0f);
            // For example, a target width of 200 over a measured length of 80 gives a scale of
            // 2.5.
            float escala = width / diff;
            Write(cam, text, pos, align, escala);
        }

        public void Write(Camera2D cam, string text, Vector2 pos, float scale)
        {
            Write(cam, text, pos, TextAlign.Centered, scale);
        }

        public void Write(Camera2D cam, string text, Vector2 pos, TextAlign align, float scale)
        {
            Viewport v = Engine.GraphicsDevice.Viewport;
            // Lowercase input is drawn with the uppercase entries of the map.
            text = text.ToUpper();
            if (align == TextAlign.Centered)
            {
                // Centred text shifts left by half the measured length, with integer halving (101
                // gives 50); Right shifts by the full length, and Left keeps pos.
                pos.X -= (Length(text, scale) / 2);
            }
            else if (align == TextAlign.Right)
            {
                pos.X -= Length(text, scale);
            }

            Vector2 draw = new Vector2(pos.X, pos.Y);

            for (int i = 0; i < text.Length; i++)
            {
                int n = _abcdmap.IndexOf(text[i] + "");
                if (n >= 0)
                {
                    CurrentSprite.Frame = n;
                    // Moves half a glyph before drawing and half after, truncating each half on
                    // its own: at scale 1.5 a 10-wide glyph moves 7, is drawn, then moves 7 more.
                    draw.X += (int)(Width / 2 * scale);
                    CurrentSprite.Draw(cam, draw, 0.0f, scale, CameraDrawMode.Foreground);
                    draw.X += (int)(Width / 2 * scale);
                }
                else
                    draw.X += (int)(_spacelength * scale);
            }

            // Puts back the viewport saved at the start of this method.
            Engine.GraphicsDevice.Viewport = v;
        }
    }
}
