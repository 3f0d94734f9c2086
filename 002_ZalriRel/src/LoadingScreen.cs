/*
 * Draws a loading background, an optional DECORATIONS sprite and a text sprite chosen by the
 * engine's default language. All three are drawn at the entity's location in the CameraBackground
 * draw mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZalriRel
{
	public class LoadingScreen : Drawable2DEntity
	{
		private string _text;

		public LoadingScreen(Engine engine, string filename)
			: base(engine, filename)
		{
      _text = "TEXT_EN";
			this.DrawMode = EntDrawMode.CameraBackground;
		}

		protected override void Drawer(Camera2D cam)
		{
			
			this.SetCurrentSprite("BACKGROUND");
			this.DrawAt(cam, this.Location);

			if (Sprites.ContainsKey("DECORATIONS"))
			{
				this.SetCurrentSprite("DECORATIONS");
				this.DrawAt(cam, this.Location);
			}

			if (this.Engine.Locales != null)
			{
        // Each listed language maps to a sprite name such as TEXT_FR. An unlisted language or a
        // null Locales keeps the previous name, which starts as TEXT_EN. The text is skipped if
        // the sprite file has no sprite by that name.
        switch (this.Engine.Locales.Default)
        {
          case Languages.English:
            _text = "TEXT_EN";
            break;
          case Languages.Spanish:
            _text = "TEXT_ES";
            break;
          case Languages.French:
            _text = "TEXT_FR";
            break;
          case Languages.German:
            _text = "TEXT_GER";
            break;
          case Languages.Italian:
            _text = "TEXT_IT";
            break;
          default:
            break;
        }
			}

			if (Sprites.ContainsKey(_text))
			{
				this.SetCurrentSprite(_text);
				this.DrawAt(cam, this.Location);
			}
		}
	}
}
