/*
 * Shows the credits: a background, a content sprite named with the locale tail, and a back prompt
 * from a second navigation entity. Each update polls any 360 pad, and Back or B removes this
 * screen and shows the main menu.
 */
using ZalriRel;
using Microsoft.Xna.Framework;

namespace PinkyVsBlocks
{
	public class CreditsScreen : Drawable2DEntity
	{
		PinkyvsBlocks _game;
		Drawable2DEntity _navcontrols;

		public CreditsScreen (PinkyvsBlocks game):base(game,"Ents/credits.xml")
		{
			_game = game;
			_navcontrols = new Drawable2DEntity(Engine,"Ents/menus/navigation.xml");
		}

		protected override void ContentLoader()
		{
			base.ContentLoader();
			// The navigation entity loads with this screen, so Drawer can use its sprites.
			_navcontrols.LoadContent();
		}

		protected override void Updater(GameTime gameTime)
		{
			GameController gpad = GameControls.GetAny360PadState();

			if(gpad.Back || gpad.B)
			{
				_game.UnregisterDrawable2DEntity(this);
				_game.ShowMenu("mainmenu");
			}
		}

		protected override void Drawer(Camera2D cam)
		{
			this.SetCurrentSprite("FONDO");
			this.DrawAt(cam,Location);

			string tail = base.Engine.Locales.GetTail();
			this.SetCurrentSprite("CONTENT" + tail);
			this.DrawAt(cam, Location);

			_navcontrols.SetCurrentSprite("BACK" + tail);
			_navcontrols.DrawAt(cam,new Vector2(200,650));
		}
	}
}
