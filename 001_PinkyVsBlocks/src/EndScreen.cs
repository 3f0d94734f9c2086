using ZalriRel;
using Microsoft.Xna.Framework;

namespace PinkyVsBlocks
{
	public class EndScreen : Drawable2DEntity
	{
		private PinkyvsBlocks _game;
		// Starts held, so a button still down from the previous screen must be let go first.
		private bool _anybuttonheld = true;

		public EndScreen (PinkyvsBlocks game):base(game,"Ents/end.xml")
		{
			_game = game;
		}

		protected override void Updater(GameTime gameTime)
		{
			GameController gpad = GameControls.GetAny360PadState();

			// A new press of any button reloads the main menu.
			if(gpad.AnyButton && !_anybuttonheld)
			{
				_game.LoadNewContent(Engine.LoadingScreenMode.Reload,_game.MainMenuLoader
					,EngineClearMode.Slow);
			}
			_anybuttonheld = gpad.AnyButton;
		}
	}
}
