using ZalriRel;
using Microsoft.Xna.Framework;

namespace PinkyVsBlocks
{
	public class EndScreen : Drawable2DEntity
	{
		private PinkyvsBlocks _game;

		public EndScreen (PinkyvsBlocks game):base(game,"Ents/end.xml")
		{
			_game = game;
		}

		protected override void Updater(GameTime gameTime)
		{
			GameController gpad = GameControls.GetAny360PadState();

			// Any button press, even one held since the previous screen, reloads the main menu.
			if(gpad.AnyButton)
			{
				_game.LoadNewContent(Engine.LoadingScreenMode.Reload,_game.MainMenuLoader
					,EngineClearMode.Slow);
			}
		}
	}
}
