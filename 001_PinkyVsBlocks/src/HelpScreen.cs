/*
 * Shows help pages 1 to 6 over a shared background, picking each page's sprite by number plus the
 * locale tail. Updater reads any controller with the left stick mapped to the pad and reacts only
 * to new presses. Back, B or Left goes back a page, or returns to the main menu from page 1.
 * Start, A or Right moves forward, capped at 6.
 */
using ZalriRel;
using Microsoft.Xna.Framework;

namespace PinkyVsBlocks
{
	public class HelpScreen : Drawable2DEntity
	{
		private PinkyvsBlocks _game;
		private int _page;

		public HelpScreen (PinkyvsBlocks game):base(game,"Ents/help.xml")
		{
			_game = game;
			_page = 1;
			this.DrawMode = EntDrawMode.Normal;
		}

		protected override void Drawer(Camera2D cam)
		{
			this.SetCurrentSprite("BACKGROUND");
			this.DrawAt(cam,Location);

			string tail = base.Engine.Locales.GetTail();

			switch(_page)
			{
			case 1:
				this.SetCurrentSprite("CONTROLS" + tail);
				break;
			case 2:
				this.SetCurrentSprite("SINGLE" + tail);
				break;
			case 3:
				this.SetCurrentSprite("MULTI" + tail);
				break;
			case 4:
				this.SetCurrentSprite("CELLS" + tail);
				break;
			case 5:
				this.SetCurrentSprite("PIECES" + tail);
				break;
			case 6:
				this.SetCurrentSprite("SKILLS" + tail);
				break;
			}

			this.DrawAt(cam, this.Location);
		}

		protected override void Updater(GameTime gameTime)
		{
			GameController gpad = Engine.Controls.AnyController;
			gpad.StickLeftToPad();

			// A button counts only on the update where it goes down, so holding it turns one page
			// rather than one per frame.
			if(gpad.Back && !gpad.PrevState.Back || gpad.B && !gpad.PrevState.B ||
				gpad.Left && !gpad.PrevState.Left)
			{
				if(_page == 1)
				{
					_game.UnregisterDrawable2DEntity(this);
					_game.ShowMenu("mainmenu");
				}
				else
				{
					_page--;
				}
			}

			if(gpad.Start && !gpad.PrevState.Start || gpad.A && !gpad.PrevState.A ||
				gpad.Right && !gpad.PrevState.Right)
			{
				
				_page++;

				// Keeps the page inside the switch cases, so pressing forward on page 6 stays on
				// page 6.
				if(_page > 6)
				{
					_page = 6;
				}
			}
		}
	}
}
