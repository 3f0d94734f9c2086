/*
 * Models a falling piece made of a blue pivot cell with up to two blue offset cells, plus a yellow
 * pivot at OffsetYellowFromBlue with up to two yellow offset cells. The constructor picks each
 * part's shape and a random number of quarter turns. Rotations turn offset vectors by 90°, and the
 * Undo methods are exact inverses. BoardCollision tests the cells against
 * _myboards.CurrentBoard.Data, and Collision tests one point. Drawer stamps the shared Block at
 * each cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ZalriRel;

namespace PinkyVsBlocks
{
    public class Piece : Drawable2DEntity
    {
        /// <summary>
        /// Holds the blue pivot's world position. Cell offsets are scaled by the block's width and
        /// height from here.
        /// </summary>
        public Point WorldPositionBlue;
        public Point BoardPositionBlue;

        /// <summary>
        /// Gives the yellow pivot relative to the blue pivot. Only a Both rotation turns it.
        /// </summary>
        public Point OffsetYellowFromBlue;

        /// <summary>
        /// Both arrays hold two offsets relative to their pivot, and only the first NBlocks entries
        /// are used.
        /// </summary>
        Point[] offsetsblue;
        Point[] offsetsyellow;
        Block block;

        /// <summary>
        /// Counts the used offset entries, at most 2 because the arrays hold two.
        /// </summary>
        public int NBlocksBlue;
        public int NBlocksYellow;

        Boards _myboards;

        public Point BoardPositionYellow
        {
            get { return new Point(BoardPositionBlue.X + OffsetYellowFromBlue.X, BoardPositionBlue.Y + OffsetYellowFromBlue.Y); }
        }

        public Point[] OffsetsBlue
        {
            // Returns the live array, so the caller's changes alter the piece.
            get { return offsetsblue; }
        }

        public Point[] OffsetsYellow
        {
            get { return offsetsyellow; }
        }

        public Piece(Engine game, int nblockb, int nblocky,Block block, Boards myboards)
            : base(game)
        {
            Visible = false;
            _myboards = myboards;
            offsetsblue = new Point[2];
            offsetsyellow = new Point[2];
            this.block = block;
            NBlocksBlue = nblockb;
            NBlocksYellow = nblocky;
            // The first offset is always (1,0). The second is (0,1) or (-1,0), chosen by
            // Engine.Rnd.Next(2).
            offsetsblue[0] = new Point(1, 0);
            if (NBlocksBlue == 2)
            {
                if (Engine.Rnd.Next(2) == 1)
                {
                    offsetsblue[1] = new Point(0, 1);
                }
                else
                {
                    offsetsblue[1] = new Point(-1, 0);
                }
            }
            offsetsyellow[0] = new Point(1, 0);
            if (NBlocksYellow == 2)
            {
                if (Engine.Rnd.Next(2) == 1)
                {
                    offsetsyellow[1] = new Point(0, 1);
                }
                else
                {
                    offsetsyellow[1] = new Point(-1, 0);
                }
            }

            // The yellow pivot starts one cell to the right of the blue pivot. Construction turns
            // only the parts' own offsets.
            OffsetYellowFromBlue = new Point(1, 0);

            // Four turns restore the original offsets, so p=0 and p=4 give the same shape.
            int p = Engine.Rnd.Next(5);
            for (int i = 0; i < p; i++)
            {
                RotateSingle(PieceRotation.Blue);
            }
            p = Engine.Rnd.Next(5);
            for (int i = 0; i < p; i++)
            {
                RotateSingle(PieceRotation.Yellow);
            }
        }

        /// <summary>
        /// Maps each used offset (x,y) to (-y,x), so (1,0) becomes (0,1), then (-1,0), then (0,-1).
        /// </summary>
        public void RotateSingle(PieceRotation piecerot)
        {
            Point[] ofst = null;
            int n = 0;
            if (piecerot == PieceRotation.Blue)
            {
                ofst = offsetsblue;
                n = NBlocksBlue;
            }
            else
            {
                ofst = offsetsyellow;
                n = NBlocksYellow;
            }
            for (int i = 0; i < n; i++)
            {
                Point p = new Point();
                p.X = -ofst[i].Y;
                p.Y = ofst[i].X;
                ofst[i] = p;
            }
        }

        /// <summary>
        /// Maps (x,y) to (y,-x), which inverts RotateSingle; for example, (0,1) returns to (1,0).
        /// </summary>
        public void UndoRotateSingle(PieceRotation piecerot)
        {
            Point[] ofst = null;
            int n = 0;
            if (piecerot == PieceRotation.Blue)
            {
                ofst = offsetsblue;
                n = NBlocksBlue;
            }
            else
            {
                ofst = offsetsyellow;
                n = NBlocksYellow;
            }
            for (int i = 0; i < n; i++)
            {
                Point p = new Point();
                p.X = ofst[i].Y;
                p.Y = -ofst[i].X;
                ofst[i] = p;
            }
        }

        /// <summary>
        /// Both also turns the yellow pivot offset, so the whole piece turns about the blue pivot.
        /// Blue or Yellow turns only that part about its own pivot.
        /// </summary>
        public void Rotate(PieceRotation piecerot)
        {
            if (piecerot != PieceRotation.Both)
            {
                RotateSingle(piecerot);
                return;
            }
            Point p = new Point();
            p.X = -OffsetYellowFromBlue.Y;
            p.Y = OffsetYellowFromBlue.X;
            OffsetYellowFromBlue = p;
            RotateSingle(PieceRotation.Blue);
            RotateSingle(PieceRotation.Yellow);
        }

        public void UndoRotate(PieceRotation piecerot)
        {
            if (piecerot != PieceRotation.Both)
            {
                UndoRotateSingle(piecerot);
                return;
            }
            Point p = new Point();
            p.X = OffsetYellowFromBlue.Y;
            p.Y = -OffsetYellowFromBlue.X;
            OffsetYellowFromBlue = p;
            UndoRotateSingle(PieceRotation.Blue);
            UndoRotateSingle(PieceRotation.Yellow);
        }

        /// <summary>
        /// Checks pivots first, then offsets, for a nonzero cell in the board data. Cells with Y of
        /// 0 or less are not checked. X is not range-checked, so every cell's X must index inside
        /// Data.
        /// </summary>
        public bool BoardCollision()
        {
            if (BoardPositionBlue.Y > 0 && _myboards.CurrentBoard.Data[BoardPositionBlue.X, BoardPositionBlue.Y] != 0)
            {
                return true;
            }

            Point pos = new Point(BoardPositionBlue.X + OffsetYellowFromBlue.X, BoardPositionBlue.Y + OffsetYellowFromBlue.Y);

            if (pos.Y > 0 && _myboards.CurrentBoard.Data[pos.X, pos.Y] != 0)
            {
                return true;
            }

            for (int i = 0; i < NBlocksBlue; i++)
            {
                if (BoardPositionBlue.Y + OffsetsBlue[i].Y > 0 && _myboards.CurrentBoard.Data[BoardPositionBlue.X + OffsetsBlue[i].X, BoardPositionBlue.Y + OffsetsBlue[i].Y] != 0)
                {
                    return true;
                }
            }
            for (int i = 0; i < NBlocksYellow; i++)
            {
                if (pos.Y + OffsetsYellow[i].Y > 0 && _myboards.CurrentBoard.Data[pos.X + OffsetsYellow[i].X, pos.Y + OffsetsYellow[i].Y] != 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when p is any cell of the piece. The i&lt;N guards skip unused offset
        /// entries.
        /// </summary>
        public bool Collision(Point p)
        {
            Point pos = new Point(BoardPositionBlue.X + OffsetYellowFromBlue.X, BoardPositionBlue.Y + OffsetYellowFromBlue.Y);

            if (p == BoardPositionBlue || p == pos)
            {
                return true;
            }

            for (int i = 0; i < 2; i++)
            {
                if ((i < NBlocksBlue && p == new Point(BoardPositionBlue.X + OffsetsBlue[i].X, BoardPositionBlue.Y + OffsetsBlue[i].Y)) ||
                    (i < NBlocksYellow && p == new Point(pos.X + OffsetsYellow[i].X, pos.Y + OffsetsYellow[i].Y)))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Drawer(Camera2D cam)
        {
            // The Block is shared between pieces, so this piece's DrawMode is applied before every
            // draw.
            block.DrawMode = DrawMode;

            // Collects the blue cells in board coordinates, so yellow cells on the same cell can
            // be told apart.
            List<Point> bpos = new List<Point>();
            bpos.Add(BoardPositionBlue);

            for (int i = 0; i < NBlocksBlue; i++)
            {
                bpos.Add(new Point(BoardPositionBlue.X + OffsetsBlue[i].X, BoardPositionBlue.Y + OffsetsBlue[i].Y));
            }

            // Uses frame 1 for blue cells, frame 2 for yellow cells and frame 3 for yellow cells
            // that sit on a blue cell.
            block.CurrentSprite.Frame = 1;
            block.DrawAt(cam, new Vector2(WorldPositionBlue.X, WorldPositionBlue.Y));
            for (int i = 0; i < NBlocksBlue; i++)
            {
                block.DrawAt(cam, new Vector2(WorldPositionBlue.X + offsetsblue[i].X * block.Width, WorldPositionBlue.Y + offsetsblue[i].Y * block.Height));
            }

            Point boardPositionYellow = new Point(BoardPositionBlue.X + OffsetYellowFromBlue.X, BoardPositionBlue.Y + OffsetYellowFromBlue.Y);
            
            // For example, with the blue pivot at (5,3) and a blue offset of (1,0), the yellow
            // pivot at offset (1,0) is (6,3), so it draws with frame 3.
            if (bpos.Contains(boardPositionYellow))
            {
                block.CurrentSprite.Frame = 3;
            }
            else
            {
                block.CurrentSprite.Frame = 2;
            }

            block.DrawAt(cam, new Vector2(WorldPositionBlue.X + OffsetYellowFromBlue.X * block.Width, WorldPositionBlue.Y + OffsetYellowFromBlue.Y * block.Height));

            for (int i = 0; i < NBlocksYellow; i++)
            {
                Point yellowpos = new Point(boardPositionYellow.X + OffsetsYellow[i].X, boardPositionYellow.Y + OffsetsYellow[i].Y);
                if (bpos.Contains(yellowpos))
                {
                    block.CurrentSprite.Frame = 3;
                }
                else
                {
                    block.CurrentSprite.Frame = 2;
                }

                // Places each yellow cell at the blue world position plus the yellow pivot offset
                // and the cell offset, each scaled by the block size.
                block.DrawAt(cam, new Vector2(WorldPositionBlue.X +
                    OffsetYellowFromBlue.X * block.Width + OffsetsYellow[i].X * block.Width,
                    WorldPositionBlue.Y + OffsetYellowFromBlue.Y * block.Height + OffsetsYellow[i].Y *
                    block.Height));
            }
        }
    }
}
