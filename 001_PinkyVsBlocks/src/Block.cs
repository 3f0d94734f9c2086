/*
 * Defines a sprite entity built from the block XML definition that starts with Visible false, and
 * Piece draws it explicitly at each cell.
 */
using Microsoft.Xna.Framework.Graphics;
using ZalriRel;

namespace PinkyVsBlocks
{
    public class Block : Drawable2DEntity
    {
        public Block(Engine game)
            : base(game, "Ents/world/block.xml")
        {
            Visible = false;
        }

    }
}
