/*
 * Draws a menu item as a bar sprite with a control sprite placed along it. The control sits at a
 * fraction Value of the bar's width inside a margin, and its sprite depends on whether the item is
 * active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ZalriRel
{
    /// <summary>
    /// Menu item drawn as a bar with a control positioned along it by Value.
    /// </summary>
    public class MenuItem2DMovableControl : MenuItem2D
    {
        public float Value;
        int _margin;

        public MenuItem2DMovableControl(Engine game, Menu2D parent, int y, bool enabled, int id, string entfile, int margin, float initvalue, float scale)
            : base(game, entfile, parent, y, id, scale, enabled)
        {
            this._margin = margin;
            this.Value = initvalue;
            type = Menu2DItemType.MovableControl;
        } 

        protected override void Drawer(Camera2D cam)
        {
            SetCurrentSprite("BAR");
            DrawAt(cam, Location);

            // Left end of the track is the bar's center X minus half its width, plus the margin.
            // For example, center 200, width 100 and margin 10 give 160 and an effective width of
            // 80, so Value 0.5 puts the control at 200. Nothing here clamps Value.
            int xBegin = (int)(Location.X - Width / 2) + _margin;
            int effwidth = Width - 2 * _margin;

            if (Active)
                SetCurrentSprite("CONTROLENABLED");
            else
                SetCurrentSprite("CONTROLDISABLED");

            DrawAt(cam, new Vector2(xBegin + (effwidth * Value), Location.Y));
        }
    }
}
